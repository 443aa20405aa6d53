/*
 * Tests for VR play. They cover menu navigation with SteamVR controller commands, steering by the
 * hand's angle around the wheel for each input method, driving and weapons by trigger, grip and
 * pad, which hint sets are shown, and which cameras and audio listeners stay enabled. Matches
 * start through MatchTests.StartMatch with an input method and a VR flag, and controller state is
 * set either through typed commands or through the Pad helper. Steering is read as a rotation from
 * a rest position, and clockwise turns give positive values.
 */
using System.Linq;
using Example;
using RoadKillerZ;
using UnityEngine;
using Xunit;
using static Tests.MatchTests;
using static Tests.MenuTests;

namespace Tests
{
    public class VrTests
    {
        [Fact]
        public void PadClicksMoveTheMenuTriggerSelectsAppMenuCancelsAndGamepadMethodLeavesTheControllerOut()
        {
            Driver.Start(true);
            // Pad up wraps to Quit, and a held pad down moves only one row.
            Assert.Contains("  > Quit", Type("pad 0 1"));
            Assert.Contains("  > Singleplayer", Type("pad 0 -1 5"));
            Assert.Contains("  > Multiplayer", Type("pad 0 -1"));
            // The trigger selects Settings, pad right steps Resolution, and the app menu button
            // cancels.
            Assert.Contains("  > Resolution", Type("pad 0 -1", "trigger 1"));
            Assert.Contains("  > Resolution: 1920 x 1080", Type("pad 1 0"));
            Assert.Contains("  > Settings", Type("appmenu"));
            // Three pad downs reach Input Method, and two rights raise it from 1 to 3.
            Type("trigger 1", "pad 0 -1", "pad 0 -1", "pad 0 -1", "pad 1 0", "pad 1 0");
            Assert.Equal(3, PlayerPrefs.GetInt("InputMethod"));
            // Once Keyboard/Gamepad is chosen the pad no longer changes it, but the keyboard's
            // left still moves it to Touchpad.
            Assert.Contains("  > Input Method: Keyboard/Gamepad", Type("pad -1 0"));
            Assert.Contains("  > Input Method: Touchpad", Type("left"));
        }

        /// <summary>
        /// Steer is the clockwise angle from the rest point divided by 180 degrees. For example,
        /// with method 0 resting at (-0.2, 0), a hand at (0, 0.2) is 90 degrees clockwise, which
        /// gives 0.5.
        /// </summary>
        [Theory]
        [InlineData(1, 0.2f, "hand 0.14 0.14 0", -0.25f)]
        [InlineData(1, 0.2f, "hand 0.14 -0.14 0", 0.25f)]
        [InlineData(0, -0.2f, "hand 0 0.2 0", 0.5f)]
        [InlineData(0, -0.2f, "hand -0.14 -0.14 0", -0.25f)]
        public void SteeringHandAngleAroundTheWheelSteers(int inputMethod, float restX, string hand, float steer)
        {
            VehicleController vc = StartMatch(inputMethod, true).GetComponent<VehicleController>();
            Type("hand " + restX + " 0 0");
            // The first hand position only sets the rest point.
            Assert.Equal(0f, vc.steerInput, 3);
            Type(hand);
            Assert.Equal(steer, vc.steerInput, 2);
        }

        [Fact]
        public void SteeringRestIsTakenInTheCarsSpace()
        {
            VehicleInput input = StartMatch(1, true).GetComponent<VehicleInput>();
            Type("hand 0.2 0 0");
            // Toggling the component after the turn comes before the car-space readings below.
            input.transform.rotation = Quaternion.Euler(0, 90, 0);
            input.enabled = false;
            input.enabled = true;
            // With the car turned 90 degrees, world (0, 0, -0.2) lies along the car's own +x, the
            // rest direction, so the steer is 0, and a hand straight up reads -0.5.
            Type("hand 0 0 -0.2");
            Assert.Equal(0f, input.target.steerInput, 3);
            Type("hand 0 0.2 0");
            Assert.Equal(-0.5f, input.target.steerInput, 2);
        }

        [Fact]
        public void SteeringPastHalfATurnIsDropped()
        {
            VehicleController vc = StartMatch(1, true).GetComponent<VehicleController>();
            Type("hand -0.14 0.14 0");
            // 135 degrees counter-clockwise gives -0.75.
            Assert.Equal(-0.75f, vc.steerInput, 2);
            Type("hand -0.2 -0.02 0");
            // This position is just past a half turn, so it is ignored and the last steer is kept.
            Assert.Equal(-0.75f, vc.steerInput, 2);
            Type("hand 0.14 -0.14 0");
            Assert.Equal(0.25f, vc.steerInput, 2);
        }

        [Fact]
        public void HandModeTriggerAndPadDriveGripBoostsTheOtherTriggerFiresAndPadSwapsWeapon()
        {
            MyProperties car = StartMatch(0, true);
            VehicleController vc = car.GetComponent<VehicleController>();
            Type("hand -0.2 0 0", "trigger 1 30");
            Assert.InRange(vc.speed, 20f, 22f);
            Pad(0, -0.5f);
            // In this mode pad down brakes by its amount, so y -0.5 gives brake 0.5.
            Assert.Equal((0f, 0.5f), (vc.throttleInput, vc.brakeInput));
            Assert.Contains("[sound: NitroStart]", Type("grip 10"));
            Assert.Contains("zombies 01", Type("trigger2 1 12"));
            // The second controller's trigger fires and its pad switches weapon.
            Assert.Contains("weapon rockets", Type("pad2 0.8 0"));
        }

