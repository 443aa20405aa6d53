/*
 * Holds the menu settings and the scene and quit commands the menu calls. Six settings (resolution
 * index, full screen flag, quality level, input method, music volume and SFX volume) live in
 * PlayerPrefs. CurrentSettings reads them into a fixed-order array, and StringSettings turns that
 * array into display text in the same order. On enable it picks the flat or VR camera, builds
 * Resolution entries, writes defaults on first run and applies the stored settings. The
 * resolution, full screen and quality setters also change the engine at once, while the volume
 * setters only store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VR;



namespace RoadKillerZ
{
    public class MenuGameManager : MonoBehaviour
    {
        public GameObject camera;
        public GameObject vrCamera;

        /// <summary>
        /// Screen resolution as a Vector2
        /// </summary>
        public Vector2[] resolutions;

        /// <summary>
        /// Screen resolution as a Resolution
        /// </summary>
        Resolution[] screenResolutions;

        /// <summary>
        /// It's just full screen yes/ no
        /// </summary>
        public string[] fullScreens;

        /// <summary>
        /// Just keyboard/ vive controllers
        /// </summary>
        public string[] inputMethods;

        /// <summary>
        /// Array of Vector2 rescues us from xml serializing, instead using playerprefs
        /// </summary>

        void OnEnable()
        {
            // Without a flat camera the rest of setup is skipped, which leaves screenResolutions
            // null and the stored settings unapplied; StringSettings checks for that null.
            if (camera == null)
            {
                return;
            }

            if (VRSettings.enabled)
            {
                camera.SetActive(false);
            }
            else
            {
                vrCamera.SetActive(false);
            }

            // Rebuilt on each enable. Each Vector2 is truncated to an integer width and height
            // with a 60 refresh rate, and SetResolution passes only the width and height on.
            screenResolutions = new Resolution[resolutions.Length];

            for (int i = 0; i < resolutions.Length; i++)
            {
                screenResolutions[i].width = (int)resolutions[i].x;
                screenResolutions[i].height = (int)resolutions[i].y;
                screenResolutions[i].refreshRate = 60;
            }



            // PlayerPrefs.GetInt returns 0 for a missing key, so this flag reads 0 until Defaults
            // stores 1.
            bool firstRun = PlayerPrefs.GetInt("IsFirstRun") == 0;

            if (firstRun)
            {
                Defaults();
            }

            ApplyCurrentSettings();

        }

        void Start()
        {
            if (VRSettings.enabled && vrCamera != null)
            {
                FindObjectOfType<ResetVRCamera>().ResetCamera(0);
            }
        }




        public void SetMultiplayer() { PlayerPrefs.SetInt("GameType", (int)GameManager.gameTypes.MULTY); SceneManager.LoadScene("CarSelection"); }
        public void SetSingleplayer() { PlayerPrefs.SetInt("GameType", (int)GameManager.gameTypes.SINGLE); SceneManager.LoadScene("CarSelection"); }
        public void LoadScene(int SceneIndex) { SceneManager.LoadScene(SceneIndex); }

        public void SetInputMethod(int MethodIndex)
        {
            if (MethodIndex < inputMethods.Length)
            {
                PlayerPrefs.SetInt("InputMethod", MethodIndex);
            }
        }

        public void SetResolution(int ResolutionIndex)
        {
            if (ResolutionIndex < screenResolutions.Length)
            {
                Screen.SetResolution(screenResolutions[ResolutionIndex].width, screenResolutions[ResolutionIndex].height, Screen.fullScreen);
                PlayerPrefs.SetInt("Resolution", ResolutionIndex);
            }


        }
        public void SetFullScreen(int FullScreenIndex)
        {
            // Any index other than 1 means windowed. For example, 0 reapplies the current size
            // without full screen.
            Screen.SetResolution(Screen.width, Screen.height, FullScreenIndex == 1);
            PlayerPrefs.SetInt("FullScreen", FullScreenIndex);
        }
        public void SetGraphicsQuality(int QualityIndex)
        {
            if (QualityIndex < QualitySettings.names.Length)
            {
                QualitySettings.SetQualityLevel(QualityIndex, true);
                PlayerPrefs.SetInt("Graphics", QualityIndex);
            }
        }
        /// <summary>
        /// Only stored. MenuSounds and GarageSpound read MusicVolume and SfxVolume as 0–10 and
        /// divide by 10.
        /// </summary>
        public void SetMusicVolume(int ValueIndex)
        {
            PlayerPrefs.SetInt("MusicVolume", ValueIndex);
        }
        public void SetSfxVolume(int ValueIndex)
        {
            PlayerPrefs.SetInt("SfxVolume", ValueIndex);
        }

        /// <summary>
        /// After this, CurrentSettings returns {0, 0, 5, 1, 6, 7}. IsFirstRun is written too, so
        /// OnEnable skips this on later runs.
        /// </summary>
        void Defaults()
        {
            PlayerPrefs.SetInt("Resolution", 0);
            PlayerPrefs.SetInt("FullScreen", 0);
            PlayerPrefs.SetInt("Graphics", 5);
            PlayerPrefs.SetInt("InputMethod", 1);
            PlayerPrefs.SetInt("MusicVolume", 6);
            PlayerPrefs.SetInt("SfxVolume", 7);
            PlayerPrefs.SetInt("IsFirstRun", 1);
        }

        /// <summary>
        /// The order is 0 resolution, 1 full screen, 2 quality, 3 input method, 4 music volume and
        /// 5 SFX volume, and GameMenu and StringSettings index by it. Values are read fresh on each
        /// access.
        /// </summary>
        public int[] CurrentSettings
        {
            get
            {
                int resIndex = PlayerPrefs.GetInt("Resolution");
                int fsIndex = PlayerPrefs.GetInt("FullScreen");
                int grIndex = PlayerPrefs.GetInt("Graphics");
                int imIndex = PlayerPrefs.GetInt("InputMethod");
                int mvIndex = PlayerPrefs.GetInt("MusicVolume");
                int svIndex = PlayerPrefs.GetInt("SfxVolume");

                return new int[] { resIndex, fsIndex, grIndex, imIndex, mvIndex, svIndex };
            }
        }
        public string[] StringSettings()
        {
            int[] indexes = CurrentSettings;

            // Resolution text is empty when setup was skipped, and the full screen and input texts
            // are empty when those arrays are empty. Volumes are shown as raw 0–10 numbers.
            string currentScreenRes = screenResolutions == null ? string.Empty : screenResolutions[indexes[0]].ToString();
            string currentFullScreen = fullScreens.Length == 0 ? string.Empty : fullScreens[indexes[1]];
            string currentQuality = QualitySettings.names[indexes[2]];
            string currentMethod = inputMethods.Length == 0 ? string.Empty : inputMethods[indexes[3]];
            string currentMusVol = indexes[4].ToString();
            string currentSfxVol = indexes[5].ToString();

            return new string[] { currentScreenRes, currentFullScreen, currentQuality, currentMethod, currentMusVol, currentSfxVol };
        }

        void ApplyCurrentSettings()
        {
            // Every setter is rerun with its stored value, so the settings reach the engine.
            // SetResolution keeps the current full screen mode, and SetFullScreen then applies the
            // stored flag at the current size.
            int[] indexesDefaults = CurrentSettings;

            SetResolution(indexesDefaults[0]);
            SetFullScreen(indexesDefaults[1]);
            SetGraphicsQuality(indexesDefaults[2]);
            SetInputMethod(indexesDefaults[3]);
            SetMusicVolume(indexesDefaults[4]);
            SetSfxVolume(indexesDefaults[5]);

        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
