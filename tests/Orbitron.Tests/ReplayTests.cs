using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using Xunit;

namespace Orbitron.Tests
{
    // The replay of a Countdown game (ReplaySystem, ReplayData).
    public class ReplayTests
    {
        // What the player had on screen after one recorded frame
        private class Seen
        {
            public Vector3 Ship;
            public Dictionary<int, Vector3> Recons = new Dictionary<int, Vector3>();
            public int Points;
            public TimeSpan Timer;
        }

        [Fact]
        public void AtZeroTheCountdownGameIsPlayedBackAsRecordedAndStartsAgainAtItsEnd()
        {
            using (GameDriver driver = new GameDriver())
            {
                StartCountdownGame(driver);
                ReplaySystem replay = driver.Game.mReplaySystem;
                ObjectEntity ship = driver.Get<ObjectEntity>("mSpaceShip");

                // Play: the ship flies to the right; what is on screen is noted per recorded frame.
                // SetPoints stands in for kills, which a few seconds of play don't bring.
                // A ship death's effects and flying sparks are set off where the ship is (there are no kills yet)
                Dictionary<int, Seen> seen = new Dictionary<int, Seen>();
                Vector3 effects_at = Vector3.Zero;
                HoldKey(Keys.Right);
                for (int i = 0; i < 60; i++)
                {
                    if (i == 30)
                    {
                        driver.Game.SetPoints(1500);
                        effects_at = ship.Position;
                        driver.Game.Do_ShipDeath_Effect(effects_at);
                        driver.Game.DoFlyingSparksEffect(effects_at, Color.White);
                    }
                    driver.Frames(1);
                    seen[replay.mPreviousFrameInBuffer] = Look(driver, ship);
                }
                ReleaseKey(Keys.Right);
                driver.Game.SetPoints(4000);

                // The ship flies on (D, which the replay doesn't read) to the game's end; the replay starts from
                // the beginning without the thrust trail that was left
                HoldKey(Keys.D);
                EndCountdownSoon(driver);
                object trail = GameDriver.Get<object>(ship, "mcThrustParticleSystem");
                List<DPSF.DefaultTexturedQuadParticle> trail_before = null;
                driver.FramesUntil(() =>
                {
                    if (replay.IsActive())
                    {
                        return true;
                    }
                    trail_before = new List<DPSF.DefaultTexturedQuadParticle>(ParticleTests.Particles(trail));
                    return false;
                }, 3000);
                ReleaseKey(Keys.D);
                Assert.NotEmpty(trail_before);
                Assert.DoesNotContain(ParticleTests.Particles(trail), p => trail_before.Contains(p));
                Assert.True(driver.Game.IsGameOver());
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, replay.mState);

                // The playback puts the ship and the enemies where they were, with the points and timer of then,
                // and the effects' particles where they were set off (particles are in a tenth of the game's units)
                Assert.True(Vector3.Distance(effects_at, effects_at / 10.0f) > 1000.0f);
                string[] effects = { "mcExplosionParticleSystem", "mcExplosionDebrisParticleSystem", "mcExplosionShockwaveParticleSystem", "mcFlyingSparksParticleSystem" };
                int compared = 0;
                bool saw_early_points = false;
                bool saw_effects = false;
                Action compare = () =>
                {
                    foreach (string effect in effects)
                    {
                        List<DPSF.DefaultTexturedQuadParticle> particles = ParticleTests.Particles(driver.Get<object>(effect));
                        saw_effects |= particles.Count > 0;
                        Assert.All(particles, p => Assert.True(Vector3.Distance(effects_at / 10.0f, p.Position) < 300.0f, effect + " at " + p.Position));
                    }
                    Seen then;
                    if (seen.TryGetValue(replay.mPreviousFrameInBuffer, out then))
                    {
                        Assert.Equal(then.Ship, ship.Position);
                        Dictionary<int, Vector3> recons = VisibleRecons(driver);
                        foreach (KeyValuePair<int, Vector3> recon in then.Recons)
                        {
                            Assert.Equal(recon.Value, recons[recon.Key]);
                        }
                        compared++;
                    }
                    if (replay.mCurrentFrameInBuffer < replay.mLastValidRecordedFrame &&
                        seen.TryGetValue(replay.mCurrentFrameInBuffer, out then))
                    {
                        // the HUD's drawn score and time (the timer is read a moment after it was recorded)
                        Assert.Equal(then.Points.ToString(), GameDriver.Get<string>(driver.Get<object>("mHUD"), "mCurrentPointsAsString"));
                        TimeSpan shown = ParseTime(GameDriver.Get<string>(driver.Game.mGameModeManager, "mCurrentTimeString"));
                        Assert.InRange((then.Timer - shown).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(1));
                        saw_early_points |= then.Points == 0;
                    }
                };
                driver.FramesUntil(() =>
                {
                    compare();
                    return replay.mState != ReplaySystem.Actions.REPLAY_PLAYING_FORWARD;
                }, 3000);
                Assert.True(compared >= 5, "compared frames: " + compared);
                Assert.True(saw_early_points);
                Assert.True(saw_effects);

                // At its end the replay stops on its last frame, then starts again from the beginning
                Assert.Equal(ReplaySystem.Actions.REPLAY_PAUSED, replay.mState);
                Assert.Equal(replay.mLastValidRecordedFrame, replay.mCurrentFrameInBuffer);
                driver.FramesUntil(() => replay.mState == ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, 3000);
                Assert.True(replay.mCurrentFrameInBuffer < 60, "restarted at " + replay.mCurrentFrameInBuffer);
                compared = 0;
                driver.FramesUntil(() =>
                {
                    compare();
                    return compared >= 5;
                }, 600);
            }
        }

