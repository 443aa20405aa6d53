/*
 * Tracks one vehicle's combat state (health, kills, deaths and zombie score) and turns collisions
 * and trigger entries into damage, pickups and score. Ramming and rocket hits lower health and
 * record lastShooterId. FixedUpdate then sees health at or below zero, credits the kill to the
 * vehicle whose transform ID matches, and either shows the lose screen or schedules Respawn. Every
 * 51st physics step it also checks whether all opponents are down to decide a win. Online, the
 * owner's Photon player holds the score, and camera setup only touches the locally owned vehicle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using Photon;

namespace RoadKillerZ
{
   public class MyProperties : Photon.MonoBehaviour
   {
      public int score;
      public string teamName = string.Empty;
      
      //Vehicle
      public int health = 100;
      /// <summary>
      /// Multiplier on the ram damage this vehicle deals to a slower vehicle it hits; set back to
      /// initialStrength in Start and in Respawn.
      /// </summary>
      public float strength;
      public float initialStrength = 1f;
      public Transform engineFire;
      public bool isDead;

      //Game
      public int kills;
      public int deaths;
      /// <summary>
      /// Deaths that end the match for a non-AI vehicle, and also the kill quota per opponent
      /// needed for a win.
      /// </summary>
      private int maxDeaths = 5;
      /// <summary>
      /// Transform instance ID of the last vehicle that hurt this one by ramming or rocket; wall
      /// hits leave it as it is.
      /// </summary>
      public int lastShooterId;
      public Transform winLose;
      public GameObject wallHitParticlesSlow;
      public GameObject wallHitParticlesFast;
      public GameObject vehicleHitParticles;
      public GameObject explosion;
      public AudioSource explosionSound;
      public AudioSource heartBeat;
      /// <summary>
      /// Index 0 is the win material and index 1 the lose material used by ShowResultScreen.
      /// </summary>
      public Material[] materials;
      private VehicleController myself;

      //Cameras
      private Camera[] cameras;
      private AudioListener[] audioListeners;
      private Hud hud;

      //Client send & receie limit
      private int count;
      /// <summary>
      /// Physics steps spent tilted in the flipped range; cleared only by the reset it triggers or
      /// by Respawn.
      /// </summary>
      private int flipCounter;
      private int maxCount = 50;

      /// <summary>
      /// Only enables cameras and listeners and never disables any: in VR those not tagged
      /// StandardCamera, otherwise the tagged ones. Online, a copy not owned locally enables none,
      /// so a remote vehicle's cameras stay as they start.
      /// </summary>
      private void OnEnable()
      {
         cameras = GetComponentsInChildren<Camera>();
         audioListeners = GetComponentsInChildren<AudioListener>();
         hud = GetComponentInChildren<Hud>();

         if (cameras != null)
         {
            if (VRSettings.enabled)
            {
               if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
               {
                  foreach (Camera cam in cameras) if (cam.tag != "StandardCamera") cam.enabled = true;
                  foreach (AudioListener listener in audioListeners) if (listener.tag != "StandardCamera") listener.enabled = true;
               }
               else
               {
                  if (photonView.isMine)
                  {
                     foreach (Camera cam in cameras) if (cam.tag != "StandardCamera") cam.enabled = true;
                     foreach (AudioListener listener in audioListeners) if (listener.tag != "StandardCamera") listener.enabled = true;
                  }
               }
            }
            else
            {
               if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
               {
                  foreach (Camera cam in cameras) if (cam.tag == "StandardCamera") cam.enabled = true;
                  foreach (AudioListener listener in audioListeners) if (listener.tag == "StandardCamera") listener.enabled = true;
               }
               else
               {
                  if (photonView.isMine)
                  {
                     foreach (Camera cam in cameras) if (cam.tag == "StandardCamera") cam.enabled = true;
                     foreach (AudioListener listener in audioListeners) if (listener.tag == "StandardCamera") listener.enabled = true;
                  }
               }
            }
         }
      }

      private void Start()
      {
         myself = GetComponent<VehicleController>();
         strength = initialStrength;
      }

      private void FixedUpdate()
      {
         // Health is clamped at zero, and isDead makes the death handling below run once per life
         // until Respawn clears it.
         if (health <= 0)
         {
            health = 0;

            if (!isDead)
            {
               deaths++;
               explosionSound.Play(); //Play sound
               explosion.SetActive(true);
               Invoke("DeactivateExplosion", 2f);
               //Smoke
               engineFire.gameObject.SetActive(true);
               isDead = true;
               VehicleController[] vehicles = FindObjectsOfType<VehicleController>();
               // The kill goes to the vehicle whose transform instance ID equals lastShooterId; if
               // none matches, nobody is credited.
               foreach (VehicleController vehicle in vehicles)
               {
                  if (vehicle.transform.GetInstanceID() == lastShooterId)
                  {
                     vehicle.GetComponent<MyProperties>().kills++;
                     break;
                  }
               }

               // AI vehicles (with TestAI) always respawn after 10 s whatever their death count;
               // only a player reaching 5 deaths gets the lose screen.
               if (deaths >= maxDeaths && !GetComponent<TestAI>()) //Game over!
                  ShowResultScreen(false);
               else
                  Invoke("Respawn", 10f);
            }
         }

         // count runs from 0 to 50, so CheckForEnemies runs on every 51st physics step.
         if (count >= maxCount) //no need to check everysingle frame
         {
            CheckForEnemies();
            count = 0;
         }
         else
            count++;

         //Play heartbeat sound when health is low
         if (GetComponent<TestAI>())
            return;

         // AI vehicles have already returned above, so the heartbeat, flip recovery and HUD
         // updates apply only to non-AI vehicles.
         if (health <= 25)
         {
            if (heartBeat && !heartBeat.isPlaying)
               heartBeat.Play();
         }
         else if (heartBeat && heartBeat.isPlaying)
            heartBeat.Stop();

         // localEulerAngles.z is reported in 0 to 360, so a roll from 60° on one side to 40° on
         // the other counts as flipped; 500 such steps trigger ResetVehicle.
         if (transform.localEulerAngles.z >= 60f && transform.localEulerAngles.z <= 320f) //Car flipped
         {
            if (flipCounter >= 500)
            {
               GetComponent<VehicleController>().ResetVehicle();
               flipCounter = 0;
            }
            else
               flipCounter++;
         }

         // The HUD is refreshed on every physics step, using the Hud found once in OnEnable.
         hud.UpdateProgressBar("Health", health);
         hud.UpdateNumpad("Kills", kills);
         hud.UpdateNumpad("Deaths", deaths);
         hud.UpdateNumpad("Zombies", score);
      }

      private void DeactivateExplosion()
      {
         explosion.SetActive(false);
      }

      private void OnCollisionEnter(Collision collision)
      {
         //VC, VAI, RC
         VehicleController vehicle = collision.gameObject.GetComponent<VehicleController>();
         float speedDiff = 0f; 
         float headingDifference = 0f;
         float damagemod = 0f;
         // Particles are placed at the middle contact; with 3 contacts that is index 1.
         int collisionPoint = collision.contacts.Length / 2; //to reduce glitchiness

         // When the other vehicle is not faster, this one takes a flat penalty of its own speed
         // over 15 (speed 45 gives 3), and lastShooterId is left unchanged.
         if (vehicle) //If collided with a vehicle!
         {
            MyProperties opponentProps = vehicle.GetComponent<MyProperties>();

            Instantiate(vehicleHitParticles, collision.contacts[collisionPoint].point, Quaternion.identity);

            // Only the slower vehicle takes ram damage scaled by the rammer's strength.
            // headingDifference ranges from 0 (same heading) to 2 (opposite), so a same-direction
            // hit counts double compared with head-on. Example: strength 1, speedDiff 40, same
            // heading gives 1*2*40*0.1 = 8 damage.
            if (vehicle.speed > myself.speed)
            {
               speedDiff = vehicle.speed - myself.speed;
               headingDifference = (vehicle.transform.forward - transform.forward).magnitude; //to find angle in magnitude
               damagemod = opponentProps.strength * (2f - headingDifference) * speedDiff * 0.1f;
               
               health -= Mathf.RoundToInt(damagemod);

               // Recorded only for ram damage, so the rammer is credited if this vehicle dies
               // before someone else hits it.
               lastShooterId = vehicle.transform.GetInstanceID();
            }
            else
               health -= Mathf.RoundToInt(myself.speed / 15f);
         }
         else if (!collision.gameObject.GetComponent<Rigidbody>()) //Hits wall
         {
            // Any collider without a Rigidbody counts as a wall. Damage is the absolute speed over
            // 20, rounded (speed 60 gives 3), and speeds up to 30 use the slow particle effect.
            health -= Mathf.RoundToInt(Mathf.Abs(myself.speed) / 20f);
            
            if (myself.speed <= 30f)
               Instantiate(wallHitParticlesSlow, collision.contacts[collisionPoint].point, Quaternion.identity);
            else
               Instantiate(wallHitParticlesFast, collision.contacts[collisionPoint].point, Quaternion.identity);
         }
      }

      /// <summary>
      /// Called by Projectile when this vehicle's rocket kills a zombie.
      /// </summary>
      public void AddScore()
      {
         score++;
         CheckScore();
      }

      private void CheckScore()
      {
         // Every tenth point (score 10, 20, ...) sets the rocket count to exactly 10 rather than
         // adding 10.
         if (score % 10 == 0)
         {
            RocketLauncher rocket = transform.GetComponentInChildren<RocketLauncher>();
            if (rocket)
               rocket.RefillAmmo(10);
         }
      }

      /// <summary>
      /// This online variant reads the launcher under the given PhotonView; OnTriggerEnter passes
      /// this vehicle's own view.
      /// </summary>
      private void CheckScore(PhotonView Killer)
      {
         if (score % 10 == 0)
         {
            RocketLauncher rocket = Killer.GetComponentInChildren<RocketLauncher>();
            if (rocket)
               rocket.RefillAmmo(10);
         }
      }

      private void OnTriggerEnter(Collider collider)
      {
         Projectile projectile = collider.GetComponent<Projectile>();
         
         // Running over a zombie scores directly. Game types other than single player and online
         // add nothing.
         if (collider.GetComponent<Zombie>())
         {
            if(GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
            {
               score++;
               CheckScore();
            }
            else if(GameManager.gameType == (int)GlobalName.GameType.Online)
            {
               PhotonView killer = GetComponent<PhotonView>();

               // In multiplayer the score lives on the Photon player: only the owner's copy adds the
               // point, and every copy overwrites the local field from it to stay in step.
               if (killer.isMine)
                  killer.owner.AddScore(1);
               score = killer.owner.GetScore();

               CheckScore(killer);
            }
         }

         else if (projectile && !isDead)
         {
            // Skips projectiles with id 0 and this vehicle's own rockets, matched by the transform
            // instance ID that Projectile.Start records.
            if (projectile.id == 0 || projectile.id == transform.GetInstanceID()) return;
            
            // Health may go below zero here; FixedUpdate clamps it and handles the death on its
            // next step.
            health -= projectile.damage;
            lastShooterId = projectile.id;
         }

         else if (collider.gameObject.name == "Health")
         {
            // Pickups are recognised by GameObject name. Health calls Repair on the root's
            // VehicleDamage and restores the full 100.
            transform.root.GetComponent<VehicleDamage>().Repair();
            health = 100;
         }

         else if (collider.gameObject.name == "Nitro" )
         {
            // Nitro fills to 200 on the player's VehicleNitro, or on an AI's TestAI when there is
            // no VehicleNitro.
            if (transform.root.GetComponent<VehicleNitro>())
               transform.root.GetComponent<VehicleNitro>().total = 200f;
            
            else if (transform.root.GetComponent<TestAI>())
               transform.root.GetComponent<TestAI>().totalNitro = 200f;
         }
      }

      /// <summary>
      /// In single player, allDead means no TestAI vehicle has health above zero. Online it means
      /// no vehicle owned by another client does, and a lone vehicle never wins. A win also needs a
      /// player vehicle (VehicleInput) with at least maxDeaths kills per other vehicle: 3 vehicles
      /// need 10 kills.
      /// </summary>
      private void CheckForEnemies()
      {
         bool allDead = true;

         VehicleController[] vehicles = FindObjectsOfType<VehicleController>();

         if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
         {
            foreach (VehicleController vehicle in vehicles)
            {
               if (vehicle.GetComponent<TestAI>() && vehicle.GetComponent<MyProperties>().health > 0)
               {
                  allDead = false;
                  break;
               }
            }
         }
         else if (GameManager.gameType == (int)GlobalName.GameType.Online)
         {
            if (vehicles.Length == 1) return;
            
            foreach (VehicleController vehicle in vehicles)
            {
               if (!vehicle.GetComponent<PhotonView>().isMine && vehicle.GetComponent<MyProperties>().health > 0)
               {
                  allDead = false;
                  break;
               }
            }
         }

         if (GetComponent<VehicleInput>() && allDead && kills >= (vehicles.Length - 1) * maxDeaths)
            ShowResultScreen(true);
      }

      /// <summary>
      /// Each call schedules a return to the main menu in 5 s, but the material is set only when
      /// the screen is first shown, so the first outcome stays.
      /// </summary>
      private void ShowResultScreen(bool IsWinScreen)
      {
         Invoke("GoToMainMenu", 5f);

         if (!winLose.gameObject.activeSelf)
         {
            Material mat = IsWinScreen ? materials[0] : materials[1];
            winLose.GetComponent<Renderer>().material = mat;
            winLose.gameObject.SetActive(true);
         }
      }

      private void GoToMainMenu()
      {
         // Online, the team is cleared and the connection dropped before MainMenu loads.
         if (GameManager.gameType == (int)GlobalName.GameType.Online)
         {
            //Reset team for next match
            PhotonNetwork.player.SetTeam(PunTeams.Team.none);
            PhotonNetwork.Disconnect(); //does same. just to make sure
         }
         
         SceneManager.LoadScene("MainMenu");
      }

      private void Respawn()
      {
         isDead = false;
         explosion.SetActive(false);
         engineFire.gameObject.SetActive(false);
         health = 100;
         strength = initialStrength;
         flipCounter = 0;
         // Respawns 0.2 units above the scene object named after teamName, upright with identity
         // rotation.
         transform.position = GameObject.Find(teamName).transform.position + Vector3.up * .2f;
         transform.rotation = Quaternion.identity;
         transform.root.GetComponent<VehicleDamage>().Repair();
         
         //Reset rockets
         RocketLauncher rocket = GetComponentInChildren<RocketLauncher>();
         // Rockets are cleared, so ammo comes back only through the refill on every tenth point.
         if (rocket)
            rocket.rocketCount = 0;
         
         // Score and rockets restart from zero after each death, online on the Photon player too.
         score = 0;
         if (GameManager.gameType == (int)GlobalName.GameType.Online && photonView.isMine)
            photonView.owner.SetScore(0);
      }
   }
}
