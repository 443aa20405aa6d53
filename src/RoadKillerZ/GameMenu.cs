using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.VR;

namespace RoadKillerZ
{
    /// <summary>
    /// This class represents all in game menus, including main menu.
    /// </summary>
    public class GameMenu : MonoBehaviour
    {
        /// <summary>
        /// True if settings menu is active, otherwise, false
        /// </summary>
        bool isSettingsMenuActive;

        /// <summary>
        /// Selcted menu item index
        /// </summary>
        int selectedMenuItemIndex;

        /// <summary>
        /// Main menu flag
        /// </summary>
        public bool isMainMenu;

        /// <summary>
        /// We need offset between any text meshes, for obvious reasons
        /// </summary>
        public float mainMenuItemsOffset = -0.9f;
        /// <summary>
        /// Settings rows sit closer together than main rows; each row's y is the template's y plus
        /// index times this offset, so row 2 is 1.2 below the template.
        /// </summary>
        public float settingsMenuItemsOffset = -0.6f;
        /// <summary>
        /// Templates are kept in the scene as patterns and are cloned per row; the clones are
        /// switched active, so the templates can stay inactive.
        /// </summary>
        public TextMesh mainMenuTemplate;
        public TextMesh settingsMenuTemplate;
        public TextMesh valueTemplate;

        /// <summary>
        /// We need some color indication of current selection, here it is
        /// </summary>
        public Color defaultColor = new Vector4(.5f, .5f, .5f, 1);
        /// <summary>
        /// Applied to the chosen row and to all of its child text meshes, so the value text beside
        /// a settings row takes the same color.
        /// </summary>
        public Color selectedColor = new Vector4(0, .156f, .41f, 1);

        /// <summary>
        /// Well, we need some keys clicking sound, don't we?
        /// </summary>
        public AudioSource keyTone;

        /// <summary>
        /// Unfortunatelly, we don't know the count of items in menu,
        /// so we'll use list.
        /// </summary>
        public string[] mainMenuItems;
        /// <summary>
        /// Row text doubles as the key for ChangeValue, so settings entries must read exactly
        /// "Resolution", "Fullscreen", "Graphics Quality", "Input Method", "Music Volume" or "SFX
        /// Volume" to be adjustable.
        /// </summary>
        public string[] settingsMenuItems;

        /// <summary>
        /// This array defines what values settings menu items will represent
        /// </summary>
        public int[] necesseryValues; 

        /// <summary>
        /// Obviously, we need MenuGamemanager to perform menu commands.
        /// </summary>
        MenuGameManager mgm;

        // Use this for initialization
        void Start()
        {
            // Only the main menu builds its rows at start; a pause menu stays empty until Cancel
            // fills it.
            if (isMainMenu)
            {
                ActivateMainMenu();
            }

            // Start runs ActivateMainMenu before mgm is set, which works only because building
            // main rows never touches mgm.
            mgm = FindObjectOfType<MenuGameManager>();
        }
        private void Update()
        {
            // A pause menu follows the "MenuPlaceholder" object every frame; that object must
            // exist in the scene or Find returns null and this throws.
            if (!isMainMenu)
            {
                GameObject p = GameObject.Find("MenuPlaceholder");
                transform.position = p.transform.position;
                transform.rotation = p.transform.rotation;
            }
        }

        /// <summary>
        /// This method is for highlighting and selecting buttons
        /// </summary>
        /// <param name="Menu">Menu is either main of settings menu</param>
        /// <param name="IsNext">If true - next, else - previous</param>
        #region INPUT_BUTTONS

