/*
 * Sets this object's AudioSource volume once at start from the stored 0–10 SfxVolume, scaled to
 * 0–1.
 */
using UnityEngine;


namespace RoadKillerZ
{
    public class GarageSpound : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("SfxVolume") / 10.0f;
        }
    }
}
