/*
 * Builds each test scene in code from plain GameObjects and components. Build dispatches by scene
 * name, and MainMenu, Match and Render create the objects that Driver.Screen and Program later
 * look up by name and type. Small helpers make named children at local positions, inactive
 * holders, text rows and sounds, and set private fields by reflection. Vehicle assembles a car for
 * the player, an AI or an online opponent, returning early for AI cars and for cars not owned
 * here. Several choices read global state that must be set before the build: VRSettings.enabled,
 * GameManager.gameType and PhotonNetwork.player.
 */
using System.Linq;
using System.Reflection;
using prinevia.runtime;
using prinevia.runtime.Elements;
using RoadKillerZ;
using UnityEngine;
using UnityEngine.VR;
using UnityStandardAssets.Vehicles.Car;

namespace Example
{
    /// <summary>
    /// The host's part: builds each scene as its scene file would hold it.
    /// </summary>
    public static class Scenes
    {
        public static readonly string[] MainMenuItems = { "Singleplayer", "Multiplayer", "Settings", "Quit" };
        public static readonly string[] PauseItems = { "Resume", "Settings", "Main Menu" };
        public static readonly string[] SettingsItems = { "Resolution", "Fullscreen", "Graphics Quality", "Input Method", "Music Volume", "SFX Volume", "Back" };
        /// <summary>A pause menu's settings page holds the volumes, with Back on row 2.</summary>
        public static readonly string[] PauseSettingsItems = { "Music Volume", "SFX Volume", "Back" };
        /// <summary>
        /// Driver.Screen searches for these same names to report which hints are active.
        /// </summary>
        public static readonly string[] ViveHintNames = { "HintTrigger", "HintGrip", "HintPad", "LeftHandStationary", "TriggerOnly", "RightHandStationary", "LeftPad", "RightHandScroll" };

