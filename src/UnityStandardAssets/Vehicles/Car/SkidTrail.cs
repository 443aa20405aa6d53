/*
 * Checks each frame whether its parent has been detached from its own parent, and if so schedules
 * this object's destruction after m_PersistTime seconds.
 */
using UnityEngine;
using System.Collections;

namespace UnityStandardAssets.Vehicles.Car
{
   public class SkidTrail : MonoBehaviour
   {
      [SerializeField]
      private float m_PersistTime;

      private IEnumerator Start()
      {
         while (true)
         {
            yield return null;
            // Polling continues each frame after that.
            if (transform.parent.parent == null)
            {
               Destroy(gameObject, m_PersistTime);
            }
         }
      }
   }
}
