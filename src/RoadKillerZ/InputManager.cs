/*
 * Turns keyboard, gamepad or VR controller input into UnityEvents for direction, confirm, cancel
 * and grip. Each Update reads one source. If the InputMethod preference is 3 or no VR device has
 * been obtained, it reads the Input axes; otherwise it reads the VR touchpad, trigger axis, menu
 * button and grip. Latch flags make one push raise its event once until released. While an axis is
 * held and latched, Update returns early and skips every check after it for that frame.
 */
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.Events;
using Valve.VR;

//This class is used for represnting user input across keyboard and Xbox controller input schemes
//All events in the class are registered in other classes

namespace RoadKillerZ
{
	public class InputManager : MonoBehaviour
	{
		public UnityEvent UpPressed;
		public UnityEvent DownPressed;
		public UnityEvent LeftPressed;
		public UnityEvent RightPressed;
		public UnityEvent ConfirmPressed;
		public UnityEvent CancelPressed;
		public UnityEvent GripPressed;

		//for debouncing control axes
		private bool isVerticalAxisActive = false;
		private bool isHorizontalAxisActive = false;
		private bool isSubmitAxisActive = false;
		private bool isCancelAxisActive = false;

		//VIVE controller related
		private SteamVR_TrackedObject[] trackedControllers;
		private SteamVR_Controller.Device controllerOne;

		// Use this for initialization
		private void Start ()
		{
			if (VRSettings.enabled) {
				trackedControllers = FindObjectsOfType<SteamVR_TrackedObject> ();
			}
		}
		
		// Update is called once per frame
		private void Update ()
		{
			
			// The value 3 means the VR controller is left out entirely.
			bool shouldNotIncludeVrController = (PlayerPrefs.GetInt ("InputMethod") == 3);

			if (!shouldNotIncludeVrController && controllerOne == null) {
				// Retries on each frame until a device is obtained. It takes two calls: the first
				// fills trackedControllers if it is empty, and a later call takes the device of
				// the first tracked object.
				InitializeVrController ();
			}

			//input from keyboard or Xbox controller (or HTC VIVE touchpad as fallback control)
			if (shouldNotIncludeVrController || controllerOne == null) {
				// Events fire beyond ±0.5, but latches clear only at exactly 0, so a stick resting
				// between the two keeps its latch.
				if (Input.GetAxisRaw ("Vertical") < -0.5f) {
					if (isVerticalAxisActive)
						return;

					DownPressed.Invoke ();
					isVerticalAxisActive = true;
				}
				if (Input.GetAxisRaw ("Vertical") > 0.5f) {
					if (isVerticalAxisActive)
						return;
					
					UpPressed.Invoke ();
					isVerticalAxisActive = true;
				}
				if (Input.GetAxisRaw ("Vertical") == 0f) {
					isVerticalAxisActive = false;
				}

				if (Input.GetAxisRaw ("Horizontal") < -0.5f) {
					if (isHorizontalAxisActive)
						return;

					LeftPressed.Invoke ();
					isHorizontalAxisActive = true;
				}
				if (Input.GetAxisRaw ("Horizontal") > 0.5f) {
					if (isHorizontalAxisActive)
						return;

					RightPressed.Invoke ();
					isHorizontalAxisActive = true;
				}
				if (Input.GetAxisRaw ("Horizontal") == 0f) {
					isHorizontalAxisActive = false;
				}

				if (Input.GetAxisRaw ("Submit") > 0.5f) {
					if (isSubmitAxisActive)
						return;

					ConfirmPressed.Invoke ();
					isSubmitAxisActive = true;
				}
				if (Input.GetAxisRaw ("Submit") == 0f) {
					isSubmitAxisActive = false;
				}

				if (Input.GetAxisRaw ("Cancel") > 0.5f) {
					if (isCancelAxisActive)
						return;

					CancelPressed.Invoke ();
					isCancelAxisActive = true;
				}
				if (Input.GetAxisRaw ("Cancel") == 0f) {
					isCancelAxisActive = false;
				}
			}
		
			//input from VIVE controller
			else {
				if (controllerOne == null) {
					
					return;
				}

				// Direction comes from the touch position on the frame the touchpad is clicked;
				// GetPressDown is true only on that frame.
				if (controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Touchpad)) {
					if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis0).y < -0.5f) {
						if (isVerticalAxisActive)
							return;

						DownPressed.Invoke ();
						isVerticalAxisActive = true;
					}
				}

				if (controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Touchpad)) {
					if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis0).y > 0.5f) {
						if (isVerticalAxisActive)
							return;
					
						UpPressed.Invoke ();
						isVerticalAxisActive = true;
					}
				}

				if (controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Touchpad)) {
					if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis0).x < -0.5f) {
						if (isHorizontalAxisActive)
							return;

						LeftPressed.Invoke ();
						isHorizontalAxisActive = true;
					}
				}

				if (controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Touchpad)) {
					if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis0).x > 0.5f) {
						if (isHorizontalAxisActive)
							return;

						RightPressed.Invoke ();
						isHorizontalAxisActive = true;
					}
				}

				// Any frame without a new click clears both direction latches, so the next click
				// can fire again.
				if (!controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Touchpad)) {
					isVerticalAxisActive = false;
					isHorizontalAxisActive = false;
				}

				// Confirm comes from the x value of the Axis1 input and is released only when it
				// reads exactly 0.
				if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis1).x > 0.5f) {
					if (isSubmitAxisActive)
						return;

					ConfirmPressed.Invoke ();
					isSubmitAxisActive = true;
				}
				if (controllerOne.GetAxis (EVRButtonId.k_EButton_Axis1).x == 0f) {
					isSubmitAxisActive = false;
				}

				if (controllerOne.GetPress (EVRButtonId.k_EButton_ApplicationMenu)) {
					if (isCancelAxisActive)
						return;

					CancelPressed.Invoke ();
					isCancelAxisActive = true;
				}
				if (!controllerOne.GetPress (EVRButtonId.k_EButton_ApplicationMenu)) {
					isCancelAxisActive = false;
				}

				// Grip needs no latch because GetPressDown is already true for only one frame per
				// press.
				if (controllerOne.GetPressDown (SteamVR_Controller.ButtonMask.Grip)) {
					GripPressed.Invoke ();
				} 
					
			}

		}

		private void InitializeVrController()
		{
			if (SteamVR.enabled && trackedControllers.Length == 0) {
				trackedControllers = FindObjectsOfType<SteamVR_TrackedObject> ();
			}else if (SteamVR.enabled && trackedControllers.Length > 0) {
				controllerOne = SteamVR_Controller.Input((int)trackedControllers[0].index);
			}
		}
	}
}
