/*
 * Syncs a networked vehicle's speed, health and front and rear wheel rotations over Photon. The
 * owner writes them in OnPhotonSerializeView. Remote copies read them, put the health straight
 * into MyProperties, and ease their wheels toward the received rotations each frame in Update.
 */
using UnityEngine;

namespace RoadKillerZ
{
   public class NetPlayer : Photon.PunBehaviour, IPunObservable
   {
      private VehicleController vehicle;

      public Transform wheelsParent; //for smoothing wheel rotation
      /// <summary>
      /// Needs at least four renderers under wheelsParent: indexes 0 and 1 take the front rotation,
      /// 2 and 3 the rear.
      /// </summary>
      private MeshRenderer[] wheels;
      private Quaternion frontWheelsRotation;
      private Quaternion rearWheelsRotation;

      private MyProperties props;

      private float speed;
      public int receivedHealth;
      private double netTimeStamp;

      public float receivedSpeed;

      private void Start()
      {
         props = GetComponent<MyProperties>();
         vehicle = GetComponent<VehicleController>();
        
         wheels = wheelsParent.GetComponentsInChildren<MeshRenderer>();
      }

      private void Update()
      {
         if (!photonView.isMine)
         {
            // Turns at most 640 degrees per second toward the last received rotation, which
            // smooths motion between network updates.
            wheels[0].transform.localRotation = Quaternion.RotateTowards(wheels[0].transform.localRotation, frontWheelsRotation, 640 * Time.deltaTime);
            wheels[1].transform.localRotation = Quaternion.RotateTowards(wheels[1].transform.localRotation, frontWheelsRotation, 640 * Time.deltaTime);
            wheels[2].transform.localRotation = Quaternion.RotateTowards(wheels[2].transform.localRotation, rearWheelsRotation, 640 * Time.deltaTime);
            wheels[3].transform.localRotation = Quaternion.RotateTowards(wheels[3].transform.localRotation, rearWheelsRotation, 640 * Time.deltaTime);
         }
      }

      void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
      {
         // Until Start has cached the components, serialization is skipped.
         if (vehicle == null) return;

         // Local values are captured on both sides; when reading, the wheel fields are then
         // overwritten by the received ones.
         speed = vehicle.speed;
         receivedHealth = props.health;         
         frontWheelsRotation = wheels[0].transform.localRotation;
         rearWheelsRotation = wheels[2].transform.localRotation;
         
         // Both branches must keep the same order and types: float, int, Quaternion, Quaternion.
         if (stream.isWriting)
         {
            stream.SendNext(speed);
            stream.SendNext(receivedHealth);
            stream.SendNext(frontWheelsRotation);
            stream.SendNext(rearWheelsRotation);
         }
         else 
         {
            receivedSpeed = (float)stream.ReceiveNext();
            // Remote copies take health from the owner, so any local change to a remote copy's
            // health is replaced on the next update.
            props.health = (int)stream.ReceiveNext();
            frontWheelsRotation = (Quaternion)stream.ReceiveNext();
            rearWheelsRotation = (Quaternion)stream.ReceiveNext();
            netTimeStamp = info.timestamp;
         }
      }
   }
}
