/*
 * Runs the pause menu and its audio-settings submenu from input axes and, when VehicleInput has
 * one, the VR controller. Update reads Cancel to pause or resume, Submit to activate the
 * highlighted item, Vertical to move the highlight and Horizontal to step a volume. Each of these
 * has a latch flag so one push acts once until the axis returns to rest. The first entry of
 * menuItemsToHighlight names the current item; HighlightMenuItem brightens it and dims
 * menuItemsToDim through emission colour. Volume levels are indices into volumes, turned into 0.1
 * steps and sent to GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Valve.VR;

namespace RoadKillerZ
{
	public class InGameMenu : MonoBehaviour
	{
		public Transform mainMenu;
		public Transform settingsMenu;
		/// <summary>
		/// Indices used by the code: 0 resume, 1 open settings, 2–3 the music row, 4–5 the sfx row,
		/// 6 close settings, 7 main menu. Items 3 and 5 show the volume materials.
		/// </summary>
		public Transform[] menuItems;
		public Material[] volumes;

		private bool isPausing = false;
		private bool isSelecting = false;
		private bool isChanging = false;
		private bool isHidingMenu = false;
		private int selectedMusicVolumeIndex;
		private int selectedSfxVolumeIndex;
		private float[] currentSettings;
		private int[] menuItemsToHighlight;
		private int[] menuItemsToDim;
		private GameManager manager;
		private VehicleInput vInput;

		// Use this for initialization
		private void Start()
		{
			menuItemsToHighlight = new int[]{ 0 };
			// The -1 tells HighlightMenuItem there is nothing to dim yet.
			menuItemsToDim = new int[]{ -1 };
			currentSettings = new float[2];
			manager = FindObjectOfType<GameManager> ();
			vInput = GetComponentInParent<VehicleInput> ();

			GetCurrentSettings ();
		}

		// Update is called once per frame
		private void Update()
		{
			// With the settings submenu open, Cancel neither pauses nor resumes. isPausing stops a
			// held press from toggling on every frame.
			if (Input.GetAxisRaw("Cancel") > 0.5f || (vInput.controllerOne != null && vInput.controllerOne.GetPress(EVRButtonId.k_EButton_ApplicationMenu)))  {
				if (isPausing)
					return;
				else if (!mainMenu.gameObject.activeSelf)
					Pause ();
				else if (!settingsMenu.gameObject.activeSelf)
					Resume ();
				
				isPausing = true;
			} else if (Input.GetAxisRaw("Cancel") == 0f) {
				isPausing = false;
				if (!mainMenu.gameObject.activeSelf)
					return;
			}
				
			if (Input.GetAxisRaw ("Submit") > 0.5f || (vInput.controllerOne != null && vInput.controllerOne.GetAxis (EVRButtonId.k_EButton_Axis1).x > 0.7f)) {
				// HideSettingsMenu sets isHidingMenu and moves the highlight to item 1. Without
				// this check, the same held Submit would reopen settings on the next frame, until
				// Submit reads 0.
				if (isHidingMenu || !mainMenu.gameObject.activeSelf) {
					return;
				} else {
					SelectMenuItem ();
				}
			} else if (Input.GetAxisRaw ("Submit") == 0f) {
				if (!mainMenu.gameObject.activeSelf)
					return;
				isHidingMenu = false;
			}

			if (!mainMenu.gameObject.activeSelf)
				return;
			
			//menu item selection and unselection
			if (Input.GetAxisRaw ("Vertical") < -0.7f) {
				if (isSelecting)
					return;
				
				if (menuItemsToHighlight [0] == 0) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] += 1;
				} else if (menuItemsToHighlight [0] == 1) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] += 6;
				} else if (menuItemsToHighlight [0] == 7) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] -= 7;
				} else if (menuItemsToHighlight [0] == 2) {
					// Leaving the two-item music row needs both items dimmed, so the dim array
					// grows to two.
					menuItemsToDim = new int[2];
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToDim [1] = menuItemsToHighlight [1];
					menuItemsToHighlight [0] += 2;
					menuItemsToHighlight [1] += 2;
				} else if (menuItemsToHighlight [0] == 4) {
					
					if (menuItemsToDim.Length < 2) {
						menuItemsToDim = new int[2];
					}
					
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToDim [1] = menuItemsToHighlight [1];
					// Back is a single item, so the highlight array shrinks to one.
					menuItemsToHighlight = new int[]{ 6 };
				}

				HighlightMenuItem (menuItemsToHighlight, menuItemsToDim);
				isSelecting = true;
			} else if (Input.GetAxisRaw ("Vertical") > 0.7f) {
				if (isSelecting)
					return;
				
				if (menuItemsToHighlight [0] == 0) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] += 7;
				} else if (menuItemsToHighlight [0] == 1) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] -= 1;
				} else if (menuItemsToHighlight [0] == 7) {
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight [0] -= 6;
				} else if (menuItemsToHighlight [0] == 4) {
					
					if (menuItemsToDim.Length < 2) {
						menuItemsToDim = new int[2];
					}
					
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToDim [1] = menuItemsToHighlight [1];
					menuItemsToHighlight [0] -= 2;
					menuItemsToHighlight [1] -= 2;
				} else if (menuItemsToHighlight [0] == 6) {
					// Only Back (6) was lit, so the dim array is reset to one entry.
					menuItemsToDim = new int[1];
					menuItemsToDim [0] = menuItemsToHighlight [0];
					menuItemsToHighlight = new int[]{ 4, 5 };
				}

				HighlightMenuItem (menuItemsToHighlight, menuItemsToDim);
				isSelecting = true;
			} else {
				isSelecting = false;
			}

			//adjusting volume settings
			if (Input.GetAxisRaw ("Horizontal") > 0.7f) {
				if (isChanging)
					return;

				// Volume changes only when the music (2) or sfx (4) row is highlighted, and stay
				// within the volumes array. The swapped-in material gets the highlight emission
				// again so the bar stays lit.
				if (menuItemsToHighlight [0] == 2) {
					if (selectedMusicVolumeIndex < volumes.Length - 1) {
						selectedMusicVolumeIndex += 1;
						menuItems [3].GetComponent<Renderer> ().material = volumes [selectedMusicVolumeIndex];
						menuItems [3].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 1.2f);
						ChangeMusicVolume ();
					}
				} else if (menuItemsToHighlight [0] == 4) {
					if (selectedSfxVolumeIndex < volumes.Length - 1) {
						selectedSfxVolumeIndex += 1;
						menuItems [5].GetComponent<Renderer> ().material = volumes [selectedSfxVolumeIndex];
						menuItems [5].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 1.2f);
						ChangeSfxVolume ();
					}
				}

				isChanging = true;
			} else if (Input.GetAxisRaw ("Horizontal") < -0.7f) {
				if (isChanging)
					return;
				
				if (menuItemsToHighlight [0] == 2) {
					if (selectedMusicVolumeIndex > 0) {
						selectedMusicVolumeIndex -= 1;
						menuItems [3].GetComponent<Renderer> ().material = volumes [selectedMusicVolumeIndex];
						menuItems [3].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 1.2f);
						ChangeMusicVolume ();
					}
				} else if (menuItemsToHighlight [0] == 4) {
					if (selectedSfxVolumeIndex > 0) {
						selectedSfxVolumeIndex -= 1;
						menuItems [5].GetComponent<Renderer> ().material = volumes [selectedSfxVolumeIndex];
						menuItems [5].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 1.2f);
						ChangeSfxVolume ();
					}
				}

				isChanging = true;
			} else {
				isChanging = false;
			}
		}

		private void ChangeMusicVolume()
		{
			// Index i maps to 0.1 × (i + 1); index 4 gives 0.5.
			float change = 0.1f * (selectedMusicVolumeIndex + 1);
			manager.SetMusicVolume (change);
		}

		private void ChangeSfxVolume()
		{
			float change = 0.1f * (selectedSfxVolumeIndex + 1);
			manager.SetSfxVolume (change);
		}

		/// <summary>
		/// Dimming runs only when the first dim entry is non-negative, which skips the -1 sentinel.
		/// </summary>
		private void HighlightMenuItem(int[] HighlightIndexes, int[] DimIndexes)
		{
			foreach(int i in HighlightIndexes){
				menuItems [i].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 1.2f);
			}

			if (DimIndexes.Length > 0 && DimIndexes[0] >= 0) {
				foreach(int i in DimIndexes){
					menuItems [i].GetComponent<Renderer> ().material.SetColor ("_EmissionColor", Color.white * 0.5f);
				}
			}
		}

		private void SelectMenuItem()
		{
			switch (menuItemsToHighlight [0]) {
			//resume
			case 0: {
					Resume ();
					break;
				}
			//show settings menu
			case 1: {
					ShowSettingsMenu ();
					break;
				}

			//hide settings menu
			case 6: {
					HideSettingsMenu ();
					break;
				}

			//go to main menu
			case 7: {
					GoToMainMenu ();
					break;
				}

			default:
				break;
			}

		}

		private void ShowSettingsMenu()
		{
			settingsMenu.gameObject.SetActive (true);

			// Dims item 1 and lights the music row (2 and 3) as the submenu opens.
			menuItemsToDim [0] = menuItemsToHighlight [0];
			menuItemsToHighlight = new int[]{ 2, 3 };
			HighlightMenuItem (menuItemsToHighlight, menuItemsToDim);
		}

		private void HideSettingsMenu()
		{
			settingsMenu.gameObject.SetActive (false);
			menuItemsToHighlight = new int[]{ 1 };
			menuItemsToDim = new int[]{ 6 };
			HighlightMenuItem (menuItemsToHighlight, menuItemsToDim);
			// After Back has been dimmed, the dim array is reset to one entry so the next
			// main-menu move has a slot to overwrite.
			menuItemsToDim = new int[]{ 0 };
			// Rereads the stored levels so the bars and indices match GameManager.
			GetCurrentSettings ();
			isHidingMenu = true;
		}

		private void GoToMainMenu()
		{
			// In multiplayer, the team is cleared and Photon disconnected before leaving the
			// scene.
			if (GameManager.gameType == (int)GameManager.GameType.multiPlayer) {
				PhotonNetwork.player.SetTeam (PunTeams.Team.none);
				PhotonNetwork.Disconnect ();
			}
			// Resume restores Time.timeScale, which is global, so the main menu does not load
			// frozen.
			Resume ();
			SceneManager.LoadScene ("MainMenu");
		}


		private void GetCurrentSettings()
		{
			// Settings are scaled by 10 to build a material name: 0.5 becomes 5, which looks up
			// "vol5".
			float[] allSettings = FindObjectOfType<GameManager> ().CurrentAudioSettings ();
			currentSettings [0] = (allSettings [0] * 10f);
			currentSettings [1] = (allSettings [1] * 10f);
			selectedMusicVolumeIndex = ArrayIndex (volumes, "vol" + currentSettings [0].ToString ());
			menuItems [3].GetComponent<Renderer> ().material = volumes [selectedMusicVolumeIndex];
			selectedSfxVolumeIndex = ArrayIndex (volumes, "vol" + currentSettings [1].ToString ());
			menuItems [5].GetComponent<Renderer> ().material = volumes [selectedSfxVolumeIndex];
		}

		/// <summary>
		/// Returns the first material whose name matches, or 0 when none does.
		/// </summary>
		private int ArrayIndex(Material[] Materials, string Setting)
		{
			for(int i = 0; i < Materials.Length; i++) {
				if (Materials [i].name == Setting) {
					return i;
				}
			}

			return 0;

		}

		private void Pause()
		{
			

			mainMenu.gameObject.SetActive (true);

			// Only single player freezes time and mutes; multiplayer keeps running behind the
			// menu.
			if (GameManager.gameType == (int)GameManager.GameType.singlePlayer) {
				Time.timeScale = 0f;
				AudioListener.volume = 0f;
			}
		}

		private void Resume()
		{
			isPausing = false;
			if (GameManager.gameType == (int)GameManager.GameType.singlePlayer) {
				Time.timeScale = 1f;	
				// currentSettings holds 10× the stored value, so dividing by 10 restores the sfx
				// level as the listener volume.
				AudioListener.volume = (currentSettings [1] / 10f);
			}
			mainMenu.gameObject.SetActive (false);
		}
	}
}
