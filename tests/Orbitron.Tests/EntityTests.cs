using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using Xunit;

namespace Orbitron.Tests
{
    // The gameplay classes (enemies, Atom, Multiplier, ShipShield, motion blur, lens flares) in a
    // started countdown game. A game start costs ~30-40 s here, so each test checks several jobs of one game.
    public class EntityTests
    {
        // The enemy lists of the wave tables, in the game's field names
        static readonly string[] ENEMY_LISTS = { "mRecons", "mAtoms", "mCarriers", "mFighters", "mScanners", "mScouts", "mSwords", "mBoostgates" };

        // The same without the boost gates, which aren't enemies: the game over leaves them
        static readonly string[] ENEMY_ONLY_LISTS = { "mRecons", "mAtoms", "mCarriers", "mFighters", "mScanners", "mScouts", "mSwords" };

        /// <summary>
        /// Compared for exact equality with back-buffer pixels, so it must be the tint the game
        /// draws the engine flare with; the white texture leaves that tint unchanged.
        /// </summary>
        static readonly Color ENGINE_FLARE_TINT = new Color(255, 200, 120);

        [Fact]
        public void EveryEnemyTypeSpawnsMovesAndDies_AndAMultiplierMilestoneShowsItsModelForTwoSeconds()
        {
            using (GameDriver driver = new GameDriver())
            {
                OrbitronGame game = StartCountdownGame(driver);
                ObjectEntity ship = driver.Get<ObjectEntity>("mSpaceShip");

                // Wave 10 holds every enemy type of the tables: set the wave counter to 9 and clear wave 1 with a
                // wave bomb once its four recons are in its range; the four kills in a row also reach the x5
                // multiplier milestone
                GameDriver.Set(driver.Get<WaveManager>("mWaveManager"), "mCurrentWave", 9);
                driver.FramesUntil(() => Active(driver, "mRecons").Count == 4 && Active(driver, "mRecons").TrueForAll(r => Vector3.Distance(r.Position, ship.Position) < 2300.0f), 300);
                // Taken before the bomb, since the x5 model is placed where the milestone kill
                // happened.
                List<Vector3> recons_before = Positions(Active(driver, "mRecons"));
                WaveBomb(driver);
                Assert.Equal(5, game.GetMultiplier());

                // The x5 model shows where the milestone kill was
                Multiplier x5 = (Multiplier)driver.Get<IList>("mMultiplierModels")[0];
                Assert.True(x5.IsActive());
                Assert.Equal(ObjectVisibility.Rendered, x5.SceneObject.Visibility);
                // Only X and Z are compared, with the model's own Y, because the model rises from
                // its spawn height.
                Assert.Contains(recons_before, p => Vector3.Distance(new Vector3(p.X, x5.Position.Y, p.Z), x5.Position) < 50.0f);

                // Wave 10 started at once: every type spawned and shown; the atoms are invincible for a moment
                Assert.Equal(10, game.GetWave());
                // Keyed by entity so that the later checks look only at enemies that were active
                // at this point.
                Dictionary<ObjectEntity, Vector3> before = new Dictionary<ObjectEntity, Vector3>();
                foreach (string list in ENEMY_LISTS)
                {
                    List<ObjectEntity> spawned = Active(driver, list);
                    Assert.True(spawned.Count > 0, list + " not spawned");
                    Assert.All(spawned, e => Assert.NotEqual(ObjectVisibility.None, e.SceneObject.Visibility));
                    spawned.ForEach(e => before[e] = e.Position);
                }
                List<ObjectEntity> atoms = Active(driver, "mAtoms");
                Dictionary<ObjectEntity, float> atom_gaps = new Dictionary<ObjectEntity, float>();
                atoms.ForEach(a => atom_gaps[a] = RingGap(game, a, ship));
                Assert.All(atoms, a => Assert.True(a.mInvincibileTimer > 0.0f && !a.IsValidTimeToDie()));

                // The model rises and goes after its two seconds; meanwhile the atoms' invincibility counts down
                // to exactly 0 and only then may they die
                float start_height = x5.Position.Y;
                TimeSpan last_lifetime = TimeSpan.Zero;
                float last_height = start_height;
                // A sword stands still while it is invincible, then moves its speed once an update (the replay
                // records a frame an update)
                ObjectEntity sword = Active(driver, "mSwords")[0];
                float sword_spawned_at = sword.mObjectToRingPosOffset;
                // -1 means the sword has not left its invincibility yet.
                int sword_moving_since = -1;
                driver.FramesUntil(() =>
                {
                    if (sword.mInvincibileTimer > 0.0f)
                    {
                        Assert.Equal(sword_spawned_at, sword.mObjectToRingPosOffset);
                    }
                    else if (sword_moving_since < 0)
                    {
                        // Replay frame at which the sword first updated without invincibility; the
                        // move per update is measured from here.
                        sword_moving_since = game.mReplaySystem.mCurrentFrameInBuffer;
                    }
                    foreach (ObjectEntity atom in atoms)
                    {
                        Assert.True(atom.mInvincibileTimer >= 0.0f);
                        // An atom may die exactly when its timer is 0, not before.
                        Assert.Equal(atom.mInvincibileTimer == 0.0f, atom.IsValidTimeToDie());
                    }
                    if (!x5.IsActive())
                    {
                        return true;
                    }
                    // This keeps the last value seen while the model was still active, so after
                    // the loop it is the lifetime just before it went.
                    last_lifetime = GameDriver.Get<TimeSpan>(x5, "mLifetimeTimer");
                    last_height = x5.Position.Y;
                    return false;
                }, 600);
                Assert.InRange(last_lifetime.TotalSeconds, 1.0, 2.0);
                Assert.True(last_height > start_height);
                Assert.Equal(ObjectVisibility.None, x5.SceneObject.Visibility);
                Assert.All(atoms, a => Assert.Equal(0.0f, a.mInvincibileTimer));
                float sword_moved = sword.mObjectToRingPosOffset - sword_spawned_at;
                int sword_updates = game.mReplaySystem.mCurrentFrameInBuffer - sword_moving_since;
                // The moved offset over updates times speed must be about 1. For example, speed
                // 0.002 over 50 updates expects 0.1, and 0.09 to 0.11 passes. The sign of the
                // speed cancels out.
                Assert.InRange(sword_moved / (sword_updates * GameDriver.Get<float>(sword, "mHorizontalMovementSpeed")), 0.9f, 1.1f);

                // They moved meanwhile, and the atoms drifted towards the ship
                foreach (string list in ENEMY_LISTS)
                {
                    // Only enemies from the earlier snapshot; others may have spawned since.
                    List<ObjectEntity> still_there = Active(driver, list).FindAll(e => before.ContainsKey(e));
                    Assert.True(still_there.Count > 0, list + " all gone");
                    Assert.True(still_there.Exists(e => Vector3.Distance(before[e], e.Position) > 1.0f), list + " did not move");
                }
                List<ObjectEntity> atoms_left = Active(driver, "mAtoms").FindAll(a => atom_gaps.ContainsKey(a));
                Assert.NotEmpty(atoms_left);
                Assert.All(atoms_left, a => Assert.True(RingGap(game, a, ship) < atom_gaps[a], "atom drifts away from the ship"));

                // They die: the countdown ends (its clock set near 3:00 instead of waiting), and the game over
                // destroys every enemy left: none active, none shown
                Stopwatch clock = GameDriver.Get<Stopwatch>(driver.Get<GameModeManager>("mGameModeManager"), "mStopwatchTimer");
                // _elapsed counts Stopwatch ticks, so 179.5 * Frequency is 179.5 s, half a second
                // before 3:00.
                GameDriver.Set(clock, "_elapsed", (long)(179.5 * Stopwatch.Frequency));
                driver.FramesUntil(() => game.IsGameOver(), 300);
                driver.Frames(5);
                foreach (string list in ENEMY_ONLY_LISTS)
                {
                    Assert.Empty(Active(driver, list));
                }
                // The boost gates are in the snapshot but stay shown after the game over.
                Assert.All(before.Keys, e => Assert.True(e is Boostgate || e.SceneObject.Visibility == ObjectVisibility.None));
                Assert.Equal(0, game.GetNumActiveEnemies());
            }
        }

