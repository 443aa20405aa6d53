/*
 * Moves a rocket in a straight line and applies its hit on the first trigger it enters. Start
 * records the launcher's root transform ID as id and then detaches, so the rocket's movement no
 * longer follows the launcher. A hit knocks back rigidbodies, kills zombies and credits the
 * shooter, spawns effects and destroys the rocket.
 */
using UnityEngine;

namespace RoadKillerZ
{
   public class Projectile : MonoBehaviour
   {
      public GameObject[] hitParticles;
      public AudioClip hitSound;
      public int damage = 1;
      public float speed = 100f;
      public int id;

      private Vector3 forwardVector;

      private void Start()
      {
         forwardVector = transform.root.forward;
         // Needs to be spawned as a child, as RocketLauncher.Shoot does it, and the id must be
         // read before unparenting.
         id = transform.parent.root.GetInstanceID();
         transform.parent = null;
         Invoke("SelfDestroy", 10f); //Destroy after 10s
      }

      private void Update()
      {
         // The rocket is spawned with identity rotation, so the world forward captured in Start is
         // also its local forward for Translate.
         transform.Translate(forwardVector * speed * Time.deltaTime);
      }

      private void OnTriggerEnter(Collider Collider)
      {
         VehicleController vehicle = Collider.transform.root.GetComponent<VehicleController>();
         Rigidbody rb = Collider.GetComponent<Rigidbody>();
         Zombie zombie = Collider.GetComponent<Zombie>();

         // The rocket passes through its own shooter's colliders.
         if ((vehicle && vehicle.transform.GetInstanceID() == id) || id == 0) return;
         if (rb) rb.AddExplosionForce(3000f, transform.position, 400f); //Knock back
         if (zombie)
         {
            zombie.KillZombie(5000f, transform.position);
            VehicleController[] vcs = FindObjectsOfType<VehicleController>();
            foreach (VehicleController vc in vcs)
            {
               if (vc.transform.GetInstanceID() == id)
               {
                  // The point goes to the vehicle whose transform ID equals id, found by searching
                  // the whole scene.
                  vc.transform.GetComponent<MyProperties>().AddScore();
                  break;
               }
            }
         }
            

         foreach (GameObject particle in hitParticles)
         {
            Instantiate(particle, transform.position, Quaternion.identity);
         }

         AudioSource.PlayClipAtPoint(hitSound, transform.position);

         Destroy(gameObject);
      }

      private void SelfDestroy()
      {
         // Objects that are already disabled are not destroyed here.
         if (gameObject.activeSelf)
            Destroy(gameObject);
      }
   }
}