        /// <summary>Holds the first controller's touchpad there for two frames.</summary>
        static void Pad(float x, float y)
        {
            // Controller 1 is the first controller, and its Axis0 is set and held pressed for two
            // frames.
            SteamVR_Controller.Device pad = SteamVR_Controller.Input(1);
            pad.SetAxis(Valve.VR.EVRButtonId.k_EButton_Axis0, new Vector2(x, y));
            pad.SetPress(Valve.VR.EVRButtonId.k_EButton_Axis0, true);
            Driver.Frames(2);
        }

        [Fact]
        public void WithNoSteeringHandTheTouchpadDrives()
        {
            VehicleController vc = StartMatch(2, true).GetComponent<VehicleController>();
            Pad(0.5f, 1);
            // On the touchpad, x steers and y drives, so (0.5, 1) gives full throttle with steer
            // 0.5.
            Assert.Equal((1f, 0.5f), (vc.throttleInput, vc.steerInput));
            Type("pad 0 1 30");
            Pad(0, -1);
            Assert.Equal((0f, 1f), (vc.throttleInput, vc.brakeInput));
            Type("pad 0 -1 60");
            // Holding pad down after the car stops drives it in reverse.
            Assert.True(vc.speed < 0f);
            Assert.Contains("[sound: NitroStart]", Type("grip 10"));
            Assert.Contains("[sound: GunSound]", Type("trigger2 1 12"));
        }

        [Fact]
        public void HintSetsFollowTheSchemeAndTheSteeringHand()
        {
            StartMatch(0, true);
            // The scheme-specific hints change once the steering hand grips, and they drop away
            // after the other trigger.
            Assert.Contains("hints: VRTrigger KeyArrows KeySpace KeyFire HintTrigger HintGrip HintPad\n", Type("wait 1"));
            Assert.Contains("hints: VRTrigger KeyArrows KeySpace KeyFire LeftHandStationary TriggerOnly RightHandStationary\n", Type("hand -0.2 0 0", "trigger 1 5"));
            Assert.Contains("hints: VRTrigger KeyArrows KeySpace KeyFire\n", Type("trigger2 1"));

            StartMatch(1, true);
            Assert.Contains("RightHandStationary LeftPad\n", Type("hand 0.2 0 0", "trigger2 1 5"));
            StartMatch(3, true);
            Assert.Contains("hints: GamepadHint\n", Type("wait 1"));
            StartMatch(3, false);
            Assert.Contains("hints: KeyArrows KeySpace KeyFire KeyboardHint\n", Type("wait 1"));
        }

        [Fact]
        public void HintsShowAndHideSingleHintsByIndexAndAGamepadSwitchesTheScreenSet()
        {
            MyProperties car = StartMatch(0, true);
            Hints hints = car.GetComponentInChildren<Hints>();
            // Indices choose single hints in the order of each set, so VR index 1 is VRPad and
            // keyboard index 2 is KeyFire.
            hints.ShowVRHint(new[] { 1, 2 });
            hints.ShowKeyboardHint(new[] { 0, 2 });
            Assert.Contains("hints: VRPad VRGrip KeyArrows KeyFire", Type("wait 1"));
            hints.HideKeyboardHint(new[] { 0 });
            hints.HideAllHints();
            // Only the part after "hints:" is checked, so no VR hint stays shown.
            Assert.DoesNotContain("VR", Type("wait 1").Split("hints:")[1]);

            Input.SetJoystickNames("Xbox Controller");
            VRSettings(false);
            hints.gameObject.SetActive(false);
            // The set is chosen again when the object is activated: with a named joystick and VR
            // off, the Xbox set replaces the keyboard set.
            hints.gameObject.SetActive(true);
            Assert.False(hints.keyboardHints.gameObject.activeSelf);
            Assert.True(hints.xboxHints.gameObject.activeSelf);
        }

        static void VRSettings(bool on) { UnityEngine.VR.VRSettings.enabled = on; }

        [Fact]
        public void HeadLandsOnItsTemplateAndOnlyTheHeadsetCamerasAndListenersAreOn()
        {
            Driver.Start(true);
            Assert.Contains("active camera: Camera (head) at (0.00, 1.50, -3.00)", Driver.Screen());
            Transform template = GameObject.Find("MenuTemplate").transform;
            template.rotation = Quaternion.Euler(0, 90, 0);
            // Resetting lines the headset camera up with the rotated template, to within a
            // millimetre.
            Object.FindObjectOfType<ResetVRCamera>().ResetCamera(0);
            Assert.True((Object.FindObjectOfType<SteamVR_Camera>().transform.position - template.position).magnitude < 0.001f);
            MyProperties car = StartMatch(1, true);
            // In a VR match only the head camera and its listener are enabled.
            Assert.Equal(new[] { "Camera (head)" }, car.GetComponentsInChildren<Camera>().Where(c => c.enabled).Select(c => c.name));
            Assert.Equal(new[] { "Camera (head)" }, car.GetComponentsInChildren<AudioListener>().Where(c => c.enabled).Select(c => c.name));
            Assert.Contains("active camera: Camera (head) at (-0.40, 1.35, 0.20)", Driver.Screen());
            car = StartMatch(3, false);
            // Without VR only the plain "Camera" is enabled.
            Assert.Equal(new[] { "Camera" }, car.GetComponentsInChildren<Camera>().Where(c => c.enabled).Select(c => c.name));
        }
    }
}