        [Fact]
        public void AtomsSplitIntoQuarks_TheShieldFollowsInvincibility_BoostgatesBlurTheRing_LensFlaresAreDrawn()
        {
            using (GameDriver driver = new GameDriver())
            {
                OrbitronGame game = StartCountdownGame(driver);
                ObjectEntity ship = driver.Get<ObjectEntity>("mSpaceShip");

                CheckTheEngineLensFlareIsDrawnWhileActive(driver);

                // Wave 6 brings atoms and a boost gate
                GameDriver.Set(driver.Get<WaveManager>("mWaveManager"), "mCurrentWave", 5);
                ClearWaveWithWaveBombs(driver, 6);

                CheckAnAtomSplitsIntoThreeQuarksWhereItWas(driver, ship);
                CheckTheShieldIsOnWhileTheShipIsInvincible(driver, ship);
                CheckABoostgateTurnsTheRingsMotionBlurOnAndOff(driver, ship);
            }
        }

        // Atom -> three quarks from the atom's last position (not from where Disable puts it): the quarks start at
        // its height. The ship flies up (W) so that height isn't 0; an atom is set on the ship's path and kept at
        // its height as it closes in; running into the ship breaks it apart and kills the ship.
        static void CheckAnAtomSplitsIntoThreeQuarksWhereItWas(GameDriver driver, ObjectEntity ship)
        {
            OrbitronGame game = driver.Game;
            Atom atom = null;
            try
            {
                driver.FramesUntil(() =>
                {
                    // Cleared first, so W is no longer held from the frame the condition holds.
                    HeldKeys.Clear();
                    atom = (Atom)Active(driver, "mAtoms").Find(a => a.IsValidTimeToDie());
                    // The ship must not be invincible, or running into the atom would not kill it.
                    // A height above 200 keeps the quarks' start apart from the zero position
                    // Disable leaves.
                    if (atom != null && !game.mPlayerIsDead && ship.mInvincibileTimer == 0.0f && ship.Position.Y > 200.0f)
                    {
                        return true;
                    }
                    HeldKeys.Add(Keys.W);
                    return false;
                }, 600);
            }
            finally
            {
                // Keyboard's key list is static, so a key left held would carry into the later
                // checks, even after a failed assertion.
                HeldKeys.Clear();
            }
            List<ObjectEntity> quarks_before = Active(driver, "mQuarks");

            // Spawning set the atom's invincibility, which counted down to exactly 0
            Assert.Equal(0.0f, atom.mInvincibileTimer);

            // The atom is put 0.012 on the side it comes from, so its own speed carries it into
            // the ship. A positive speed puts it just below the ship's offset.
            atom.mObjectToRingPosOffset = ship.mObjectToRingPosOffset - Math.Sign(atom.mHorizontalMovementSpeed) * 0.012f;
            Vector3 last_seen = atom.Position;
            driver.FramesUntil(() =>
            {
                if (!atom.IsActive())
                {
                    return true;
                }
                last_seen = atom.Position;
                // Pinned to the ship's height every frame so it cannot pass over or under it.
                GameDriver.Set(atom, "mVerticalPosition", ship.Position.Y);
                return false;
            }, 300);

            Vector3 broke_at = GameDriver.Get<Vector3>(atom, "mPositionWhenDisabled");
            Assert.True(game.mPlayerIsDead);
            Assert.True(Vector3.Distance(broke_at, last_seen) < 30.0f);
            // Disable moved the atom to the origin, which is why the quarks are checked against
            // mPositionWhenDisabled.
            Assert.Equal(Vector3.Zero, atom.Position);
            // Only the quarks spawned by this atom.
            List<ObjectEntity> quarks = Active(driver, "mQuarks").FindAll(q => !quarks_before.Contains(q));
            Assert.Equal(3, quarks.Count);
            Assert.All(quarks, q => Assert.True(Vector3.Distance(q.Position, broke_at) < 100.0f, "quark at " + q.Position + ", atom at " + broke_at));
        }

