/*
 * Turns player input into driving commands for the VehicleController in target and handles
 * shooting, weapon switching, nitro and vehicle reset. Input comes either from named Unity input
 * axes and keys or from two SteamVR controllers, chosen in OnEnable from the "InputMethod"
 * preference, which also picks the steering hand and records the hand's resting offset. Start,
 * which runs after OnEnable, gives the tracked controllers their steering and shooting roles.
 * Update catches one-shot actions such as the reset key and weapon changes, and FixedUpdate
 * computes and writes the driving values, then applies any reset that Update queued in m_doReset.
 * In single player, actions call the local methods directly; online, only the owning instance
 * sends them as Photon RPCs to all clients.
 */
using UnityEngine;
using UnityEngine.VR;
using Valve.VR;

namespace RoadKillerZ
{
    public class VehicleInput : Photon.MonoBehaviour
    {
        /// <summary>
        /// SingleAxis reads one axis, positive for throttle and negative for brake; SeparateAxes
        /// reads throttleAxis and brakeAxis on their own. Only the Standard input path uses this.
        /// </summary>
        public enum ThrottleAndBrakeInput
        {
            SingleAxis, SeparateAxes
        }
        /// <summary>
        /// The Vive controller held as the steering wheel; None drives from controllerOne's
        /// touchpad instead.
        /// </summary>
        private enum SteeringHand
        {
            None,
            Left,
            Right
        }
        private enum InputType
        {
            Standard,
            Vive
        }

        SteeringHand currentSteeringHand;
        /// <summary>
        /// OnEnable always overwrites this from the saved preference.
        /// </summary>
        InputType currentInputType = InputType.Vive;

        public VehicleController target;

        /// <summary>
        /// When true, holding brake near standstill drives in reverse; when false, reverse needs
        /// Alt held.
        /// </summary>
        public bool continuousForwardAndReverse = true;
        public ThrottleAndBrakeInput throttleAndBrakeInput;

        public string steerAxis = "Horizontal";
        public string throttleAndBrakeAxis = "Vertical";
        public string throttleAxis = "Fire2";
        public string brakeAxis = "Fire3";
        public string handbrakeAxis = "Jump";
        public string changeAxis = "Change";
        public string fireAxis = "Fire";
        public string nitroAxis = "Nitro";
        public KeyCode resetVehicleKey = KeyCode.Return;

        /// <summary>
        /// Lowers the steering hand this far below the tracked controller's world position each
        /// physics step.
        /// </summary>
        [Range(-0.5f, 0.5f)]
        public float handPositionOffset = 0.1f;

        public Transform leftHand;
        public Transform rightHand;
        public Transform center;

        /// <summary>
        /// Standard mode also passes this to the nitro check; it stays null unless Start assigned
        /// it.
        /// </summary>
        [HideInInspector]
        public SteamVR_Controller.Device controllerOne;

        /// <summary>
        /// Set in Update and consumed once in FixedUpdate, so a key press seen in a rendered frame
        /// still reaches the next physics step.
        /// </summary>
        bool m_doReset = false;
        SteamVR_TrackedObject[] trackedControllers;
        SteamVR_Controller.Device controllerTwo;
        SteamVR_Controller.Device steeringController;
        SteamVR_Controller.Device shootingController;

        /// <summary>
        /// Toggled by ChangeWeapon. It picks what ActivateMachineGun fires, while
        /// DeactivateMachineGun acts only when the machine gun is selected.
        /// </summary>
        bool isMgunSelected = true;
        MyProperties mp;
        VehicleNitro vn;
        NavigationHints hints;
        Hud hud;

        /// <summary>
        /// Last accepted steering value, used to reject a jump from one side of the wheel to the
        /// other.
        /// </summary>
        float oldSteering;
        /// <summary>
        /// Set once the first non-zero throttle has switched the hints; it also lets the first shot
        /// hide them.
        /// </summary>
        bool accHintShowed;
        /// <summary>
        /// Latch so that holding the change input switches weapon only once per press.
        /// </summary>
        bool changingWeapon;
        /// <summary>
        /// The hand's offset from center in vehicle space, taken in OnEnable; the steering angle is
        /// measured from it.
        /// </summary>
        Vector2 zero;
        Transform hand;

