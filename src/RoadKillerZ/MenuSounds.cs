/*
 * Starts the music source 7 seconds after load. On each physics step it sets the music volume and
 * every AudioSource on the SFX container from the stored 0–10 MusicVolume and SfxVolume, so
 * settings changes are heard at once.
 */
using UnityEngine;


namespace RoadKillerZ
{
    public class MenuSounds : MonoBehaviour
    {
        public Transform musicContainer;
        public Transform sfxContainer;

        AudioSource[] effects;
        AudioSource music;
        // Use this for initialization
        void Start()
        {
            music = musicContainer.GetComponent<AudioSource>();
            effects = sfxContainer.GetComponents<AudioSource>();

            if (music != null)
                music.PlayDelayed(7);
            else
                Debug.LogWarning("Apropriate audiosource not found");
        }

        // Update is called once per frame
        void FixedUpdate()
        {
            if (music != null)
                music.volume = PlayerPrefs.GetInt("MusicVolume") / 10.0f;

            // For example, an SfxVolume of 7 sets each effect to 0.7.
            foreach (AudioSource effect in effects)
            {
                effect.volume = PlayerPrefs.GetInt("SfxVolume") / 10.0f;
            }

        }
    }
}
