/*
 * Fires a raycast gun at a frame-counted rate. On roots without VehicleInput, Update casts forward
 * from spawnPoint each frame and keeps shooting while the ray hits a live vehicle; on roots with
 * VehicleInput, Update does nothing, so any shooting comes only from outside calls to the public
 * Shoot and StopShooting. Shoot counts its calls and makes a real shot only every fireInterval
 * calls. A shot spawns particles and sound, then damages a MyProperties target, kills a Zombie, or
 * pushes a Rigidbody.
 */
using UnityEngine;

namespace RoadKillerZ
{
	public class MachineGun : MonoBehaviour
	{
		public Transform spawnPoint;
		public GameObject muzzleFire;
		public GameObject metalHitParticles;
		public GameObject wallHitParticles;
		public AudioClip hitSound;

		public int damage = 1;
		public int fireInterval = 10;

		/// <summary>
		/// Each MachineGun counts its own calls to Shoot.
		/// </summary>
		private int counter = 0;
		/// <summary>
		/// Shared by Update and Shoot; Shoot casts again, so it uses its own result.
		/// </summary>
		private RaycastHit hit;
		private MyProperties myProps;
		private AudioSource gunSound;

		// Use this for initialization
		private void OnEnable ()
		{
			gunSound = GetComponentInChildren<AudioSource> ();
			myProps = transform.root.GetComponent<MyProperties> ();
		}
		
		// Update is called once per frame
		private void Update ()
		{
			if (transform.root.GetComponent<VehicleInput> ()) {
				return;
			}
			
			if (Physics.Raycast (spawnPoint.position, transform.rotation * Vector3.forward, out hit)) {
				
				VehicleController vc = hit.transform.root.GetComponent<VehicleController> ();
				// Keeps firing only while the ray hits a vehicle that is still alive; anything
				// else, or nothing, stops the gun.
				if (vc && !vc.GetComponent<MyProperties> ().isDead) {
					Shoot ();

				} else {
					StopShooting ();
				}

			} else {
				StopShooting ();
			}
		}

		public void Shoot()
		{
			if (GetComponentInParent<MyProperties> ().health <= 0) {
				return;
			}
			
			// With fireInterval 10, calls 1 to 9 return here and the 10th fires. The counter
			// resets only after a real shot, so there is one shot per 10 calls.
			counter++;
			if (counter < fireInterval) {
				return;
			}
			
			GetComponent<Animator> ().SetBool ("isShooting", true);
			muzzleFire.SetActive (true);
			
			if (!gunSound.isPlaying) {
				gunSound.Play ();
			}
			
			if (Physics.Raycast (spawnPoint.position, transform.rotation * Vector3.forward, out hit)) {
				
				//wacky placement of bullet hit particles
				float rx = Random.Range (-0.6f, 0.6f);
				float ry = Random.Range (-0.6f, 0.6f);
				
				Vector3 pos = new Vector3 (hit.point.x + rx, hit.point.y + ry, hit.point.z);
				// Static objects get wall particles; everything else gets metal particles.
				if (hit.transform.gameObject.isStatic) {
					Instantiate (wallHitParticles, pos, Quaternion.identity);
				} else {
					Instantiate (metalHitParticles, pos, Quaternion.identity);
				}
				
				AudioSource.PlayClipAtPoint (hitSound, hit.point);
				
				// MyProperties is checked first, so an object that has both components takes
				// damage rather than a zombie kill.
				MyProperties hitProps = hit.transform.GetComponent<MyProperties> ();
				Zombie zombie = hit.transform.GetComponent<Zombie> ();
				
				if (hitProps) {

					hitProps.health -= damage;
					// Credit goes only to the shot that takes health to zero or below while the
					// target is not yet marked dead.
					if (hitProps.health <= 0 && !hitProps.isDead) {
						hitProps.lastShooterId = 0;
						myProps.kills += 1;

					}
				} else if (zombie) {
					// A zombie dies in one hit, with force 5000 at the hit point, and the
					// shooter's root gains score.
					zombie.KillZombie (5000f, hit.point);
					transform.root.GetComponent<MyProperties> ().AddScore ();
				} 
				
				else {
					
					Rigidbody rbd = hit.transform.GetComponent<Rigidbody> ();
					if (rbd) {
						// Other rigid bodies get an explosion force of 800 with radius 200 at the
						// hit point.
						rbd.AddExplosionForce (800, hit.point, 200);
					}
				}
			}
			
			counter = 0;
		}

		public void StopShooting()
		{
			GetComponent<Animator> ().SetBool ("isShooting", false);
			muzzleFire.SetActive (false);
			gunSound.Stop ();
		}
	}
}
