using UnityEngine;

namespace RoadKillerZ
{
   public class ResetVRCamera : MonoBehaviour
   {
      public Transform[] templateTransforms;
      private Transform template;
      
      /// <summary>
      /// Resets rotation first so the measured head offset is in unrotated space; the offset is
      /// then turned with the rig to the template. TemplateIndex must be a valid index into
      /// templateTransforms.
      /// </summary>
      public void ResetCamera(int TemplateIndex)
      {
         transform.rotation = Quaternion.identity;
         template = templateTransforms[TemplateIndex];
         Vector3 offset = GetComponentInChildren<SteamVR_Camera>().transform.position - transform.position;
         transform.position = template.position - template.rotation * offset;
         transform.rotation = template.rotation;
      }
   }
}
