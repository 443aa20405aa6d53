/*
 * xUnit tests that drive the main menu of the running game through Driver by typing command lines,
 * then check the text screen it returns, PlayerPrefs, engine state and the objects found in the
 * scene. Each test calls Driver.Start first so that it begins from a fresh menu. The Type helper
 * chains commands and keeps only the last screen, and the other test classes import it statically.
 * The assembly attribute runs tests one at a time, since they share static state such as
 * PlayerPrefs, Screen and the loaded scene.
 */
using System.Linq;
using Example;
using RoadKillerZ;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class MenuTests
    {
        /// <summary>Types each line into the running game; returns the last screen.</summary>
        public static string Type(params string[] lines)
        {
            // Reading the screen first means a call with no lines still returns the current
            // screen.
            string screen = Driver.Screen();
            // Each command's screen replaces the one before it, so assertions see the state after
            // the whole sequence.
            foreach (string line in lines) screen = Driver.Type(line);
            return screen;
        }

        [Fact]
        public void DownMovesTheHighlightFromTheFirstRowToTheSecond()
        {
            // VrTests passes true here for its controller-driven runs.
            Driver.Start(false);
            // "  > " marks the highlighted row, and the other rows are indented by four spaces,
            // which later prefix counts rely on.
            Assert.Contains("  > Singleplayer", Driver.Screen());
            Assert.Contains("  > Multiplayer", Driver.Type("down"));
        }

        [Fact]
        public void RowsWrapAtBothEndsAndAHeldKeyMovesOnceWithTheKeyTone()
        {
            Driver.Start(false);
            // Up from the first row wraps to the last row, Quit, and the following down wraps back
            // to Singleplayer.
            Assert.Contains("  > Quit", Type("up"));
            Assert.Contains("  > Singleplayer", Type("down"));
            // The count turns this into a held press, yet the highlight moves by only one row and
            // plays KeyTone once.
            string screen = Type("down 5");
            Assert.Contains("  > Multiplayer", screen);
            Assert.Contains("[sound: KeyTone]", screen);
            // The row order is therefore Singleplayer, Multiplayer, Settings, Quit.
            Assert.Contains("  > Settings", Type("down"));
        }

        /// <summary>
        /// Row 0 (Singleplayer) stores game type 0 and row 1 (Multiplayer) stores 1, and both load
        /// CarSelection.
        /// </summary>
        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 1)]
        public void PlayRowsStoreTheGameTypeAndLoadTheMatch(int row, int gameType)
        {
            Driver.Start(false);
            for (int i = 0; i < row; i++) Type("down");
            Assert.Contains("[scene loaded: CarSelection]", Type("enter"));
            Assert.Equal(gameType, PlayerPrefs.GetInt("GameType"));
            Assert.Equal(gameType, GameManager.gameType);
        }

        [Fact]
        public void QuitRowQuitsTheGame()
        {
            Driver.Start(false);
            // Up wraps to Quit, and enter there both prints the quit and sets
            // EngineHost.QuitRequested.
            Assert.Contains("(the game has quit)", Type("up", "enter"));
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void SettingsChangeWithinTheirBoundsAreStoredAppliedAndRedrawnWithTheCursorKept()
        {
            Driver.Start(false);
            string screen = Type("down", "down", "enter");
            Assert.Contains("  > Resolution: 1280 x 720 @ 60Hz", screen);
            Assert.Contains("Input Method: Right hand", screen);
            // Setting values clamp instead of wrapping, so left at index 0 stays on 1280 x 720.
            Assert.Contains("  > Resolution: 1280 x 720 @ 60Hz", Type("left"));
            // Three rights from index 0 stop at index 2, so the last press is clamped, and index 1
            // is 1920 wide. The index is stored and Screen.width is applied at once.
            Assert.Contains("  > Resolution: 2560 x 1440 @ 60Hz", Type("right", "right", "right"));
            Assert.Equal(2, PlayerPrefs.GetInt("Resolution"));
            Assert.Equal(2560, Screen.width);

            Assert.Contains("  > Fullscreen: Fullscreen", Type("down", "right"));
            Assert.True(Screen.fullScreen);
            Assert.Contains("  > Fullscreen: Windowed", Type("left"));

            // Quality starts at 5, so right is clamped on Fantastic and left gives level 4.
            Assert.Contains("  > Graphics Quality: Fantastic", Type("down", "right"));
            Assert.Contains("  > Graphics Quality: Beautiful", Type("left"));
            Assert.Equal(4, QualitySettings.GetQualityLevel());

            // Input method starts at 1 (Right hand), so three rights clamp at 3.
            Assert.Contains("  > Input Method: Keyboard/Gamepad", Type("down", "right", "right", "right"));
            Assert.Equal(3, PlayerPrefs.GetInt("InputMethod"));
            // Music starts at 6, so five rights clamp at 10, and nine lefts take SFX from 7 down
            // to 0.
            Assert.Contains("  > Music Volume: 10", Type("down", "right", "right", "right", "right", "right"));
            screen = Type(Enumerable.Repeat("left", 9).Prepend("down").ToArray());
            Assert.Contains("  > SFX Volume: 0", screen);
            Assert.Equal(0, PlayerPrefs.GetInt("SfxVolume"));
            // Six setting rows plus Back make seven rows, counted by their prefixes.
            Assert.Equal(7, screen.Split('\n').Count(l => l.StartsWith("    ") || l.StartsWith("  >")));
        }

        [Fact]
        public void BackRowAndCancelReturnToTheMainMenuOnSettings()
        {
            Driver.Start(false);
            // Up from Resolution wraps to Back, and enter returns to the main menu with Settings
            // highlighted.
            string screen = Type("down", "down", "enter", "up", "enter");
            Assert.Contains("  > Settings", screen);
            Assert.DoesNotContain("Resolution", screen);
            // Cancel leaves settings in the same way as the Back row.
            screen = Type("enter", "esc");
            Assert.Contains("  > Settings", screen);
            Assert.Contains("    Quit", screen);
        }

        [Fact]
        public void DefaultsAreWrittenOnceAndStoredValuesAreAppliedAtTheNextStart()
        {
            Driver.Start(false);
            Assert.Equal(1, PlayerPrefs.GetInt("IsFirstRun"));
            // The defaults in row order are resolution 0, fullscreen 0, quality 5, input 1, music
            // 6 and sfx 7.
            Assert.Equal(new[] { 0, 0, 5, 1, 6, 7 }, Object.FindObjectOfType<MenuGameManager>().CurrentSettings);
            PlayerPrefs.SetInt("Resolution", 1);
            PlayerPrefs.SetInt("MusicVolume", 2);
            // Reloading without a reset keeps PlayerPrefs, so index 1 applies width 1920 and music
            // shows 2.
            EngineHost.LoadScene("MainMenu");
            Assert.Equal(1920, Screen.width);
            Assert.Contains("Music Volume: 2", Type("down", "down", "enter"));
        }

        [Fact]
        public void MusicStartsAfterSevenSecondsAndVolumesFollowTheStoredSteps()
        {
            Driver.Start(false);
            // The music starts between 340 and 350 waited units. Volumes are the stored steps
            // divided by ten: 6 gives 0.6 and 7 gives 0.7.
            Assert.Contains("music 0.6 waiting | effects 0.7 0.7 | garage 0.7", Type("wait 340"));
            string screen = Type("wait 10");
            Assert.Contains("[sound: Music]", screen);
            Assert.Contains("music 0.6 playing", screen);
            PlayerPrefs.SetInt("MusicVolume", 3);
            PlayerPrefs.SetInt("SfxVolume", 9);
            // A single wait picks up the changed steps (3 gives 0.3, 9 gives 0.9), while the
            // garage stays at 0.7.
            Assert.Contains("music 0.3 playing | effects 0.9 0.9 | garage 0.7", Type("wait 1"));
        }

        [Fact]
        public void ZombiesAppearEveryThreeSecondsAtChildPointsUpToTheCap()
        {
            Driver.Start(false);
            // No zombie exists after 140 units and one exists after 150, which matches the
            // three-second interval.
            Type("wait 140");
            Assert.Empty(Object.FindObjectsOfType<Zombie>());
            Type("wait 10");
            Zombie first = Assert.Single(Object.FindObjectsOfType<Zombie>());
            Assert.Equal("Zombie 0", first.name);
            Assert.Equal("ZombieSpawner", first.transform.parent.name);
            // Spawn points are children of ZombieSpawner at x -4, 0 or 4.
            Assert.Contains(first.transform.position.x, new[] { -4f, 0f, 4f });
            Type("wait 1000");
            // Spawning stops at five zombies, named with their index.
            Assert.Equal(new[] { "Zombie 0", "Zombie 1", "Zombie 2", "Zombie 3", "Zombie 4" }, Object.FindObjectsOfType<Zombie>().Select(z => z.name));
        }
    }
}