        void OnEnable()
        {
            // GetInt returns 0 when the key is missing, so the default is Vive with left-hand
            // steering.
            int input = PlayerPrefs.GetInt("InputMethod");
            mp = GetComponent<MyProperties>();
            hud = GetComponentInChildren<Hud>();

            // Set the Input Type
            currentInputType = (input == 3 ? InputType.Standard : InputType.Vive);

            // 3 selects Standard input; 0 and 1 pick the left or right steering hand, and any
            // other value gives None.
            if (currentInputType == InputType.Vive)
            {
                // Set the steering hand based off the user's preference
                if (input == 0)
                {
                    currentSteeringHand = SteeringHand.Left;
                    hand = leftHand;
                }
                else if (input == 1)
                {
                    currentSteeringHand = SteeringHand.Right;
                    hand = rightHand;
                }
                else
                {
                    // hand stays unassigned here, which is why zero is only computed for a real
                    // steering hand.
                    currentSteeringHand = SteeringHand.None;
                }

                // Find default rotation of the car, in the car's space as the hand is measured
                if (currentSteeringHand != SteeringHand.None)
                    zero = transform.InverseTransformDirection(hand.position - center.position);
            }

            // Find the vehicle input of the vehicle (if not already given).
            if (target == null)
            {
                target = GetComponent<VehicleController>();
            }

            vn = GetComponent<VehicleNitro>();

            // Set the transform of the navigation hints to the right position
            hints = FindObjectOfType<NavigationHints>();
            // With no hints in the scene, setup ends here; vn was already fetched, so nitro still
            // works.
            if (!hints) return;
            // Assigning parent keeps the world position, so vehicles whose names match neither
            // prefix keep their old placement as a local offset.
            hints.transform.parent = transform;

            if (transform.name.StartsWith("Vehicle1"))
            {
                hints.transform.localPosition = Vector3.zero;
            }
            else if (transform.name.StartsWith("Vehicle2"))
            {
                hints.transform.localPosition = new Vector3(-0.202f, 0.507f, 0.79f);
            }

            hints.transform.localRotation = Quaternion.identity;
        }

        private void Start()
        {
            // Find which controller is on which hand
            if (VRSettings.enabled && currentInputType == InputType.Vive)
            {
                // The first tracked child is treated as the left controller and the second as the
                // right, matching how FixedUpdate places the hand from trackedControllers[0] or
                // [1]. If VR is off, all controller fields stay null.
                trackedControllers = GetComponentsInChildren<SteamVR_TrackedObject>();

                controllerOne = SteamVR_Controller.Input((int)trackedControllers[0].index);
                controllerTwo = SteamVR_Controller.Input((int)trackedControllers[1].index);

                // With None, controllerOne takes the steering role, though the None driving path
                // reads controllerOne directly.
                if (currentSteeringHand == SteeringHand.None || currentSteeringHand == SteeringHand.Left)
                {
                    steeringController = controllerOne;
                    shootingController = controllerTwo;
                }
                else if (currentSteeringHand == SteeringHand.Right)
                {
                    steeringController = controllerTwo;
                    shootingController = controllerOne;
                }
            }
        }

