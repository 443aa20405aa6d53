/*
 * 0.1 s after start, moves a VR camera rig so the headset camera sits at templatePosition, 0.1
 * units lower for roots whose name contains Vehicle1 and 0.05 for Vehicle2.
 */
using UnityEngine;

namespace RoadKillerZ
{
   public class ResetCameraRig : MonoBehaviour
   {
      public Transform templatePosition;
      
      private void Start()
      {
         Invoke("ResetCamera", 0.1f); //to make sure VR camera is synced
      }

      private void ResetCamera()
      {
         // Subtracting this head offset from the target places the camera, not the rig's origin,
         // at the template.
         Vector3 offset = GetComponentInChildren<SteamVR_Camera>().transform.position - transform.position;

         if (transform.root.name.Contains("Vehicle1"))
         {
            transform.position = templatePosition.position - offset - Vector3.up*0.1f;
         }
         if (transform.root.name.Contains("Vehicle2"))
         {
            transform.position = templatePosition.position - offset - Vector3.up*0.05f;
         }
      }
   }
}
