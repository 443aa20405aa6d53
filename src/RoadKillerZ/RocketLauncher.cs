/*
 * Fires rockets from spawnPoint and keeps rocketCount and the HUD's Rockets number in step. Shoot
 * can be called from outside; AI launchers also fire on their own in Update when a 200-unit
 * forward raycast hits a living vehicle. Timed Invokes clear the shooting lock after fireRate
 * seconds and reset the barrel animation and muzzle flash.
 */
using UnityEngine;

namespace RoadKillerZ
{
   public class RocketLauncher : MonoBehaviour
   {
      public Transform spawnPoint;
      public GameObject projectilePrefab;
      public GameObject muzzleFire;

      public AudioClip launchSound;
      public AudioClip noMissile;

      public float fireRate = 0.5f;
      public int rocketCount;

      private RaycastHit hit;
      private Hud hud;

      private bool isShooting;
      private bool isNoMissilePlaying;

      private void Start()
      {
         hud = transform.root.GetComponentInChildren<Hud>();

         Invoke("RefillRockets", 0.2f); //to run after zombiespawner
      }

      private void Update()
      {
         // Vehicles with VehicleInput are player-driven and never fire automatically.
         if (transform.root.GetComponent<VehicleInput>()) return; //Don't use in player vehicle

         if (Physics.Raycast(spawnPoint.position, transform.rotation * Vector3.forward, out hit, 200f))
         {
            VehicleController vehicle = hit.transform.root.GetComponent<VehicleController>();
            // Targets that are already dead, and launchers without rockets, are skipped.
            if (vehicle && !vehicle.GetComponent<MyProperties>().isDead && rocketCount > 0)
            {
               Shoot();
            }
         }
      }

      public void Shoot()
      {
         // isShooting blocks new shots until ResetGun runs fireRate seconds later, 0.5 s by
         // default.
         if (GetComponentInParent<MyProperties>().health <= 0 || isShooting || projectilePrefab == null)
            return;

         // An empty click plays at most once per second. Without a noMissile clip the call
         // returns silently.
         if (rocketCount <= 0 && noMissile) //No ammo
         {
            if (isNoMissilePlaying) return; //to prevent noise overlap
            AudioSource.PlayClipAtPoint(noMissile, spawnPoint.position); 
            isNoMissilePlaying = true;
            Invoke("ResetNoMissileSound", 1f);
            return;
         }
         if (rocketCount <= 0) return;

         GetComponent<Animator>().SetBool("isShooting", true);
         // The rocket is parented to the launcher so that Projectile.Start can read the shooter's
         // root ID before it detaches.
         Instantiate(projectilePrefab, spawnPoint.position, Quaternion.identity, transform);
         AudioSource.PlayClipAtPoint(launchSound, spawnPoint.position);
         muzzleFire.SetActive(true);
         isShooting = true;
         rocketCount--;
         hud.UpdateNumpad("Rockets", rocketCount);

         Invoke("ResetGun", fireRate);
         Invoke("ResetBarrel", 0.15f);
         Invoke("DeactivateMuzzleFire", 0.1f);
      }

      private void RefillRockets()
      {
         // Pushes the current rocketCount to the HUD.
         RefillAmmo(rocketCount);
      }

      public void RefillAmmo(int Value)
      {
         // Replaces the count rather than adding to it.
         rocketCount = Value;
         hud.UpdateNumpad("Rockets", rocketCount);
      }

      private void ResetGun()
      {
         isShooting = false;
      }

      private void ResetBarrel()
      {
         GetComponent<Animator>().SetBool("isShooting", false);
      }

      private void DeactivateMuzzleFire()
      {
         muzzleFire.SetActive(false);
      }

      private void ResetNoMissileSound()
      {
         isNoMissilePlaying = false;
      }
   }
}