        // After the respawn the ship is invincible: the shield shows around it until the timer counts down to 0
        // (flashing in the last half second), then hides
        static void CheckTheShieldIsOnWhileTheShipIsInvincible(GameDriver driver, ObjectEntity ship)
        {
            ShipShield shield = GameDriver.Get<ShipShield>(ship, "mShipShield");
            Assert.Equal(ObjectVisibility.None, shield.SceneObject.Visibility);
            // Waiting for more than 1000 leaves room for several frames above the 500 where
            // flashing starts.
            driver.FramesUntil(() => !driver.Game.mPlayerIsDead && ship.mInvincibileTimer > 1000.0f, 600);

            int shown = 0;
            driver.FramesUntil(() =>
            {
                // Below 500 the shield flashes, so its visibility is checked only above that.
                if (ship.mInvincibileTimer >= 500.0f)
                {
                    Assert.Equal(ObjectVisibility.Rendered, shield.SceneObject.Visibility);
                    Assert.Equal(ship.Position, shield.Position);
                    Assert.Equal(ship.Position, shield.SceneObject.RenderableMeshes[0].MeshToObject.Translation);
                    shown++;
                }
                return ship.mInvincibileTimer == 0.0f;
            }, 600);
            // The shield must have been seen on several frames, not just one.
            Assert.True(shown > 3);
            Assert.Equal(ObjectVisibility.None, shield.SceneObject.Visibility);
        }