        public void GoUp()
        {
            if (isSettingsMenuActive)
            {
                SelectMenuItem(settingsMenuItems, false);
            }
            else
            {
                SelectMenuItem(mainMenuItems, false);
            }
        }
        public void GoDown()
        {
            if (isSettingsMenuActive)
            {
                SelectMenuItem(settingsMenuItems, true);
            }
            else
            {
                SelectMenuItem(mainMenuItems, true);
            }
        }
        public void GoLeft()
        {
            if (isSettingsMenuActive)
            {
                // selectedMenuItemIndex always points into the active menu's items here, since
                // ShowSettings and ItemIndex keep it in range.
                ChangeValue(settingsMenuItems[selectedMenuItemIndex], false);
            }
        }
        public void GoRight()
        {
            if (isSettingsMenuActive)
            {
                ChangeValue(settingsMenuItems[selectedMenuItemIndex], true);
            }
        }
        public void Select()
        {
            // With no rows shown (pause menu closed) selecting does nothing, so menu commands
            // cannot fire while hidden.
            TextMesh[] thisMenuMeshes = GetComponentsInChildren<TextMesh>();

            if (thisMenuMeshes.Length > 0)
            {
                SelectMenuItem(selectedMenuItemIndex);
            }
        }
        public void Cancel()
        {

            if (isSettingsMenuActive)
            {
                HideMenu(false);
            }
            else if (!isMainMenu && !isSettingsMenuActive)
            {
                // Cancel on a pause menu toggles it: rows present means it is open, so resume;
                // none means open it.
                TextMesh[] thisMenuMeshes = GetComponentsInChildren<TextMesh>();

                if (thisMenuMeshes.Length > 0)
                {
                    ResumeGame();
                }
                else
                {
                    // Singleplayer pauses time and mutes the listener, as ResumeGame undoes.
                    if (GameManager.gameType == (int)GameManager.gameTypes.SINGLE)
                    {
                        Time.timeScale = 0;
                        AudioListener.volume = 0;
                    }
                    ActivateMainMenu();
                }
            }
        }
        #endregion

        #region MENU_CALL_METHODS
        private void ActivateMainMenu()
        {
            if (mainMenuTemplate == null)
            {
                Debug.LogError("Text mesh template not found");
                return;
            }

            // Rows are built top down by index, which ties row order to array order and so to the
            // switch cases in SelectMenuItem(int).
            for (int i = 0; i < mainMenuItems.Length; i++)
            {
                Vector3 menuItemPosition = new Vector3(mainMenuTemplate.transform.position.x, mainMenuTemplate.transform.position.y + i * mainMenuItemsOffset, transform.position.z);

                TextMesh newMenuItem = Instantiate(mainMenuTemplate, menuItemPosition, transform.rotation, transform);
                newMenuItem.gameObject.SetActive(true);
                newMenuItem.name = mainMenuItems[i];
                newMenuItem.text = newMenuItem.name;

                // Long labels of 15 or more characters get a fixed font size of 100 to fit the
                // row.
                if (newMenuItem.text.Length >= 15)
                {
                    newMenuItem.fontSize = 100;
                }
            }

            HighLightMenuItem(mainMenuItems, selectedMenuItemIndex, false);
        }
        /// <summary>
        /// Old rows are only hidden here, not destroyed; HighLightMenuItem matches rows by text, so
        /// main and settings labels must differ or a hidden main row gets colored too.
        /// </summary>
        void ShowSettings(int MenuIndex)
        {
            foreach (TextMesh mesh in GetComponentsInChildren<TextMesh>())
            {
                mesh.GetComponent<MeshRenderer>().enabled = false;
            }

            for (int i = 0; i < settingsMenuItems.Length; i++)
            {
                Vector3 menuItemPosition = new Vector3(settingsMenuTemplate.transform.position.x, settingsMenuTemplate.transform.position.y + i * settingsMenuItemsOffset, settingsMenuTemplate.transform.position.z);

                TextMesh newMenuItem = Instantiate(settingsMenuTemplate, menuItemPosition, settingsMenuTemplate.transform.rotation, transform);
                newMenuItem.gameObject.SetActive(true);
                newMenuItem.name = settingsMenuItems[i];
                newMenuItem.text = newMenuItem.name;

                //generating menu items corresponding to current settings value
                //here is the predicate, menu items and necessery values must contain equal consequent items
                if (i < necesseryValues.Length)
                {
                    GenerateValueTextMesh(necesseryValues[i], newMenuItem);
                }
            }

            // MenuIndex lets ChangeValue rebuild the page while keeping the cursor on the row just
            // changed.
            selectedMenuItemIndex = MenuIndex;
            HighLightMenuItem(settingsMenuItems, selectedMenuItemIndex, true);

            isSettingsMenuActive = true;
        }
        private void GenerateValueTextMesh(int Index, TextMesh MenuItem)
        {
            Vector3 valuePos = new Vector3(valueTemplate.transform.position.x, MenuItem.transform.position.y, valueTemplate.transform.position.z);

            TextMesh newMesh = Instantiate(valueTemplate, valuePos, settingsMenuTemplate.transform.rotation, transform);
            newMesh.gameObject.SetActive(true);
            // StringSettings is rebuilt for every row, reading PlayerPrefs again each time.
            newMesh.name = mgm.StringSettings()[Index];
            newMesh.text = newMesh.name;

            //this is for correct selection indication
            newMesh.transform.parent = MenuItem.transform;
        }

