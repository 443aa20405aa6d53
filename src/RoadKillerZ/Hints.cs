/*
 * Chooses which set of control hints is visible whenever the component is enabled. With VR off, it
 * shows the gamepad hints if the first reported joystick name is non-empty, and the keyboard hints
 * otherwise. With VR on and the InputMethod preference at 3, it hides the keyboard and VR hint
 * groups; otherwise it shows VR hint 0. The show and hide methods take positions in the MeshFilter
 * child arrays that OnEnable collects, so they only work after OnEnable has run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.VR;

//This class is responsible for showing the appropriate hints for control schemes that the player is using. 

namespace RoadKillerZ
{
	public class Hints : MonoBehaviour
	{
		/// <summary>
		/// Filled only on the VR branch of OnEnable; it stays null otherwise, and ShowVRHint checks
		/// for that.
		/// </summary>
		private MeshFilter[] vrHints;
		private MeshFilter[] kbHints;

		public Transform virtrealHints;
		public Transform keyboardHints;
		public Transform xboxHints;

		private void OnEnable()
		{
			// Collected on every enable, whatever the control mode, so the keyboard hint methods
			// still find their children while the keyboard group is hidden.
			kbHints = keyboardHints.GetComponentsInChildren<MeshFilter>();

			string[] controllers = Input.GetJoystickNames ();

			if (!VRSettings.enabled) {
				virtrealHints.gameObject.SetActive (false);
				// An empty first joystick name counts as no controller, as does an empty list.
				if (controllers.Length > 0 && controllers[0].Length > 0) {
					keyboardHints.gameObject.SetActive (false);
					xboxHints.gameObject.SetActive (true);
				} else {
					xboxHints.gameObject.SetActive (false);
					keyboardHints.gameObject.SetActive (true);
				}
			} else if(PlayerPrefs.GetInt("InputMethod") == 3) {
				keyboardHints.gameObject.SetActive (false);
				virtrealHints.gameObject.SetActive (false);
			} else {
				vrHints = virtrealHints.GetComponentsInChildren<MeshFilter> ();
				ShowVRHint (new int[]{ 0 });
			}
				

		}

		/// <summary>
		/// Hides every VR hint, then turns on those whose child position appears in HintIndexes;
		/// for example, {0, 2} leaves only children 0 and 2 active. Indexes outside the array are
		/// ignored.
		/// </summary>
		public void ShowVRHint(int[] HintIndexes)
		{
			if (!VRSettings.enabled) {
				return;
			}

			if (vrHints != null) {
				foreach (MeshFilter finger in vrHints) {
					if (finger.gameObject.activeSelf) {
						finger.gameObject.SetActive (false);
					}

				}

				for (int i = 0; i < vrHints.Length; i++) {
					if (HintIndexes.Contains (i))
						vrHints [i].gameObject.SetActive (true);
				}
			}


		}

		public void ShowKeyboardHint(int[] HintIndexes)
		{
			foreach (MeshFilter key in kbHints) {
				if (key.gameObject.activeSelf) {
					key.gameObject.SetActive (false);
				}

			}

			for (int i = 0; i < kbHints.Length; i++) {
				if (HintIndexes.Contains (i))
					kbHints [i].gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Hides only the listed keys and leaves the rest as they are, unlike ShowKeyboardHint,
		/// which hides everything first.
		/// </summary>
		public void HideKeyboardHint(int[] HintIndexes)
		{
			for (int i = 0; i < kbHints.Length; i++) {
				if (HintIndexes.Contains (i))
					kbHints [i].gameObject.SetActive (false);
			}
		}

		public void HideAllHints()
		{
			keyboardHints.gameObject.SetActive (false);
			xboxHints.gameObject.SetActive (false);

			// The VR group is hidden only when VR is enabled.
			if (!VRSettings.enabled) {
				return;
			}

			virtrealHints.gameObject.SetActive (false);
		}

    }
}
