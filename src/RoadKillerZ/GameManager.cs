using UnityEngine;

namespace RoadKillerZ
{
    /// <summary>
    /// Match-wide state: the game type the main menu chose and the match's audio settings, kept in
    /// PlayerPrefs as the 0 to 10 steps the menu uses.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public enum gameTypes
        {
            SINGLE,
            MULTY
        }

        public enum GameType
        {
            singlePlayer,
            multiPlayer
        }

        /// <summary>
        /// 0 single player, 1 online, as MenuGameManager stored it under "GameType".
        /// </summary>
        public static int gameType
        {
            get { return PlayerPrefs.GetInt("GameType"); }
        }

        /// <summary>
        /// Volume 0..1 is stored as a step 0..10, so 0.6 is kept as 6.
        /// </summary>
        public void SetMusicVolume(float Volume)
        {
            PlayerPrefs.SetInt("MusicVolume", Mathf.RoundToInt(Volume * 10f));
        }

        public void SetSfxVolume(float Volume)
        {
            PlayerPrefs.SetInt("SfxVolume", Mathf.RoundToInt(Volume * 10f));
        }

        /// <summary>
        /// Music and sfx volume, each 0..1.
        /// </summary>
        public float[] CurrentAudioSettings()
        {
            return new float[] { PlayerPrefs.GetInt("MusicVolume") / 10f, PlayerPrefs.GetInt("SfxVolume") / 10f };
        }
    }
}
