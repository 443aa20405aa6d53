/*
 * Drives a vehicle's health and nitro bars, weapon icon and counters. Start caches the parent
 * MyProperties and the first enabled camera it finds. FixedUpdate then turns the top health bar to
 * face that camera and, on objects with TestAI, rescales it from health on every physics step.
 * Values come in through UpdateNumpad and UpdateProgressBar, keyed by property-name strings; names
 * they don't know are ignored.
 */
using UnityEngine;
using UnityEngine.VR;

namespace RoadKillerZ
{
	public class Hud : MonoBehaviour
	{
		public Transform hpFill;
		public Transform tophpFill;
		public Transform nitroFill;
		public Transform rocketLauncher;
		public Transform machineGun;
		public TextMesh killsText;
		public TextMesh deathsText;
		public TextMesh zombieCountText;

		/// <summary>
		/// Top-bar length per health point: health 100 gives a Z scale of 21.5.
		/// </summary>
		private const float tophpFactor = 0.215f;
		private MyProperties mp;
		private Camera activeCamera;


		private void Start()
		{
			mp = GetComponentInParent<MyProperties> ();

			// The camera is chosen once, at Start: the first enabled one in FindObjectsOfType
			// order.
			Camera[] allCams = FindObjectsOfType<Camera> ();

			foreach (var cam in allCams) {
				if (cam.enabled) {
					activeCamera = cam;
					break;
				}
			}
		}

		//for top hp bar
		private void FixedUpdate()
		{
			if(GetComponent<TestAI>()){
				tophpFill.localScale = new Vector3 (1f,1f,((mp.health * tophpFactor)));
			}

			// Facing is skipped when the bar and the camera share a root, so the bar on the
			// camera's own vehicle is left unturned.
			if (tophpFill.root != activeCamera.transform.root) {
				tophpFill.parent.LookAt (activeCamera.transform);
			}
		}

		/// <summary>
		/// Swaps the two weapon icons, so exactly one is active after each call.
		/// </summary>
		public void ToggleSelectedWeapon()
		{
			if (machineGun.gameObject.activeSelf) {
				machineGun.gameObject.SetActive (false);
				rocketLauncher.gameObject.SetActive (true);
			} else {
				rocketLauncher.gameObject.SetActive (false);
				machineGun.gameObject.SetActive (true);
			}
				
			
		}

		public void UpdateNumpad(string Property, int Value)
		{
			switch (Property) {
			case "Rockets":
				{
					if (rocketLauncher == null) {
						return;
					}
					
					// Passing true includes inactive children, so the count updates even while the
					// rocket icon is hidden.
					rocketLauncher.GetComponentInChildren<TextMesh> (true).text = DisplayDigitText (Value);
					break;
				}

			case "Kills":
				{
					killsText.text = Value.ToString ();
					break;
				}

			case "Deaths":
				{
					deathsText.text = Value.ToString ();
					break;
				}

			case "Zombies":
				{
					zombieCountText.text = DisplayDigitText (Value);
					break;
				}
					

			default:
				break;
			}
		}

		public void UpdateProgressBar(string Property, int Value)
		{
			switch (Property) {
			case "Health":
				{
					// The lower bar reaches scale 1 at Value 100 (50 gives 0.5); the top bar uses
					// tophpFactor.
					hpFill.localScale = new Vector3 (1f, 1f, (Value * 0.01f));
					tophpFill.localScale = new Vector3 (1f, 1f, (Value * tophpFactor));
					break;
				}
					
			case "Nitro":
				{
					// Nitro reaches full scale at 200 (100 gives 0.5).
					nitroFill.localScale = new Vector3 (1f, 1f, (Value * 0.005f));
					break;
				}

			default:
				break;
			}
		}

		/// <summary>
		/// Pads to two digits: 7 becomes "07", while 12 stays "12".
		/// </summary>
		private string DisplayDigitText(int Value)
		{
			if (Value < 10) {
				return "0" + Value.ToString ();
			} else {
				return Value.ToString ();
			}
		}
	}
}
