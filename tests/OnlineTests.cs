/*
 * Tests for online matches, where a local car and a remote "Opponent" car exchange state through
 * PhotonView streams and Photon player data. They check which effects stay on the sender's
 * vehicle, how scores are counted, and that leaving a match clears the team and disconnects. Every
 * test starts through StartOnline, which wraps MatchTests.StartMatch.
 */
using Example;
using RoadKillerZ;
using UnityEngine;
using Xunit;
using static Tests.MatchTests;
using static Tests.MenuTests;

namespace Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// Input method 3 with the extra argument 1; VR stays optional.
        /// </summary>
        static MyProperties StartOnline(bool vr = false) { return StartMatch(3, vr, 1); }

        /// <summary>
        /// The first child of wheelsParent is read as the front wheel, using its local Y angle.
        /// </summary>
        static float FrontWheel(MyProperties car) { return car.GetComponent<NetPlayer>().wheelsParent.GetChild(0).localEulerAngles.y; }

        [Fact]
        public void RemoteCopyTakesTheOwnersStreamAndTurnsItsWheelsTowardIt()
        {
            MyProperties own = StartOnline();
            MyProperties remote = Car("Opponent");
            Assert.True(own.photonView.isMine);
            Assert.False(remote.photonView.isMine);
            // The owner's wheel angle and health are set so the test can see what the stream
            // carries.
            own.GetComponent<NetPlayer>().wheelsParent.GetChild(0).localRotation = Quaternion.Euler(0, 90, 0);
            own.health = 55;
            remote.health = 100;
            var info = new PhotonMessageInfo { timestamp = 1 };
            // A writing stream collects the owner's view data, and its array then feeds a reading
            // stream on the remote view with the same timestamp.
            var sent = new PhotonStream(true, null);
            own.photonView.SerializeView(sent, info);
            remote.photonView.SerializeView(new PhotonStream(false, sent.ToArray()), info);
            // Health is copied at once when the stream is read.
            Assert.Equal(55, remote.health);
            EngineHost.Frames(1);
            // The wheel eases toward the received angle: 12.8 degrees after one frame and the full
            // 90 after seven more.
            Assert.Equal(12.8f, FrontWheel(remote), 2);
            EngineHost.Frames(7);
            Assert.Equal(90f, FrontWheel(remote), 2);
            Assert.Equal(90f, FrontWheel(own), 2);
        }

        [Fact]
        public void FireNitroAndWeaponChangesReachOnlyTheSendersVehicle()
        {
            MyProperties own = StartOnline();
            MyProperties remote = Car("Opponent");
            Input.SetAxis("Fire", 1);
            Input.SetAxis("Nitro", 1);
            // Both axes are held for twelve frames.
            Driver.Frames(12);
            Assert.True(own.GetComponentInChildren<MachineGun>().muzzleFire.activeSelf);
            Assert.False(remote.GetComponentInChildren<MachineGun>().muzzleFire.activeSelf);
            Assert.True(own.GetComponent<VehicleNitro>().isNitroActive);
            Assert.False(remote.GetComponent<VehicleNitro>().isNitroActive);
            Input.SetAxis("Fire", 0);
            Input.SetAxis("Nitro", 0);
            string screen = Type("change");
            // Only the local Vehicle2 line shows the spent nitro and the weapon switch; the
            // Opponent keeps nitro 100 and the gun.
            Assert.Contains("Vehicle2: top bar 100 | health 100 kills 0 deaths 0 zombies 01 | nitro 88 rockets 05 | weapon rockets", screen);
            Assert.Contains("Opponent: top bar 100 | health 100 kills 0 deaths 0 zombies 00 | nitro 100 rockets 05 | weapon gun", screen);
        }

        [Fact]
        public void TouchedZombieScoresOnThePhotonPlayerAndEveryTenthRefillsRockets()
        {
            MyProperties own = StartOnline();
            PhotonNetwork.player.AddScore(8);
            // The one point beyond the added 8 comes during the 60 frames of down.
            Assert.Contains("photon: connected, score 9", Type("down 60"));
            own.transform.position = new Vector3(0, 0, 20);
            // The tenth zombie raises rockets from 5 to 10, and the Photon score follows the
            // zombie count.
            Assert.Contains("zombies 10 | nitro 100 rockets 10", Type("wait 2"));
            Assert.Equal(10, PhotonNetwork.player.GetScore());
            MyProperties remote = Car("Opponent");
            remote.transform.position = new Vector3(0, 0, -6);
            Type("wait 2");
            // Zombies the remote copy touches add nothing to its owner's score.
            Assert.Equal(0, remote.photonView.owner.GetScore());
        }

        [Fact]
        public void LeavingFromThePauseMenuClearsTheTeamAndDisconnects()
        {
            StartOnline(true);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(PunTeams.Team.blue, PhotonNetwork.player.team);
            // From the pause rows, two downs reach Main Menu, and leaving both disconnects and
            // clears the team.
            string screen = Type("esc", "down", "down", "enter");
            Assert.Contains("[photon: disconnected]", screen);
            Assert.Contains("[scene loaded: MainMenu]", screen);
            Assert.Equal(PunTeams.Team.none, PhotonNetwork.player.team);
        }

        [Fact]
        public void WinCountsOnlyTheOtherClientsVehiclesAndTheResultDisconnects()
        {
            MyProperties own = StartOnline();
            own.kills = 5;
            // Five local kills alone produce no result.
            Assert.DoesNotContain("result:", Type("wait 60"));
            // The result appears only after this opponent command.
            Type("opponent 0 0");
            string screen = Type("wait 60");
            Assert.Contains("Vehicle2: top bar 100 | health 100 kills 5", screen);
            Assert.Contains("result: Win", screen);
            // The result screen disconnects and clears the team after a further wait.
            screen = Type("wait 250");
            Assert.Contains("[photon: disconnected]", screen);
            Assert.Equal(PunTeams.Team.none, PhotonNetwork.player.team);
        }
    }
}
