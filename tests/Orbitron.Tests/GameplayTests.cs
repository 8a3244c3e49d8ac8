using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Orbitron.Tests
{
    // One started game for the whole class: a start costs far more than a check, so the tests share it.
    public sealed class GameplayGame : IDisposable
    {
        /// <summary>
        /// One driver for the whole class, started once to the main menu.
        /// </summary>
        public GameDriver Driver = new GameDriver();

        public GameplayGame()
        {
            Driver.StartToMainMenu();
        }

        public void Dispose()
        {
            Driver.Dispose();
        }
    }

    // Name order: the InPlay checks share one game in play, then each Mode test plays its own game from the menu.
    public sealed class GameplayOrder : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> test_cases) where TTestCase : ITestCase
        {
            // Ordinal order puts every InPlay_ test before any Mode_ test, since 'I' sorts before
            // 'M'. The shared game in play is used up before the Mode tests start their own.
            return test_cases.OrderBy(test_case => test_case.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// xUnit finds the orderer by full type name and assembly name, so both strings must match
    /// them.
    /// </summary>
    [TestCaseOrderer("Orbitron.Tests.GameplayOrder", "Orbitron.Tests")]
    public class GameplayTests : IClassFixture<GameplayGame>
    {
        /// <summary>
        /// 166667 ticks is 16.6667 ms, one frame at 60 per second, for the game calls that take a
        /// GameTime.
        /// </summary>
        static readonly GameTime FRAME = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));
        /// <summary>
        /// This must match what the game awards for a recon, because the kill test checks points
        /// against it.
        /// </summary>
        const int POINTS_FOR_KILLING_RECON = 25;

        readonly GameDriver D;

        public GameplayTests(GameplayGame game)
        {
            D = game.Driver;
        }

        OrbitronGame G
        {
            get { return D.Game; }
        }

        SpaceShip Ship
        {
            get { return D.Get<SpaceShip>("mSpaceShip"); }
        }

        GameModeManager Modes
        {
            get { return D.Get<GameModeManager>("mGameModeManager"); }
        }

        int Cells()
        {
            return G.GetPowerCellsBanked(0) + G.GetPowerCellsBanked(1);
        }

        /// <summary>
        /// Unlike Press, the key stays down across frames until it is released. No frame is run
        /// here.
        /// </summary>
        static void Key(Keys key, bool down)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        // The mode clock is a Stopwatch; a test sets it (its elapsed-ticks field) instead of waiting minutes.
        static void SetElapsed(Stopwatch watch, TimeSpan elapsed)
        {
            // Reset stops and zeroes the watch. It is started again only if it was running, so the
            // game's clock counts on from the set value.
            bool running = watch.IsRunning;
            watch.Reset();
            // _elapsed is in Stopwatch ticks. At a Frequency of 1,000,000,000, 178 s is
            // 178,000,000,000, and the product stays within long only up to about 922 s.
            GameDriver.Set(watch, "_elapsed", elapsed.Ticks * Stopwatch.Frequency / TimeSpan.TicksPerSecond);
            if (running)
            {
                watch.Start();
            }
        }

        // Shortens the game-over screen (min_dur seconds) to its last moment instead of waiting it out.
        void SkipGameOverDisplay(double seconds_before_fade)
        {
            // Game over must reach the display state within 50 frames.
            D.FramesUntil(() => Modes.mGameOverStates == GameModeManager.eGameOverStates.GAMEOVER_DISPLAY_GAMEOVER_TEXTURE, 50);
            // The timer is left 0.1 s short of seconds_before_fade, so callers pass the display's
            // length: 2 s for Countdown, 5 for Guardian, 4 for Survival.
            GameDriver.Set(Modes, "mGameOverState_Timer", TimeSpan.FromSeconds(seconds_before_fade - 0.1));
        }

        // Back to the main menu's entries; a game still running is left as a player leaves it (pause, EXIT, YES).
        void ToMainMenu()
        {
            if (G.mGameState == OrbitronGame.Actions.GAMESTATE_GAME)
            {
                // The pause menu is opened only once no fade is running.
                D.FramesUntil(() => !G.IsFadeToBlackSystemActive(), 600);
                D.Press(Keys.Escape);       // RESUME, RESTART, EXIT
                D.Press(Keys.Down);
                D.Press(Keys.Down);
                D.Press(Keys.Enter);        // NO, YES
                D.Press(Keys.Down);
                D.Press(Keys.Enter);
            }
            // This also covers a game already over or already in the menu, with up to 1200 frames
            // for the fade back.
            D.FramesUntil(() => G.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && D.Menu.mState == MainMenu.Actions.MENU_FULL_MENU && !G.IsFadeToBlackSystemActive(), 1200);
        }

        // START GAME, the mode (0 Guardian, 1 Countdown, 2 Survival: Down until it is the one shown on top; the
        // menu keeps the last one chosen), the loading screen, the ship select: as a player.
        void PlayFromMainMenu(int mode)
        {
            ToMainMenu();
            D.Press(Keys.Enter);
            D.FramesUntil(() => D.Menu.mState == MainMenu.Actions.MENU_SUBMENU_GAMEMODES);
            object modes_menu = GameDriver.Get<object>(D.Menu, "mGameModes");
            while (true)
            {
                // Ten frames let a scroll started by Down show in mIsScrolling before the selected
                // item is read.
                D.Frames(10);
                D.FramesUntil(() => !GameDriver.Get<bool>(modes_menu, "mIsScrolling"));
                // Convert takes the selected item whatever its numeric or enum type.
                if (Convert.ToInt32(GameDriver.Get<object>(modes_menu, "mCurrentItemSelected")) == mode)
                {
                    break;
                }
                D.Press(Keys.Down);
            }
            D.Press(Keys.Enter);
            LoadingScreen loading = GameDriver.Get<LoadingScreen>(D.Menu, "mLoadingScreen");
            D.FramesUntil(() => GameDriver.Get<LoadingScreen.Actions>(loading, "mState") == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !D.Game.IsFadeToBlackSystemActive(), 3000);
            D.Press(Keys.Enter);
            D.FramesUntil(() => G.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !G.IsFadeToBlackSystemActive(), 3000);
            D.Frames(10);
            D.Press(Keys.Enter);        // this ship
            D.Frames(10);
            D.Press(Keys.Enter);        // and no waiting for it to fly off
            D.FramesUntil(() => G.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !G.IsFadeToBlackSystemActive(), 3000);
        }

        // A Guardian game in play with the ship alive and no enemy about, so a check sees only what it does.
        void InPlay()
        {
            // The running game is reused only while it is a Guardian game still in play; otherwise
            // a new one starts.
            if (G.mGameState != OrbitronGame.Actions.GAMESTATE_GAME || G.IsGameOver() || !G.IsGuardianMode())
            {
                PlayFromMainMenu(0);
            }
            D.FramesUntil(() => !G.mPlayerIsDead && !G.IsFadeToBlackSystemActive(), 600);
            // Enemies and loose power cells are removed, so points, cells and enemy counts change
            // only through the test.
            G.DestroyAllActiveEnemies(true, 0f, Vector3.Zero, 0f, false, false, FRAME);
            foreach (ObjectEntity cell in D.Get<IList>("mPowerCells"))
            {
                cell.Disable();
            }
        }

        // Enables the next recon as a wave does and puts it on the ship's line, 'ahead' radians in front of it.
        ObjectEntity PlaceRecon(float ahead)
        {
            IList recons = D.Get<IList>("mRecons");
            // Idle recons are listed before enabling, so the one found after is the one just
            // enabled. The Assert fails if no recon was free.
            List<ObjectEntity> idle = recons.Cast<ObjectEntity>().Where(r => !r.IsActive()).ToList();
            Assert.True(G.EnableNextRecon(FRAME));
            ObjectEntity recon = recons.Cast<ObjectEntity>().First(r => r.IsActive() && idle.Contains(r));
            float y = Ship.mVerticalMovement;
            recon.mObjectToRingPosOffset = Ship.mObjectToRingPosOffset + ahead;
            // With no horizontal speed it stays 'ahead' of the ship. A zero invincibility timer
            // lets it be hit at once.
            recon.mHorizontalMovementSpeed = 0f;
            recon.mInvincibileTimer = 0f;
            // Both its height and the height it moves toward are the ship's, so it stays on the
            // ship's line. The frame after applies the new position.
            GameDriver.Set(recon, "mVerticalMovement", y);
            GameDriver.Set(recon, "mNewVerticalPosToReach", y);
            recon.Position = new Vector3(recon.Position.X, y, recon.Position.Z);
            D.Frames(1);
            return recon;
        }

        // A recon just ahead, Enter held until the shot has hit it.
        void ShootRecon()
        {
            // At 0.025 rad ahead a shot reaches it, and it gets 30 frames to land.
            ObjectEntity recon = PlaceRecon(0.025f);
            Key(Keys.Enter, true);
            D.FramesUntil(() => !recon.IsActive(), 30);
            Key(Keys.Enter, false);
        }

        // The ship picks up cells (the pick-up's own call) until bank 0 is full.
        void FillBank()
        {
            // Bank 0 holds 50. The loop is capped at 100, so a bank that never fills fails the
            // Assert instead of looping forever.
            for (int i = 0; i < 100 && G.GetPowerCellsBanked(0) < 50; i++)
            {
                Ship.IncrementPowerCellsPickedUp();
            }
            Assert.Equal(50, G.GetPowerCellsBanked(0));
        }

        [Fact]
        public void InPlay_ACollisionKillsTheShipWhichRespawnsShielded()
        {
            InPlay();
            // Wait until the ship can die, once its shield from the start is gone.
            D.FramesUntil(() => Ship.IsValidTimeToDie(), 300);

            // An offset of 0 puts the recon on the ship itself.
            ObjectEntity recon = PlaceRecon(0f);
            D.FramesUntil(() => G.mPlayerIsDead, 10);
            Assert.False(recon.IsActive());
            Assert.False(G.IsGameOver());

            // respawned after the fade, shielded: the next enemy into it dies, the ship does not
            D.FramesUntil(() => !G.mPlayerIsDead, 600);
            Assert.False(Ship.IsValidTimeToDie());
            recon = PlaceRecon(0f);
            D.FramesUntil(() => !recon.IsActive(), 10);
            Assert.False(G.mPlayerIsDead);
        }

        [Fact]
        public void InPlay_AKillScoresItsPointsTimesTheMultiplierAndDropsCellsIntoTheBank()
        {
            InPlay();
            int points = G.GetPoints();
            int multiplier = G.GetMultiplier();
            int cells = Cells();

            ShootRecon();
            // With a multiplier of 1, the first kill gives 25 points and a multiplier of 2, and
            // the second gives 50 and a multiplier of 3.
            Assert.Equal(points + POINTS_FOR_KILLING_RECON * multiplier, G.GetPoints());
            Assert.Equal(multiplier + 1, G.GetMultiplier());

            // a kill within 2 s scores with the grown multiplier
            points = G.GetPoints();
            ShootRecon();
            // Timed from the second kill. At 1.2 s the multiplier must still be up, and it must
            // fall to 1 later.
            Stopwatch since_kill = Stopwatch.StartNew();
            Assert.Equal(points + POINTS_FOR_KILLING_RECON * (multiplier + 1), G.GetPoints());
            Assert.Equal(multiplier + 2, G.GetMultiplier());

            // each kill dropped a cell, which flies into the ship's bank
            D.FramesUntil(() => Cells() >= cells + 2, 300);

            // 2 s without a kill: back to 1 (frames here can take a good part of a second)
            D.FramesUntil(() => since_kill.Elapsed > TimeSpan.FromSeconds(1.2), 600);
            Assert.Equal(multiplier + 2, G.GetMultiplier());
            D.FramesUntil(() => G.GetMultiplier() == 1, 600);
        }

        [Fact]
        public void InPlay_APowerShotOrAWaveBombCostsAFullBankAndTurboBurnsCells()
        {
            InPlay();
            // Both banks must start short of 50. Backspace is the power shot and + the wave bomb.
            Assert.True(G.GetPowerCellsBanked(0) < 50 && G.GetPowerCellsBanked(1) < 50);
            int cells = Cells();

            // without a full bank neither fires and nothing is spent
            D.Press(Keys.Back);
            D.Press(Keys.OemPlus);
            Assert.False(G.GetIsPowerShotActive(0) || G.GetIsPowerShotActive(1));
            Assert.Equal(cells, Cells());

            // turbo (Shift) spends cells while it is held
            Key(Keys.LeftShift, true);
            D.FramesUntil(() => Cells() < cells, 300);
            Assert.True(Ship.IsTurboActive());
            Key(Keys.LeftShift, false);
            D.Frames(2);
            Assert.False(Ship.IsTurboActive());

            // a full bank pays for a wave bomb, which destroys the enemies about and scores them
            ObjectEntity recon = PlaceRecon(0.1f);
            // The recon was placed 0.1 rad ahead before the fill, for the bomb to catch.
            FillBank();
            int points = G.GetPoints();
            Key(Keys.OemPlus, true);
            // The key is held only until the bank drops, and the bomb must have spent all 50.
            D.FramesUntil(() => G.GetPowerCellsBanked(0) < 50, 5);
            Key(Keys.OemPlus, false);
            Assert.Equal(0, G.GetPowerCellsBanked(0));
            Assert.False(recon.IsActive());
            Assert.True(G.GetPoints() > points);

            // and for a power shot, which passes through an enemy and leaves the ship's own shots flying
            D.FramesUntil(() => !G.IsFadeToBlackSystemActive(), 600);
            // Any fade is waited out before the next fill.
            FillBank();
            IList shots = GameDriver.Get<IList>(Ship, "mProjectiles");
            Key(Keys.Enter, true);
            D.FramesUntil(() => shots.Cast<ObjectEntity>().Any(s => s.IsActive()), 60);
            Key(Keys.Enter, false);
            ObjectEntity shot = shots.Cast<ObjectEntity>().First(s => s.IsActive());
            // An ordinary shot is fired first and left to get 0.06 rad ahead, so it is in flight
            // when the power shot goes.
            D.FramesUntil(() => shot.mObjectToRingPosOffset > Ship.mObjectToRingPosOffset + 0.06f, 20);
            Key(Keys.Back, true);
            D.FramesUntil(() => G.GetIsPowerShotActive(0), 10);
            Key(Keys.Back, false);
            Assert.Equal(0, G.GetPowerCellsBanked(0));
            // The recon is put at the power shot's own offset. After the hit, the power shot and
            // the first shot must both still be active.
            recon = PlaceRecon(GameDriver.Get<IList>(Ship, "mPowerShots").Cast<ObjectEntity>().First().mObjectToRingPosOffset - Ship.mObjectToRingPosOffset);
            D.FramesUntil(() => !recon.IsActive(), 10);
            D.Frames(1);
            Assert.True(G.GetIsPowerShotActive(0));
            Assert.True(shot.IsActive());
        }

        [Fact]
        public void InPlay_EveryWaveObjectTypeSpawnsItsEnemy()
        {
            InPlay();
            // The order must match the wave object type numbers, since pools[type] is checked
            // against type.
            string[] pools = { "mRecons", "mAtoms", "mCarriers", "mFighters", "mScanners", "mScouts", "mSwords", "mBoostgates" };
            // Gates are disabled first, so the Boostgate count starts from zero.
            foreach (ObjectEntity gate in D.Get<IList>("mBoostgates"))
            {
                gate.Disable();
            }
            int[] before = pools.Select(pool => D.Get<IList>(pool).Cast<ObjectEntity>().Count(e => e.IsActive())).ToArray();

            // a wave listing one object of each type, which the SpawnManager brings in
            WaveManager waves = D.Get<WaveManager>("mWaveManager");
            for (int type = 0; type < OrbitronGame.MAX_WAVE_OBJECT_TYPE; type++)
            {
                // Slot i holds type i, so the wave lists one object of every type.
                waves.mWaveObjects[type] = type;
            }
            GameDriver.Set(waves, "mNumWaveObjects", OrbitronGame.MAX_WAVE_OBJECT_TYPE);
            waves.mWaveIsSetup = true;
            D.Get<SpawnManager>("mSpawnManager").WaveStart(FRAME);
            D.Frames(1);

            for (int type = 0; type < pools.Length; type++)
            {
                // Each pool must gain exactly one active enemy.
                Assert.True(before[type] + 1 == D.Get<IList>(pools[type]).Cast<ObjectEntity>().Count(e => e.IsActive()), pools[type]);
            }
        }

        [Fact]
        public void Mode_CountdownRunsFromThreeMinutesToZeroThenReplays()
        {
            PlayFromMainMenu(1);
            Assert.True(G.IsCountdownGameMode());
            TimeSpan start = G.GetGameModeTimer();
            // Up to 10 s may already have passed by the first check.
            Assert.True(start <= TimeSpan.FromMinutes(3) && start > TimeSpan.FromSeconds(170), start.ToString());
            D.FramesUntil(() => G.GetGameModeTimer() < start, 300);

            // a wave ends when its enemies are gone; the next comes from the table (wave 2: 4 drones, 2 bomb carriers)
            IList recons = D.Get<IList>("mRecons");
            D.FramesUntil(() => G.GetNumActiveEnemies() > 0 && recons.Cast<ObjectEntity>().All(r => !r.IsActive() || r.IsValidTimeToDie()), 300);
            G.DestroyAllActiveEnemies(true, 0f, Vector3.Zero, 0f, false, false, FRAME);
            D.FramesUntil(() => G.GetWave() == 2 && G.GetNumActiveEnemies() > 0, 10);
            // Wave 2 has 4 drones and 2 bomb carriers, which makes 6.
            Assert.Equal(6, G.GetNumActiveEnemies());

            // the clock set near its end (rather than waiting 3 minutes): 0:02, then 0:00 ends the game
            Stopwatch clock = GameDriver.Get<Stopwatch>(Modes, "mStopwatchTimer");
            // 180 s less 178 s leaves 2 s on the clock.
            SetElapsed(clock, TimeSpan.FromSeconds(178));
            D.Frames(1);
            Assert.True(G.GetGameModeTimer() <= TimeSpan.FromSeconds(2) && G.GetGameModeTimer() > TimeSpan.Zero, G.GetGameModeTimer().ToString());
            Assert.False(G.IsGameOver());
            D.FramesUntil(() => G.IsGameOver(), 300);
            Assert.Equal(TimeSpan.Zero, G.GetGameModeTimer());

            // after the game-over screen the replay of the game plays
            SkipGameOverDisplay(2);
            D.FramesUntil(() => Modes.mGameOverStates == GameModeManager.eGameOverStates.GAME_OVER_DONE, 600);
            // By GAME_OVER_DONE the replay system has stopped recording.
            Assert.False(G.IsReplaySystemRecording());
        }

        [Fact]
        public void Mode_GuardianEndsWhenThreeSectorsAreDestroyed()
        {
            // The flag is cleared first, so the unlock seen below comes from this game.
            G.gSURVIVAL_MODE_UNLOCKED = false;
            PlayFromMainMenu(0);
            Assert.True(G.IsGuardianMode());

            // three minutes of Guardian unlock Survival (the clock is set, not waited for)
            Stopwatch clock = GameDriver.Get<Stopwatch>(Modes, "mStopwatchTimer");
            // At 179 s Survival stays locked and at 180 s it unlocks, so the threshold lies within
            // that second.
            SetElapsed(clock, TimeSpan.FromSeconds(179));
            D.Frames(2);
            Assert.False(G.gSURVIVAL_MODE_UNLOCKED);
            SetElapsed(clock, TimeSpan.FromSeconds(180));
            D.Frames(2);
            Assert.True(G.gSURVIVAL_MODE_UNLOCKED);

            // two sectors destroyed do not end it; a driller finishing a third does
            G.ApplyDamageToSector(OrbitronGame.RING_SECTOR_B, RingSector.MAX_SECTOR_HEALTH);
            G.ApplyDamageToSector(OrbitronGame.RING_SECTOR_C, RingSector.MAX_SECTOR_HEALTH);
            // A and D keep 1 health each, so one more hit on either destroys a third sector.
            G.ApplyDamageToSector(OrbitronGame.RING_SECTOR_A, RingSector.MAX_SECTOR_HEALTH - 1);
            G.ApplyDamageToSector(OrbitronGame.RING_SECTOR_D, RingSector.MAX_SECTOR_HEALTH - 1);
            D.Frames(2);
            Assert.Equal(2, G.GetNumSectorsDead());
            Assert.False(G.IsGameOver());
            // wave 2 sends a driller 3 s after it starts: that timer is set to now instead
            object drillers = D.Get<object>("mDrillerManager");
            D.FramesUntil(() => G.GetWave() >= 2, 600);
            // Only a timer under a minute is cut to zero.
            if (GameDriver.Get<TimeSpan>(drillers, "mTimeUntilNextDrill") < TimeSpan.FromMinutes(1))
            {
                GameDriver.Set(drillers, "mTimeUntilNextDrill", TimeSpan.Zero);
            }
            D.FramesUntil(() => G.IsGameOver(), 1500);
            Assert.True(G.GetNumSectorsDead() >= 3);

            // the ring goes, the stats show, Enter goes back to the menu
            SkipGameOverDisplay(5);
            D.FramesUntil(() => Modes.mGameOverStates == GameModeManager.eGameOverStates.GAMEOVER_SHOW_STATS && !G.IsFadeToBlackSystemActive(), 600);
            Assert.True(G.mGuardianModeRingExploded);
            D.Press(Keys.Enter);
            D.FramesUntil(() => G.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && D.Menu.mState == MainMenu.Actions.MENU_FULL_MENU, 600);
        }

        [Fact]
        public void Mode_SurvivalEndsWithTheDeathOfItsOnlyShip()
        {
            if (!G.gSURVIVAL_MODE_UNLOCKED)
            {
                G.UnlockSurvivalMode();
            }
            PlayFromMainMenu(2);
            Assert.True(G.IsSurvivalMode());
            // Survival starts with a single ship.
            Assert.Equal(1, Modes.GetShipsRemainingForSurvivalMode());

            // a wave cleared early ends at once, in this game only: the next game's wave 1 keeps its full length
            int[,] wave_table = GameDriver.Get<int[,]>(typeof(WaveManager), "mWaveInfo_SurvivalMode");
            // The static table is shared by every Survival game. Wave 1's length, read here, must
            // be unchanged after the early end.
            int wave_1_seconds = wave_table[0, 0];
            D.FramesUntil(() => G.GetNumActiveEnemies() > 0, 300);
            G.DestroyAllActiveEnemies(true, 0f, Vector3.Zero, 0f, false, false, FRAME);
            D.FramesUntil(() => G.GetWave() == 2, 300);
            Assert.Equal(wave_1_seconds, wave_table[0, 0]);

            // The ship may already be dead; if not, a recon is placed on it once it can die.
            D.FramesUntil(() => Ship.IsValidTimeToDie() || G.mPlayerIsDead, 300);
            if (!G.mPlayerIsDead)
            {
                PlaceRecon(0f);
            }
            D.FramesUntil(() => G.mPlayerIsDead, 10);
            Assert.Equal(0, Modes.GetShipsRemainingForSurvivalMode());
            // The death alone does not end the game at once.
            Assert.False(G.IsGameOver());

            // no ship to respawn: the game is over, then its stats, then Enter to the menu
            D.FramesUntil(() => G.IsGameOver(), 600);
            SkipGameOverDisplay(4);
            D.FramesUntil(() => Modes.mGameOverStates == GameModeManager.eGameOverStates.GAMEOVER_SHOW_STATS && !G.IsFadeToBlackSystemActive(), 600);
            D.Press(Keys.Enter);
            D.FramesUntil(() => G.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && D.Menu.mState == MainMenu.Actions.MENU_FULL_MENU, 600);
        }
    }
}
