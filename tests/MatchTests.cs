/*
 * Drives whole matches through the main menu and checks what the player's car and the AI car do:
 * driving and input mapping, gun and rocket damage, ramming, death and respawn, the win and lose
 * screens, pickups, nitro, the HUD and skid trails. Each test starts with StartMatch, then
 * advances frames with Type commands or Driver.Frames and checks components looked up by object
 * name, as well as the text Type returns, such as HUD counters and bracketed log lines like
 * "[sound: ...]". Input axes and keys set by a test stay set across frames until the test changes
 * them.
 */
using System.Linq;
using Example;
using RoadKillerZ;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
    public class MatchTests
    {
        /// <summary>The match as the main menu starts it, with the input method stored as the settings page does.</summary>
        public static MyProperties StartMatch(int inputMethod = 3, bool vr = false, int row = 0)
        {
            Driver.Start(vr);
            PlayerPrefs.SetInt("InputMethod", inputMethod);
            bool controller = vr && inputMethod != 3;
            // row counts downward steps from the first menu entry, so 0 picks the first one.
            for (int i = 0; i < row; i++) Type(controller ? "pad 0 -1" : "down");
            Type(controller ? "trigger 1" : "enter", "wait 10");
            return Car("Vehicle2");
        }

        public static MyProperties Car(string name) { return GameObject.Find(name).GetComponent<MyProperties>(); }

        /// <summary>
        /// Counts Zombie components that still exist, which drops as zombies are destroyed.
        /// </summary>
        static int Zombies() { return Object.FindObjectsOfType<Zombie>().Length; }

        [Fact]
        public void ThrottleSpeedsTheCarBrakeStopsThenReversesAndResetStandsItStill()
        {
            MyProperties car = StartMatch();
            VehicleController vc = car.GetComponent<VehicleController>();
            // Text returned by Type can hold HUD text such as the keyboard hint, so assertions
            // search it for substrings.
            Assert.Contains("KeyboardHint", Type("wait 1"));
            string screen = Type("up 50");
            // speed is the forward velocity times 3.6, so 30 to 40 km/h means about 8.3 to 11.1
            // m/s after 50 throttle steps.
            Assert.InRange(vc.speed, 30f, 40f);
            Assert.DoesNotContain("KeyboardHint", screen);
            Type("down 20");
            Assert.InRange(vc.speed, 0f, 20f);
            Type("down 60");
            Assert.True(vc.speed < -10f);
            // The Return key leads to ResetVehicle, which zeroes the rigidbody velocity; that
            // makes the speed exactly 0.
            Assert.Contains("[Vehicle2 reset]", Type("return"));
            Assert.Equal(0f, vc.speed);
        }

        [Fact]
        public void SeparateAxesAndAltReverseWhenNotContinuous()
        {
            MyProperties car = StartMatch();
            VehicleInput input = car.GetComponent<VehicleInput>();
            VehicleController vc = car.GetComponent<VehicleController>();
            // With continuous mode off, a negative Vertical axis only reverses while an Alt key is
            // held; otherwise it brakes.
            input.continuousForwardAndReverse = false;
            Input.SetAxis("Vertical", -1);
            Input.SetKey(KeyCode.LeftAlt, true);
            // One frame lets the car's input component read the new axis and key state.
            Driver.Frames(1);
            Assert.Equal(-1f, vc.throttleInput);
            Input.SetKey(KeyCode.LeftAlt, false);
            Driver.Frames(1);
            // Releasing Alt with Vertical still at -1 turns the same input into full brake with no
            // throttle.
            Assert.Equal((0f, 1f), (vc.throttleInput, vc.brakeInput));
            input.throttleAndBrakeInput = VehicleInput.ThrottleAndBrakeInput.SeparateAxes;
            Input.SetAxis("Fire2", 0.5f);
            Driver.Frames(1);
            // Vertical is still -1 here, so the zero brake shows that this axis no longer brakes
            // in SeparateAxes mode, while Fire2 now gives the throttle.
            Assert.Equal((0.5f, 0f), (vc.throttleInput, vc.brakeInput));
        }

        [Fact]
        public void GunKillsTheZombieAheadThenDamagesTheAi()
        {
            StartMatch();
            string screen = Type("fire 12");
            Assert.Contains("zombies 01", screen);
            Type("wait 110");
            Assert.Equal(1, Zombies());
            // screen still holds the text from the first burst, which is where the hit sound was
            // logged.
            Assert.Contains("[sound: BulletHit", screen);
            Assert.Contains("AIVehicle: top bar 9", Type("fire 60"));
        }

        [Fact]
        public void GunKillIsCreditedOnceToTheShooter()
        {
            MyProperties car = StartMatch();
            MyProperties ai = Car("AIVehicle");
            Type("fire 12");
            ai.transform.rotation = Quaternion.Euler(0, 90, 0);
            ai.health = 1;
            Type("fire 30");
            // The AI is set to 1 health so the next burst kills it; the following burst checks
            // that hitting the dead car adds no second kill.
            Assert.Equal(1, car.kills);
            Assert.Equal(1, ai.deaths);
            Assert.Contains("kills 1 deaths 0", Type("fire 30"));
            Assert.Equal(1, car.kills);
        }

        [Fact]
        public void RocketsCountDownFlyForwardDamageAndClickWhenEmpty()
        {
            MyProperties car = StartMatch();
            // The AI gets no rockets, so the only Projectile that exists afterwards must be the
            // player's.
            GameObject.Find("AIVehicle").transform.GetComponentInChildren<RocketLauncher>().rocketCount = 0;
            Assert.Contains("weapon rockets", Type("change"));
            string screen = Type("fire");
            Assert.Contains("rockets 04", screen);
            Projectile rocket = Object.FindObjectsOfType<Projectile>().Single();
            // A rocket carries its shooter's transform instance id and is unparented, so it flies
            // on its own instead of following the launcher.
            Assert.Equal(car.transform.GetInstanceID(), rocket.id);
            Assert.Null(rocket.transform.parent);
            Assert.Contains("zombies 01", Type("wait 20"));
            Assert.Contains("rockets 03", Type("wait 10", "fire"));
            // A rocket hit leaves the AI's bar at 75 and records the player as the last shooter.
            Assert.Contains("AIVehicle: top bar 75", Type("wait 30"));
            Assert.Equal(car.transform.GetInstanceID(), Car("AIVehicle").lastShooterId);
            Assert.Contains("rockets 02", Type("fire 20"));
            car.GetComponentInChildren<RocketLauncher>().rocketCount = 0;
            screen = Type("fire 70");
            // Splitting on the marker gives one more piece than there are matches, so two clicks
            // from an empty launcher give three pieces.
            Assert.Equal(2, screen.Split("[sound: NoMissile").Length - 1);
        }

        [Fact]
        public void UnspentRocketGoesAfterTenSeconds()
        {
            MyProperties car = StartMatch();
            // With the zombie removed and the AI moved aside, the rocket meets nothing and can
            // only go when its lifetime ends.
            Object.Destroy(GameObject.Find("Zombie 0"));
            GameObject.Find("AIVehicle").transform.position = new Vector3(50, 0, 0);
            Type("change", "fire");
            // The checks at 490 and 510 steps bracket the ten-second lifetime named in the test.
            Type("wait 490");
            Assert.Single(Object.FindObjectsOfType<Projectile>());
            Type("wait 20");
            Assert.Empty(Object.FindObjectsOfType<Projectile>());
        }

        [Fact]
        public void AiGunFiresOnlyWhileItsRayMeetsALivingVehicleAndItsLauncherWhileItHasRockets()
        {
            MyProperties car = StartMatch();
            GameObject aiMuzzle = GameObject.Find("AIVehicle").transform.GetComponentInChildren<MachineGun>().muzzleFire;
            Type("wait 10");
            // Before the player fires, the AI gun is idle, and its launcher holds 2 rockets.
            Assert.False(aiMuzzle.activeSelf);
            Assert.Equal(2, GameObject.Find("AIVehicle").transform.GetComponentInChildren<RocketLauncher>().rocketCount);
            Type("fire 12", "wait 20");
            Assert.True(aiMuzzle.activeSelf);
            Assert.True(car.health < 100);
            Transform ai = GameObject.Find("AIVehicle").transform;
            // Pitching the AI straight up points its ray away from every vehicle, and the muzzle
            // flash goes off within 2 steps.
            ai.rotation = Quaternion.Euler(-90, 0, 0);
            Type("wait 2");
            Assert.False(aiMuzzle.activeSelf);
            ai.rotation = Quaternion.Euler(0, 180, 0);
            Type("wait 60");
            // With yaw 180, the AI spends both of its rockets within 60 steps.
            Assert.Equal(0, GameObject.Find("AIVehicle").transform.GetComponentInChildren<RocketLauncher>().rocketCount);
            // A car at 0 health no longer counts as a living target, so the AI gun stops.
            car.health = 0;
            Type("wait 20");
            Assert.False(aiMuzzle.activeSelf);
        }

        [Fact]
        public void RamDamagesTheSlowerCarByTheRammersStrengthAndWallsBySpeed()
        {
            MyProperties car = StartMatch();
            MyProperties ai = Car("AIVehicle");
            Object.Destroy(GameObject.Find("Zombie 0"));
            // The car starts at z 47 facing -z and moving at 10 m/s toward the AI. The rammer's
            // strength costs the AI 7 health while the car itself loses only 2, and the AI records
            // the car as its last shooter.
            car.transform.position = new Vector3(0, 0, 47);
            car.transform.rotation = Quaternion.Euler(0, 180, 0);
            car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -10);
            Type("wait 30");
            Assert.Equal(100 - 7, ai.health);
            Assert.Equal(car.transform.GetInstanceID(), ai.lastShooterId);
            Assert.Equal(100 - 2, car.health);

            car.transform.position = new Vector3(-8, 0, 10);
            car.transform.rotation = Quaternion.Euler(0, 270, 0);
            car.GetComponent<Rigidbody>().velocity = new Vector3(-30, 0, 0);
            Type("wait 10");
            // A 30 m/s wall hit costs 5 and leaves exactly one WallHitFast object, so health goes
            // from 98 to 93.
            Assert.Equal(98 - 5, car.health);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "WallHitFast");

            // The car spends one step away from the wall before the second hit.
            car.transform.position = new Vector3(0, 0, 10);
            Type("wait 1");
            car.transform.position = new Vector3(-6, 0, 10);
            car.transform.rotation = Quaternion.Euler(0, 90, 0);
            car.GetComponent<Rigidbody>().velocity = new Vector3(-30, 0, 0);
            Type("wait 10");
            // This hit is at the same speed but the car faces away from its motion, and it still
            // costs 5 (93 to 88).
            Assert.Equal(93 - 5, car.health);
        }

        [Fact]
        public void DeathComesOnceRespawnsAtTheTeamPointAndCreditsTheLastShooter()
        {
            MyProperties car = StartMatch();
            MyProperties ai = Car("AIVehicle");
            // The last shooter is set by hand so that a death at 0 health is credited to the
            // player as a kill.
            ai.lastShooterId = car.transform.GetInstanceID();
            ai.health = 0;
            string screen = Type("wait 5");
            Assert.Equal((1, 1), (ai.deaths, car.kills));
            Assert.Contains("[sound: ExplosionSound]", screen);
            Assert.True(ai.isDead && ai.explosion.activeSelf && ai.engineFire.gameObject.activeSelf);
            // Moving the dead AI shows that respawn uses the team point (0, 0.2, 40), not the
            // place where it died.
            ai.transform.position = new Vector3(30, 0, 30);
            Type("wait 480");
            Assert.True(ai.isDead);
            // Still dead after 480 steps, and the death count has not grown, so death is counted
            // once however long health stays at 0.
            Assert.Equal(1, ai.deaths);
            Type("wait 30");
            Assert.Equal((false, 100), (ai.isDead, ai.health));
            Assert.Equal(new Vector3(0, 0.2f, 40).ToString(), ai.transform.position.ToString());
        }

        [Fact]
        public void FifthPlayerDeathShowsTheLoseScreenThenTheMainMenu()
        {
            MyProperties car = StartMatch();
            // Four earlier deaths make this the fifth, which ends the match with the lose screen;
            // the main menu loads within 250 more steps.
            car.deaths = 4;
            car.health = 0;
            Assert.Contains("result: Lose", Type("wait 5"));
            Assert.Contains("[scene loaded: MainMenu]", Type("wait 250"));
        }

        [Fact]
        public void WinScreenWhenTheAiIsDeadAndKillsReachFivePerOpponent()
        {
            MyProperties car = StartMatch();
            Car("AIVehicle").health = 0;
            car.kills = 4;
            // Against one opponent, 4 kills are not enough for a win even while the AI is dead; 5
            // are.
            Assert.DoesNotContain("result:", Type("wait 60"));
            car.kills = 5;
            Assert.Contains("result: Win", Type("wait 60"));
        }

        [Fact]
        public void HeartbeatBelowTwentySixAndAFlippedCarIsResetAfterFiveHundredSteps()
        {
            MyProperties car = StartMatch();
            // 25 is the highest health that starts the heartbeat, and 26 stops it again.
            car.health = 25;
            Type("wait 2");
            Assert.True(car.heartBeat.isPlaying);
            car.health = 26;
            Type("wait 2");
            Assert.False(car.heartBeat.isPlaying);
            car.transform.rotation = Quaternion.Euler(0, 0, 90);
            // A car rolled onto its side is reset only after it has stayed flipped for more than
            // 499 steps and no more than 501.
            Assert.DoesNotContain("reset", Type("wait 499"));
            Assert.Contains("[Vehicle2 reset]", Type("wait 2"));
        }

        [Fact]
        public void PickupsHealFillNitroHideAndComeBack()
        {
            MyProperties car = StartMatch();
            car.health = 40;
            // Reversing for 100 steps from the start reaches the pickups: repair gives health 100
            // and nitro rises to 200.
            string screen = Type("down 100") + Type("wait 20");
            Assert.Contains("[Vehicle2 repaired]", screen);
            Assert.Contains("health 100", screen);
            Assert.Contains("nitro 200", screen);
            Assert.Contains("Health hidden Nitro hidden", screen);
            Assert.False(GameObject.Find("Health").transform.GetComponentInChildren<MeshRenderer>(true).enabled);
            // Both pickups show again within 250 steps.
            Assert.Contains("Health shown Nitro shown", Type("wait 250"));

            MyProperties ai = Car("AIVehicle");
            // The AI placed at z -24 takes the nitro pickup there within one step.
            ai.transform.position = new Vector3(0, 0, -24);
            Type("wait 1");
            Assert.Equal(200f, ai.GetComponent<TestAI>().totalNitro);
        }

        [Fact]
        public void TouchedZombiesScoreAndEveryTenthPointSetsRocketsToTen()
        {
            MyProperties car = StartMatch();
            car.score = 8;
            Assert.Contains("zombies 09", Type("down 60"));
            car.transform.position = new Vector3(0, 0, 20);
            // Reaching 10 points sets the rocket counter to 10, up from the 5 the car starts with.
            Assert.Contains("zombies 10 | nitro 100 rockets 10", Type("wait 2"));
        }

        [Fact]
        public void NitroBoostsAndDrainsOneAStepUntilItEndsWithTheFinishSound()
        {
            MyProperties car = StartMatch();
            string screen = Type("nitro 50");
            // Nitro drains one unit a step, from 100 to 50 after 50 steps.
            Assert.Contains("nitro 50", screen);
            Assert.Contains("[sound: NitroStart]", screen);
            Assert.True(car.GetComponent<VehicleController>().speed > 30f);
            screen = Type("nitro 60");
            Assert.Contains("nitro 0", screen);
            Assert.Contains("[sound: NitroFinish]", screen);
            Assert.False(car.GetComponent<VehicleNitro>().isNitroActive);

            // In Impulse mode with 100 nitro, the stopped car moved clear at z -100 is pushed to
            // 50 to 61 m/s within 20 steps.
            car.GetComponent<VehicleNitro>().mode = VehicleNitro.Mode.Impulse;
            car.GetComponent<VehicleNitro>().total = 100;
            car.transform.position = new Vector3(0, 0, -100);
            car.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Type("nitro 20");
            Assert.InRange(car.GetComponent<Rigidbody>().velocity.magnitude, 50f, 61f);
        }

        [Fact]
        public void HudShowsBarsByScaleTwoDigitCountersAndTheSelectedWeapon()
        {
            MyProperties car = StartMatch();
            Hud hud = car.GetComponentInChildren<Hud>();
            car.health = 50;
            Type("wait 1");
            // The health bar scale is health over 100, so 50 health gives 0.5.
            Assert.Equal((0.5f, 10.75f), (hud.hpFill.localScale.z, hud.tophpFill.localScale.z));
            Assert.Equal("05", hud.rocketLauncher.GetComponentInChildren<TextMesh>(true).text);
            hud.UpdateProgressBar("Nitro", 100);
            // The nitro bar is scaled against 200, so 100 gives 0.5.
            Assert.Equal(0.5f, hud.nitroFill.localScale.z);
            Type("change");
            // Changing weapon hides the machine gun icon and shows the rocket launcher icon.
            Assert.Equal((false, true), (hud.machineGun.gameObject.activeSelf, hud.rocketLauncher.gameObject.activeSelf));
            Car("AIVehicle").health = 20;
            Assert.Contains("AIVehicle: top bar 20", Type("wait 1"));
        }

        [Fact]
        public void DetachedSkidTrailGoesAfterItsPersistTime()
        {
            StartMatch();
            // Three skid trails exist at the start of a match, and exactly one of them is gone
            // between step 125 and step 145.
            Assert.Equal(3, Object.FindObjectsOfType<SkidTrail>().Length);
            Type("wait 125");
            Assert.Equal(3, Object.FindObjectsOfType<SkidTrail>().Length);
            Type("wait 20");
            Assert.Equal(2, Object.FindObjectsOfType<SkidTrail>().Length);
        }
    }
}
