/*
 * Exercises the high score lists at two levels. Whole-game tests seed Scores.txt in a new temp
 * folder, start a GameDriver on it and check the HUD, the HIGHSCORES screen and the file after a
 * game or after leaving the screen. Unit tests call TopScoreListPC directly for order, size limit,
 * refusals, paging and the score to beat. Entries and Join flatten a list into "Name score" text
 * so whole lists compare in one assert. Private fields of the HUD, ScoreboardsPC and the game mode
 * are read or set by reflection through GameDriver.Get and Set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitron.Tests
{
    // High scores: one TopScoreListPC a game mode (0 Countdown, 1 Guardian, 2 Survival), kept in Scores.txt,
    // shown by HIGHSCORES in the main menu (ScoreboardsPC) and chased on the HUD ("Best Score").
    public class ScoreTests
    {
        /// <summary>
        /// Indices of the three lists in TopScoreListContainerPC, in the order SeedScoresFile
        /// writes them.
        /// </summary>
        const int COUNTDOWN = 0, GUARDIAN = 1, SURVIVAL = 2;

        [Fact]
        public void AFinishedGameEntersItsModesListAndScoresTxtAndTheHudChasesTheListsScore()
        {
            // Countdown and Guardian each get one rival row with different scores, so the HUD
            // check can tell which list it reads.
            string folder = SeedScoresFile(
                new[] { Entry("Rival", 5000) },
                new[] { Entry("Rival", 7000) },
                new TopScoreEntryPC[0]);

            using (GameDriver driver = new GameDriver(folder))
            {
                driver.StartToMainMenu();
                StartCountdownGame(driver);

                // the HUD's "Best Score" comes from the Countdown list (not Guardian's 7000)
                HUD hud = driver.Get<HUD>("mHUD");
                // mHighestScore and mHighestScoreGamerTag are private HUD fields, read as text.
                Assert.Equal("5000", GameDriver.Get<string>(hud, "mHighestScore"));
                Assert.Equal("Rival", GameDriver.Get<string>(hud, "mHighestScoreGamerTag"));

                // past the top of the list, the player's own score is the one to beat
                driver.Game.SetPoints(6000);
                driver.FramesUntil(() => GameDriver.Get<string>(hud, "mHighestScore") == "6000", 200);

                // the 3-minute countdown ends by its own timer, set near its end instead of waiting
                string scores_file = ScoresFile(folder);
                // Deleted before the game ends so that the file's reappearance below shows the
                // end-of-game save wrote it.
                File.Delete(scores_file);
                object game_modes = driver.Get<object>("mGameModeManager");
                Stopwatch timer = GameDriver.Get<Stopwatch>(game_modes, "mStopwatchTimer");
                // 179.5 seconds in Stopwatch ticks leaves half a second of the three minutes, so
                // the timer ends the game within the 300-frame wait.
                GameDriver.Set(timer, "_elapsed", (long)(179.5 * Stopwatch.Frequency));
                driver.FramesUntil(() => driver.Game.IsGameOver(), 300);

                TopScoreListContainerPC scores = driver.Game.GetScores();
                // The 6000 goes in above Rival 5000 under the name Player. The other lists are
                // untouched, and the empty Survival list joins to an empty string.
                Assert.Equal("Player 6000, Rival 5000", Entries(scores, COUNTDOWN));
                Assert.Equal("Rival 7000", Entries(scores, GUARDIAN));
                Assert.Equal("", Entries(scores, SURVIVAL));

                // saved to Scores.txt during the fade to black
                driver.FramesUntil(() => File.Exists(scores_file), 600);
                TopScoreListContainerPC saved = ReadScoresFile(folder);
                Assert.Equal("Player 6000, Rival 5000", Entries(saved, COUNTDOWN));
                Assert.Equal("Rival 7000", Entries(saved, GUARDIAN));
            }
        }

        [Fact]
        public void HighscoresShowsTheSavedBoardsRollsThemOpensAPagedListAndSavesOnTheWayBack()
        {
            // Player is at the top of Countdown, and Guardian and Survival hold one rival each,
            // all within the five-row lists SeedScoresFile makes.
            string folder = SeedScoresFile(
                new[] { Entry("Player", 1111), Entry("Rival", 900) },
                new[] { Entry("Rival", 2222) },
                new[] { Entry("Rival", 3333) });

            using (GameDriver driver = new GameDriver(folder))
            {
                driver.StartToMainMenu();

                // the scores of the last run come back at the start
                TopScoreListContainerPC loaded = driver.Game.GetScores();
                Assert.Equal("Player 1111, Rival 900", Entries(loaded, COUNTDOWN));
                Assert.Equal("Rival 2222", Entries(loaded, GUARDIAN));
                Assert.Equal("Rival 3333", Entries(loaded, SURVIVAL));

                // HIGHSCORES is the fourth line of the main menu
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_SUBMENU_SCOREBOARDS);
                ScoreboardsPC boards = driver.Menu.GetScoreboards();
                // Same instance: the boards show the container loaded at the start, which the test
                // later replaces through mScores.
                Assert.Same(loaded, boards.mScores);

                // Up/Down roll the three boards
                Assert.Equal("ITEM_1_GUARDIAN", TopBoard(boards));
                Roll(driver, boards, Keys.Down);
                Assert.Equal("ITEM_2_COUNTDOWN", TopBoard(boards));
                Roll(driver, boards, Keys.Down);
                Assert.Equal("ITEM_3_SURVIAL", TopBoard(boards));
                Roll(driver, boards, Keys.Up);
                Roll(driver, boards, Keys.Up);
                Assert.Equal("ITEM_1_GUARDIAN", TopBoard(boards));

                // a list long enough for pages (14 rows a page): Guardian has the player at rank 20 (page 1),
                // Survival has 30 others (3 pages)
                TopScoreListContainerPC long_lists = new TopScoreListContainerPC(3, 30);
                for (int i = 0; i < 30; i++)
                {
                    long_lists.addEntry(GUARDIAN, Entry(i == 19 ? "Player" : "Rival" + i, 10000 - i));
                    long_lists.addEntry(SURVIVAL, Entry("Rival" + i, 10000 - i));
                }
                // Swapping the container in after the boards are shown makes the screen page
                // through these longer lists.
                boards.mScores = long_lists;

                // Enter opens the top board's list; Up/Down page through it, wrapping
                driver.Press(Keys.Enter);
                Assert.Equal(ScoreboardsPC.Actions.MENU_SUBMENU_GUARDIAN_SCOREBOARDS, GameDriver.Get<ScoreboardsPC.Actions>(boards, "mState"));
                Assert.Equal(0, Page(boards));
                // Guardian has three pages, so Down goes 0, 1, 2 and then wraps to 0, and Up from
                // 0 wraps to 2.
                driver.Press(Keys.Down);
                Assert.Equal(1, Page(boards));
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                Assert.Equal(0, Page(boards));
                driver.Press(Keys.Up);
                Assert.Equal(2, Page(boards));

                // Enter changes the filter: Find Me shows the player's page of this board's list,
                // also after a save refreshes the list
                driver.Press(Keys.Enter);
                Assert.Equal(ScoreboardsPC.FilterActions.SCOREBOARD_FILTER_FIND_ME, GameDriver.Get<ScoreboardsPC.FilterActions>(boards, "mFilterState"));
                // Find Me jumps from page 2, where the paging left it, to page 1, the page holding
                // rank 20.
                Assert.Equal(1, Page(boards));
                // The page still shows the player's page after SaveScore(true).
                driver.Game.SaveScore(true);
                Assert.Equal(1, Page(boards));
                driver.Press(Keys.Enter);
                Assert.Equal(ScoreboardsPC.FilterActions.SCOREBOARD_FILTER_EVERYONE, GameDriver.Get<ScoreboardsPC.FilterActions>(boards, "mFilterState"));
                Assert.Equal(0, Page(boards));

                // Esc returns to the small boards, a second Esc saves and goes back to the main menu
                driver.Press(Keys.Down);
                driver.Press(Keys.Escape);
                Assert.Equal(ScoreboardsPC.Actions.MENU_MAIN_SCOREBOARDS, GameDriver.Get<ScoreboardsPC.Actions>(boards, "mState"));
                Assert.Equal(0, Page(boards));
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_SCOREBOARDS, driver.Menu.mState);

                // Deleted so the file read below can only come from the save made when leaving
                // with the second Esc.
                File.Delete(ScoresFile(folder));
                driver.Press(Keys.Escape);
                driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_FULL_MENU, 100);
                TopScoreListContainerPC saved = ReadScoresFile(folder);
                // The saved Guardian list holds all 30 rows of the swapped-in container, and
                // Player is still on page 1.
                Assert.Equal(30, saved.getFullListSize(GUARDIAN));
                Assert.Equal(1, saved.fillPageThatContainsGamertagFromFullList(GUARDIAN, new TopScoreEntryPC[14], "Player"));
            }
        }

        [Fact]
        public void AListKeepsTheHighestScoresFirstUpToItsSizeAndANameMayHoldSeveralOfThem()
        {
            // Room for five rows; each addEntry returns whether the entry went in.
            TopScoreListPC list = new TopScoreListPC(5);
            Assert.True(list.addEntry(Entry("Player", 300)));
            Assert.True(list.addEntry(Entry("Player", 100)));
            Assert.True(list.addEntry(Entry("Player", 500)));
            Assert.True(list.addEntry(Entry("Rival", 100)));
            Assert.True(list.addEntry(Entry("Player", 200)));
            // highest first; an equal score goes above the older one; the player's games each keep a row
            Assert.Equal("Player 500, Player 300, Player 200, Rival 100, Player 100", Entries(list));

            // full: a lower score stays out, a higher one pushes the lowest out
            Assert.False(list.addEntry(Entry("Rival", 50)));
            // 400 goes in between 500 and 300, and the last row, Player 100, is pushed out because
            // it sits below Rival 100.
            Assert.True(list.addEntry(Entry("Rival", 400)));
            Assert.Equal("Player 500, Rival 400, Player 300, Player 200, Rival 100", Entries(list));

            // no name or a negative score is refused
            Assert.False(list.addEntry(Entry("", 900)));
            Assert.False(list.addEntry(Entry("Rival", -1)));
            // The two refusals leave the count at five.
            Assert.Equal(5, list.getFullCount());
        }

        [Fact]
        public void PagesHoldRowsFromTheirRankAndFindMeGivesThePlayersPage()
        {
            // Scores 1000 - i put row i at rank i + 1, so Player at i == 16 is rank 17.
            TopScoreListPC list = new TopScoreListPC(30);
            for (int i = 0; i < 20; i++)
            {
                list.addEntry(Entry(i == 16 ? "Player" : "Rival" + i, 1000 - i));
            }

            TopScoreEntryPC[] page = new TopScoreEntryPC[14];
            // Page 1 of 14-row pages starts at rank 15, Rival14. The list ends at rank 20 in slot
            // 5, so slots 6 to 13 stay null.
            list.fillPageFromFullList(1, page);
            Assert.Equal(15, page[0].RankAtLastPageFill);
            Assert.Equal("Rival14", page[0].Gamertag);
            Assert.Equal(20, page[5].RankAtLastPageFill);
            Assert.Null(page[6]);
            Assert.Null(page[13]);

            // Returns the index of the page holding Player, 1, and fills it; rank 17 lands in slot
            // 17 - 15 = 2.
            Assert.Equal(1, list.fillPageThatContainsGamertagFromFullList(page, "Player"));
            Assert.Equal("Player", page[2].Gamertag);
            Assert.Equal(17, page[2].RankAtLastPageFill);
        }

        [Fact]
        public void TheScoreToBeatIsTheOwnScoreAtTheTopAndTheLowestScoreToGetOnTheList()
        {
            TopScoreListPC list = new TopScoreListPC(5);
            // nothing to beat yet: the HUD shows no "Best Score" (empty gamertag)
            Assert.Equal(700, list.getNextHighestScoreFromScore(700, "Player"));
            Assert.Equal("", list.getNextHighesGamertagFromScore(700, "Player"));

            list.addEntry(Entry("Rival", 5000));
            list.addEntry(Entry("Rival", 3000));
            // not on the list yet: the lowest score gets the player on it
            Assert.Equal(3000, list.getNextHighestScoreFromScore(0, "Player"));
            Assert.Equal("Rival", list.getNextHighesGamertagFromScore(0, "Player"));
            // at or past the top: the player's own score
            Assert.Equal(5000, list.getNextHighestScoreFromScore(5000, "Player"));
            Assert.Equal(6000, list.getNextHighestScoreFromScore(6000, "Player"));
            Assert.Equal("Player", list.getNextHighesGamertagFromScore(6000, "Player"));
        }

        //------------------------------------------------------------------------------
        static TopScoreEntryPC Entry(string gamertag, int score)
        {
            return new TopScoreEntryPC(gamertag, score);
        }

        static string Entries(TopScoreListContainerPC scores, int list_index)
        {
            // The page is sized to the whole list, so a single fill from page 0 returns every row
            // in rank order.
            TopScoreEntryPC[] page = new TopScoreEntryPC[scores.getFullListSize(list_index)];
            scores.fillPageFromFullList(list_index, 0, page);
            return Join(page);
        }

        static string Entries(TopScoreListPC list)
        {
            // Same as above for a single list, sized by its full count.
            TopScoreEntryPC[] page = new TopScoreEntryPC[list.getFullCount()];
            list.fillPageFromFullList(0, page);
            return Join(page);
        }

        static string Join(TopScoreEntryPC[] page)
        {
            List<string> rows = new List<string>();
            foreach (TopScoreEntryPC entry in page)
            {
                // Each row becomes "Gamertag Score"; rows are joined with ", ", and an empty page
                // gives "".
                rows.Add(entry.Gamertag + " " + entry.Score);
            }
            return string.Join(", ", rows);
        }

        static string ScoresFile(string folder)
        {
            // The container folder name is made from the save-data major and minor version.
            return Path.Combine(folder, "Orbitron Revolution Save " + OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR + "_" + OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR, "Scores.txt");
        }

        // A Scores.txt as the game writes it (version, then the lists), in a new save folder
        static string SeedScoresFile(TopScoreEntryPC[] countdown, TopScoreEntryPC[] guardian, TopScoreEntryPC[] survival)
        {
            // A Guid in the name gives each call its own folder, so tests don't share save files.
            string folder = Path.Combine(Path.GetTempPath(), "orbitron-tests-" + Guid.NewGuid().ToString("N"));
            string file = ScoresFile(folder);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Three lists of five rows; entries go in through addEntry, so they are sorted and
            // limited by its rules.
            TopScoreListContainerPC scores = new TopScoreListContainerPC(3, 5);
            TopScoreEntryPC[][] lists = { countdown, guardian, survival };
            for (int l = 0; l < 3; l++)
            {
                foreach (TopScoreEntryPC entry in lists[l])
                {
                    scores.addEntry(l, entry);
                }
            }
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                // The version pair is written ahead of the lists, matching what ReadScoresFile
                // checks.
                writer.Write(OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR);
                writer.Write(OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR);
                scores.save(writer);
            }
            return folder;
        }

        static TopScoreListContainerPC ReadScoresFile(string folder)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(ScoresFile(folder))))
            {
                // The version header is asserted before the container constructor reads the rest.
                Assert.Equal(OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR, reader.ReadInt32());
                Assert.Equal(OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR, reader.ReadInt32());
                return new TopScoreListContainerPC(reader);
            }
        }

        static string TopBoard(ScoreboardsPC boards)
        {
            // Reads the private enum field and returns its name.
            return GameDriver.Get<object>(boards, "mCurrentItemSelected").ToString();
        }

        static int Page(ScoreboardsPC boards)
        {
            return GameDriver.Get<int>(boards, "mCurrentScoreboardPage");
        }

        static void Roll(GameDriver driver, ScoreboardsPC boards, Keys key)
        {
            driver.Press(key);
            // Waits until the scroll animation ends, up to 300 frames, so the next check or key
            // press meets a settled board.
            driver.FramesUntil(() => !GameDriver.Get<bool>(boards, "mIsScrolling"), 300);
        }

        // START GAME, Countdown (second of the game modes), the loading screen, the ship select, into the game
        static void StartCountdownGame(GameDriver driver)
        {
            // Enter on the first main menu line opens the game modes. Down moves to the second
            // mode, and the wait lets its scroll finish before Enter chooses it.
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_SUBMENU_GAMEMODES);
            object game_modes = GameDriver.Get<object>(driver.Menu, "mGameModes");
            driver.Frames(30);
            driver.Press(Keys.Down);
            driver.FramesUntil(() => !GameDriver.Get<bool>(game_modes, "mIsScrolling"));
            driver.Press(Keys.Enter);
            LoadingScreen loading = GameDriver.Get<LoadingScreen>(driver.Menu, "mLoadingScreen");
            // The loading screen must reach its press-to-continue state with no fade running
            // before Enter is pressed.
            driver.FramesUntil(() => GameDriver.Get<LoadingScreen.Actions>(loading, "mState") == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !driver.Game.IsFadeToBlackSystemActive(), 3000);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !driver.Game.IsFadeToBlackSystemActive(), 3000);
            driver.Frames(30);
            // Two Enters with pauses pass the ship select; then the state must be GAMESTATE_GAME
            // in Countdown mode.
            driver.Press(Keys.Enter);
            driver.Frames(30);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_GAME, 3000);
            Assert.True(driver.Game.IsCountdownGameMode());
        }
    }
}
