/*
 * Drives the game from text. Start resets the engine host, the controllers and the network player,
 * then loads a scene. Type turns one typed line into inputs held over a number of frames, and
 * Screen renders the logged events and the live scene objects as text. Frames is the only place
 * frames advance, and in an online match it also feeds every PhotonView through Network.
 * OpponentHealth and OpponentWheelAngle are shared between Type's opponent command and Network,
 * and Start puts them back to 100 and 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RoadKillerZ;
using UnityEngine;
using UnityEngine.VR;
using Valve.VR;

namespace Example
{
    /// <summary>
    /// Types keys into the running game, one line at a time, and reads back what the screen shows.
    /// </summary>
    public static class Driver
    {
        /// <summary>
        /// Maps a typed key word to the input axis it drives and the value held there while the key
        /// is down; Type sets the axis back to 0 afterward, so down holds Vertical at -1 for its
        /// frames.
        /// </summary>
        static readonly Dictionary<string, (string axis, float value)> Keys = new Dictionary<string, (string, float)>
        {
            { "up", ("Vertical", 1) }, { "down", ("Vertical", -1) }, { "left", ("Horizontal", -1) }, { "right", ("Horizontal", 1) },
            { "enter", ("Submit", 1) }, { "esc", ("Cancel", 1) }, { "fire", ("Fire", 1) }, { "change", ("Change", 1) },
            { "nitro", ("Nitro", 1) }, { "space", ("Jump", 1) }
        };

        /// <summary>
        /// Health the opponent's client is made to report; Network streams it into every view not
        /// owned here, and the opponent command sets it.
        /// </summary>
        public static int OpponentHealth = 100;
        /// <summary>
        /// Yaw in degrees, streamed as the opponent's wheel rotation about the vertical axis.
        /// </summary>
        public static float OpponentWheelAngle;

        /// <summary>Starts the game at scene 0 with the device set-up of a screen or a headset user.</summary>
        public static void Start(bool vr, string scene = "MainMenu")
        {
            // State from a previous run is cleared first, so each Start begins with a fresh host,
            // fresh controllers and a new local PhotonPlayer.
            EngineHost.Reset();
            SteamVR_Controller.Reset();
            PhotonNetwork.player = new PhotonPlayer();
            OpponentHealth = 100;
            OpponentWheelAngle = 0;
            // Both VR switches are set before the scene loads, because the scene builders check
            // VRSettings.enabled to decide on navigation hints and the in-car pause menu.
            VRSettings.enabled = SteamVR.enabled = vr;
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.BuildScenes = new[] { "MainMenu", "CarSelection" };
            EngineHost.LoadScene(scene);
            // Two frames let the loaded scene's objects run their first updates before the first
            // Screen.
            Frames(2);
        }

        /// <summary>Runs frames; in an online room the network carries the views' streams each frame.</summary>
        public static void Frames(int count)
        {
            // Stops early once the game asks to quit, so a count larger than needed does nothing
            // more after Quit.
            for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Frame();
                // Streams run only in CarSelection while connected; Scenes.Match sets connected
                // when the game type is online.
                if (PhotonNetwork.connected && EngineHost.activeScene == "CarSelection") Network();
            }
        }

        /// <summary>The network's part: this client's view is written out, and the opponent's client
        /// sends what it holds (health and wheel angle) to the remote copy here.</summary>
        static void Network()
        {
            // One info stamped with the current time is shared by every view serialized this
            // frame.
            var info = new PhotonMessageInfo { timestamp = Time.time };
            foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            {
                if (view.isMine)
                {
                    // Views owned here are written into a writing stream, which runs their send
                    // path with nothing reading it back.
                    view.SerializeView(new PhotonStream(true, null), info);
                    continue;
                }
                // Every other view reads a float, OpponentHealth and two rotations in that order,
                // the first built from OpponentWheelAngle as a yaw, so an angle of 30 gives
                // Euler(0, 30, 0).
                Quaternion wheels = Quaternion.Euler(0, OpponentWheelAngle, 0);
                view.SerializeView(new PhotonStream(false, new object[] { 0f, OpponentHealth, wheels, Quaternion.identity }), info);
            }
        }

        /// <summary>One typed line: a key (held for N frames with a count), a controller input, or
        /// `wait N`; then the screen.</summary>
        public static string Type(string line)
        {
            // Clearing the log makes the following Screen list only what this line caused.
            EngineHost.Events.Clear();
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs no frame and just prints the screen.
            if (words.Length == 0) return Screen();
            string key = words[0];
            // Every word after the first must parse as an invariant-culture number, or float.Parse
            // throws.
            float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            // The last number is the frame count, truncated: `down 0.5 12` holds for 12 frames,
            // and with no numbers it is 1.
            int frames = n.Length > 0 ? (int)n[n.Length - 1] : 1;
            // A trailing 2 picks controller 2, otherwise controller 1; the switch uses the key
            // without its trailing 2s, so trigger2 acts as trigger on the second device.
            SteamVR_Controller.Device device = SteamVR_Controller.Input(key.EndsWith("2") ? 2 : 1);
            switch (key.TrimEnd('2'))
            {
                // wait returns without the extra settling frame that the other keys get.
                case "wait":
                    Frames(frames);
                    return Screen();
                case "return":
                    Input.SetKey(KeyCode.Return, true);
                    Frames(frames);
                    Input.SetKey(KeyCode.Return, false);
                    break;
                case "pad":
                    // pad needs two numbers for the touch position, and only a third sets the
                    // frame count, so `pad 0.5 -1` presses for one frame while `pad 0.5 -1 10`
                    // presses for ten.
                    device.SetAxis(EVRButtonId.k_EButton_Axis0, new Vector2(n[0], n[1]));
                    device.SetPress(EVRButtonId.k_EButton_Axis0, true);
                    Frames(n.Length > 2 ? frames : 1);
                    device.SetPress(EVRButtonId.k_EButton_Axis0, false);
                    device.SetAxis(EVRButtonId.k_EButton_Axis0, new Vector2(0, 0));
                    break;
                case "trigger":
                    // The first number is the pull on Axis1's x; only a second number sets the
                    // frame count, so `trigger 0.8` holds for one frame rather than (int)0.8 = 0.
                    device.SetAxis(EVRButtonId.k_EButton_Axis1, new Vector2(n[0], 0));
                    Frames(n.Length > 1 ? frames : 1);
                    device.SetAxis(EVRButtonId.k_EButton_Axis1, new Vector2(0, 0));
                    break;
                case "grip":
                case "appmenu":
                    // The button is chosen from the full key, so grip2 still maps to Grip.
                    EVRButtonId button = key.StartsWith("grip") ? EVRButtonId.k_EButton_Grip : EVRButtonId.k_EButton_ApplicationMenu;
                    device.SetPress(button, true);
                    Frames(frames);
                    device.SetPress(button, false);
                    break;
                case "hand":
                    // Takes an x, y, z offset from the wheel center, with an optional fourth
                    // number as the frame count; like opponent, it skips the settling frame.
                    MoveHand(new Vector3(n[0], n[1], n[2]));
                    Frames(n.Length > 3 ? frames : 1);
                    return Screen();
                case "opponent":
                    // Both numbers are required; Network streams them on the next frame.
                    OpponentHealth = (int)n[0];
                    OpponentWheelAngle = n[1];
                    Frames(1);
                    return Screen();
                default:
                    // The table is searched with the whole word, trailing 2 included, and an
                    // unknown word returns at once with no frames run.
                    if (!Keys.TryGetValue(key, out var k)) return "unknown key: " + key + "\n";
                    Input.SetAxis(k.axis, k.value);
                    Frames(frames);
                    Input.SetAxis(k.axis, 0);
                    break;
            }
            // One more frame after release lets the game react to the input going back to rest
            // before the screen is read.
            Frames(1);
            return Screen();
        }

        /// <summary>Puts the steering hand's controller where the hand sits that far from the wheel center.</summary>
        static void MoveHand(Vector3 offset)
        {
            // The last VehicleInput found is used; with none there is nothing to move.
            VehicleInput input = UnityEngine.Object.FindObjectsOfType<VehicleInput>().LastOrDefault();
            if (input == null) return;
            SteamVR_TrackedObject[] controllers = input.GetComponentsInChildren<SteamVR_TrackedObject>();
            // InputMethod 1 picks the second tracked controller under the car, which
            // Scenes.Controllers names right; any other value picks the left one.
            Transform controller = controllers[PlayerPrefs.GetInt("InputMethod") == 1 ? 1 : 0].transform;
            // The hand lands at the wheel center plus the offset, raised by the input's
            // handPositionOffset along world up.
            controller.position = input.center.position + offset + Vector3.up * input.handPositionOffset;
        }

        /// <summary>
        /// Formats with at most two decimals in invariant culture, so 0.5f prints 0.5 and 1f prints
        /// 1.
        /// </summary>
        static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        /// <summary>What the screen shows now, after the messages of the line's frames.</summary>
        public static string Screen()
        {
            var s = new StringBuilder();
            string last = null;
            int repeat = 0;
            // Runs of equal events collapse into one bracket line with a count, and the empty
            // string appended at the end flushes the last run: A, A, B prints [A x2] then [B].
            foreach (string e in EngineHost.Events.Concat(new[] { "" }))
            {
                if (e == last) { repeat++; continue; }
                if (last != null) s.AppendLine("  [" + last + (repeat > 1 ? " x" + repeat : "") + "]");
                last = e;
                repeat = 1;
            }
            // After quit, no scene objects are read; only the events and a note are printed.
            if (EngineHost.QuitRequested) return s.AppendLine("(the game has quit)").ToString();
            // Each menu prints its visible rows, so the main menu and the pause menu are listed
            // the same way.
            foreach (GameMenu menu in UnityEngine.Object.FindObjectsOfType<GameMenu>()) Rows(menu, s);
            if (EngineHost.activeScene == "MainMenu")
            {
                MenuSounds sounds = UnityEngine.Object.FindObjectOfType<MenuSounds>();
                // Needs the MenuSounds object and the Garage object that Scenes.MainMenu builds
                // under these names.
                AudioSource music = sounds.musicContainer.GetComponent<AudioSource>();
                s.AppendLine("music " + F(music.volume) + (music.isPlaying ? " playing" : " waiting") + " | effects "
                    + string.Join(" ", sounds.sfxContainer.GetComponents<AudioSource>().Select(a => F(a.volume)))
                    + " | garage " + F(GameObject.Find("Garage").GetComponent<AudioSource>().volume));
                s.AppendLine("zombies in the menu: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Zombie>().Select(z => z.name + " at " + z.transform.position))
                    + string.Format(CultureInfo.InvariantCulture, " | screen {0}x{1} {2} | quality {3}", UnityEngine.Screen.width, UnityEngine.Screen.height,
                        UnityEngine.Screen.fullScreen ? "fullscreen" : "windowed", QualitySettings.names[QualitySettings.GetQualityLevel()]));
            }
            else if (EngineHost.activeScene == "CarSelection") Match(s);
            // Hints are every MeshFilter's name plus those hint names that GameObject.Find
            // returns; it finds only active objects, so hidden hints drop out.
            string hints = string.Join(" ", UnityEngine.Object.FindObjectsOfType<MeshFilter>().Select(m => m.name)
                .Concat(Scenes.ViveHintNames.Concat(new[] { "GamepadHint", "KeyboardHint" }).Where(h => GameObject.Find(h) != null)));
            s.AppendLine("hints: " + (hints.Length > 0 ? hints : "none"));
            // The first enabled camera found stands for the active view, and with none the line is
            // left out.
            Camera view = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
            if (view != null) s.AppendLine("active camera: " + view.name + " at " + view.transform.position);
            return s.ToString();
        }

        /// <summary>
        /// Rows are TextMesh children directly under the menu whose renderer is on; the inactive
        /// templates are not returned by GetComponentsInChildren at all.
        /// </summary>
        static void Rows(GameMenu menu, StringBuilder s)
        {
            foreach (TextMesh row in menu.GetComponentsInChildren<TextMesh>())
            {
                if (row.transform.parent != menu.transform || !row.GetComponent<MeshRenderer>().enabled) continue;
                // A row's own TextMesh comes first from GetComponentsInChildren, so Skip(1) leaves
                // only the value texts nested under it.
                string values = string.Join(", ", row.GetComponentsInChildren<TextMesh>().Skip(1).Select(v => v.text));
                // The selected row is the one whose color equals the menu's selectedColor.
                s.AppendLine((row.color == menu.selectedColor ? "  > " : "    ") + row.text + (values.Length > 0 ? ": " + values : ""));
            }
        }

        /// <summary>
        /// Prints one line per car, then the pause menu, the pickups, the network state and the
        /// scene counters.
        /// </summary>
        static void Match(StringBuilder s)
        {
            foreach (MyProperties car in UnityEngine.Object.FindObjectsOfType<MyProperties>())
            {
                Hud hud = car.GetComponentInChildren<Hud>();
                VehicleController vc = car.GetComponent<VehicleController>();
                // The top bar is the fill's z scale divided by 0.215; the fields that follow exist
                // only on cars with VehicleNitro, which Scenes.Vehicle gives to every non-AI car.
                s.Append(car.name + ": top bar " + F(hud.tophpFill.localScale.z / 0.215f));
                if (car.GetComponent<VehicleNitro>())
                    s.Append(" | health " + F(hud.hpFill.localScale.z * 100) + " kills " + hud.killsText.text + " deaths " + hud.deathsText.text + " zombies " + hud.zombieCountText.text
                        + " | nitro " + F(hud.nitroFill.localScale.z * 200) + " rockets " + hud.rocketLauncher.GetComponentInChildren<TextMesh>(true).text
                        + " | weapon " + (hud.machineGun.gameObject.activeSelf ? "gun" : "rockets"));
                // Front wheels show only on networked cars, read from the first child of
                // NetPlayer's wheelsParent.
                if (car.GetComponent<NetPlayer>())
                    s.Append(" | front wheels " + F(car.GetComponent<NetPlayer>().wheelsParent.GetChild(0).localEulerAngles.y) + "°");
                // The result shows the name of winLose's material once that object is active.
                s.AppendLine(" | speed " + F(vc.speed) + " | steer " + F(vc.steerInput) + " throttle " + F(vc.throttleInput) + " brake " + F(vc.brakeInput)
                    + " handbrake " + F(vc.handbrakeInput) + (car.isDead ? " | DEAD" : "")
                    + (car.winLose.gameObject.activeSelf ? " | result: " + car.winLose.GetComponent<Renderer>().sharedMaterial.name : ""));
            }
            InGameMenu pause = UnityEngine.Object.FindObjectOfType<InGameMenu>();
            // Items are listed only while the pause list is shown; an emission of white times 1.2
            // marks the highlighted item with *, and Value items add their material name without
            // the (Instance) suffix.
            if (pause != null && pause.mainMenu.gameObject.activeSelf)
                s.AppendLine("pause menu: " + string.Join(" ", pause.menuItems.Where(i => i.gameObject.activeInHierarchy).Select(i =>
                    (i.GetComponent<Renderer>().material.GetColor("_EmissionColor") == Color.white * 1.2f ? "*" : "") + i.name
                    + (i.name.EndsWith("Value") ? "=" + i.GetComponent<Renderer>().sharedMaterial.name.Replace(" (Instance)", "") : ""))));
            // A pickup counts as shown while its trigger collider is enabled.
            s.AppendLine("pickups: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Powerups>().Select(p => p.name + (p.GetComponent<BoxCollider>().enabled ? " shown" : " hidden"))));
            // Network state is printed only when the game type is 1.
            if (GameManager.gameType == 1)
                s.AppendLine("photon: " + (PhotonNetwork.connected ? "connected" : "disconnected") + ", score " + PhotonNetwork.player.GetScore() + ", team " + PhotonNetwork.player.team);
            s.AppendLine("zombies " + UnityEngine.Object.FindObjectsOfType<Zombie>().Length
                + " | skid trails " + UnityEngine.Object.FindObjectsOfType<UnityStandardAssets.Vehicles.Car.SkidTrail>().Length
                + " | time scale " + F(Time.timeScale) + " | listener volume " + F(AudioListener.volume));
        }
    }
}
