/*
 * Triggers the game's particle effects, records them into the replay system and plays them back,
 * and also holds screen fades, camera shake, replayed audio, start-button handling, fixed network
 * and sync answers and scoreboard pass-throughs for the game class. Most effect methods return
 * early if their particle system is null or not initialized. They then write axis flags,
 * transparency, colour, duration, size, camera position and emitter position onto that system
 * before calling Explode. Each position is recorded in the same form that the matching handler
 * receives from live calls, so PlaybackParticleEvent can call the same methods again. Camera shake
 * is started by DoCameraShake and decayed frame by frame in UpdateCameraShake through the shared
 * mCameraShakeInfo.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;
using SynapseGaming.LightingSystem.Lights;

using DPSF;
using DPSF.ParticleSystems;



namespace Orbitron
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Plays the player's death as layered effects around one point: a shockwave, two explosion
        /// bursts, a debris burst and two warp-in rings, all tinted red or blue by IsChosenShipRed.
        /// Nothing plays unless the ship death system is ready, but each of the other three systems
        /// is skipped on its own when it is not ready. On replay this method runs again from the
        /// recorded position, so the tint is picked again from the chosen ship.
        /// </summary>
        public void Do_ShipDeath_Effect(Vector3 pos)
        {
            if (mcShipDeathParticleSystem == null || !mcShipDeathParticleSystem.IsInitialized)
            {
                return;
            }


            Color color = Color.Blue;

            if (IsChosenShipRed())
            {
                color = Color.Red;
            }


            // All nine axis flags are written on every call because the system keeps whatever
            // values the last caller set. Here only X, XZ and Z are on, and the wave is faint and
            // wide (transparency 0.3, size 75).
            if (mcExplosionShockwaveParticleSystem != null && mcExplosionShockwaveParticleSystem.IsInitialized)
            {
                mcExplosionShockwaveParticleSystem.ShockwaveZAxisEnabled = true;
                mcExplosionShockwaveParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveYZAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveYAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveXZAxisEnabled = true;
                mcExplosionShockwaveParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveXYAxisEnabled = false;
                mcExplosionShockwaveParticleSystem.ShockwaveXAxisEnabled = true;

                mcExplosionShockwaveParticleSystem.ShockwaveTransparency = 0.3f;
                mcExplosionShockwaveParticleSystem.ShockwaveColor = color;
                mcExplosionShockwaveParticleSystem.ShockwaveDuration = 0.95f;
                mcExplosionShockwaveParticleSystem.ShockwaveSize = 75;

                mcExplosionShockwaveParticleSystem.mCameraPos = this.mViewPosition;

                // Dividing by ten converts the world position to emitter scale; for example, a
                // ship at (500, 0, -200) emits at (50, 0, -20). The scaled value is also what gets
                // recorded, which matches the form Do_EnemyDeath_Effect passes to
                // Do_BlastWave_EnemyKilled.
                mcExplosionShockwaveParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

                mcExplosionShockwaveParticleSystem.Explode();

                //
                //Record this particle event.
                //
                RecordParticleEvent(PARTICLE_EVENT_BLASTWAVE_ENEMY_KILLED, pos / 10.0f, color);
            }


            if (mcExplosionParticleSystem != null && mcExplosionParticleSystem.IsInitialized)
            {
                mcExplosionParticleSystem.ShockwaveZAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveYZAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveYAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveXZAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveXYAxisEnabled = false;
                mcExplosionParticleSystem.ShockwaveXAxisEnabled = true;

                mcExplosionParticleSystem.ShockwaveTransparency = 0.9f;
                mcExplosionParticleSystem.ShockwaveColor = color;
                mcExplosionParticleSystem.ShockwaveDuration = 0.95f;
                mcExplosionParticleSystem.ShockwaveSize = 50;

                mcExplosionParticleSystem.mCameraPos = this.mViewPosition;

                mcExplosionParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

                mcExplosionParticleSystem.Explode();


                //
                //Record this particle event.
                //
                RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_EFFECT, pos / 10.0f, color);



                // This second burst reuses the axis flags, camera position and emitter position
                // set for the first Explode. Only the look changes, to a fainter and larger layer
                // (0.65 and 60, against 0.9 and 50). Each burst is recorded as its own explosion
                // event.
                mcExplosionParticleSystem.ShockwaveTransparency = 0.65f;
                mcExplosionParticleSystem.ShockwaveColor = color;
                mcExplosionParticleSystem.ShockwaveDuration = 0.95f;
                mcExplosionParticleSystem.ShockwaveSize = 60;

                mcExplosionParticleSystem.Explode();


                //
                //Record this particle event.
                //
                RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_EFFECT, pos / 10.0f, color);
            }


            if (mcExplosionDebrisParticleSystem != null && mcExplosionDebrisParticleSystem.IsInitialized)
            {
                // Only the X axis is on for debris. This layer lasts longest of the ones above,
                // 1.75 seconds at size 80.
                mcExplosionDebrisParticleSystem.ShockwaveZAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveYZAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveYAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveXZAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveXYAxisEnabled = false;
                mcExplosionDebrisParticleSystem.ShockwaveXAxisEnabled = true;

                mcExplosionDebrisParticleSystem.ShockwaveTransparency = 0.9f;
                mcExplosionDebrisParticleSystem.ShockwaveColor = color;
                mcExplosionDebrisParticleSystem.ShockwaveDuration = 1.75f;
                mcExplosionDebrisParticleSystem.ShockwaveSize = 80;

                mcExplosionDebrisParticleSystem.mCameraPos = this.mViewPosition;

                mcExplosionDebrisParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

                mcExplosionDebrisParticleSystem.Explode();


                //
                //Record this particle event.
                //
                RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_DEBRIS_EFFECT, pos / 10.0f, color);
            }


            // The check at the top has already shown the ship death system is ready, so it is not
            // tested again. Only the XZ warp-in flag is on.
            mcShipDeathParticleSystem.WarpInZAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInYZNegativeAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInYZAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInYAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInXZNegativeAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInXZAxisEnabled = true;
            mcShipDeathParticleSystem.WarpInXYNegativeAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInXYAxisEnabled = false;
            mcShipDeathParticleSystem.WarpInXAxisEnabled = false;

            mcShipDeathParticleSystem.WarpInTransparency = 0.98f;
            mcShipDeathParticleSystem.WarpInDuration = 0.75f;
            mcShipDeathParticleSystem.WarpInSize = 100;
            mcShipDeathParticleSystem.WarpInColor = color;

            mcShipDeathParticleSystem.mCameraPos = this.mViewPosition;

            mcShipDeathParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

            mcShipDeathParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_SHIP_DEATH_EFFECT, pos, color);



            // Unlike the layers above, both ship death events are recorded with the unscaled
            // position, because their replay handler is this method and it divides by ten itself.
            // A larger, longer ring follows (size 200, 1.75 seconds), reusing the flags, colour
            // and position set above. On replay, each of the two recorded events reruns this whole
            // method.
            mcShipDeathParticleSystem.WarpInTransparency = 0.85f;
            mcShipDeathParticleSystem.WarpInDuration = 1.75f;
            mcShipDeathParticleSystem.WarpInSize = 200;

            mcShipDeathParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_SHIP_DEATH_EFFECT, pos, color);
        }




        /// <summary>
        /// Used instead of the full ship death while invincible. The ship's red or blue tint goes
        /// down the enemy death path, so the boost-gate and distance checks there also apply.
        /// </summary>
        public void Do_ShipDeath_Effect_WhileInvincible(Vector3 pos)
        {
            Color color = Color.Blue;

            if (IsChosenShipRed())
            {
                color = Color.Red;
            }

            Do_EnemyDeath_Effect(pos, color);
        }




        public void Do_EnemyDeath_Effect(Vector3 pos, Color color)
        {
            // Nothing plays at all while the ship is being boost-gated.
            if (mSpaceShip.IsShipBeingBoostgated())
            {
                return;
            }


            // Both points are scaled by ten before measuring, so the 350 limit is in emitter
            // units, which is 3500 in world units. For example, an enemy at world (4000, 0, 0)
            // with the ship at the origin is 400 away after scaling and shows nothing. One at
            // (3000, 0, 0) is 300 away and plays all three layers.
            pos = pos / 10.0f;

            Vector3 spaceship_pos = GetSpaceshipPos() / 10.0f;

            float distance = Vector3.Distance(pos, spaceship_pos);

            float maximum_distance_to_show_effect = 350;
            if (distance > (float)maximum_distance_to_show_effect)
            {
                return;
            }


            // The already scaled position is passed on, which is why DoExplosionEffect and
            // DoExplosionDebrisEffect use their argument without dividing again. This method
            // records nothing itself; the explosion and debris methods record their own events.
            Do_BlastWave_EnemyKilled(pos, color);


            DoExplosionEffect(pos, color);


            DoExplosionDebrisEffect(pos, color);
        }





        /// <summary>
        /// Expects a position already in emitter scale. It fires two bursts from the same point: a
        /// quick small one (size 30, 0.75 seconds), then a slower larger one (size 40, 0.95
        /// seconds). Each burst is recorded separately with the same scaled position, and each
        /// recorded event calls this whole method again on playback.
        /// </summary>
        public void DoExplosionEffect(Vector3 pos, Color color)
        {
            if (mcExplosionParticleSystem == null || !mcExplosionParticleSystem.IsInitialized)
            {
                return;
            }


            // All nine flags are rewritten because Do_ShipDeath_Effect also drives this system
            // with its own settings. Here only the X axis is on.
            mcExplosionParticleSystem.ShockwaveZAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveXZAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveXYAxisEnabled = false;
            mcExplosionParticleSystem.ShockwaveXAxisEnabled = true;

            mcExplosionParticleSystem.ShockwaveTransparency = 0.9f;
            mcExplosionParticleSystem.ShockwaveColor = color;
            mcExplosionParticleSystem.ShockwaveDuration = 0.75f;
            mcExplosionParticleSystem.ShockwaveSize = 30;

            mcExplosionParticleSystem.mCameraPos = this.mViewPosition;

            mcExplosionParticleSystem.Emitter.PositionData.Position = pos;

            mcExplosionParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_EFFECT, pos, color);



            // For the second burst only the look changes; the axis flags, camera position and
            // emitter position stay as set above.
            mcExplosionParticleSystem.ShockwaveTransparency = 0.75f;
            mcExplosionParticleSystem.ShockwaveColor = color;
            mcExplosionParticleSystem.ShockwaveDuration = 0.95f;
            mcExplosionParticleSystem.ShockwaveSize = 40;

            mcExplosionParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_EFFECT, pos, color);
        }


        public void DoExplosionDebrisEffect(Vector3 pos, Color color)
        {
            // A single debris burst from a position already in emitter scale, recorded with that
            // same scaled position.
            if (mcExplosionDebrisParticleSystem == null || !mcExplosionDebrisParticleSystem.IsInitialized)
            {
                return;
            }


            mcExplosionDebrisParticleSystem.ShockwaveZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXZAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXYAxisEnabled = false;
            mcExplosionDebrisParticleSystem.ShockwaveXAxisEnabled = true;

            mcExplosionDebrisParticleSystem.ShockwaveTransparency = 0.8f;
            mcExplosionDebrisParticleSystem.ShockwaveColor = color;
            mcExplosionDebrisParticleSystem.ShockwaveDuration = 1.2f;
            mcExplosionDebrisParticleSystem.ShockwaveSize = 60;

            mcExplosionDebrisParticleSystem.mCameraPos = this.mViewPosition;

            mcExplosionDebrisParticleSystem.Emitter.PositionData.Position = pos;

            mcExplosionDebrisParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_EXPLOSION_DEBRIS_EFFECT, pos, color);
        }





        public void DoFlyingSparksEffect(Vector3 pos, Color color)
        {
            // Unlike the explosion methods, this one takes a world position and scales it itself,
            // before the readiness check. The recorded position is multiplied back by ten, which
            // gives the original world value, so replaying through this method scales it exactly
            // once.
            pos = pos / 10.0f;

            if (mcFlyingSparksParticleSystem == null || !mcFlyingSparksParticleSystem.IsInitialized)
            {
                return;
            }


            mcFlyingSparksParticleSystem.Emitter.PositionData.Position = pos;


            // The sparks system is not exploded. It is enabled and its emitter is given a burst of
            // 25 particles. The colour argument is not applied to the sparks, and white is
            // recorded in its place.
            mcFlyingSparksParticleSystem.Enabled = true;
            mcFlyingSparksParticleSystem.Emitter.BurstParticles = 25;


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_FLYING_SPARKS_EFFECT, pos * 10.0f, Color.White);
        }






        public void Do_RingShockWave_Effect(Vector3 pos)
        {
            // Drives a very large, slow ring (size 9000 over 13 seconds) with only the Y axis flag
            // on. The position is used unscaled, no camera position is written, and no replay
            // event is recorded.
            if (mcRingShockwaveParticleSystem == null || !mcRingShockwaveParticleSystem.IsInitialized)
            {
                return;
            }



            mcRingShockwaveParticleSystem.ShockwaveTransparency = 0.6f;
            mcRingShockwaveParticleSystem.ShockwaveColor = Color.Blue;
            mcRingShockwaveParticleSystem.ShockwaveDuration = 13.0f;
            mcRingShockwaveParticleSystem.ShockwaveSize = 9000;
            mcRingShockwaveParticleSystem.ShockwaveZAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveYZAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveYAxisEnabled = true;
            mcRingShockwaveParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveXZAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveXYAxisEnabled = false;
            mcRingShockwaveParticleSystem.ShockwaveXAxisEnabled = false;



            mcRingShockwaveParticleSystem.Emitter.PositionData.Position = pos;


            mcRingShockwaveParticleSystem.Explode();
        }


        //
        //Creates a colored sector explosion.
        //
        public void Do_RingSectorExplosion_Effect(Vector3 pos)
        {
            // Expands all nine warp-in axes at once in dark grey over eight seconds. The position
            // is divided by 9.6 rather than the ten used elsewhere, and nothing is recorded for
            // replay.
            if (mcRingSectorExplosionParticleSystem == null || !mcRingSectorExplosionParticleSystem.IsInitialized)
            {
                return;
            }


            mcRingSectorExplosionParticleSystem.WarpInZAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInYZNegativeAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInYZAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInYAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInXZNegativeAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInXZAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInXYNegativeAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInXYAxisEnabled = true;
            mcRingSectorExplosionParticleSystem.WarpInXAxisEnabled = true;

            mcRingSectorExplosionParticleSystem.WarpInTransparency = 0.9f;
            mcRingSectorExplosionParticleSystem.WarpInDuration = 8.0f;
            mcRingSectorExplosionParticleSystem.WarpInSize = 1000;
            mcRingSectorExplosionParticleSystem.WarpInColor = Color.DarkGray;

            mcRingSectorExplosionParticleSystem.mCameraPos = this.mViewPosition;

            mcRingSectorExplosionParticleSystem.Emitter.PositionData.Position = pos / 9.6f;

            mcRingSectorExplosionParticleSystem.Explode();
        }


        public void Disable_RingSectorExplosion_Effect()
        {
            // Removes every particle of the sector explosion, which also ends a sector explosion
            // that is still running. Does nothing if the system is not ready.
            if (mcRingSectorExplosionParticleSystem == null || !mcRingSectorExplosionParticleSystem.IsInitialized)
            {
                return;
            }


            mcRingSectorExplosionParticleSystem.RemoveAllParticles();
        }





        public void Do_WaveBomb_FullEffect(Vector3 pos)
        {
            // Uses the position unscaled. The colour is written to the system first and read back
            // for the recording, so the recorded colour is the tint that was actually applied.
            if (mcWaveBombParticleSystem == null || !mcWaveBombParticleSystem.IsInitialized)
            {
                return;
            }


            mcWaveBombParticleSystem.ShockwaveTransparency = 0.9f;
            mcWaveBombParticleSystem.ShockwaveDuration = 1.5f;
            mcWaveBombParticleSystem.ShockwaveSize = 600;
            mcWaveBombParticleSystem.ShockwaveZAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYZAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYAxisEnabled = true;
            mcWaveBombParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXZAxisEnabled = true;
            mcWaveBombParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXYAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXAxisEnabled = false;

            mcWaveBombParticleSystem.ShockwaveColor = Color.Blue;
            if (IsChosenShipRed())
            {
                mcWaveBombParticleSystem.ShockwaveColor = Color.Red;
            }


            mcWaveBombParticleSystem.mCameraPos = this.mViewPosition;

            mcWaveBombParticleSystem.Emitter.PositionData.Position = pos;

            mcWaveBombParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_WAVE_BOMB, pos, mcWaveBombParticleSystem.ShockwaveColor);
        }





        //
        //This is called when gate is activated.
        //
        public void Do_BoostGateBomb_Effect(Vector3 pos)
        {
            // Shares mcWaveBombParticleSystem with Do_WaveBomb_FullEffect but makes a smaller,
            // shorter wave (size 150 over 1 second, against 600 over 1.5). Each method writes
            // every setting it relies on, so neither inherits values left by the other.
            if (mcWaveBombParticleSystem == null || !mcWaveBombParticleSystem.IsInitialized)
            {
                return;
            }


            mcWaveBombParticleSystem.ShockwaveTransparency = 0.8f;
            mcWaveBombParticleSystem.ShockwaveDuration = 1.0f;
            mcWaveBombParticleSystem.ShockwaveSize = 150;
            mcWaveBombParticleSystem.ShockwaveZAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYZAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveYAxisEnabled = true;
            mcWaveBombParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXZAxisEnabled = true;
            mcWaveBombParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXYAxisEnabled = false;
            mcWaveBombParticleSystem.ShockwaveXAxisEnabled = false;

            mcWaveBombParticleSystem.ShockwaveColor = Color.Blue;
            if (IsChosenShipRed())
            {
                mcWaveBombParticleSystem.ShockwaveColor = Color.Red;
            }


            mcWaveBombParticleSystem.mCameraPos = this.mViewPosition;

            mcWaveBombParticleSystem.Emitter.PositionData.Position = pos;

            mcWaveBombParticleSystem.Explode();


            //
            //Record this particle event.
            //
            RecordParticleEvent(PARTICLE_EVENT_BOOSTGATE_BOMB, pos, mcWaveBombParticleSystem.ShockwaveColor);
        }





        //
        //These are the Recording and Playback handlers for particle events.
        //
        private void RecordParticleEvent(int particle_event, Vector3 position, Color color)
        {
            // Recording is skipped in guardian and survival modes and whenever the replay system
            // is not recording, so effect methods can call this on every effect.
            if (IsGuardianMode() || IsSurvivalMode())
            {
                return;
            }


            if (!IsReplaySystemRecording())
            {
                return;
            }

            mReplaySystem.RecordParticleEvent(particle_event, position, color);
        }



        /// <summary>
        /// Walks every slot up to ReplayData.MAX_PARTICLE_EFFECT_EVENTS that the replay system
        /// currently holds; a type of -1 marks an empty slot. Nothing plays while recording.
        /// Because RecordParticleEvent only records during recording, replayed effects are not
        /// recorded a second time.
        /// </summary>
        private void PlaybackParticleEvent()
        {
            //Guardian is for demo and not an actual game.
            if (IsGuardianMode() || IsSurvivalMode())
            {
                return;
            }


            //
            //Only playback particle events if not recording.
            //
            if (IsReplaySystemRecording())
            {
                return;
            }



            for (int i = 0; i < ReplayData.MAX_PARTICLE_EFFECT_EVENTS; i++)
            {
                int particle_event = mReplaySystem.GetParticleEventType(i);
                if (particle_event != -1)
                {
                    Vector3 position = mReplaySystem.GetParticleEventPosition(i);
                    Color color = mReplaySystem.GetParticleEventColor(i);


                    // Event types with no matching case are skipped without any effect.
                    switch (particle_event)
                    {
                        case PARTICLE_EVENT_BLASTWAVE_FULL_EFFECT:
                            {
                                // The blast wave, wave bomb and boost gate cases also start a
                                // camera shake (magnitude 5 for 0.75 seconds, 5 for 0.75 seconds,
                                // and 3 for 0.5 seconds). The wave bomb and boost gate methods in
                                // this file do not shake the camera themselves.
                                float screenshake_magnitude = 5.0f;
                                float screenshake_duration = 0.75f;
                                DoCameraShake(screenshake_magnitude, screenshake_duration);

                                Do_BlastWave_FullEffect(position);
                            }
                            break;

                        case PARTICLE_EVENT_BLASTWAVE_SPAWN_EFFECT:
                            {
                                Do_BlastWave_SpawnEffect(position);
                            }
                            break;

                        case PARTICLE_EVENT_WARP_IN_SPAWN_EFFECT:
                            {
                                Do_WarpIn_SpawnEffect(position);
                            }
                            break;

                        case PARTICLE_EVENT_SHIP_DEATH_EFFECT:
                            {
                                // The recorded colour is not passed here; Do_ShipDeath_Effect
                                // picks its tint again.
                                Do_ShipDeath_Effect(position);
                            }
                            break;

                        case PARTICLE_EVENT_EXPLOSION_EFFECT:
                            {
                                DoExplosionEffect(position, color);
                            }
                            break;

                        case PARTICLE_EVENT_EXPLOSION_DEBRIS_EFFECT:
                            {
                                DoExplosionDebrisEffect(position, color);
                            }
                            break;

                        case PARTICLE_EVENT_FLYING_SPARKS_EFFECT:
                            {
                                // This receives the world position recorded by
                                // DoFlyingSparksEffect, which scales it again.
                                DoFlyingSparksEffect(position, color);
                            }
                            break;

                        case PARTICLE_EVENT_WAVE_BOMB:
                            {
                                float screenshake_magnitude = 5.0f;
                                float screenshake_duration = 0.75f;
                                DoCameraShake(screenshake_magnitude, screenshake_duration);

                                Do_WaveBomb_FullEffect(position);
                            }
                            break;

                        case PARTICLE_EVENT_BLASTWAVE_ENEMY_KILLED:
                            {
                                Do_BlastWave_EnemyKilled(position, color);
                            }
                            break;

                        case PARTICLE_EVENT_BOOSTGATE_BOMB:
                            {
                                float screenshake_magnitude = 3.0f;
                                float screenshake_duration = 0.5f;
                                DoCameraShake(screenshake_magnitude, screenshake_duration);

                                Do_BoostGateBomb_Effect(position);
                            }
                            break;
                    }
                }
            }
        }








        //
        //This logs audio actions to the replay system.
        //This is just data collection.
        //
        public void RecordAudioEvent(string audio_event)
        {
            // Nothing is recorded before the replay system exists. Unlike RecordParticleEvent,
            // this method does not check the game mode or the recording state.
            if (mReplaySystem == null)
            {
                return;
            }

            mReplaySystem.RecordAudioEvent(audio_event);
        }


        //
        //This plays all the stored audio events in the replay system.
        //
        private void PlaybackAudioEvent()
        {
            //
            //Normally ReplayPlaybackCommon takes care of these troublesome audio events, that 
            //should not be playing durn while doing these various states.
            //However this is easier to deal with.
            //
            if (mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
            {
                return;
            }
            // Together with the game state check above, these gates allow audio only in the main
            // game state, outside guardian and survival modes, and with no pause menu or nag
            // screen showing. Audio also plays only during normal-speed playback; recording, fast
            // forward, fast reverse and pause all suppress it.
            if (IsGuardianMode() || IsSurvivalMode())
            {
                return;
            }
            if (IsPauseMenuActive() || IsNagScreenActive())
            {
                return;
            }
            if (IsReplaySystemRecording() || IsReplaySystemInFastForward() || IsReplaySystemInFastReverse() || IsReplaySystemPaused())
            {
                return;
            }



            //
            //Loop for all 'events'.
            //
            for (int i = 0; i < ReplayData.MAX_AUDIO_EVENTS_PER_FRAME; i++)
            {
                string audio_event = mReplaySystem.GetAudioEvent(i);
                // Slots holding an empty string carry no event and are skipped.
                if (audio_event != "")
                {
                    //
                    //Compare before we play the udio cue.
                    //
                    if (mcAudioManager.AudioCueIsExemptFromStopping(audio_event))
                    {
                        // If an exempt cue is already playing, the method returns instead of
                        // skipping just this slot, so any later slots are not played on this call
                        // either.
                        if (mcAudioManager.IsPlaying(audio_event))
                        {
                            //
                            //Stop here, this cue is still playing.
                            //
                            return;
                        }
                    }


                    //
                    //If this is the start of a wave then stop any other multiplier speak.
                    //
                    if (audio_event == AUDIO_STRING__VO_GameOver_A03 ||
                        audio_event.Contains("VO_Wave") ||
                        audio_event.Contains("VO_Multiplier"))
                    {
                        // A game-over, wave or multiplier voice line first stops any multiplier
                        // audio still playing, so the new line is not heard over an older one.
                        StopAllMultiplierAudio();
                    }
                    
                    


                    //
                    //Play the event cue.
                    //
                    mcAudioManager.Play3DCue(audio_event, mAudioCameraObject);
                }
            }
        }








        //
        //White/black fade to black system.
        //
        public void DoFadeToBlack(float speed, int fade_to_black_return_function)
        {
            // The texture must be chosen before the fade starts. DoFadeToWhite runs this same fade
            // with the white texture. The int argument is passed straight to the fade system.
            SetFadeToBlackTextureToUse_Black();
            mFadeToBlackSystem.DoFadeToBlack(speed, fade_to_black_return_function);
        }


        public void DoFadeToWhite(float speed, int fade_to_black_return_function)
        {
            SetFadeToBlackTextureToUse_White();
            mFadeToBlackSystem.DoFadeToBlack(speed, fade_to_black_return_function);
        }



        public void DoFadeFromBlack()
        {
            mFadeToBlackSystem.DoFadeFromBlack();
        }



        public bool IsFadeToBlackSystemActive()
        {
            // Reports inactive until global assets are loaded. The other fade queries below have
            // no such guard and call the fade system directly.
            if (!this.mGlobalAssetsLoaded)
            {
                return false;
            }

            return mFadeToBlackSystem.IsActive();
        }


        public bool IsFadingToBlack()
        {
            return mFadeToBlackSystem.IsFadingToBlack();
        }


        public bool IsFadingFromBlack()
        {
            return mFadeToBlackSystem.IsFadingFromBlack();
        }



        public bool IsFadeToBlackFullyBlack()
        {
            return mFadeToBlackSystem.IsFullyBlack();
        }




        private void SetFadeToBlackTextureToUse_Black()
        {
            mFadeToBlackSystem.SetFadeToBlackTextureToUse_Black();
        }


        private void SetFadeToBlackTextureToUse_White()
        {
            mFadeToBlackSystem.SetFadeToBlackTextureToUse_White();
        }









        //
        //Camera Shake.
        //
        public void DoCameraShake(float magnitude, float duration)
        {
            // Starting a shake replaces any shake in progress and restarts its timer from zero.
            mCameraShakeInfo.mShaking = true;
            mCameraShakeInfo.mShakeMagnitude = magnitude;
            mCameraShakeInfo.mShakeDuration = duration;
            mCameraShakeInfo.mShakeTimer = 0.0f;
        }


        private void UpdateCameraShake(GameTime game_time)
        {
            if (mCameraShakeInfo.mShaking)
            {
                // Elapsed game time accumulates until the duration is reached. The timer is then
                // clamped to the duration, so the final frame computes a zero offset.
                mCameraShakeInfo.mShakeTimer += (float)(game_time.ElapsedGameTime.TotalSeconds);

                if (mCameraShakeInfo.mShakeTimer >= mCameraShakeInfo.mShakeDuration)
                {
                    mCameraShakeInfo.mShaking = false;
                    mCameraShakeInfo.mShakeTimer = mCameraShakeInfo.mShakeDuration;

                    // When the shake ends, ring motion blur is turned off unless the ship is being
                    // boost-gated and the game is not over.
                    if( !IsShipBeingBoostgated() || IsGameOver() )
                    {
                        DisableMotionBlurOnRing();
                    }
                }

                float percentComplete = mCameraShakeInfo.mShakeTimer / mCameraShakeInfo.mShakeDuration;
                // Strength falls off with the square of progress. With magnitude 5 over 0.75
                // seconds, progress at 0.375 seconds is 0.5, so the damper is 5 × (1 − 0.25) =
                // 3.75. Each offset component is then a random value between −3.75 and 3.75, and
                // at the end the damper is 0.
                float damper = mCameraShakeInfo.mShakeMagnitude * (1.0f - (percentComplete * percentComplete));

                // A new random offset is drawn each frame while shaking. After the last frame, the
                // zero offset stays in place because the update is skipped once mShaking is false.
                mCameraShakeInfo.mShakeOffset = new Vector3(RNG.GetRandomFloat(-1.0f, 1.0f),
                                                            RNG.GetRandomFloat(-1.0f, 1.0f),
                                                            RNG.GetRandomFloat(-1.0f, 1.0f)) * damper;
            }
        }





        public void SetPlayerIndex(PlayerIndex index)
        {
            mPlayerIndex = index;
        }


        public PlayerIndex GetPlayerIndex()
        {
            return mPlayerIndex;
        }




        public void PressStartActivated(PlayerIndex index)
        {
            // The title voice line plays only once. If no audio manager exists yet, the flag stays
            // false and the line is tried again on the next press.
            if (mPlayed_ORBITRON_VO == false)
            {
                if (mcAudioManager != null)
                {
                    mcAudioManager.Play3DCue(AUDIO_STRING__VO_Orbitron, mAudioCameraObject);

                    mPlayed_ORBITRON_VO = true;
                }
            }



            //This sets the values and settings that were saved to hard drive.
            SetPlayerIndex(index);
            // Storage is set up after the pressing controller is stored.
            // mInitialLoadingOfGameOptionsRequired is raised so the saved options are loaded by
            // code that checks that flag, not here.
            mSaveLoadManager.InitializeEasyStorage();

            mInitialLoadingOfGameOptionsRequired = true;
        }










        //
        //Dummies for PC.
        //So I don't have to go through the pain of making a separate dummy class.
        //
        public void InitiateSyncManagerToStart()
        {
        }



        public void StopSyncManager()
        {
        }



        /// <summary>
        /// Fixed answers: the sync manager is never enabled and never stopping, and it is always
        /// reported as paused.
        /// </summary>
        public bool IsSyncManagerEnabled()
        {
            return false;
        }



        public bool IsSyncManagerStopping()
        {
            return false;
        }



        public void PauseSyncManager(bool state)
        {
        }



        public bool IsSyncManagerPaused()
        {
            return true;
        }



        //
        //Speed things up for main/pause menus.
        //
        public void SetSleepDurationTime_ForMenus()
        {
        }


        //
        //Speed things up for game play.
        //
        public void SetSleepDurationTime_ForGame()
        {
        }





        //
        //Returns BytesPerSecondSent just for display purposes.
        //
        public Int32 GetBytesPerSecondSent()
        {
            // Always zero, so any display shows no traffic.
            return 0;
        }





        //
        //Returns who is signed in to the network session.
        //
        public string GetSignedInGamerTag()
        {
            // A fixed name is returned, and the user is always reported as not signed in.
            return "Player";
        }


        //
        //Returns true if the user is signed in to live.
        //
        public bool IsUserSignedInToLive()
        {
            return false;
        }



        public bool CanUserBuyGame()
        {
            // Always reports that the game can be bought.
            return true;
        }






        //
        //Top score board.
        //
        public void AddScoreToList()
        {
            // Every score operation here goes through mMainMenu's scoreboards, so the main menu
            // must exist before any of them is called.
            mMainMenu.GetScoreboards().AddScoreToList();
        }



        public void DEBUG_DeleteScoreFile()
        {
            // Deleting the score file also zeroes the countdown, guardian and survival local
            // scores.
            mSaveLoadManager.DEBUG_DeleteScoreFile();


            //
            //Also reset the local user score.
            //
            this.ResetLocalScores();
        }


        public void DEBUG_PopulateRandomScoreEntries()
        {
            mMainMenu.GetScoreboards().DEBUG_PopulateRandomScoreEntries();
        }



        public void ClearScores()
        {
            // Acts only when a score list exists, and empties it in place.
            if (GetScores() != null)
            {
                GetScoreboards().ClearScores();
            }
        }


        public void ResetScores()
        {
            // Acts only when a score list exists, and rebuilds it through CreateScores rather than
            // just emptying it.
            if (GetScores() != null)
            {
                GetScoreboards().CreateScores();
            }
        }


        public void ResetLocalScores()
        {
            mUsersLocalScore_COUNTDOWN = 0;
            mUsersLocalScore_GUARDIAN = 0;
            mUsersLocalScore_SURVIVAL = 0;
        }


        public ScoreboardsPC GetScoreboards()
        {
            return this.mMainMenu.GetScoreboards();
        }


        public TopScoreListContainerPC GetScores()
        {
            return this.mMainMenu.GetScoreboards().GetScores();
        }
    }
}
