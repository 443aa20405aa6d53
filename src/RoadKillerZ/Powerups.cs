/*
 * Makes a pickup vanish when a vehicle drives into it and come back after reactivateTimeInterval
 * seconds. While it is hidden its BoxCollider is off, so it cannot trigger again, and its mesh
 * renderers and the optional objectToHide are hidden too.
 */
using UnityEngine;

namespace RoadKillerZ
{
   public class Powerups : MonoBehaviour
   {
      public GameObject objectToHide;
      public float reactivateTimeInterval = 10f;
      private MeshRenderer[] mrs;
      private AudioSource soundToPlay;

      private void Start()
      {
         mrs = transform.GetComponentsInChildren<MeshRenderer>();
         soundToPlay = GetComponent<AudioSource>();
      }

      private void OnTriggerEnter(Collider Collider)
      {
         // The check is made on the collider's root, so a vehicle's child colliders also count.
         if (Collider.transform.root.GetComponent<VehicleController>())
         {
            if (objectToHide != null)
               objectToHide.SetActive(false);
            GetComponent<BoxCollider>().enabled = false;
            if (soundToPlay != null)
               soundToPlay.Play();

            Invoke("ReactivatePowerup", reactivateTimeInterval);

            if (mrs.Length == 0) return;
            foreach (MeshRenderer mr in mrs)
               mr.enabled = false;
         }
      }

      private void ReactivatePowerup()
      {
         if (objectToHide != null)
            objectToHide.SetActive(true);
         GetComponent<BoxCollider>().enabled = true;

         if (mrs.Length == 0) return;
         foreach(MeshRenderer mr in mrs)
            mr.enabled = true;
      }
   }
}