        [Fact]
        public void TheReplayControlsDriveThePlaybackAndThePauseMenuLeavesItForTheMainMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                StartCountdownGame(driver);
                ReplaySystem replay = driver.Game.mReplaySystem;
                driver.Frames(90);
                EndCountdownSoon(driver);
                driver.FramesUntil(() => replay.IsActive() && !driver.Game.IsFadeToBlackSystemActive(), 3000);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, replay.mState);

                // Down pauses, Space plays
                driver.Press(Keys.Down);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PAUSED, replay.mState);
                int frame = replay.mCurrentFrameInBuffer;
                driver.Frames(10);
                Assert.Equal(frame, replay.mCurrentFrameInBuffer);
                driver.Press(Keys.Space);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, replay.mState);
                Assert.True(replay.mCurrentFrameInBuffer > frame);

                // Right fast-forwards while held, then the replay goes on as before (here: paused)
                driver.Press(Keys.Down);
                frame = replay.mCurrentFrameInBuffer;
                HoldKey(Keys.Right);
                driver.Frames(5);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FAST_FORWARD, replay.mState);
                Assert.True(replay.mCurrentFrameInBuffer >= frame + 10, frame + " -> " + replay.mCurrentFrameInBuffer);
                ReleaseKey(Keys.Right);
                driver.Frames(2);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PAUSED, replay.mState);

                // Left rewinds while held, then the replay goes on as before (here: playing)
                driver.Press(Keys.Space);
                frame = replay.mCurrentFrameInBuffer;
                HoldKey(Keys.Left);
                driver.Frames(5);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FAST_REVERSE, replay.mState);
                Assert.True(replay.mCurrentFrameInBuffer <= frame - 10, frame + " -> " + replay.mCurrentFrameInBuffer);
                ReleaseKey(Keys.Left);
                driver.Frames(2);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, replay.mState);

                // Enter changes the camera: the view no longer is the recorded game camera's
                Assert.Equal(OrbitronGame.eReplayCameras.REPLAY_CAMERA_GAME_CAM, driver.Game.GetReplayCamera());
                driver.Press(Keys.Enter);
                Assert.Equal(OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_1, driver.Game.GetReplayCamera());
                driver.Frames(2);
                Assert.NotEqual(replay.GetCamViewPosition(), driver.Game.mViewPosition);

                // Backspace hides the replay HUD (and the in-game HUD with it), and shows it again
                driver.Press(Keys.Back);
                Assert.False(replay.ShouldShowReplayHUD());
                Assert.False(driver.Game.IsShowInGameHUD());
                driver.Press(Keys.Back);
                Assert.True(replay.ShouldShowReplayHUD());

                // Up restarts the replay from its beginning
                driver.Frames(30);
                driver.Press(Keys.Up);
                Assert.Equal(ReplaySystem.Actions.REPLAY_PLAYING_FORWARD, replay.mState);
                Assert.True(replay.mCurrentFrameInBuffer < 20, "restarted at " + replay.mCurrentFrameInBuffer);

                // The pause menu's EXIT, YES leaves the replay for the main menu
                driver.Press(Keys.Escape);
                Assert.True(driver.Game.IsPauseMenuActive());
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU, 3000);
                Assert.False(replay.IsActive());
                Assert.False(driver.Game.IsPauseMenuActive());
            }
        }

        // From the start through START GAME, COUNTDOWN, the loading screen and the ship select into the game
        private static void StartCountdownGame(GameDriver driver)
        {
            driver.StartToMainMenu();
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Menu.mState == MainMenu.Actions.MENU_SUBMENU_GAMEMODES);
            driver.FramesUntil(() => GameDriver.Get<bool>(driver.Menu, "mVertSlideComplete"));
            object game_modes = GameDriver.Get<object>(driver.Menu, "mGameModes");
            driver.Press(Keys.Down);
            driver.FramesUntil(() => !GameDriver.Get<bool>(game_modes, "mIsScrolling"));
            driver.Press(Keys.Enter);
            Assert.True(driver.Game.IsCountdownGameMode());
            LoadingScreen loading = GameDriver.Get<LoadingScreen>(driver.Menu, "mLoadingScreen");
            driver.FramesUntil(() => GameDriver.Get<LoadingScreen.Actions>(loading, "mState") == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !driver.Game.IsFadeToBlackSystemActive(), 3000);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !driver.Game.IsFadeToBlackSystemActive(), 3000);
            driver.Press(Keys.Enter);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !driver.Game.IsFadeToBlackSystemActive(), 3000);
            Assert.Equal(ReplaySystem.Actions.REPLAY_RECORDING, driver.Game.mReplaySystem.mState);
        }

        // The countdown runs on a Stopwatch (3:00 of real time). Instead of waiting, its elapsed time is moved to
        // one second before 3:00, so the game reaches 0:00 right after the seconds already played (and recorded).
        private static void EndCountdownSoon(GameDriver driver)
        {
            Stopwatch timer = GameDriver.Get<Stopwatch>(driver.Game.mGameModeManager, "mStopwatchTimer");
            long wanted = (3 * 60 - 1) * Stopwatch.Frequency;
            GameDriver.Set(timer, "_elapsed", GameDriver.Get<long>(timer, "_elapsed") + wanted - timer.ElapsedTicks);
        }

        private static Seen Look(GameDriver driver, ObjectEntity ship)
        {
            Seen seen = new Seen();
            seen.Ship = ship.Position;
            seen.Recons = VisibleRecons(driver);
            seen.Points = driver.Game.GetPoints();
            seen.Timer = driver.Game.GetGameModeTimer();
            return seen;
        }

        private static Dictionary<int, Vector3> VisibleRecons(GameDriver driver)
        {
            Dictionary<int, Vector3> recons = new Dictionary<int, Vector3>();
            System.Collections.IList list = driver.Get<System.Collections.IList>("mRecons");
            for (int i = 0; i < list.Count; i++)
            {
                ObjectEntity recon = (ObjectEntity)list[i];
                if (recon.SceneObject.Visibility != ObjectVisibility.None)
                {
                    recons[i] = recon.Position;
                }
            }
            return recons;
        }

        private static TimeSpan ParseTime(string m_ss)
        {
            string[] parts = m_ss.Split(':');
            return new TimeSpan(0, int.Parse(parts[0]), int.Parse(parts[1]));
        }

        private static List<Keys> PressedKeys()
        {
            return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static void HoldKey(Keys key)
        {
            PressedKeys().Add(key);
        }

        private static void ReleaseKey(Keys key)
        {
            PressedKeys().Remove(key);
        }
    }
}