        void Update()
        {
            // A dead player gives no input at all, including reset.
            if (target == null || mp.isDead) return;

            // Reset is read from the keyboard in single player, and online only by the instance
            // that owns this vehicle.
            if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
            {
                // detect vehicle reset input
                if (Input.GetKeyDown(resetVehicleKey))
                {
                    m_doReset = true;
                }
            }
            else
            {
                if (photonView.isMine)
                {
                    // detect vehicle reset input
                    if (Input.GetKeyDown(resetVehicleKey))
                    {
                        m_doReset = true;
                    }
                }
            }

            // Change the current weapon
            // Vive
            if ((GameManager.gameType == (int)GlobalName.GameType.SinglePlayer || photonView.isMine) && (Input.GetAxis(changeAxis) > 0.5f ||
                (shootingController != null && Mathf.Abs(shootingController.GetAxis(EVRButtonId.k_EButton_Axis0).x) > 0.2f)))
            {
                // Fires on the change axis above 0.5 or on the shooting touchpad pushed more than
                // 0.2 sideways; the latch limits this to one change per press.
                if (!changingWeapon)
                {
                    changingWeapon = true;
                    ChangeWeapon();

                    if (hints)
                    {
                        hints.DisableHints();
                    }
                }
            }
            else if (Input.GetAxis(changeAxis) == 0)
            {
                // Reached only when the change condition failed, so the latch clears once the
                // change axis reads exactly 0 and the touchpad is back within ±0.2.
                changingWeapon = false;
            }
        }

