using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitron.Tests
{
    // The menus, each driven from the main menu with the keys a player uses.
    public class MenuTests
    {
        /// <summary>
        /// Subfolder of driver.SaveFolder that holds Options.txt, Scores.txt and Milestones.txt;
        /// the tests delete or read files here to see what the game saved.
        /// </summary>
        const string SAVE_FOLDER = "Orbitron Revolution Save 1_1";

        [Fact]
        public void GameModesRollThroughTheModesRefuseALockedOneAndStartTheChosenOne()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                driver.Press(Keys.Enter);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_GAMEMODES, driver.Menu.mState);

                GameModes modes = GameDriver.Get<GameModes>(driver.Menu, "mGameModes");
                // A null key presses nothing and only waits for the scroll to settle, so this
                // reads where the menu opens: on Guardian.
                Assert.Equal(GameModes.eRollingItems.ITEM_1_GUARDIAN, Roll(driver, modes, null));
                Assert.Equal(GameModes.eRollingItems.ITEM_2_COUNTDOWN, Roll(driver, modes, Keys.Down));
                Assert.Equal(GameModes.eRollingItems.ITEM_3_SURVIAL, Roll(driver, modes, Keys.Down));
                // The three modes wrap: Down from Survival comes back to Guardian, and Up from
                // Guardian reaches Survival.
                Assert.Equal(GameModes.eRollingItems.ITEM_1_GUARDIAN, Roll(driver, modes, Keys.Down));
                Assert.Equal(GameModes.eRollingItems.ITEM_3_SURVIAL, Roll(driver, modes, Keys.Up));

                // Survival is locked until unlocked: Enter is refused
                driver.Press(Keys.Enter);
                // The state staying on the game modes submenu is how a refused Enter shows.
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_GAMEMODES, driver.Menu.mState);

                driver.Press(Keys.Escape);
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);

                // unlocked (as the game does when it is earned), the menu opened again offers it
                driver.Game.gSURVIVAL_MODE_UNLOCKED = true;
                driver.Press(Keys.Enter);
                // The menu reopens on the item last shown, Survival, with no key needed.
                Assert.Equal(GameModes.eRollingItems.ITEM_3_SURVIAL, Roll(driver, modes, null));
                driver.Press(Keys.Enter);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_LOADINGSCREEN, driver.Menu.mState);
                Assert.True(driver.Game.IsSurvivalMode());
            }
        }

        [Fact]
        public void ShipSelectShowsAndPicksAShipAndThePauseMenuResumesRestartsAndExitsTheGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                GoToShipSelect(driver);
                object ships = driver.Get<object>("mShipSelectMenu");
                object pause = driver.Get<object>("mPauseMenu");
                Func<bool> lookingAtRed = () => GameDriver.Get<bool>(ships, "mIsLookingAtRedShip");
                // True during either turn; the side shown is only read once both transitions are
                // over.
                Func<bool> turning = () => GameDriver.Get<bool>(ships, "mTransitionToBlueShip") || GameDriver.Get<bool>(ships, "mTransitionToRedShip");

                // Up shows the blue ship, Down the red one
                Assert.True(lookingAtRed());
                driver.Press(Keys.Up);
                driver.FramesUntil(() => !turning());
                Assert.False(lookingAtRed());
                driver.Press(Keys.Down);
                driver.FramesUntil(() => !turning());
                Assert.True(lookingAtRed());

                // Escape opens the pause menu (RESUME, EXIT); RESUME closes it
                driver.Press(Keys.Escape);
                Assert.True(driver.Game.IsPauseMenuActive());
                // Outside a game the third entry is empty, so only RESUME and EXIT are offered.
                Assert.Equal(new[] { "RESUME", "EXIT", "" }, GameDriver.Get<string[]>(pause, "mPauseMenuStrings"));
                driver.Press(Keys.Enter);
                Assert.False(driver.Game.IsPauseMenuActive());

                // Enter picks the ship shown: the game starts with the blue ship
                driver.Press(Keys.Up);
                driver.FramesUntil(() => !turning());
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !driver.Game.IsFadeToBlackSystemActive());
                Assert.False(driver.Game.IsChosenShipRed());

                // in the game: Escape pauses (RESUME, RESTART, EXIT); RESTART asks, NO keeps the game
                driver.Press(Keys.Escape);
                Assert.Equal(new[] { "RESUME", "RESTART", "EXIT" }, GameDriver.Get<string[]>(pause, "mPauseMenuStrings"));
                // A nonzero score makes both outcomes visible: NO must keep 1234 and YES must
                // reset it to 0.
                GameDriver.Set(driver.Game, "mPoints", 1234);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                Assert.True(GameDriver.Get<bool>(pause, "mDialogBoxEnabled"));
                Assert.Equal(new[] { "NO", "YES" }, GameDriver.Get<string[]>(pause, "mDialogBoxStrings"));
                // The dialog opens on NO, its first entry, so Enter alone declines.
                driver.Press(Keys.Enter);
                Assert.False(GameDriver.Get<bool>(pause, "mDialogBoxEnabled"));
                Assert.True(driver.Game.IsPauseMenuActive());
                Assert.Equal(1234, driver.Game.GetPoints());

                // YES restarts the game
                driver.Press(Keys.Enter);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                Assert.False(driver.Game.IsPauseMenuActive());
                driver.FramesUntil(() => !driver.Game.IsFadeToBlackSystemActive());
                Assert.Equal(0, driver.Game.GetPoints());
                Assert.Equal(OrbitronGame.Actions.GAMESTATE_GAME, driver.Game.mGameState);

                // EXIT asks; YES saves the milestones earned and goes back to the main menu
                driver.Game.mAchievementsNeedToBeSaved = true;
                File.Delete(Path.Combine(driver.SaveFolder, SAVE_FOLDER, "Milestones.txt"));
                driver.Press(Keys.Escape);
                // Two Downs go from RESUME past RESTART to EXIT, the third entry.
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                Assert.True(GameDriver.Get<bool>(pause, "mDialogBoxEnabled"));
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && !driver.Game.IsFadeToBlackSystemActive());
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);
                Assert.True(File.Exists(Path.Combine(driver.SaveFolder, SAVE_FOLDER, "Milestones.txt")));
                Assert.False(driver.Game.mAchievementsNeedToBeSaved);
            }
        }

        [Fact]
        public void AudioOptionsChangeMusicAndEffectsVolumesInTenthsWithinZeroAndOneAndSaveThem()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                ChooseMainMenuLine(driver, MainMenu.DisplayedMenuOptions.MENU_SUBMENU_AUDIO_OPTIONS);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_AUDIO_OPTIONS, driver.Menu.mState);
                AudioManager audio = driver.Game.mcAudioManager;

                // music (selected first): held Left goes down to 0 and no further, Right one step (0.1) up;
                // the volume repeats every 90 ms while held, so each update here is given 100 ms
                HoldForUpdates(driver, Keys.Left, 12);
                Assert.Equal(0f, driver.Game.GetUserPreferences_MusicVolume());
                Assert.Equal(0f, Volume(audio.mCategory_Music));
                HoldForUpdates(driver, Keys.Right, 1);
                Assert.Equal(0.1f, driver.Game.GetUserPreferences_MusicVolume(), 3);
                Assert.Equal(0.1f, Volume(audio.mCategory_Music), 3);
                // Default is an effects category; changing the music volume must leave it at 1.
                Assert.Equal(1f, Volume(audio.mCategory_Default));

                // Down selects the effects: applied to every effects category; up to 1 and no further
                object options = GameDriver.Get<object>(driver.Menu, "mAudioOptions");
                driver.Press(Keys.Down);
                driver.FramesUntil(() => GameDriver.Get<bool>(options, "mIsScrolling") == false, 300);
                // Index 1 is the second item, the effects volume.
                Assert.Equal(1, Convert.ToInt32(GameDriver.Get<object>(options, "mCurrentItemSelected")));
                // Two steps down from 1 give 0.8.
                HoldForUpdates(driver, Keys.Left, 2);
                Assert.Equal(0.8f, driver.Game.GetUserPreferences_EffectsVolume(), 3);
                Assert.All(new[] { audio.mCategory_Default, audio.mCategory_AmbientLoops, audio.mCategory_Swords, audio.mCategory_Boostgates },
                    category => Assert.Equal(0.8f, Volume(category), 3));
                // Two of these four steps reach 1 and the other two show it stays there.
                HoldForUpdates(driver, Keys.Right, 4);
                Assert.Equal(1f, driver.Game.GetUserPreferences_EffectsVolume(), 3);
                // Effects is still selected: this takes effects to 0.9 and leaves music at 0.1,
                // the values expected in the file.
                HoldForUpdates(driver, Keys.Left, 1);
                Assert.Equal(0.1f, driver.Game.GetUserPreferences_MusicVolume(), 3);

                // Escape saves Options.txt (music and effects volumes on lines 3 and 4) and goes back
                driver.Press(Keys.Escape);
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);
                string[] lines = File.ReadAllLines(Path.Combine(driver.SaveFolder, SAVE_FOLDER, "Options.txt"));
                // Zero-based indexes, so lines[2] and lines[3] are the third and fourth lines.
                Assert.Equal(0.1f, float.Parse(lines[2]), 3);
                Assert.Equal(0.9f, float.Parse(lines[3]), 3);
            }
        }

        [Fact]
        public void MilestonesAreEarnedShownAndSavedAndExitOnTheMainMenuSavesAndClosesTheGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                AchievementManager milestones = driver.Game.mAchievementManager;
                // Reads whether a milestone is earned from the info array, indexed by the
                // milestone's type.
                Func<AchievementManager.eAchievementType, bool> done = type =>
                    GameDriver.Get<AchievementManager.tAchievementInfo[]>(milestones, "mAchievementInfo")[(int)type].mAchievementState;

                // Ace Pilot: every robot destroyed counts, the 10,000th earns it
                GameDriver.Set(milestones, "mNumEnemiesPlayerHasKilled_ACCUMULATED", 9998);
                driver.Game.DecrementNumActiveEnemies();
                Assert.Equal(9999, GameDriver.Get<int>(milestones, "mNumEnemiesPlayerHasKilled_ACCUMULATED"));
                Assert.False(done(AchievementManager.eAchievementType.ACHIEVEMENT_TYPE__ACE_PILOT));
                driver.Game.DecrementNumActiveEnemies();
                Assert.True(done(AchievementManager.eAchievementType.ACHIEVEMENT_TYPE__ACE_PILOT));

                // Get On Board: a score on all three boards, checked when the milestones are shown
                driver.Game.mUsersLocalScore_COUNTDOWN = 100;
                driver.Game.mUsersLocalScore_GUARDIAN = 200;
                driver.Game.mUsersLocalScore_SURVIVAL = 300;
                ChooseMainMenuLine(driver, MainMenu.DisplayedMenuOptions.MENU_SUBMENU_MILESTONES);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_MILESTONES, driver.Menu.mState);
                Assert.True(done(AchievementManager.eAchievementType.ACHIEVEMENT_TYPE__GET_ON_BOARD));

                // two rows of five: Left/Right step by one (wrapping), Up/Down change the row
                Func<int> shown = () => GameDriver.Get<int>(milestones, "mCurrentAchievementInMenus");
                Assert.Equal(0, shown());
                driver.Press(Keys.Right);
                Assert.Equal(1, shown());
                driver.Press(Keys.Left);
                // From 1, Left goes to 0 and then wraps to 9, the last of the ten.
                driver.Press(Keys.Left);
                Assert.Equal(9, shown());
                driver.Press(Keys.Up);
                // Up and Down move by a row of five: 9 to 4 and back to 9.
                Assert.Equal(4, shown());
                driver.Press(Keys.Down);
                Assert.Equal(9, shown());
                driver.Press(Keys.Escape);
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);

                // EXIT asks: NO goes back to the menu
                ChooseMainMenuLine(driver, MainMenu.DisplayedMenuOptions.MENU_SUBMENU_EXIT);
                object pause = driver.Get<object>("mPauseMenu");
                Assert.True(GameDriver.Get<bool>(pause, "mDialogBoxEnabled"));
                // The dialog opens on NO, so Enter declines and closes the pause menu.
                driver.Press(Keys.Enter);
                Assert.False(driver.Game.IsPauseMenuActive());

                // YES saves (scores, options, the milestones earned) and closes the game
                string save = Path.Combine(driver.SaveFolder, SAVE_FOLDER);
                // Removed so that their existence afterwards shows the exit wrote them.
                File.Delete(Path.Combine(save, "Scores.txt"));
                File.Delete(Path.Combine(save, "Options.txt"));
                driver.Press(Keys.Enter);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                // The platform's _isExiting counter turning positive shows the game asked to
                // close; at most 600 frames.
                driver.FramesUntil(() => GameDriver.Get<int>(driver.Get<object>("Platform"), "_isExiting") > 0, 600);
                string[] lines = File.ReadAllLines(Path.Combine(save, "Milestones.txt"));
                // Earned milestones are written as their key numbers: Ace Pilot on the eighth
                // line, Get On Board on the tenth.
                Assert.Equal(((int)AchievementManager.eAchievementKeys.ACHIEVEMENT_KEY__ACE_PILOT).ToString(), lines[7]);
                Assert.Equal(((int)AchievementManager.eAchievementKeys.ACHIEVEMENT_KEY__GET_ON_BOARD).ToString(), lines[9]);
                Assert.Equal("0", lines[0]);
                Assert.True(File.Exists(Path.Combine(save, "Options.txt")));
                Assert.True(File.Exists(Path.Combine(save, "Scores.txt")));
            }
        }

        [Fact]
        public void CreditsRollAndGoBackWithEscapeOrThroughThePauseMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                ChooseMainMenuLine(driver, MainMenu.DisplayedMenuOptions.MENU_SUBMENU_CREDITS);

                // the fade out of the main menu goes at the speed it was asked for (200 a second)
                Assert.True(driver.Game.IsFadingToBlack());
                object fade = driver.Get<object>("mFadeToBlackSystem");
                // Starting from 0, one 100 ms update at 200 a second should give 20 (0.1 s × 200).
                GameDriver.Set(fade, "mFadeToBlackTransparency", 0f);
                UpdateOnce(driver, 100);
                Assert.Equal(20f, GameDriver.Get<float>(fade, "mFadeToBlackTransparency"), 1);

                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_CREDITS && !driver.Game.IsFadeToBlackSystemActive());

                // Start (pad) opens the pause menu there: RESUME and EXIT; RESUME closes it
                // (no pad here: the press is put in the game's button states and the credits updated)
                object credits = driver.Get<object>("mCredits");
                // Start down now and up before is a fresh press; only a press edge like this opens
                // the pause menu.
                GameDriver.Set(driver.Game, "mcCurrentButtonState", new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, Buttons.Start));
                GameDriver.Set(driver.Game, "mcPreviousButtonState", new GamePadState());
                // The credits' Update is called directly, not the whole game's, so the button
                // states set just above are the ones it reads.
                credits.GetType().GetMethod("Update").Invoke(credits, new object[] { new GameTime() });
                Assert.True(driver.Game.IsPauseMenuActive());
                Assert.Equal(new[] { "RESUME", "EXIT", "" }, GameDriver.Get<string[]>(driver.Get<object>("mPauseMenu"), "mPauseMenuStrings"));
                driver.Frames(2);
                driver.Press(Keys.Enter);
                Assert.False(driver.Game.IsPauseMenuActive());
                Assert.Equal(OrbitronGame.Actions.GAMESTATE_CREDITS, driver.Game.mGameState);

                // Escape goes back to the main menu
                driver.Press(Keys.Escape);
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && !driver.Game.IsFadeToBlackSystemActive());
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);
            }
        }

        [Fact]
        public void TheDebugMenuOpensWithF1AndItsScoreEntriesPopulateAndDeleteTheSavedScores()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                driver.Press(Keys.F1);
                Assert.True(driver.Game.IsDebugMenuActive());

                // 10: populate random score entries, saved to the score file
                ChooseDebugLine(driver, 10);
                Assert.False(driver.Game.IsDebugMenuActive());
                Assert.All(new[] { 0, 1, 2 }, list => Assert.Equal(5, driver.Game.GetScores().getFullListSize(list)));
                // Recreating the boards and reloading reads the file back, so 5 entries here means
                // they were written to disk.
                driver.Game.GetScoreboards().CreateScores();
                Assert.True(driver.Game.LoadScores());
                Assert.Equal(5, driver.Game.GetScores().getFullListSize(0));

                // 9: delete the score file: the lists are empty, also once read back
                driver.Press(Keys.F1);
                ChooseDebugLine(driver, 9);
                Assert.Equal(0, driver.Game.GetScores().getFullListSize(0));
                // Loading still succeeds with the file gone, and the lists stay empty.
                Assert.True(driver.Game.LoadScores());
                Assert.Equal(0, driver.Game.GetScores().getFullListSize(0));

                // 14: unlock survival mode
                driver.Press(Keys.F1);
                ChooseDebugLine(driver, 14);
                Assert.True(driver.Game.gSURVIVAL_MODE_UNLOCKED);

                // F1 closes it again, as does Escape; the main menu stays where it was
                driver.Press(Keys.F1);
                driver.Press(Keys.F1);
                Assert.False(driver.Game.IsDebugMenuActive());
                driver.Press(Keys.F1);
                driver.Press(Keys.Escape);
                Assert.False(driver.Game.IsDebugMenuActive());
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);
            }
        }

        // From the top of the main menu, down to the line and Enter.
        static void ChooseMainMenuLine(GameDriver driver, MainMenu.DisplayedMenuOptions line)
        {
            // Relies on the enum's values following the displayed order and on the selection
            // starting at the top line: a value of n takes n Downs.
            for (int i = 0; i < (int)line; i++)
            {
                driver.Press(Keys.Down);
            }
            driver.Press(Keys.Enter);
        }

        // One update of the game with the given elapsed time (for rates per second).
        static void UpdateOnce(GameDriver driver, int milliseconds)
        {
            // Update is not public, hence reflection; the elapsed time given is what per-second
            // rates are scaled by.
            typeof(OrbitronGame).GetMethod("Update", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(driver.Game, new object[] { new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(milliseconds)) });
        }

        /// <summary>
        /// Presses the key if one is given, then waits (up to 300 frames) for the scroll to stop
        /// before reading the selected item.
        /// </summary>
        static GameModes.eRollingItems Roll(GameDriver driver, GameModes modes, Keys? key)
        {
            if (key != null)
            {
                driver.Press(key.Value);
            }
            driver.FramesUntil(() => GameDriver.Get<bool>(modes, "mIsScrolling") == false, 300);
            return GameDriver.Get<GameModes.eRollingItems>(modes, "mCurrentItemSelected");
        }

        // START GAME, Guardian, and on from the loading screen to the ship select.
        static void GoToShipSelect(GameDriver driver)
        {
            driver.Press(Keys.Enter);
            driver.Press(Keys.Enter);
            object loading = GameDriver.Get<object>(driver.Menu, "mLoadingScreen");
            // The loading state is compared by its name, so its enum type is never needed here.
            driver.FramesUntil(() => GameDriver.Get<object>(loading, "mState").ToString() == "LOADING_PRESS_A_TO_CONTINUE" && !driver.Game.IsFadeToBlackSystemActive());
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !driver.Game.IsFadeToBlackSystemActive());
        }

        // The volume the XACT category plays at.
        static float Volume(AudioCategory category)
        {
            // The category's volume is read from the first element of its _volume array.
            return ((float[])typeof(AudioCategory).GetField("_volume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(category))[0];
        }

        // Holds the key down (as a player does) for the given number of updates of 100 ms each.
        static void HoldForUpdates(GameDriver driver, Keys key, int updates)
        {
            // Keyboard reports as down the keys in this static list, so adding one makes it read
            // as held across updates.
            System.Collections.Generic.List<Keys> keys = (System.Collections.Generic.List<Keys>)typeof(Keyboard)
                .GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            keys.Add(key);
            for (int i = 0; i < updates; i++)
            {
                UpdateOnce(driver, 100);
            }
            // After the release, a 1 ms update lets the game see the key up without adding another
            // repeat step.
            keys.Remove(key);
            UpdateOnce(driver, 1);
        }

        // Moves the open debug menu's selection to the line and presses Enter.
        static void ChooseDebugLine(GameDriver driver, int line)
        {
            object debug = driver.Get<object>("mDebugMenu");
            // Each press steps toward the line; the cap of 16 presses ends the loop if the line is
            // never reached.
            for (int i = 0; i < 16 && GameDriver.Get<int>(debug, "mCurrentLineSelected") != line; i++)
            {
                driver.Press(GameDriver.Get<int>(debug, "mCurrentLineSelected") < line ? Keys.Down : Keys.Up);
            }
            driver.Press(Keys.Enter);
        }
    }
}
