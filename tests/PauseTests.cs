/*
 * Tests for the in-match pause menu in two forms: the screen form, a GameMenu shown as rows, and
 * the VR form, listed as "pause menu:" with * marking the highlight. They also test how
 * GameManager stores volumes. Pausing sets Time.timeScale and AudioListener.volume to 0, and
 * resuming restores time and sets the listener to the stored SFX step divided by ten. Volume
 * changes go through PlayerPrefs, so they are still there after a return to the main menu.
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
    public class PauseTests
    {
        [Fact]
        public void CancelOpensThePauseRowsAtThePlaceholderAndStopsTimeAndCancelResumes()
        {
            StartMatch();
            // Changing the step after the start shows that resuming reads the current value: 4
            // gives 0.4.
            PlayerPrefs.SetInt("SfxVolume", 4);
            string screen = Type("esc");
            Assert.Contains("  > Resume\n    Settings\n    Main Menu", screen);
            Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
            // Positions are compared as text, so they must match only to the printed precision.
            Assert.Equal(GameObject.Find("MenuPlaceholder").transform.position.ToString(), Object.FindObjectOfType<GameMenu>().transform.position.ToString());
            screen = Type("esc");
            Assert.DoesNotContain("Resume", screen);
            Assert.Equal((1f, 0.4f), (Time.timeScale, AudioListener.volume));
        }

        [Fact]
        public void PauseRowsOpenSettingsAndLoadTheMainMenu()
        {
            StartMatch();
            // The pause settings show only the volume rows and Back, with the defaults 6 and 7.
            Assert.Contains("  > Music Volume: 6\n    SFX Volume: 7\n    Back\n", Type("esc", "down", "enter"));
            // Enter on a volume row keeps the list open, and time stays stopped.
            string screen = Type("enter", "down", "enter");
            Assert.Contains("  > SFX Volume: 7\n    Back\n", screen);
            Assert.Equal(0f, Time.timeScale);
            // Cancel goes back to the pause rows with Settings highlighted.
            screen = Type("esc");
            Assert.Contains("  > Settings", screen);
            Assert.DoesNotContain("Volume", screen);
            Assert.Contains("  > Settings", Type("enter", "down", "down", "enter"));
            // Loading the main menu from pause puts timeScale back to 1.
            Assert.Contains("[scene loaded: MainMenu]", Type("down", "enter"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void InGameMenuPausesResumesAndPausesAgain()
        {
            StartMatch(vr: true);
            Assert.Contains("pause menu:", Type("esc"));
            Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
            Assert.DoesNotContain("pause menu:", Type("esc"));
            // Resuming sets the listener to the default SFX step 7 as 0.7.
            Assert.Equal((1f, 0.7f), (Time.timeScale, AudioListener.volume));
            Assert.Contains("pause menu:", Type("esc"));
        }

        [Fact]
        public void InGameMenuHighlightCyclesThroughResumeSettingsAndMainMenu()
        {
            StartMatch(vr: true);
            Type("esc");
            // The three rows wrap both ways.
            Assert.Contains("pause menu: Resume *Settings Main Menu", Type("down"));
            Assert.Contains("pause menu: Resume Settings *Main Menu", Type("down"));
            Assert.Contains("pause menu: *Resume Settings Main Menu", Type("down"));
            Assert.Contains("pause menu: Resume Settings *Main Menu", Type("up"));
            string screen = Type("enter");
            Assert.Contains("[scene loaded: MainMenu]", screen);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void InGameMenuVolumeRowsStepTheirMaterialsWithinBoundsAndStoreThroughGameManager()
        {
            StartMatch(vr: true);
            string screen = Type("esc", "down", "enter");
            // Labels and values are separate objects, and a value's material name carries its
            // step.
            Assert.Contains("*Music *MusicValue=vol6 SFX SfxValue=vol7", screen);
            // Music clamps at step 10, which is reported as 1.
            Assert.Contains("*MusicValue=vol10", Type("right", "right", "right", "right", "right"));
            Assert.Equal(new[] { 1f, 0.7f }, Object.FindObjectOfType<GameManager>().CurrentAudioSettings());
            screen = Type(Enumerable.Repeat("left", 8).Prepend("down").ToArray());
            // In this menu SFX stops at step 1 after eight lefts from 7, while the screen settings
            // list reaches 0.
            Assert.Contains("*SFX *SfxValue=vol1", screen);
            Assert.Equal(1, PlayerPrefs.GetInt("SfxVolume"));
            Assert.Contains("*Back", Type("down"));
            // Back returns to the pause rows with Settings highlighted.
            Assert.Contains("pause menu: Resume *Settings Main Menu", Type("enter"));
            Assert.Contains("[scene loaded: MainMenu]", Type("down", "enter"));
            screen = Type("down", "down", "enter");
            // The main menu's settings read the values stored from the match.
            Assert.Contains("Music Volume: 10", screen);
            Assert.Contains("SFX Volume: 1", screen);
        }

        [Fact]
        public void GameManagerStoresVolumesAsTheMenuSteps()
        {
            StartMatch();
            var manager = Object.FindObjectOfType<GameManager>();
            manager.SetMusicVolume(0.3f);
            manager.SetSfxVolume(1f);
            // The float volumes are stored as steps of ten: 0.3 becomes 3 and 1 becomes 10.
            Assert.Equal((3, 10), (PlayerPrefs.GetInt("MusicVolume"), PlayerPrefs.GetInt("SfxVolume")));
            Assert.Equal(new[] { 0.3f, 1f }, manager.CurrentAudioSettings());
        }
    }
}
