/*
 * Drives the game through GameDriver to show that audio volumes, the Survival unlock, a milestone
 * and a Countdown score written by the game's own save points come back when a new GameDriver
 * starts on the same save folder. It also shows that Options.txt and Scores.txt are read the way
 * the game writes them. Private game state is reached by reflection through GameDriver.Get and
 * Set. SaveFile and the container name give the folder layout the tests seed, delete and read
 * directly. The first test hands its SaveFolder to a second driver to stand for a restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitron.Tests
{
    // The options, milestones and scores are saved by the game's own triggers and are back at the next start.
    public class SaveTests
    {
        /// <summary>
        /// Subfolder of the save folder that holds Options.txt and Scores.txt; the tests build
        /// paths with it to seed, delete or read those files directly.
        /// </summary>
        const string SAVE_CONTAINER = "Orbitron Revolution Save 1_1";

        static string SaveFile(GameDriver driver, string name)
        {
            return Path.Combine(driver.SaveFolder, SAVE_CONTAINER, name);
        }

        /// <summary>
        /// Reads the private mAchievementInfo array by reflection and indexes it by the enum's
        /// integer value, so the enum order must match the array order. The element is unboxed to
        /// tAchievementInfo to read its state.
        /// </summary>
        static bool Milestone(GameDriver driver, AchievementManager.eAchievementType type)
        {
            Array info = GameDriver.Get<Array>(driver.Game.mAchievementManager, "mAchievementInfo");
            return ((AchievementManager.tAchievementInfo)info.GetValue((int)type)).mAchievementState;
        }

        /// <summary>
        /// Fills one page of five rows from rank 0 of the given list; an empty list leaves page[0]
        /// null, which gives 0 instead of a null dereference.
        /// </summary>
        static int TopScore(GameDriver driver, int list_index)
        {
            TopScoreEntryPC[] page = new TopScoreEntryPC[5];
            driver.Game.GetScores().fillPageFromFullList(list_index, 0, page);
            return page[0] == null ? 0 : page[0].Score;
        }

        [Fact]
        public void VolumesUnlockMilestoneAndScoresSurviveQuitViaExitAndRestart()
        {
            string folder;
            float music, effects;
            // The first driver plays and quits; its SaveFolder is kept so the second driver below
            // restarts on the same files.
            using (GameDriver driver = new GameDriver())
            {
                folder = driver.SaveFolder;
                driver.StartToMainMenu();

                // AUDIO OPTIONS: music and effects down, leave with Esc (saves the options)
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_SUBMENU_AUDIO_OPTIONS);
                driver.Frames(30);
                // Twelve steps left on music and, after Down moves to effects, six on effects
                // leave two different values below full. The assert needs them to differ so that a
                // swap of the two on reload would be caught.
                driver.Press(Keys.Left, 12);
                driver.Press(Keys.Down);
                driver.Frames(40);
                driver.Press(Keys.Left, 6);
                music = driver.Game.GetUserPreferences_MusicVolume();
                effects = driver.Game.GetUserPreferences_EffectsVolume();
                Assert.True(music < 1.0f && effects < 1.0f && music != effects);
                driver.Press(Keys.Escape);
                driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_FULL_MENU);
                // Line index 2 of Options.txt holds the music volume, so this compares its text
                // form with the float's ToString rather than a parsed value.
                Assert.Equal(music.ToString(), File.ReadAllLines(SaveFile(driver, "Options.txt"))[2]);

                // Survival is unlocked by 3 minutes of Guardian play: the game's own unlock is called here.
                driver.Game.UnlockSurvivalMode();

                // A Countdown game finished without dying earns TURN AND BURN; the timer is set near its end
                // after a few recorded seconds (a replay of a handful of frames would fade between its loops).
                driver.StartGameFromMainMenu(1);
                // The mode's private Stopwatch is fetched here so its private _elapsed ticks can
                // be overwritten after a few seconds of play.
                Stopwatch game_timer = GameDriver.Get<Stopwatch>(driver.Game.mGameModeManager, "mStopwatchTimer");
                driver.Game.SetPoints(4321);
                driver.Frames(240);
                // 179.5 times Stopwatch.Frequency ticks is 179.5 seconds, half a second short of
                // the three-minute Countdown, so the mode ends by its own timer within a few
                // frames.
                GameDriver.Set(game_timer, "_elapsed", (long)(179.5 * Stopwatch.Frequency));
                // Waits, up to 600 frames, until the game is over and the flag for saving scores
                // during the fade to black is back to false before the milestone is checked.
                driver.FramesUntil(() => driver.Game.IsGameOver() && !driver.Game.mSaveLoadManager.mSaveScoresDuringFadeToBlack, 600);
                Assert.True(Milestone(driver, AchievementManager.eAchievementType.ACHIEVEMENT_TYPE__TURN_AND_BURN));

                // Back to the main menu from the replay that follows: the pause menu's EXIT -> YES.
                driver.FramesUntil(() => driver.Game.mReplaySystem.IsActive() && !driver.Game.IsFadeToBlackSystemActive(), 3000);
                // Escape opens the pause menu over the replay; the key list then picks EXIT and
                // confirms YES, and the wait after it allows for the fade back to the main menu.
                driver.Press(Keys.Escape);
                driver.Frames(30);
                foreach (Keys key in new[] { Keys.Down, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter })
                {
                    driver.Press(key);
                }
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && driver.Menu.mState == MainMenu.Actions.MENU_FULL_MENU && !driver.Game.IsFadeToBlackSystemActive(), 3000);

                // What the next start reads of the options and scores is what EXIT writes.
                File.Delete(SaveFile(driver, "Options.txt"));
                File.Delete(SaveFile(driver, "Scores.txt"));
                driver.Frames(30);
                // Six Downs and Enter pick the main menu's EXIT; Down and Enter then confirm it.
                for (int i = 0; i < 6; i++)
                {
                    driver.Press(Keys.Down);
                }
                driver.Press(Keys.Enter);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.Frames(30);
                Assert.True(File.Exists(SaveFile(driver, "Options.txt")));
                Assert.True(File.Exists(SaveFile(driver, "Scores.txt")));
            }
            // A new driver on the same folder stands for the next start of the game.
            using (GameDriver driver = new GameDriver(folder))
            {
                driver.StartToMainMenu();
                Assert.Equal(music, driver.Game.GetUserPreferences_MusicVolume());
                Assert.Equal(effects, driver.Game.GetUserPreferences_EffectsVolume());
                Assert.True(driver.Game.gSURVIVAL_MODE_UNLOCKED);
                Assert.Equal(4321, driver.Game.mUsersLocalScore_COUNTDOWN);
                // The score must be both the Countdown best kept with the options and the top row
                // of list 0, the Countdown list.
                Assert.Equal(4321, TopScore(driver, 0));
                Assert.True(Milestone(driver, AchievementManager.eAchievementType.ACHIEVEMENT_TYPE__TURN_AND_BURN));
            }
        }

        [Fact]
        public void PressStartMakesTheSaveDeviceReadyAndAFirstStartCreatesTheScoresFile()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && !driver.Game.IsFadingToBlack(), 3000);
                // The main menu is reached without StartToMainMenu, and the save device is not
                // ready yet at that point.
                Assert.False(driver.Game.IsSaveDeviceReady());
                driver.StartToMainMenu();
                Assert.True(driver.Game.IsSaveDeviceReady());

                // no files yet: fresh empty scores, saved
                using (BinaryReader reader = new BinaryReader(File.OpenRead(SaveFile(driver, "Scores.txt"))))
                {
                    // Scores.txt starts with the major and minor version as two 32-bit ints,
                    // followed by the data the TopScoreListContainerPC reader constructor parses.
                    Assert.Equal(OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR, reader.ReadInt32());
                    Assert.Equal(OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR, reader.ReadInt32());
                    TopScoreListContainerPC scores = new TopScoreListContainerPC(reader);
                    // The three list sizes, lists 0 to 2, are summed so a single assert proves
                    // each one empty.
                    Assert.Equal(0, scores.getFullListSize(0) + scores.getFullListSize(1) + scores.getFullListSize(2));
                }
                Assert.Equal(0, driver.Game.GetScores().getFullListSize(0));
            }
        }

        [Fact]
        public void TheChecksumMarksATamperedOptionsFileAndADamagedScoresFileGivesFreshScoresSaved()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Options.txt whose Countdown best was raised from 1000 to 999999 after its checksum was written
                string checksum = OrbitronGame.getChecksum(((double)OrbitronGame.GarbleScore(1000) + OrbitronGame.GarbleScore(0) + OrbitronGame.GarbleScore(0)).ToString());
                Assert.NotEqual(checksum, OrbitronGame.getChecksum(((double)OrbitronGame.GarbleScore(999999) + OrbitronGame.GarbleScore(0) + OrbitronGame.GarbleScore(0)).ToString()));
                Directory.CreateDirectory(Path.Combine(driver.SaveFolder, SAVE_CONTAINER));
                // Lines joined with \n: index 2 is the music volume, 3 the effects volume, 5 to 7
                // the three scores, and the last line the checksum.
                File.WriteAllText(SaveFile(driver, "Options.txt"), string.Join("\n", "1", "1", (0.3f).ToString(), (0.6f).ToString(), "42", "999999", "0", "0", checksum));
                // Scores.txt cut off inside the first list
                using (BinaryWriter writer = new BinaryWriter(File.Create(SaveFile(driver, "Scores.txt"))))
                {
                    // The first two ints stand where the version pair goes; the file ends after
                    // the three ints that follow them.
                    writer.Write(1);
                    writer.Write(1);
                    writer.Write(3);
                    writer.Write(5);
                    writer.Write(2);
                }

                driver.StartToMainMenu();

                // tampered: marked, and the values are taken as read
                Assert.True(driver.Get<bool>("mFileHasBeenTamperedWith"));
                Assert.Equal(0.3f, driver.Game.GetUserPreferences_MusicVolume());
                Assert.Equal(0.6f, driver.Game.GetUserPreferences_EffectsVolume());
                Assert.True(driver.Game.gSURVIVAL_MODE_UNLOCKED);
                // The raised best is kept even though the checksum failed; the flag only marks the
                // file.
                Assert.Equal(999999, driver.Game.mUsersLocalScore_COUNTDOWN);

                // damaged scores: fresh empty lists, saved over the damaged file
                Assert.Equal(0, driver.Game.GetScores().getFullListSize(0));
                using (BinaryReader reader = new BinaryReader(File.OpenRead(SaveFile(driver, "Scores.txt"))))
                {
                    // Skips the 8 bytes of the two version ints before the lists are read.
                    reader.ReadInt64();
                    Assert.Equal(0, new TopScoreListContainerPC(reader).getFullListSize(0));
                }

                // a file the game wrote itself passes its checksum
                driver.Game.SaveGameOptions();
                Assert.True(driver.Game.LoadGameOptions());
                Assert.False(driver.Get<bool>("mFileHasBeenTamperedWith"));
                Assert.Equal(999999, driver.Game.mUsersLocalScore_COUNTDOWN);
            }
        }
    }
}