        /// <summary>
        /// Destroy takes effect at frame end, so meshes removed here are still returned by
        /// GetComponentsInChildren in the same frame.
        /// </summary>
        void HideMenu(bool IsMainMenu)
        {
            foreach (TextMesh mesh in GetComponentsInChildren<TextMesh>())
            {
                Destroy(mesh.gameObject);
            }

            if (IsMainMenu)
            {
                selectedMenuItemIndex = 0;
            }
            else
            {
                // Leaving settings puts the cursor back on the settings row: row 2 in the main menu,
                // row 1 in a pause menu.
                selectedMenuItemIndex = isMainMenu ? 2 : 1;
                isSettingsMenuActive = false;
                // Same-frame rebuild: the old settings rows are still alive, so HighLightMenuItem
                // may see both sets until Destroy completes.
                ActivateMainMenu();
            }
        }

        /// <summary>
        /// Finds selcted in a given direction menu item
        /// </summary>
        /// <param name="MenuItemIndex"></param>
        void SelectMenuItem(int MenuItemIndex)
        {
            // Cases are row positions, so they act differently per menu: in the main menu 0 starts
            // singleplayer, 1 multiplayer, 2 opens settings, 3 quits; in a pause menu 0 resumes, 1
            // opens settings, 2 resumes and loads scene 0; in settings 2 and 6 go back.
            switch (MenuItemIndex)
            {
                case 0:
                    if (isMainMenu)
                    {
                        if (!isSettingsMenuActive)
                        {
                            mgm.SetSingleplayer();
                        }
                    }
                    else if (!isSettingsMenuActive)
                    {
                        ResumeGame();
                    }
                    break;
                case 1:
                    if (!isMainMenu && !isSettingsMenuActive)
                    {
                        ShowSettings(0);
                    }
                    else if (isMainMenu && !isSettingsMenuActive)
                    {
                        mgm.SetMultiplayer();
                    }
                    break;
                case 2:
                    if (isMainMenu)
                    {
                        if (!isSettingsMenuActive)
                        {
                            ShowSettings(0);
                        }
                    }
                    else if (!isMainMenu && isSettingsMenuActive)
                    {
                        HideMenu(false);
                    }
                    else
                    {
                        ResumeGame();
                        // Resume comes first so time scale is reset before the scene changes.
                        mgm.LoadScene(0);
                    }
                    break;
                case 3:
                    if (!isSettingsMenuActive)
                    {
                        mgm.QuitGame();
                    }
                    break;
                case 6:
                    if (isSettingsMenuActive)
                    {
                        HideMenu(false);
                    }
                    break;
                default:
                    break;
            }

        }
        void SelectMenuItem(string[] Menu, bool IsNext)
        {
            selectedMenuItemIndex = ItemIndex(IsNext, Menu, selectedMenuItemIndex);
            HighLightMenuItem(Menu, selectedMenuItemIndex, true);
        }