        /// <summary>
        /// Any other scene name builds nothing.
        /// </summary>
        public static void Build(string scene)
        {
            if (scene == "MainMenu") MainMenu();
            else if (scene == "CarSelection") Match();
            else if (scene == "Render") Render(Program.RenderEffect);
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the local values; the position given is
        /// local to the parent, or in world space when the parent is null.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static T Add<T>(Transform parent, string name, float x = 0, float y = 0, float z = 0) where T : Component
        {
            return Make(name, parent, x, y, z).AddComponent<T>();
        }

        static AudioSource Sound(Transform parent, string name) { return Add<AudioSource>(parent, name); }

        /// <summary>
        /// Holders start inactive, so their contents are hidden until something activates them.
        /// </summary>
        static Transform Hidden(Transform parent, string name)
        {
            GameObject go = Make(name, parent);
            go.SetActive(false);
            return go.transform;
        }

        /// <summary>
        /// The field must be a non-public instance field declared on the object's runtime type;
        /// GetField does not return private fields of base classes, and a null result makes
        /// SetValue throw.
        /// </summary>
        static void SetPrivate(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The MeshRenderer is added because Driver's Rows reads each row's renderer to decide
        /// whether the row is shown.
        /// </summary>
        static TextMesh Text(Transform parent, string name, float x, float y, bool active)
        {
            TextMesh text = Add<TextMesh>(parent, name, x, y);
            text.gameObject.AddComponent<MeshRenderer>();
            text.gameObject.SetActive(active);
            return text;
        }

        /// <summary>
        /// Builds a menu five units ahead with its row templates, and wires a fresh InputManager's
        /// events to the menu's actions.
        /// </summary>
        static GameMenu Menu(string name, bool isMainMenu, string[] items)
        {
            GameMenu menu = Add<GameMenu>(null, name, 0, 0, 5);
            menu.isMainMenu = isMainMenu;
            menu.mainMenuItems = items;
            // Main menus get the full settings list; pause menus get only the volumes and Back.
            menu.settingsMenuItems = isMainMenu ? SettingsItems : PauseSettingsItems;
            // For the pause menu, 4 and 5 are the positions of the two volume entries in
            // SettingsItems.
            menu.necesseryValues = isMainMenu ? new[] { 0, 1, 2, 3, 4, 5 } : new[] { 4, 5 };
            menu.mainMenuTemplate = Text(menu.transform, "MainTemplate", 0, 2, false);
            menu.settingsMenuTemplate = Text(menu.transform, "SettingsTemplate", -1, 2.5f, false);
            menu.valueTemplate = Text(menu.transform, "ValueTemplate", 2, 2.5f, false);
            menu.keyTone = Sound(menu.transform, "KeyTone");

            InputManager input = Add<InputManager>(null, "InputManager");
            // The seven event fields are filled by reflection before AddListener, which cannot be
            // called on an unset field; GripPressed gets no listener here.
            foreach (var e in new[] { "UpPressed", "DownPressed", "LeftPressed", "RightPressed", "ConfirmPressed", "CancelPressed", "GripPressed" })
                typeof(InputManager).GetField(e).SetValue(input, new UnityEngine.Events.UnityEvent());
            input.UpPressed.AddListener(menu.GoUp);
            input.DownPressed.AddListener(menu.GoDown);
            input.LeftPressed.AddListener(menu.GoLeft);
            input.RightPressed.AddListener(menu.GoRight);
            input.ConfirmPressed.AddListener(menu.Select);
            input.CancelPressed.AddListener(menu.Cancel);
            return menu;
        }

        static void Controllers(Transform rig)
        {
            // Left is Device1 and right is Device2, created in that order; MoveHand relies on this
            // order when it picks index 0 or 1.
            Add<SteamVR_TrackedObject>(rig, "Controller (left)", -0.3f, 1f, 0.3f).index = SteamVR_TrackedObject.EIndex.Device1;
            Add<SteamVR_TrackedObject>(rig, "Controller (right)", 0.3f, 1f, 0.3f).index = SteamVR_TrackedObject.EIndex.Device2;
        }

        static NavigationHints NavigationHints(Transform parent)
        {
            NavigationHints hints = Add<NavigationHints>(parent, "NavigationHints");
            // Each Vive hint is an empty child named from ViveHintNames.
            hints.viveHints = ViveHintNames.Select(n => Make(n, hints.transform).transform).ToArray();
            hints.xboxHints = new[] { Make("GamepadHint", hints.transform).transform };
            hints.kbdHints = new[] { Make("KeyboardHint", hints.transform).transform };
            return hints;
        }

        /// <summary>
        /// The zombie is a prefab template, cloned by the spawner in the menu and instantiated
        /// twice in the match.
        /// </summary>
        static GameObject ZombiePrefab()
        {
            GameObject zombie = EngineHost.Prefab("Zombie");
            zombie.AddComponent<Zombie>();
            // A trigger box one by two by one units with a body of mass 70.
            zombie.AddComponent<BoxCollider>().isTrigger = true;
            zombie.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            zombie.AddComponent<Rigidbody>().mass = 70;
            return zombie;
        }

        public static void MainMenu()
        {
            MenuGameManager mgm = Add<MenuGameManager>(null, "MenuGameManager");
            GameObject desktop = Make("MenuCamera", null, 0, 1, -5);
            // Tagged MainCamera so it serves as the desktop view; the VR rig beside it holds the
            // head camera and both controllers.
            desktop.tag = "MainCamera";
            desktop.AddComponent<Camera>();
            desktop.AddComponent<AudioListener>();
            GameObject rig = Make("VRCameraRig");
            ResetVRCamera reset = rig.AddComponent<ResetVRCamera>();
            // Two reset templates, one in front of the menu and one four units to the right.
            reset.templateTransforms = new[] { Make("MenuTemplate", null, 0, 1.5f, -3).transform, Make("GarageTemplate", null, 4, 1.5f, -3).transform };
            Add<SteamVR_Camera>(rig.transform, "Camera (head)", 0.1f, 1.7f, 0.2f).gameObject.AddComponent<Camera>();
            Controllers(rig.transform);
            mgm.camera = desktop;
            mgm.vrCamera = rig;
            mgm.resolutions = new[] { new Vector2(1280, 720), new Vector2(1920, 1080), new Vector2(2560, 1440) };
            mgm.fullScreens = new[] { "Windowed", "Fullscreen" };
            mgm.inputMethods = new[] { "Left hand", "Right hand", "Touchpad", "Keyboard/Gamepad" };

            Menu("Menu", true, MainMenuItems);
            MenuSounds sounds = Add<MenuSounds>(null, "MenuSounds");
            sounds.musicContainer = Sound(sounds.transform, "Music").transform;
            sounds.sfxContainer = Sound(sounds.transform, "Sfx").transform;
            // The effects container ends up with two AudioSources, so Screen prints two effect
            // volumes.
            sounds.sfxContainer.gameObject.AddComponent<AudioSource>();
            // Driver finds this source by the name Garage.
            Add<AudioSource>(null, "Garage").gameObject.AddComponent<GarageSpound>();

            MenuZombieSpawner spawner = Add<MenuZombieSpawner>(null, "ZombieSpawner", 0, 0, 20);
            spawner.zombie = ZombiePrefab();
            // Spawn points sit at x = -4, 0 and 4, from i * 4 - 4.
            for (int i = 0; i < 3; i++) Make("SpawnPoint" + i, spawner.transform, i * 4 - 4, 0, 0);
            // Navigation hints exist in the menu only for headset users.
            if (VRSettings.enabled) NavigationHints(null);
        }

        /// <summary>
        /// Expects a Hud already on the object, and fills its transforms and texts with named
        /// children.
        /// </summary>
        static void HudBars(Transform hud)
        {
            var h = hud.gameObject.GetComponent<Hud>();
            h.hpFill = Make("HealthFill", hud).transform;
            // The top fill sits inside a TopBar raised 2.5 units.
            h.tophpFill = Make("TopHealthFill", Make("TopBar", hud, 0, 2.5f).transform).transform;
            h.nitroFill = Make("NitroFill", hud).transform;
            h.machineGun = Make("MachineGunIcon", hud).transform;
            h.rocketLauncher = Make("RocketIcon", hud).transform;
            // The rocket icon starts hidden with its count text under it, which is why Driver
            // reads that text with includeInactive.
            h.rocketLauncher.gameObject.SetActive(false);
            Text(h.rocketLauncher, "RocketCount", 0, 0, true);
            h.killsText = Text(hud, "Kills", 0, 0, true);
            h.deathsText = Text(hud, "Deaths", 0, 0, true);
            h.zombieCountText = Text(hud, "ZombieCount", 0, 0, true);
        }

        static GameObject Particles(string name) { return EngineHost.Prefab(name); }

        /// <summary>A car as its prefab holds it; the player's has input, nitro, cameras and hints,
        /// the AI's its marker and HUD bar on the root; online each has a PhotonView.</summary>
        public static GameObject Vehicle(string name, Vector3 at, float heading, string team, bool player, bool ai, bool online, bool mine)
        {
            GameObject car = Make(name, null, at.x, at.y, at.z);
            car.transform.rotation = Quaternion.Euler(0, heading, 0);
            Transform t = car.transform;
            car.AddComponent<Rigidbody>().mass = 1500;
            car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
            car.AddComponent<VehicleController>();
            car.AddComponent<VehicleDamage>();
            // A view not owned here gets a new PhotonPlayer as its owner, so it never counts as
            // the local player's.
            if (online)
            {
                PhotonView view = car.AddComponent<PhotonView>();
                view.isMine = mine;
                view.owner = mine ? PhotonNetwork.player : new PhotonPlayer();
            }

            MyProperties props = car.AddComponent<MyProperties>();
            props.teamName = team;
            props.engineFire = Hidden(t, "EngineFire");
            props.explosion = Hidden(t, "Explosion").gameObject;
            props.explosionSound = Sound(t, "ExplosionSound");
            props.heartBeat = Sound(t, "HeartBeat");
            props.winLose = Hidden(t, "WinLose");
            props.winLose.gameObject.AddComponent<MeshRenderer>();
            // Two materials named Win and Lose, whose names Screen prints as the result.
            props.materials = new[] { new Material(Shader.Find("Standard")) { name = "Win" }, new Material(Shader.Find("Standard")) { name = "Lose" } };
            props.wallHitParticlesSlow = Particles("WallHitSlow");
            props.wallHitParticlesFast = Particles("WallHitFast");
            props.vehicleHitParticles = Particles("VehicleHit");

            Transform wheels = Make("Wheels", t).transform;
            foreach (var w in new[] { "FrontLeft", "FrontRight", "RearLeft", "RearRight" }) Add<MeshRenderer>(wheels, w);
            // The skid trail hangs under child 2, RearLeft.
            Make("SkidTrail", wheels.GetChild(2)).AddComponent<SkidTrail>();
            // Only networked cars get NetPlayer, whose wheelsParent Driver reads for the
            // front-wheel angle.
            if (online) car.AddComponent<NetPlayer>().wheelsParent = wheels;

            Transform weapons = Make("Weapons", t).transform;
            weapons.gameObject.AddComponent<AudioSource>();
            MachineGun gun = Add<MachineGun>(weapons, "MachineGun", 0.5f, 0.5f, 0);
            gun.gameObject.AddComponent<Animator>();
            gun.spawnPoint = Make("SpawnPoint", gun.transform, 0, 0, 2.5f).transform;
            gun.muzzleFire = Hidden(gun.transform, "MuzzleFire").gameObject;
            Sound(gun.transform, "GunSound");
            gun.metalHitParticles = Particles("MetalHit");
            gun.wallHitParticles = Particles("WallHit");
            gun.hitSound = new AudioClip { name = "BulletHit" };
            RocketLauncher launcher = Add<RocketLauncher>(weapons, "RocketLauncher", -0.5f, 0.5f, 0);
            launcher.gameObject.AddComponent<Animator>();
            launcher.spawnPoint = Make("SpawnPoint", launcher.transform, 0, 0, 2.5f).transform;
            launcher.muzzleFire = Hidden(launcher.transform, "MuzzleFire").gameObject;
            launcher.launchSound = new AudioClip { name = "RocketLaunch" };
            launcher.noMissile = new AudioClip { name = "NoMissile" };
            // Player cars carry five rockets; others carry two.
            launcher.rocketCount = player ? 5 : 2;
            // The rocket template does 25 damage and carries a trigger collider and a kinematic
            // body.
            GameObject rocket = EngineHost.Prefab("Rocket");
            Projectile projectile = rocket.AddComponent<Projectile>();
            projectile.damage = 25;
            projectile.hitParticles = new[] { Particles("RocketHit") };
            projectile.hitSound = new AudioClip { name = "RocketHit" };
            rocket.AddComponent<BoxCollider>().isTrigger = true;
            rocket.AddComponent<Rigidbody>().isKinematic = true;
            launcher.projectilePrefab = rocket;

            // An AI car's Hud sits on its root; any other car's Hud sits on a child one unit up
            // and one forward.
            Transform hud = ai ? t : Make("Hud", t, 0, 1, 1).transform;
            hud.gameObject.AddComponent<Hud>();
            HudBars(hud);
            if (ai)
            {
                // AI cars stop here, with no input, nitro, cameras or hints.
                car.AddComponent<TestAI>().totalNitro = 100;
                return car;
            }

            // The hands sit 0.2 units either side of the wheel center, and MoveHand places
            // controllers relative to this center.
            Transform center = Make("WheelCenter", t, -0.4f, 0.9f, 0.9f).transform;
            VehicleInput input = car.AddComponent<VehicleInput>();
            input.target = car.GetComponent<VehicleController>();
            input.center = center;
            input.leftHand = Make("LeftHand", center, -0.2f, 0, 0).transform;
            input.rightHand = Make("RightHand", center, 0.2f, 0, 0).transform;
            VehicleNitro nitro = car.AddComponent<VehicleNitro>();
            nitro.total = 100;
            nitro.nitroParticles = Hidden(t, "NitroParticles").gameObject;
            nitro.nitroStart = Sound(t, "NitroStart");
            nitro.nitroFinish = Sound(t, "NitroFinish");

            GameObject cam = Make("Camera", t, 0, 2, -6);
            cam.tag = "StandardCamera";
            // The standard camera and its listener start disabled, so the menu camera or the VR
            // rig stays the active view until the game switches.
            cam.AddComponent<Camera>().enabled = false;
            cam.AddComponent<AudioListener>().enabled = false;
            Make("MenuPlaceholder", cam.transform, 0, 0, 4);

            Transform rig = Make("[CameraRig]", t).transform;
            // The rig resets toward a head template placed at the driver's seat.
            rig.gameObject.AddComponent<ResetCameraRig>().templatePosition = Make("HeadTemplate", t, -0.4f, 1.4f, 0.2f).transform;
            GameObject head = Make("Camera (head)", rig, 0.1f, 1.7f, 0.2f);
            head.AddComponent<SteamVR_Camera>();
            head.AddComponent<Camera>().enabled = false;
            head.AddComponent<AudioListener>().enabled = false;
            Controllers(rig);

            // Cars not owned here, such as the online opponent, get no hints and no in-car menu.
            if (!mine) return car;
            Hints hints = Add<Hints>(t, "Hints");
            hints.virtrealHints = Make("VRHints", hints.transform).transform;
            hints.keyboardHints = Make("KeyboardHints", hints.transform).transform;
            hints.xboxHints = Make("GamepadHints", hints.transform).transform;
            // The hint meshes are MeshFilters, so their names appear in Screen's hints line.
            foreach (var n in new[] { "Trigger", "Pad", "Grip" }) Add<MeshFilter>(hints.virtrealHints, "VR" + n);
            foreach (var n in new[] { "Arrows", "Space", "Fire" }) Add<MeshFilter>(hints.keyboardHints, "Key" + n);
            // Headset users get a pause menu attached to the car.
            if (VRSettings.enabled) InGameMenu(t);
            return car;
        }

        static void InGameMenu(Transform car)
        {
            InGameMenu menu = Add<InGameMenu>(car, "InGameMenu", 0, 1.5f, 3);
            menu.mainMenu = Hidden(menu.transform, "PauseItems");
            menu.settingsMenu = Hidden(menu.transform, "SettingsItems");
            // Ten volume materials named vol1 to vol10.
            menu.volumes = Enumerable.Range(1, 10).Select(i => new Material(Shader.Find("Standard")) { name = "vol" + i }).ToArray();
            string[] names = { "Resume", "Settings", "Music", "MusicValue", "SFX", "SfxValue", "Back", "Main Menu" };
            menu.menuItems = names.Select((n, i) =>
            {
                // Items 2 to 6 go under the settings holder and the rest under the pause list,
                // each 0.3 lower than the last; Back at index 6 sits at y -1.8.
                Transform item = Make(n, i >= 2 && i <= 6 ? menu.settingsMenu : menu.mainMenu, 0, -0.3f * i).transform;
                // Each item gets its own material named after it, which Screen shows for the Value
                // items.
                item.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = n };
                return item;
            }).ToArray();
        }

        public static void Match()
        {
            // The game type must be set before the build; it chooses between an online opponent
            // and an AI car.
            bool online = GameManager.gameType == (int)GlobalName.GameType.Online;
            Add<GameManager>(null, "GameManager");
            NavigationHints(null);
            if (online)
            {
                // Marks the network as connected and puts the local player on blue, so Frames
                // starts streaming views.
                PhotonNetwork.connected = true;
                PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
                // The opponent is built as a player car not owned here, 40 units ahead and facing
                // back toward the origin.
                Vehicle("Opponent", new Vector3(0, 0, 40), 180, "TeamRed", true, false, true, false);
            }
            else Vehicle("AIVehicle", new Vector3(0, 0, 40), 180, "TeamRed", false, true, false, false);
            // The local car, Vehicle2, starts at the origin and is networked only in online games.
            GameObject player = Vehicle("Vehicle2", Vector3.zero, 0, "TeamBlue", true, false, online, true);
            // Team markers placed at each car's start.
            Make("TeamBlue");
            Make("TeamRed", null, 0, 0, 40);

            // Without a headset, the pause menu is a GameMenu, with a MenuGameManager pointed at
            // the car's own cameras.
            if (!VRSettings.enabled)
            {
                MenuGameManager mgm = Add<MenuGameManager>(null, "MenuGameManager");
                mgm.camera = player.transform.Find("Camera").gameObject;
                mgm.vrCamera = player.transform.Find("[CameraRig]").gameObject;
                mgm.resolutions = new[] { new Vector2(1280, 720), new Vector2(1920, 1080), new Vector2(2560, 1440) };
                mgm.fullScreens = new[] { "Windowed", "Fullscreen" };
                mgm.inputMethods = new[] { "Left hand", "Right hand", "Touchpad", "Keyboard/Gamepad" };
                Menu("PauseMenu", false, PauseItems);
            }

            GameObject zombie = ZombiePrefab();
            // One zombie 20 units ahead and one 6 behind the start.
            Object.Instantiate(zombie, new Vector3(0, 0, 20), Quaternion.identity).name = "Zombie 0";
            Object.Instantiate(zombie, new Vector3(0, 0, -6), Quaternion.identity).name = "Zombie 1";
            // Health and Nitro pickups 12 and 24 units behind the start, each reactivating after
            // 5.
            foreach (var (name, z) in new[] { ("Health", -12f), ("Nitro", -24f) })
            {
                Powerups pickup = Add<Powerups>(null, name, 0, 0, z);
                pickup.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                pickup.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
                pickup.gameObject.AddComponent<AudioSource>();
                pickup.objectToHide = Make(name + "Mesh", pickup.transform);
                pickup.objectToHide.AddComponent<MeshRenderer>();
                pickup.reactivateTimeInterval = 5f;
            }
            GameObject wall = Make("Wall", null, -12, 0, 10);
            wall.isStatic = true;
            wall.AddComponent<BoxCollider>().size = new Vector3(1, 4, 20);
            SkidTrail trail = Add<SkidTrail>(Make("Skid Trails - Detached").transform, "SkidTrail");
            // The detached trail's persist time is a private field, set to 3 by reflection.
            SetPrivate(trail, "m_PersistTime", 3f);
        }

        public static void Render(string effect)
        {
            GameObject camera = Make("Main Camera", null, 0, 1, -10);
            // Tagged so that Program finds it through Camera.main.
            camera.tag = "MainCamera";
            Camera cam = camera.AddComponent<Camera>();
            // An 8 by 6 target keeps each rendered layer small.
            cam.targetTexture = new RenderTexture(8, 6, 24);
            cam.clearFlags = CameraClearFlags.SolidColor;
            OfflineRender render = camera.AddComponent<OfflineRender>();
            render.Elements.Add(new ObjectIDElement());
            render.Elements.Add(new AORenderElement());
            render.Elements.Add(new VelocityRenderElement());
            camera.AddComponent<OfflineRenderController>();
            // Any value other than none names a component type, which is looked up in the assembly
            // that holds AmbientOcclusion.
            if (effect != "none") camera.AddComponent(typeof(AmbientOcclusion).Assembly.GetType(effect));

            GameObject mesh = Make("Mesh");
            mesh.AddComponent<MeshFilter>();
            mesh.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            // The mesh's ID color is red; Program prints it as _ID_Color after the first frame.
            mesh.AddComponent<ObjectID>().IdColor = new Color(1, 0, 0);
            Add<ClearRenderTexture>(null, "ClearRenderTexture");
        }
    }
}
