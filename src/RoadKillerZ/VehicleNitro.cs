/*
 * Pushes the vehicle's rigidbody forward each physics step while nitro is active and fuel remains
 * in total, uses one unit of total per step and shows the remainder on the HUD's "Nitro" bar.
 * ActivateNitro refuses to start with an empty total, and FixedUpdate turns nitro off by itself
 * when total runs out.
 */
using UnityEngine;

namespace RoadKillerZ
{
    public class VehicleNitro : MonoBehaviour
    {
        public enum Mode
        {
            Acceleration,
            Impulse
        }

        private Rigidbody m_rigidbody;
        private Hud hud;
        public Mode mode;
        /// <summary>
        /// The force or velocity change added each physics step, along local forward.
        /// </summary>
        public float value = 10f;
        /// <summary>
        /// Counted in physics steps: a total of 100 gives 100 boosted steps.
        /// </summary>
        public float total;
        public float maxVelocity = 50;

        public bool isNitroActive = false;

        public GameObject nitroParticles;
        public AudioSource nitroStart;
        public AudioSource nitroFinish;

        
        void OnEnable()
        {
            m_rigidbody = GetComponent<Rigidbody>();
            hud = GetComponentInChildren<Hud>();
            nitroParticles.SetActive(false);
        }

        void FixedUpdate()
        {
            // Impulse adds value as a velocity change every step, not once, while the speed is
            // below maxVelocity; Acceleration ignores mass.
            if (isNitroActive && total > 0)
            {
                if (mode == Mode.Impulse)
                {
                    if (m_rigidbody.velocity.magnitude < maxVelocity)
                        m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange);
                }
                else if (mode == Mode.Acceleration)
                {
                    m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration);
                }
                else
                {
                    // Other modes apply no boost, use no fuel and skip the HUD update.
                    return;
                }

                if (!nitroParticles.activeSelf)
                {
                    nitroParticles.SetActive(true);
                }

                if (nitroStart != null && !nitroStart.isPlaying)
                    nitroStart.Play();
            }

            // At total 1 the boost still applies and total drops to 0, so the next step shuts
            // nitro off.
            if (total <= 0 && isNitroActive)
            {
                DeactivateNitro();
            }
            else if (isNitroActive)
            {
                total--;
            }

            // Runs every step, even while inactive, and the int cast drops any fraction.
            hud.UpdateProgressBar("Nitro", (int)total);
        }

        public void ActivateNitro()
        {
            if (total <= 0) return;
            isNitroActive = true;
        }

        /// <summary>
        /// The finish sound plays on every call, whether or not nitro was running.
        /// </summary>
        public void DeactivateNitro()
        {
            isNitroActive = false;
            nitroParticles.SetActive(false);

            if (nitroStart != null)
                nitroStart.Stop();

            if (nitroFinish != null)
                nitroFinish.Play();
        }
    }
}