        /// <summary>
        /// This method allows to cycle through current settings
        /// </summary>
        /// <param name="MenuText"></param>
        /// <param name="IsNext"></param>
        void ChangeValue(string MenuText, bool IsNext)
        {
            if (MenuText == "Resolution")
            {
                ChangeScreenResolution(IsNext);
            }
            else if (MenuText == "Fullscreen")
            {
                ChangeFullScreen();
            }
            else if (MenuText == "Graphics Quality")
            {
                ChangeGraphicsLevel(IsNext);
            }
            else if (MenuText == "Input Method")
            {
                ChangeInputMethod(IsNext);
            }
            else if (MenuText == "Music Volume")
            {
                ChangeMusicVolume(IsNext);
            }
            else if (MenuText == "SFX Volume")
            {
                ChangeSfxVolume(IsNext);
            }

            // HideMenu(false) sets the cursor to 2 for the main menu, so the index is saved and
            // put back before the settings page is redrawn.
            int lastSelIndex = selectedMenuItemIndex;

            // The whole settings page is destroyed and rebuilt so value texts show the new
            // PlayerPrefs values.
            HideMenu(false);

            selectedMenuItemIndex = lastSelIndex;

            ShowSettings(selectedMenuItemIndex);
        }

        /// <summary>
        /// Lets highlight the selected menu item
        /// </summary>
        /// <param name="Menu"></param>
        /// <param name="SelectedItemIndex"></param>
        void HighLightMenuItem(string[] Menu, int SelectedItemIndex, bool PlaySound)
        {
            //Find all menu items
            TextMesh[] menuItems = GetComponentsInChildren<TextMesh>();

            //Filter: we must pick just the itmes that are directily attached to menu gameobject
            List<TextMesh> menuText = new List<TextMesh>();
            for (int i = 0; i < menuItems.Length; i++)
            {
                if (menuItems[i].transform.parent == transform)
                {
                    menuText.Add(menuItems[i]);
                }
            }

            // Only direct children count as rows; an index past them leaves colors unchanged and
            // plays no sound.
            if (SelectedItemIndex <= menuText.Count - 1)
            {
                for (int i = 0; i < menuText.Count; i++)
                {
                    // Rows are matched by text, not position, so duplicate labels would all be
                    // highlighted.
                    if (menuText[i].text == Menu[SelectedItemIndex])
                    {
                        foreach (TextMesh child in menuText[i].GetComponentsInChildren<TextMesh>())
                        {
                            child.color = selectedColor;
                        }
                        
                    }
                    else
                    {
                        foreach (TextMesh child in menuText[i].GetComponentsInChildren<TextMesh>())
                        {
                            child.color = defaultColor;
                        }
                    }
                }
            }
            else
            {
                return;
            }


            if (keyTone != null && PlaySound)
            {
                keyTone.Play();
            }
        }

        /// <summary>
        /// Yes, i know, i don't like inlines,
        /// but this one is used as predicate.
        /// Just to hide it somwhere and forget about it.
        /// </summary>
        /// <param name="IsNext"></param>
        /// <param name="Menu"></param>
        /// <param name="SelectedItemIndex"></param>
        /// <returns></returns>
        int ItemIndex(bool IsNext, string[] Menu, int SelectedItemIndex)
        {
            // Wraps around at both ends: for a 4-item menu, next from 3 gives 0 and previous from
            // 0 gives 3.
            if (IsNext)
            {
                if (SelectedItemIndex == Menu.Length - 1)
                {
                    return 0;
                }
                else
                {
                    return SelectedItemIndex + 1;
                }
            }
            else
            {
                if (SelectedItemIndex == 0)
                {
                    return Menu.Length - 1;
                }
                else
                {
                    return SelectedItemIndex - 1;
                }
            }
        } 

        /// <summary>
        /// Selected item is "Resume"
        /// </summary>
        void ResumeGame()
        {
            // Only singleplayer pauses time, so only it needs time scale and the global listener
            // volume put back; SfxVolume 7 gives volume 0.7.
            if (GameManager.gameType == (int)GameManager.gameTypes.SINGLE)
            {
                //if we are not in main menu
                Time.timeScale = 1; 
                AudioListener.volume = PlayerPrefs.GetInt("SfxVolume") / 10.0f;
            }
            HideMenu(true);
        }
        #endregion