        // Flying through a boost gate turns the ring's blur on (the ring model fully masked in, the ship left out);
        // once the boost is over it goes off again
        static void CheckABoostgateTurnsTheRingsMotionBlurOnAndOff(GameDriver driver, ObjectEntity ship)
        {
            OrbitronGame game = driver.Game;
            MotionBlurPostProcessor blur = driver.Get<MotionBlurPostProcessor>("mMotionBlur");
            Model ring = driver.Get<ObjectEntity>("mRingWorld").Model;
            Assert.False(blur.Enabled);
            // The ring is unmasked while the blur is off. The ship is fully masked, so it is never
            // blurred.
            Assert.Equal(0.0f, blur.ModelEntities[ring].CurrentMaskAmount);
            Assert.Contains(blur.SceneObjectEntities, entity => entity.Key == ship.SceneObject && entity.Value.CurrentMaskAmount == 1.0f);

            // Turbo towards the gate (just ahead of the ship in countdown mode)
            HeldKeys.Add(Keys.D);
            HeldKeys.Add(Keys.LeftShift);
            try
            {
                driver.FramesUntil(() => game.IsShipBeingBoostgated(), 1500);
            }
            finally
            {
                // No key may stay held for the later checks.
                HeldKeys.Clear();
            }
            Assert.True(blur.Enabled);
            Assert.True(game.IsMotionBlurActive());
            Assert.Equal(1.0f, blur.ModelEntities[ring].CurrentMaskAmount);

            driver.FramesUntil(() => !game.IsMotionBlurActive(), 600);
            Assert.False(game.IsShipBeingBoostgated());
            Assert.False(blur.Enabled);
            Assert.Equal(0.0f, blur.ModelEntities[ring].CurrentMaskAmount);
        }

        // The engine's flare is projected from the game's units to the screen and drawn there while active; switched
        // off by the game, nothing is drawn. Its blank placeholder texture is swapped for a white one so the drawn
        // tint can be seen in the frame (read back at the end of Draw).
        static void CheckTheEngineLensFlareIsDrawnWhileActive(GameDriver driver)
        {
            OrbitronGame game = driver.Game;
            LensFlareComponent engine = driver.Get<List<LensFlareComponent>>("mLensFlares")[4];
            // 4 x 4 gives 16 texels, matching the 16 colors given to SetData.
            Texture2D white = new Texture2D(game.GraphicsDevice, 4, 4);
            white.SetData(new Color[] { Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White,
                                        Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White });
            GameDriver.Set(engine, "mGlowTexture", white);
            FrameGrab grab = new FrameGrab(game);
            game.Components.Add(grab);
            try
            {
                driver.Frames(2);
                Assert.True(engine.mIsActive);
                Vector3 at = engine.mViewport.Project(engine.mLensFlarePos, engine.mProjection, engine.mView, game.msWorldMatrix);
                // Z in 0..1 puts the flare between the near and far planes, so its X and Y are on
                // screen.
                Assert.InRange(at.Z, 0.0f, 1.0f);
                Assert.Equal(ENGINE_FLARE_TINT, grab.At((int)at.X, (int)at.Y));
                // More than 1000 pixels, so the flare is drawn as a shape and not a stray pixel.
                Assert.True(grab.Count(ENGINE_FLARE_TINT) > 1000);

                game.SetLensFlareActiveState_ForShipsEngine(false);
                driver.Frames(1);
                Assert.Equal(0, grab.Count(ENGINE_FLARE_TINT));
                // Switched back on so the rest of the test sees the game as it left it.
                game.SetLensFlareActiveState_ForShipsEngine(true);
            }
            finally
            {
                // Removed even on failure, so later frames don't read the back buffer back.
                game.Components.Remove(grab);
            }
        }