        void FixedUpdate()
        {
            if (target == null || mp.isDead) return;

            // Online, only the owner writes inputs; remote copies get nothing from this method.
            if (GameManager.gameType == (int)GlobalName.GameType.Online && !photonView.isMine)
            {
                return;
            }

            // Speed at or below this counts as standing still, and the speed sign tells forward
            // from reverse.
            float minVel = 0.1f;

            // Each value starts at zero every step, so a path that leaves one unset sends 0;
            // handbrake is only read in Standard mode.
            float steerSet = 0f;
            float handbrake = 0f;
            float throttleSet = 0f;
            float brakeSet = 0f;

            if (currentInputType == InputType.Standard)
            {
                steerSet = Mathf.Clamp(Input.GetAxis(steerAxis), -1f, 1f);
                handbrake = Mathf.Clamp01(Input.GetAxis(handbrakeAxis));
                // The lower-case names hold the raw readings, and the capitalised ones hold the
                // values finally sent.
                float throttleset = 0;
                float brakeset = 0;
                if (throttleAndBrakeInput == ThrottleAndBrakeInput.SeparateAxes)
                {
                    throttleset = Mathf.Clamp01(Input.GetAxis(throttleAxis));
                    brakeset = Mathf.Clamp01(Input.GetAxis(brakeAxis));
                }
                else
                {
                    throttleset = Mathf.Clamp01(Input.GetAxis(throttleAndBrakeAxis));
                    // A single axis is split by sign: a reading of -0.6 gives throttle 0 and brake
                    // 0.6.
                    brakeset = Mathf.Clamp01(-Input.GetAxis(throttleAndBrakeAxis));
                }

                throttleSet = 0;
                brakeSet = 0;

                // For example, at speed 5 with brake 0.6, the vehicle brakes at 0.6. At speed 0
                // the same brake gives throttle -0.6, which is reverse. If speed is -3 and
                // throttle reads 0.5, the vehicle brakes at 0.5 until the reverse motion has
                // nearly stopped. Readings of 0.1 or less leave both values at zero.
                if (continuousForwardAndReverse)
                {
                    float threshold = 0.1f;

                    if (target.speed > minVel)
                    {
                        throttleSet = throttleset;
                        brakeSet = brakeset;
                    }
                    else if (brakeset > threshold)
                    {
                        throttleSet = -brakeset;
                        brakeSet = 0;
                    }
                    else if (throttleset > threshold)
                    {
                        if (target.speed < -minVel)
                        {
                            throttleSet = 0f;
                            brakeSet = throttleset;
                        }
                        else
                        {
                            throttleSet = throttleset;
                            brakeSet = 0;
                        }
                    }
                }
                else
                {
                    // Holding either Alt key turns the brake reading into reverse throttle.
                    bool changed = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
                    if (!changed)
                    {
                        throttleSet = throttleset;
                        brakeSet = brakeset;
                    }
                    else
                    {
                        throttleSet = -brakeset;
                        brakeSet = 0;
                    }
                }

                // Shoot
                CheckForNitroButton(controllerOne);
                // Standard firing uses fireAxis, and the nitro check above also reads nitroAxis.
                CheckForFireAxis();
            }
            else if (currentInputType == InputType.Vive)
            {
                // If 'No Steering Hand' is selected, use the A and B buttons on the controllers for input
                if (currentSteeringHand == SteeringHand.None)
                {
                    // The touchpad must be pressed; pushing up gives throttle equal to the y
                    // reading.
                    if (controllerOne.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        // Forwards
                        if (controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).y > 0)
                        {
                            // A touchpad pushed up reads positive y, so this throttle value is
                            // positive.
                            throttleSet = controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).y;
                        }
                    }

                    // Pushing down gives y = -0.4: at speed 5 this brakes at 0.4, and at or below
                    // 0.1 it sends throttle -0.4, which is reverse.
                    if (controllerOne.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        // Backwards: brakes while moving forward, then reverses
                        if (controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).y < 0)
                        {
                            if (target.speed > minVel)
                                brakeSet = Mathf.Abs(controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).y);
                            else
                                throttleSet = controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).y;
                        }
                    }

                    // Sideways touchpad position is used directly as steering from -1 to 1.
                    if (controllerOne.GetPress(SteamVR_Controller.ButtonMask.Touchpad))
                    {
                        if (controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).x != 0)
                            steerSet = controllerOne.GetAxis(EVRButtonId.k_EButton_Axis0).x;
                    }
                }
                else
                {
                    // Fixes error where player has not been given VR hands. Cannot reach the steeringController
                    // or shootingController because they are null.
                    if (steeringController == null || shootingController == null)
                    {
                        // Leaving here skips every write below, so target keeps last step's
                        // inputs, and nitro, shooting and reset are not handled.
                        return;
                    }

                    // Check which hand is being used, and attach the steering hand's transform to the controller.
                    if (currentSteeringHand == SteeringHand.Left)
                    {
                        // The virtual hand follows the tracked controller, lowered by
                        // handPositionOffset.
                        hand.position = trackedControllers[0].transform.position - new Vector3(0, handPositionOffset, 0);
                    }
                    else if (currentSteeringHand == SteeringHand.Right)
                    {
                        hand.position = trackedControllers[1].transform.position - new Vector3(0, handPositionOffset, 0);
                    }

                    // Removing u's part along center.forward leaves the hand's position in the
                    // wheel's plane. Vector2.Angle then compares only the vehicle-space x and y
                    // with zero, which gives an unsigned angle from 0 to 180 degrees.
                    Vector3 u = hand.position - center.position;
                    Vector3 v = Vector3.Project(u, center.forward);
                    Vector3 hit = hand.position - v;
                    float angle = Vector2.Angle(transform.InverseTransformDirection(hit - center.position), zero);

                    float calcAngle = 0f;

                    // The sign comes from whether the hand sits above or below its parent's
                    // origin. Dividing by ±180 maps the angle to -1..1: with the left hand at 90°
                    // and above, steering is 90/180 = 0.5; below, it is -0.5.
                    if (hand.localPosition.y >= 0)
                    {
                        if (currentSteeringHand == SteeringHand.Left)
                            calcAngle = 180f;
                        else if (currentSteeringHand == SteeringHand.Right)
                            calcAngle = -180f;
                    }
                    else
                    {
                        if (currentSteeringHand == SteeringHand.Left)
                            calcAngle = -180f;
                        else if (currentSteeringHand == SteeringHand.Right)
                            calcAngle = 180f;
                    }

                    // The trigger (Axis1.x) and the touchpad's vertical axis are added, so a
                    // trigger at 0.8 with the pad at -0.3 gives 0.5.
                    float throttleBrakeValue = steeringController.GetAxis(EVRButtonId.k_EButton_Axis1).x +
                        steeringController.GetAxis(EVRButtonId.k_EButton_Axis0).y;

                    // It brakes when moving forward with a negative value or moving backward with
                    // a positive one; otherwise the value goes straight to throttle, where a
                    // negative value means reverse.
                    if ((target.speed > minVel && throttleBrakeValue < 0) || (target.speed < 0 && throttleBrakeValue > 0))
                    {
                        brakeSet = Mathf.Abs(throttleBrakeValue);
                    }
                    else
                    {
                        throttleSet = throttleBrakeValue;
                    }

                    float steeringValue = angle / calcAngle;
                    // Crossing the bottom or top of the wheel flips the sign, from above 0.5 to
                    // below -0.5. That step then returns before any write, and since oldSteering
                    // is not updated, later steps keep returning until the value comes back to the
                    // old side.
                    if (oldSteering > 0.5f && steeringValue < -0.5f || oldSteering < -0.5f && steeringValue > 0.5f)
                    {
                        return;
                    }
                    steerSet = steeringValue;
                    oldSteering = steeringValue;
                }

                // Shooting
                CheckForNitroButton(steeringController);
                // In Vive mode, the steering controller's grip gives nitro and the shooting
                // controller's trigger fires.
                CheckForTrigger(shootingController);
            }

            // handbrake is only non-zero with Standard input.
            target.steerInput = steerSet;
            target.throttleInput = throttleSet;
            target.brakeInput = brakeSet;
            target.handbrakeInput = handbrake;

            // Switch off Hints
            if (throttleSet != 0 && hints && !accHintShowed)
            {
                // Standard Input
                if (currentInputType == InputType.Standard)
                {
                    hints.DisableHints();
                }

                // Vive Controllers
                if (currentInputType == InputType.Vive)
                {
                    // With no steering hand, no Vive hint is shown, but accHintShowed is still set
                    // below.
                    if (currentSteeringHand == SteeringHand.Left)
                    {
                        hints.ShowViveHint((int)NavigationHints.ViveHand.LeftHandStationary, (int)NavigationHints.Steering.RightHandScroll, (int)NavigationHints.Weapon.LeftPad);
                    }
                    else if (currentSteeringHand == SteeringHand.Right)
                    {
                        hints.ShowViveHint((int)NavigationHints.ViveHand.RightHandStationary, (int)NavigationHints.Steering.RightHandScroll, (int)NavigationHints.Weapon.TriggerOnly);
                    }
                }

                // This block runs only once, on the first step with non-zero throttle.
                accHintShowed = true;
            }

            if (m_doReset)
            {
                // Reset is applied after this step's inputs have been written.
                target.ResetVehicle();
                m_doReset = false;
            }
        }

        /// <summary>
        /// The grip counts only when a VehicleNitro exists, but nitroAxis above 0.5 activates on
        /// its own. Activation is repeated every physics step while held, and deactivation is sent
        /// only while nitro is active.
        /// </summary>
        void CheckForNitroButton(SteamVR_Controller.Device Controller)
        {
            if ((vn && Controller != null && Controller.GetPress(SteamVR_Controller.ButtonMask.Grip)) || Input.GetAxis(nitroAxis) > 0.5f)
            {
                if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
                    ActivateNitro();
                else if (photonView.isMine)
                    photonView.RPC("ActivateNitro", PhotonTargets.All);
            }
            else if (vn && vn.isNitroActive)
            {
                if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
                    DeactivateNitro();
                else if (photonView.isMine)
                    photonView.RPC("DeactivateNitro", PhotonTargets.All);
            }
        }

        /// <summary>
        /// A trigger past halfway fires every physics step; otherwise a stop is issued every step.
        /// </summary>
        void CheckForTrigger(SteamVR_Controller.Device Controller)
        {
            if (Controller != null && Controller.GetAxis(EVRButtonId.k_EButton_Axis1).x > 0.5f)
            {
                ActivateMachineGun();
            }
            else
            {
                DeactivateMachineGun();
            }
               
        }

        void CheckForFireAxis()
        {
            if (Input.GetAxis(fireAxis) > 0.5f)
            {
                ActivateMachineGun();
            }
            else
            {
                DeactivateMachineGun();
            }
        }

        /// <summary>
        /// Fires the selected weapon. Both input paths call it every physics step while fire is
        /// held, so online this sends one RPC per step.
        /// </summary>
        void ActivateMachineGun()
        {
            if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
            {
                if (isMgunSelected)
                    ShootMachineGun();
                else
                    ShootRocketLauncher();
            }
            else if (photonView.isMine)
            {
                if (isMgunSelected)
                    photonView.RPC("ShootMachineGun", PhotonTargets.All);
                else
                    photonView.RPC("ShootRocketLauncher", PhotonTargets.All);
            }

            // Turn off navigation
            if (hints && accHintShowed)
            {
                // Disable hints
                hints.DisableHints();

                // Detach and hide the hints
                hints.transform.SetParent(null);
                hints.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the machine gun is stopped; nothing here stops the rocket launcher.
        /// </summary>
        void DeactivateMachineGun()
        {
            // Deactivate guns
            if (GameManager.gameType == (int)GlobalName.GameType.SinglePlayer)
            {
                if (isMgunSelected)
                    StopMachineGun();
            }
            else if (photonView.isMine)
            {
                if (isMgunSelected)
                    photonView.RPC("StopMachineGun", PhotonTargets.All);
            }
        }

        /// <summary>
        /// Vehicles whose name contains "Vehicle1" never switch weapons. The change runs only on
        /// this instance, not through an RPC.
        /// </summary>
        void ChangeWeapon()
        {
            if (!transform.name.Contains("Vehicle1"))
            {
                isMgunSelected = !isMgunSelected;
                changingWeapon = true;

                // Play the sound used when changing weapons
                MachineGun gun = GetComponentInChildren<MachineGun>();
                // The switch sound plays from the AudioSource on the machine gun's parent object.
                gun.transform.parent.GetComponent<AudioSource>().Play();

                // Update the HUD
                hud.ToggleSelectedWeapon();
            }
        }

        #region Networked Methods
        [PunRPC]
        void ShootRocketLauncher()
        {
            // Each RPC searches the scene and acts only on components under this vehicle's root.
            // Sent to all clients, every copy of the vehicle does the same on its own client.
            RocketLauncher[] all = FindObjectsOfType<RocketLauncher>();
            foreach (RocketLauncher rocketLauncher in all)
            {
                if (rocketLauncher.transform.root == transform)
                {
                    rocketLauncher.Shoot();
                }
            }
        }

        [PunRPC]
        void ShootMachineGun()
        {
            MachineGun[] all = FindObjectsOfType<MachineGun>();
            foreach (MachineGun machineGun in all)
            {
                if (machineGun.transform.root == transform)
                {
                    machineGun.Shoot();
                }
            }
        }

        [PunRPC]
        void StopMachineGun()
        {
            MachineGun[] all = FindObjectsOfType<MachineGun>();
            foreach (MachineGun machineGun in all)
            {
                if (machineGun.transform.root == transform)
                {
                    machineGun.StopShooting();
                }
            }
        }

        [PunRPC]
        void ActivateNitro()
        {
            // Unlike the weapon RPCs, this matches a VehicleNitro on this same object, not
            // anywhere under the root; the loop variable hides the vn field.
            VehicleNitro[] vns = FindObjectsOfType<VehicleNitro>();
            foreach (VehicleNitro vn in vns)
            {
                if (vn.transform == transform)
                {
                    vn.ActivateNitro();
                }
            }
        }

        [PunRPC]
        void DeactivateNitro()
        {
            VehicleNitro[] vns = FindObjectsOfType<VehicleNitro>();
            foreach (VehicleNitro vn in vns)
            {
                if (vn.transform == transform)
                {
                    vn.DeactivateNitro();
                }
            }
        }
        #endregion
    }
}