        #region SETTINGS_METHODS
        /// <summary>
        /// This method chenges screen resolution
        /// </summary>
        /// <param name="IsNext"></param>
        void ChangeScreenResolution(bool IsNext)
        {
            // CurrentSettings order is resolution, fullscreen, quality, input, music, SFX; indexes
            // 0 to 5 below depend on it.
            int resIndex = mgm.CurrentSettings[0];
            int max = mgm.resolutions.Length - 1;

            // Stops at the ends instead of wrapping, unlike row navigation.
            if (IsNext && resIndex < max)
            {
                mgm.SetResolution(++resIndex);
            }
            else if (!IsNext && resIndex > 0)
            {
                mgm.SetResolution(--resIndex);
            }
            
        }
        /// <summary>
        /// Changes fullscreen
        /// </summary>
        void ChangeFullScreen()
        {
            int fullscreenIndex = mgm.CurrentSettings[1];
            if (fullscreenIndex == 1)
            {
                mgm.SetFullScreen(0);
            }
            else
            {
                mgm.SetFullScreen(1);
            }
        }
        /// <summary>
        /// This method changes graphics level
        /// </summary>
        /// <param name="IsNext"></param>
        void ChangeGraphicsLevel(bool Increase)
        {
            int qualityIndex = mgm.CurrentSettings[2];
            int max = QualitySettings.names.Length - 1;

            if (Increase && qualityIndex < max )
            {
                mgm.SetGraphicsQuality(++qualityIndex);
            }
            else if (!Increase && qualityIndex > 0)
            {
                mgm.SetGraphicsQuality(--qualityIndex);
            }
        }
        /// <summary>
        /// This method changes input source like gamepad or vr controllers. Only two devices are allowed now, 
        /// so the method has boolean - logical operator.
        /// </summary>
        /// <param name="IsNext"></param>
        void ChangeInputMethod(bool IsNext)
        {
            //(0 - keyboard, 1 - mouse, 2 - vive controllers, 3 - gamepad) in playerprefs

            int inputIndex = 0;
            int max;

            inputIndex = mgm.CurrentSettings[3];
            max = mgm.inputMethods.Length - 1;

            if (IsNext && inputIndex < max)
            {
                mgm.SetInputMethod(++inputIndex);
            }
            else if (!IsNext && inputIndex > 0)
            {
                mgm.SetInputMethod(--inputIndex);
            }

            // inputIndex already holds the new value here; hints change only in VR, with 3 meaning
            // gamepad and lower values Vive.
            if(inputIndex == 3 && VRSettings.enabled)
            {
                // A NavigationHints object must exist in the scene in VR or this throws.
                FindObjectOfType<NavigationHints>().EnableXboxHints();
            }
            else if (inputIndex < 3 && VRSettings.enabled)
            {
                FindObjectOfType<NavigationHints>().EnableViveHints();
            }
        }
        /// <summary>
        /// Music volume, hmmmm
        /// </summary>
        /// <param name="Increase"></param>
        void ChangeMusicVolume(bool Increase)
        {
            int currentVol = mgm.CurrentSettings[4];

            //10 is max
            if (Increase && currentVol < 10)
            {
                mgm.SetMusicVolume(++currentVol);
            }
                
            //0 is min
            else if (!Increase && currentVol > 0)
            {
                mgm.SetMusicVolume(--currentVol);
            }
            
        }
        /// <summary>
        /// Effects volume, hmmmmm
        /// </summary>
        /// <param name="Increase"></param>
        void ChangeSfxVolume(bool Increase)
        {
            int currentVol = mgm.CurrentSettings[5];

            //10 is max
            if (Increase && currentVol < 10)
            {
                mgm.SetSfxVolume(++currentVol);
            }
                
            //0 is min
            else if (!Increase && currentVol > 0)
            {
                mgm.SetSfxVolume(--currentVol);
            }
            
        }
        #endregion
    }
}