        //=====================================================================================================
        // Helpers
        //=====================================================================================================

        // Reads the frame back after the game has drawn it (components draw at the end of Game.Draw)
        sealed class FrameGrab : DrawableGameComponent
        {
            Color[] mPixels = new Color[0];
            int mWidth;

            public FrameGrab(Game game) : base(game)
            {
                // Drawn after every other drawable component, so the frame is complete when it is
                // read back.
                DrawOrder = int.MaxValue;
            }

            public override void Draw(GameTime game_time)
            {
                PresentationParameters pp = GraphicsDevice.PresentationParameters;
                mWidth = pp.BackBufferWidth;
                // A fresh array each frame, sized to the back buffer. Before the first Draw the
                // array is empty, so Count gives 0 and At throws.
                mPixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(mPixels);
            }

            public Color At(int x, int y)
            {
                // Row-major layout. With a width of 1280, pixel (10, 2) is at index 2570.
                return mPixels[y * mWidth + x];
            }

            public int Count(Color color)
            {
                return Array.FindAll(mPixels, p => p == color).Length;
            }
        }

        static List<Keys> HeldKeys
        {
            // Keyboard's private static key list. The tests hold keys by adding to it and release
            // them by clearing it.
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        // From the main menu: START GAME, COUNTDOWN (one down), the loading screen, the ship select
        static OrbitronGame StartCountdownGame(GameDriver driver)
        {
            driver.StartToMainMenu();
            driver.StartGameFromMainMenu(1);
            Assert.True(driver.Game.IsCountdownGameMode());
            return driver.Game;
        }

        // The player's wave bomb (=), its power shot charge filled first instead of collecting power cells
        static void WaveBomb(GameDriver driver)
        {
            foreach (PowerShot power_shot in GameDriver.Get<IList>(driver.Get<object>("mSpaceShip"), "mPowerShots"))
            {
                // Setting the charge directly to the maximum is what allows the wave bomb to fire.
                GameDriver.Set(power_shot, "mCurrentPower", power_shot.GetMaxPowerAttainable());
            }
            driver.Press(Keys.OemPlus);
        }

        // Wave bombs until the wave's enemies are all gone and the next wave starts
        static void ClearWaveWithWaveBombs(GameDriver driver, int next_wave)
        {
            // At most three bombs, 20 frames apart. If the wave has not been reached by then, the
            // assertion below fails.
            for (int bomb = 0; bomb < 3 && driver.Game.GetWave() != next_wave; bomb++)
            {
                WaveBomb(driver);
                driver.Frames(20);
            }
            Assert.Equal(next_wave, driver.Game.GetWave());
        }

        static List<ObjectEntity> Active(GameDriver driver, string list)
        {
            List<ObjectEntity> active = new List<ObjectEntity>();
            foreach (ObjectEntity entity in driver.Get<IList>(list))
            {
                // The lists also hold inactive entries, which are left out here.
                if (entity.IsActive())
                {
                    active.Add(entity);
                }
            }
            return active;
        }

        static List<Vector3> Positions(List<ObjectEntity> entities)
        {
            return entities.ConvertAll(e => e.Position);
        }

        // Angle around the ring between an entity and the ship, 0..pi
        static float RingGap(OrbitronGame game, ObjectEntity entity, ObjectEntity ship)
        {
            float gap = game.HandlePositionOffsetAroundRingWrapping(entity.mObjectToRingPosOffset - ship.mObjectToRingPosOffset);
            // The shorter way around. For example, a wrapped gap of 5.0 gives 2π - 5.0 ≈ 1.28.
            return Math.Min(gap, MathHelper.TwoPi - gap);
        }
    }
}
