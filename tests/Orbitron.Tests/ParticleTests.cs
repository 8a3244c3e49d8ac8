using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitron.Tests
{
    // The particle systems in a started guardian game (drillers attack its sectors). Particles live in
    // the scene's units, a tenth of the game's. A game start costs ~30-40 s here: one game carries every effect.
    public class ParticleTests
    {
        [Fact]
        public void EffectsFireWhereTheGameAsksForThem_AndTheirParticlesExpire()
        {
            using (GameDriver driver = new GameDriver())
            {
                OrbitronGame game = StartGuardianGame(driver);
                ObjectEntity ship = driver.Get<ObjectEntity>("mSpaceShip");
                object warp_in = driver.Get<object>("mcWarpInParticleSystem");
                object wave_bomb = driver.Get<object>("mcWaveBombParticleSystem");
                object[] kill_effects =
                {
                    driver.Get<object>("mcExplosionParticleSystem"), driver.Get<object>("mcExplosionDebrisParticleSystem"),
                    driver.Get<object>("mcExplosionShockwaveParticleSystem")
                };

                // Warp-in: wave 2's enemies flash in where they appear, and the flashes go
                driver.FramesUntil(() => Count(warp_in) > 0, 600);
                List<ObjectEntity> enemies = Active(driver, "mRecons");
                // Enemy positions are divided by 10 to convert them to scene units, so 20 here is
                // 200 game units.
                Assert.All(Particles(warp_in), p => Assert.Contains(enemies, e => Vector3.Distance(e.Position / 10.0f, p.Position) < 20.0f));
                driver.FramesUntil(() => Count(warp_in) == 0, 300);

                // Shot in flight: a fired projectile trails particles from where it flies; they go with it
                IList projectiles = GameDriver.Get<IList>(ship, "mProjectiles");
                // Space stays in the static key list until removed; the finally keeps it from
                // remaining held if the wait throws.
                HeldKeys.Add(Keys.Space);
                try
                {
                    driver.FramesUntil(() => Exists(projectiles, shot => shot.IsActive() &&
                        Particles(Trail(shot)).Exists(p => Vector3.Distance(p.Position, shot.Position / 10.0f) < 10.0f)), 300);
                }
                finally
                {
                    HeldKeys.Remove(Keys.Space);
                }
                // Waits until every projectile is inactive and its trail is empty.
                driver.FramesUntil(() => !Exists(projectiles, p => p.IsActive() || Count(Trail(p)) > 0), 600);

                // Sector under attack: a drilling driller throws sparks off the sector, near the driller (which
                // moves up and down while it drills)
                IList drillers = GameDriver.Get<IList>(driver.Get<object>("mDrillerManager"), "mDrillers");
                Driller driller = null;
                driver.FramesUntil(() =>
                {
                    // Searched again each frame, since which driller is drilling can change while
                    // waiting.
                    driller = (Driller)Find(drillers, d => ((Driller)d).mState == Driller.Actions.DRILLER_DRILLING);
                    return driller != null && Count(Sparks(driller)) > 0;
                }, 1500);
                // 120 scene units allows for the driller's up and down movement while it drills.
                Assert.All(Particles(Sparks(driller)), p => Assert.True(Vector3.Distance(p.Position, driller.Position / 10.0f) < 120.0f));
                Vector3 drilling_at = driller.Position;
                driver.Frames(3);
                Assert.NotEqual(drilling_at, driller.Position);

                // Kills and the wave bomb: the player flies near the driller and sets off the wave bomb (=, its
                // charge filled instead of collecting power cells). It blasts out from the ship; the driller and
                // the enemies around explode, the sparks stop; all those particles are gone a couple of seconds later
                FlyTowards(driver, ship, driller, 1500.0f);
                foreach (PowerShot power_shot in GameDriver.Get<IList>(ship, "mPowerShots"))
                {
                    // A full charge is what lets the wave bomb go off at once.
                    GameDriver.Set(power_shot, "mCurrentPower", power_shot.GetMaxPowerAttainable());
                }
                int points = game.GetPoints();
                // Held for a single frame: one press of = fires the bomb.
                HeldKeys.Add(Keys.OemPlus);
                driver.Frames(1);
                HeldKeys.Remove(Keys.OemPlus);
                Assert.True(game.GetPoints() > points);
                Assert.True(Count(wave_bomb) > 0);
                // Right after it fires, every bomb particle is within 30 scene units (300 game
                // units) of the ship.
                Assert.All(Particles(wave_bomb), p => Assert.True(Vector3.Distance(ship.Position / 10.0f, p.Position) < 30.0f));
                Assert.All(kill_effects, system => Assert.True(Count(system) > 0, system.GetType().Name + " did not fire"));
                Assert.False(driller.IsActive());
                Assert.Equal(0, Count(Sparks(driller)));
                driver.FramesUntil(() => Count(wave_bomb) == 0 && Array.TrueForAll(kill_effects, system => Count(system) == 0), 600);
            }
        }

        //=====================================================================================================
        // Helpers
        //=====================================================================================================

        // The particles alive in a system (the stand-in's list)
        internal static List<DefaultTexturedQuadParticle> Particles(object particle_system)
        {
            return GameDriver.Get<List<DefaultTexturedQuadParticle>>(particle_system, "mcParticles");
        }

        // Turbo (shift) left or right around the ring, whichever is shorter, until the ship is near the target
        static void FlyTowards(GameDriver driver, ObjectEntity ship, ObjectEntity target, float distance)
        {
            try
            {
                driver.FramesUntil(() =>
                {
                    // Keys are cleared every frame so that only the current direction and turbo
                    // are held.
                    HeldKeys.Clear();
                    // Also waits until the player is alive and not being boostgated before
                    // counting the ship as arrived.
                    if (Vector3.Distance(ship.Position, target.Position) < distance && !driver.Game.mPlayerIsDead && !driver.Game.IsShipBeingBoostgated())
                    {
                        return true;
                    }
                    // The offset difference is wrapped by the game; a gap under π (half a turn) is
                    // flown with D, otherwise with A.
                    float gap = driver.Game.HandlePositionOffsetAroundRingWrapping(target.mObjectToRingPosOffset - ship.mObjectToRingPosOffset);
                    HeldKeys.Add(gap < MathHelper.Pi ? Keys.D : Keys.A);
                    HeldKeys.Add(Keys.LeftShift);
                    return false;
                }, 1500);
            }
            finally
            {
                HeldKeys.Clear();
            }
        }

        /// <summary>
        /// The static list Keyboard reports as pressed; adding or removing keys here holds or
        /// releases them.
        /// </summary>
        static List<Keys> HeldKeys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        static int Count(object particle_system)
        {
            return Particles(particle_system).Count;
        }

        static object Trail(object projectile)
        {
            return GameDriver.Get<object>(projectile, "mcProjectileTrailParticleSystem");
        }

        static object Sparks(Driller driller)
        {
            return GameDriver.Get<object>(driller, "mcSectorSparksParticleSystem");
        }

        static bool Exists(IList list, Predicate<ObjectEntity> match)
        {
            return Find(list, o => match((ObjectEntity)o)) != null;
        }

        static object Find(IList list, Predicate<object> match)
        {
            foreach (object item in list)
            {
                if (match(item))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The entity list also holds inactive entries, so only active ones are returned.
        /// </summary>
        static List<ObjectEntity> Active(GameDriver driver, string list)
        {
            List<ObjectEntity> active = new List<ObjectEntity>();
            foreach (ObjectEntity entity in driver.Get<IList>(list))
            {
                if (entity.IsActive())
                {
                    active.Add(entity);
                }
            }
            return active;
        }

        // From the main menu: START GAME, GUARDIAN (the first mode), the loading screen, the ship select
        static OrbitronGame StartGuardianGame(GameDriver driver)
        {
            driver.StartToMainMenu();
            // Mode index 0 is Guardian, the first game mode.
            driver.StartGameFromMainMenu(0);
            Assert.True(driver.Game.IsGuardianMode());
            return driver.Game;
        }
    }
}
