/*
 * Drives the game's per-frame update and render loop. Update first handles window suspension and
 * pending video changes, then reads input. It stops early for the debug menu, pause menu, nag
 * screen and each menu game state, so only gameplay reaches the per-entity updates, collision
 * checks and replay system. The lighting helpers share the update frame counter and recompute only
 * every fourth frame, reading the ship's angle around the ring either live or from replay
 * playback. Draw waits for both splash screens, then renders the sky, scene, particles and lens
 * flares between the Sunburn frame begin and end calls, and puts debug and text overlays on top.
 */
#region Using Directives
using System;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

using System.Runtime.CompilerServices;
using System.Diagnostics;

using EasyStorage;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Orbitron
{
    public partial class OrbitronGame : Game
    {
        /// <summary>
        /// Runs once per XNA tick, and every early exit still calls base.Update so registered
        /// components keep ticking. The order matters: the view and projection matrices are rebuilt
        /// before particles and the scene use them, and entities move before the collision checks
        /// read their positions.
        /// </summary>
        protected override void Update(GameTime game_time)
        {
            // While the window is inactive the whole frame is skipped; SuspendGameRequested also
            // decides when to resume.
            if (SuspendGameRequested())
            {
                base.Update(game_time);
                return;
            }

            // mCurrentUpdateFrame is the counter the light helpers test modulo 4. The other two
            // accumulate update counts and whole milliseconds, using the millisecond component of
            // the elapsed time rather than a fractional total.
            mCurrentUpdateFrame++;
            mUpdatesPerFrame++;
            mMillisecondsPerFrame += game_time.ElapsedGameTime.Milliseconds;

            //Keep the mouse cursor in the corner while running full screen
            if (mGraphics.IsFullScreen)
            {
                Mouse.SetPosition(0, 0);
            }

            //Video settings are applied at the start of the frame after they were requested
            if (ChangeVideoSettingsNextFrame != -1)
            {
                // A value of -1 means no change is pending. Otherwise the value goes to
                // VideoResolutionChanged as the requested mode, together with whether
                // low-definition assets should be used.
                bool useLowDefAssets = !ShouldUseHiDefAssets();
                VideoResolutionChanged(ChangeVideoSettingsNextFrame, useLowDefAssets);
                // The request is reset before saving so it is applied only once; the rest of this
                // frame is skipped and gameplay resumes on the next tick.
                ChangeVideoSettingsNextFrame = -1;
                REGISTRY_SetVideoModeSettings();
                base.Update(game_time);
                return;
            }

            // Input is read before the menu checks below so the debug and pause menus act on this
            // frame's key and button state.
            ProcessInput(game_time);
            UpdateVibration(game_time);

            if (mGlobalAssetsLoaded)
            {
                // Audio runs only once the global assets are loaded, but it still runs under the
                // debug, pause and nag screens handled below.
                UpdateAudio(game_time);
            }

            if (mDebugMenu != null && mDebugMenu.IsEnabled())
            {
                // The debug menu takes over the frame. Camera, scene and gameplay stay frozen,
                // while the sun light is still refreshed.
                mDebugMenu.Update(game_time);
                UpdateSunLight();
                base.Update(game_time);
                return;
            }

            if (IsPauseMenuActive())
            {
                // While paused, only the menu and the fade system advance, so a fade started from
                // the menu can still finish.
                mPauseMenu.Update(game_time);
                mFadeToBlackSystem.Update(game_time);
                UpdateSunLight();
                base.Update(game_time);
                return;
            }

            if (IsNagScreenActive())
            {
                // The nag screen also freezes the scene, and unlike the pause menu it does not
                // advance fades.
                mNagScreen.Update(game_time);
                base.Update(game_time);
                return;
            }

            if (!mSceneInterface.Editor.EditorAttached)
            {
                // The view matrix comes from camera input only when no editor is attached, so an
                // attached editor keeps control of the camera.
                msViewMatrix = ProcessCameraInput(game_time);
            }

            if (gUSE_EVDETIXS_STUFF)
            {
                GetViewPort();
            }

            float aspectRatio = base.GraphicsDevice.Viewport.AspectRatio;
            if (mLETTERBOXING_LetterboxingRequired)
            {
                // When letterboxing is in effect, its fixed aspect ratio replaces the viewport's
                // ratio, so the projection matches the letterboxed area.
                aspectRatio = mLETTERBOXING_AspectRatio;
            }

            float fieldOfView = GetCameraFOV(game_time);
            // GetCameraFOV returns degrees, which are converted to radians here. The near plane at
            // 0.1 and the far plane at mVisibleDistance_Variable bound what can be seen. The
            // matrix is rebuilt every frame, so FOV changes take effect at once.
            msProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fieldOfView), aspectRatio, 0.1f, mVisibleDistance_Variable);

            if (mGlobalAssetsLoaded)
            {
                // Each system that depends on the global assets is guarded separately.
                mFadeToBlackSystem.Update(game_time);
            }
            if (mGlobalAssetsLoaded)
            {
                // The ring world is updated against its own scene object and gets -1 where
                // entities get their list index.
                mRingWorld.Update(game_time, mRingWorld.SceneObject, -1);
            }
            if (mGlobalAssetsLoaded)
            {
                UpdateParticles(game_time);
            }
            if (mGlobalAssetsLoaded)
            {
                mSaveLoadManager.Update(game_time);
            }

            UpdateSunLight();
            // The scene interface updates after the sun light, so an intensity set this frame is
            // already in place.
            mSceneInterface.Update(game_time);

            if (mGameState == Actions.GAMESTATE_SPLASH_SCREEN)
            {
                // In the splash state, the in-game splash screen only starts updating after
                // SplashScreenGameComponent has finished displaying.
                if (SplashScreenGameComponent.DisplayComplete)
                {
                    mSplashScreen.Update(game_time);
                }
                base.Update(game_time);
                return;
            }

            if (mGameState == Actions.GAMESTATE_MAIN_MENU)
            {
                // Each menu state updates only its own screen and returns, so gameplay below does
                // not run.
                mMainMenu.Update(game_time);
                base.Update(game_time);
                return;
            }

            if (mGameState == Actions.GAMESTATE_SHIP_SELECT_MENU)
            {
                mShipSelectMenu.Update(game_time);
                base.Update(game_time);
                return;
            }

            if (mGameState == Actions.GAMESTATE_CREDITS)
            {
                mCredits.Update(game_time);
                base.Update(game_time);
                return;
            }

            if (mFirstTimeIn)
            {
                // Everything from here on runs only in the gameplay state.
                mFirstTimeIn = false;
            }

            if (!mSpaceShip.IsShipBeingBoostgated())
            {
                // The wave and spawn managers pause while the ship passes through a boostgate, as
                // do the power cells, multiplier models and boostgates below.
                mWaveManager.Update(game_time);
            }
            if (!mSpaceShip.IsShipBeingBoostgated())
            {
                mSpawnManager.Update(game_time);
            }

            //Fade out once the death timer runs out
            if (mPlayerIsDead)
            {
                // The death timer counts down by the elapsed time. The fade to white starts when
                // the timer's seconds component reads zero and no fade is running, and the
                // active-fade check keeps it from restarting while that fade runs.
                mPlayerDeathTimer -= game_time.ElapsedGameTime;
                if (mPlayerDeathTimer.Seconds == 0 && !IsFadeToBlackSystemActive())
                {
                    DoFadeToWhite(FADE_TO_BLACK_SPEED__FAST, 0);
                }
            }

            // The ship is updated with index 0, and the point light below is placed from the
            // position it ends up with.
            mSpaceShip.Update(game_time, mRingWorld.SceneObject, 0);

            //Point light follows the ship
            Vector3 shipLightPos = mSpaceShip.Position / 9.5f;
            // The light is placed at the ship's position divided by 9.5. Whether it is lit and how
            // brightly is decided later in UpdateShipsPointLight.
            mShipPointLight.Position = shipLightPos;

            UpdateMultiplier(game_time);

            if (IsGuardianMode())
            {
                // Drillers run only in guardian mode and scanners only outside it; the other enemy
                // lists update in every mode.
                mDrillerManager.Update(game_time, mRingWorld.SceneObject);
            }

            for (int i = 0; i < mRecons.Count; i++)
            {
                // Each entity receives its list index as the last argument.
                mRecons[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            for (int i = 0; i < mFighters.Count; i++)
            {
                mFighters[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            if (!IsGuardianMode())
            {
                for (int i = 0; i < mScanners.Count; i++)
                {
                    mScanners[i].Update(game_time, mRingWorld.SceneObject, i);
                }
            }

            for (int i = 0; i < mCarriers.Count; i++)
            {
                mCarriers[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            for (int i = 0; i < mScouts.Count; i++)
            {
                mScouts[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            if (!mSpaceShip.IsShipBeingBoostgated())
            {
                for (int i = 0; i < mPowerCells.Count; i++)
                {
                    mPowerCells[i].Update(game_time, mRingWorld.SceneObject, i);
                }
            }

            if (!mSpaceShip.IsShipBeingBoostgated())
            {
                for (int i = 0; i < mMultiplierModels.Count; i++)
                {
                    mMultiplierModels[i].Update(game_time, mRingWorld.SceneObject, i);
                }
            }

            for (int i = 0; i < mSwords.Count; i++)
            {
                mSwords[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            for (int i = 0; i < mAtoms.Count; i++)
            {
                mAtoms[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            for (int i = 0; i < mQuarks.Count; i++)
            {
                mQuarks[i].Update(game_time, mRingWorld.SceneObject, i);
            }

            if (!mSpaceShip.IsShipBeingBoostgated())
            {
                for (int i = 0; i < mBoostgates.Count; i++)
                {
                    mBoostgates[i].Update(game_time, mRingWorld.SceneObject, i);
                }
            }

            // The HUD updates after every entity has moved this frame.
            mHUD.Update(game_time, mRingWorld.SceneObject);

            //Collisions are only checked while recording (not during playback)
            if (IsReplaySystemRecording() && !mGuardianModeRingExploded)
            {
                // Survival mode stops all collision checks once the game is over, while other
                // modes keep checking. A dead player skips ship collisions, but projectiles still
                // collide.
                if (!IsSurvivalMode() || !IsGameOver())
                {
                    if (!mPlayerIsDead)
                    {
                        CheckForShipCollisions(game_time);
                    }
                    CheckForProjectileCollisions(game_time);
                }
            }

            // This is called every frame but recomputes only every fourth frame, unless the player
            // is dead.
            UpdateShipsPointLight();

            mGameModeManager.Update(game_time);
            mAchievementManager.Update(game_time);

            if (mReplaySystem.IsActive())
            {
                // The ring's motion blur follows the replay system's flag only while a replay is
                // active. Outside replays, the ring's blur setting is left unchanged.
                if (mReplaySystem.IsMotionBlurActive())
                {
                    EnableMotionBlurOnRing();
                }
                else
                {
                    DisableMotionBlurOnRing();
                }
            }

            // The replay system updates after all entities, managers and collisions have run this
            // frame.
            mReplaySystem.Update(game_time);

            base.Update(game_time);
        }

        //Suspends the game while the window is inactive and resumes it when it becomes active again
        private bool SuspendGameRequested()
        {
            // Returns true on every frame the window is inactive, but calls SuspendGame(true) only
            // on the first such frame.
            if (!base.IsActive)
            {
                if (!IsGameSuspended())
                {
                    SuspendGame(true);
                }
                return true;
            }

            // Resuming requires both menus to exist and neither to be open. While either is open,
            // the game stays suspended even though frames now run.
            if (IsGameSuspended() && mPauseMenu != null && !mPauseMenu.IsEnabled() &&
                mDebugMenu != null && !mDebugMenu.IsEnabled())
            {
                SuspendGame(false);
                // ResetElapsedTime keeps the time spent suspended out of the next frame's elapsed
                // time.
                base.ResetElapsedTime();
            }
            return false;
        }

        //User Preferences - Music Volume
        public void SetUserPreferences_MusicVolume(float volume)
        {
            // The volume is clamped to 0..1, then stored in the preferences and applied to the
            // music category.
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            if (volume < 0.0f)
            {
                volume = 0.0f;
            }

            mUserPreferences.mMusicVolume = volume;
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Music, volume);
        }

        public float GetUserPreferences_MusicVolume()
        {
            return mUserPreferences.mMusicVolume;
        }

        public void ResetUserPreferences_MusicVolume()
        {
            // Re-applies the stored music volume to the audio manager without changing the
            // preference.
            float volume = mUserPreferences.mMusicVolume;
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Music, volume);
        }

        //User Preferences - Effects Volume (applies to every non-music category)
        public void SetUserPreferences_EffectsVolume(float volume)
        {
            // Clamped to 0..1 like the music volume.
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            if (volume < 0.0f)
            {
                volume = 0.0f;
            }

            mUserPreferences.mEffectsVolume = volume;
            // The same value goes to every effects category. That includes ship thrust, which
            // UpdateShipThrustAmbientAudioVolume later rescales during gameplay.
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Default, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_AmbientLoops, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Fighters, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Drillers, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Swords, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Powershots, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_ShipThrust, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Boostgates, volume);
            mcAudioManager.SetVolume(mcAudioManager.mCategory_Sectors, volume);
        }

        public float GetUserPreferences_EffectsVolume()
        {
            return mUserPreferences.mEffectsVolume;
        }

        public void ResetUserPreferences_EffectsVolume()
        {
            float volume = mUserPreferences.mEffectsVolume;
            // Goes through the setter so every effects category is refreshed from the stored
            // value.
            SetUserPreferences_EffectsVolume(volume);
        }

        private void UpdateShipsPointLight()
        {
            if (mPlayerIsDead)
            {
                // While the player is dead the light is forced on and skips the every-fourth-frame
                // throttle below.
                mShipPointLight.Enabled = true;
                // Intensity grows by a fixed step on each update and is capped at 1.0, so the
                // light brightens steadily after death.
                mShipPointLightIncreaseWhenPlayerDead += SHIP_DEATH_POINT_LIGHT_INTENSITY_INCREASE_PER_FRAME;
                if (mShipPointLightIncreaseWhenPlayerDead > 1.0f)
                    mShipPointLightIncreaseWhenPlayerDead = 1.0f;
                mShipPointLight.Intensity = mShipPointLightIncreaseWhenPlayerDead;
                return;
            }

            //only update every 4th frame
            if ((mCurrentUpdateFrame % 4) != 0)
                return;

            // colorScale stays 0 outside the dark region, and that zero turns the light off
            // further down.
            float colorScale = 0.0f;

            float posOffsetAroundRing = mSpaceShip.mObjectToRingPosOffset;
            if (!IsReplaySystemRecording())
            {
                // During replay playback the ring angle comes from the replay, so the lighting
                // follows the recorded path.
                posOffsetAroundRing = mReplaySystem.GetShipObjectToRingPosOffset();
            }

            //SUPPORT FOR WRAPPING on "HandlePositionOffsetAroundRingWrapping" AROUND THE RING FROM NEGATIVE TO POSITIVE RADIANS

            posOffsetAroundRing = HandlePositionOffsetAroundRingWrapping(posOffsetAroundRing);

            //IF YOU'RE IN THE DARK REGION
            if (posOffsetAroundRing > DARK_REGION_START__SHIP_LIGHT &&
                posOffsetAroundRing < DARK_REGION_END__SHIP_LIGHT)
            {
                
                //WE FIRST CHECK TO SEE IF YOU'RE IN THE RAMP UP (THE RAMP DOWN AREA COMES SECOND)
                if (posOffsetAroundRing < DARK_REGION_START_FULL__SHIP_LIGHT)
                {
                    // On the ramp up, intensity is the distance past DARK_REGION_START__SHIP_LIGHT
                    // divided by RAMP_UP_DISTANCE, because a lerp from 0 to 1 returns its weight
                    // unchanged. For example, 0.05 past the start over a 0.2 ramp gives 0.25.
                    float currentPos = posOffsetAroundRing - DARK_REGION_START__SHIP_LIGHT;
                    float currentDist = RAMP_UP_DISTANCE;

                    float divResult = System.Math.Abs(currentPos / currentDist);
                    colorScale = MathHelper.Lerp(0.0f, 1, divResult);
                }
                //NOW WE CHECK TO SEE IF YOU'RE IN THE RAMP DOWN FROM FULL BRIGHTNESS
                else if (posOffsetAroundRing > DARK_REGION_END_FULL__SHIP_LIGHT)
                {
                    // The ramp down mirrors the ramp up, measuring back from
                    // DARK_REGION_END__SHIP_LIGHT. The negative distance and Abs give a positive
                    // weight that falls to 0 at the region's end.
                    float currentPos = posOffsetAroundRing - DARK_REGION_END__SHIP_LIGHT;
                    float currentDist = -RAMP_UP_DISTANCE;

                    float divResult = System.Math.Abs(currentPos / currentDist);
                    colorScale = MathHelper.Lerp(0.0f, 1, divResult);
                }
                //IF YOU ARE IN NEITHER THE RAMP UP NOR RAMP DOWN, YOU ARE IN FULL BRIGHTNESS ON THE NEW AREA
                else
                {
                    colorScale = 1.0f;
                }
            }

            //IF WE ARE NOT IN THE DARK SECTORS - TURN SHIP'S POINTLIGHT OFF
            if (colorScale == 0.0f)
            {
                // Outside the dark region the light is switched off instead of being left at zero
                // intensity.
                mShipPointLight.Enabled = false;
                return;
            }

            mShipPointLight.Enabled = true;
            mShipPointLight.Intensity = colorScale;
        }

        private void UpdateSunLight()
        {
            // Uses the same fourth-frame throttle as the ship light, and only runs in gameplay
            // when a sun light exists.
            if ((mCurrentUpdateFrame % 4) != 0)
                return;

            if (mGameState != Actions.GAMESTATE_GAME)
                return;

            if (mSunGameplayLight == null)
                return;

            // The minimum intensity is the starting point before any ramp is applied.
            float sunIntensity = MIN_INTENSITY__SUN_LIGHT;

            
            float posOffsetAroundRing = mSpaceShip.mObjectToRingPosOffset;
            if (!IsReplaySystemRecording())
            {
                posOffsetAroundRing = mReplaySystem.GetShipObjectToRingPosOffset(); 
            }

            posOffsetAroundRing -= (MathHelper.PiOver4); //starting midway into sector A
                        
            // The angle is wrapped after the shift, because subtracting a quarter turn can make it
            // negative.
            posOffsetAroundRing = HandlePositionOffsetAroundRingWrapping(posOffsetAroundRing);

            //SECTOR A
            if ( posOffsetAroundRing > 0.0f &&  posOffsetAroundRing < SECTOR_A_POS_PLUS_RAMP_DISTANCE)
            {
                // On the rising edge, from 0 up to SECTOR_A_POS_PLUS_RAMP_DISTANCE, intensity
                // lerps from minimum to maximum by the fraction covered. Halfway along gives the
                // midpoint of the two intensities.
                float currentPos = posOffsetAroundRing;
                float currentDist = SECTOR_A_POS_PLUS_RAMP_DISTANCE;

                float divResult = System.Math.Abs(currentPos / currentDist);

                sunIntensity = MathHelper.Lerp(MIN_INTENSITY__SUN_LIGHT, MAX_INTENSITY__SUN_LIGHT, divResult);
            }
            //SECTOR A WRAP AROUND TO ORIGINAL STARTING POINT
            else if (posOffsetAroundRing > SECTOR_A_POS_MINUS_RAMP_DISTANCE)
            {
                // Angles above SECTOR_A_POS_MINUS_RAMP_DISTANCE lerp from maximum back toward
                // minimum. The distance is measured from that threshold and divided by the same
                // SECTOR_A_POS_PLUS_RAMP_DISTANCE span.
                float currentPos = posOffsetAroundRing - SECTOR_A_POS_MINUS_RAMP_DISTANCE;
                float currentDist = SECTOR_A_POS_PLUS_RAMP_DISTANCE;

                float divResult = System.Math.Abs(currentPos / currentDist);
                sunIntensity = MathHelper.Lerp(MAX_INTENSITY__SUN_LIGHT, MIN_INTENSITY__SUN_LIGHT, divResult);
            }
            else
                sunIntensity = MAX_INTENSITY__SUN_LIGHT;

            // Any angle outside both ramps gets full intensity, including exactly 0.
            mSunGameplayLight.Intensity = sunIntensity;
           
        }
        
        private void UpdateParticles(GameTime game_time)
        {
            // Particles need the particle manager; without it nothing here runs.
            if (mcParticleSystemManager == null)
                return;

            Vector3 cameraPos = mSpaceShip.Position;
            if (mReplaySystem != null && mReplaySystem.IsActive() == true)
            {
                // During a replay, particles are sorted and faded relative to the recorded ship
                // position instead of the live one.
                cameraPos = mReplaySystem.GetShipPos();
            }

            mcParticleSystemManager.SetCameraPositionForAllParticleSystems(cameraPos);

            //world should really be set per-emitter?
            mcParticleSystemManager.SetWorldViewProjectionMatricesForAllParticleSystems(Matrix.Identity, msViewMatrix, msProjectionMatrix);

            // Ship particles always update. While boostgating, the method returns here, so the
            // ring, fighters, particle event playback and the particle systems themselves are not
            // advanced this frame.
            mSpaceShip.UpdateParticles();

            if (mSpaceShip.IsShipBeingBoostgated())
            {
                return;
            }

            mRingWorld.UpdateParticles();

            if(mGameState == Actions.GAMESTATE_GAME)
            {
                // Fighter particles and recorded particle events only play in the gameplay state.
                for (int i = 0; i < mFighters.Count; i++)
                {
                    mFighters[i].UpdateParticles();
                }
                PlaybackParticleEvent();
            }

            // Particle systems advance by the elapsed seconds in every case except gameplay with
            // replay playback paused. In that case they are updated with zero time, so they stay
            // frozen but remain current.
            if ((mGameState == Actions.GAMESTATE_GAME &&
                    (IsReplaySystemRecording() || 
                    (!IsReplaySystemRecording() && !IsReplaySystemPaused()))) ||
                 mGameState != Actions.GAMESTATE_GAME)
            {
                //UPDATE PARTICLE SYSTEM (SEE BELOW TO UPDATE WHILE PAUSED IF NECESSARY)
                mcParticleSystemManager.UpdateAllParticleSystems((float)game_time.ElapsedGameTime.TotalSeconds);
            }
            else
            {
                //UPDATE PARTICLE SYSTEM WHILE PAUSED
                mcParticleSystemManager.UpdateAllParticleSystems(0.0f);
            }
        }
        

        private void UpdateAudio(GameTime game_time)
        {
            if (mcAudioManager == null)
                return;

            // The 3D audio listener is copied from the audio camera object each frame, so
            // positional sounds follow that camera.
            mcAudioManager.Listener.Position = mAudioCameraObject.Position;
            mcAudioManager.Listener.Forward = mAudioCameraObject.Forward;
            mcAudioManager.Listener.Up = mAudioCameraObject.Up;
            mcAudioManager.Listener.Velocity = mAudioCameraObject.Velocity;

            // Recorded audio events are played before the manager's own update below.
            PlaybackAudioEvent();

            //Disable The Flag Of Voice Overs (It Lives Forever) As Soon As Audio Playback Of That Particular voice over
            //String Is Finished Playing. This Way We Still Hold That Audio String In Memory Until It Can Actually Overwrite
            //The Audio That Is Playing Instead Of Overwriting It If It Is Still Being Played
            if ((mVoiceOverAudioNotToBeTrumped != "") && !mcAudioManager.IsPlaying(mVoiceOverAudioNotToBeTrumped))
            {
                mVoiceOverAudioNotToBeTrumped = "";
            }

            // The manager updates after the voice-over flag is cleared, so a new voice-over queued
            // this frame can take the slot.
            mcAudioManager.Update(game_time);

            UpdateShipThrustAmbientAudioVolume(game_time);
        }

        private void UpdateShipThrustAmbientAudioVolume(GameTime game_time)
        {
            // Thrust scaling applies only in gameplay. When the effects volume is zero, the method
            // returns so the thrust category stays silent.
            if (mGameState != Actions.GAMESTATE_GAME)
                return;

            if (GetUserPreferences_EffectsVolume() == 0.0f)
                return;

            // The thrust category is adjusted only while the sustained forward-thrust cue is
            // playing.
            if(mcAudioManager.IsPlaying(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained))
            {
                // Thrust volume follows acceleration. The per-frame speed increase as a fraction
                // of the ship's maximum speed weights a lerp from silence up to the effects
                // volume. For example, a fraction of 0.25 with effects at 0.8 sets the thrust
                // category to 0.2.
                float percentOfSpeedIncrease = (GetSpaceshipSpeedIncreasePerFrame()) / mSpaceShip.GetShipMaxSpeed(game_time);

                if(percentOfSpeedIncrease == 0.0f)
                {
                    // With no speed increase, the thrust category is muted outright.
                    mcAudioManager.SetVolume(mcAudioManager.mCategory_ShipThrust, 0.0f);
                    return;
                }
                float tmpVol = MathHelper.Lerp(0.0f, GetUserPreferences_EffectsVolume(), percentOfSpeedIncrease);
                mcAudioManager.SetVolume(mcAudioManager.mCategory_ShipThrust, tmpVol);
            }
        }

        //game
        protected override void Draw(GameTime game_time)
        {
            // Until the splash screen component finishes, only base components draw.
            if (!SplashScreenGameComponent.DisplayComplete)
            {
                base.Draw(game_time);
                return;
            }

            if (!mSplashScreen.DisplayComplete())
            {
                // Next, the in-game splash screen draws only text over a cleared background, and
                // the 3D scene is not rendered until it completes.
                base.GraphicsDevice.Clear(msBACKGROUND_COLOR);
                DrawText(mGraphics);
                
                base.Draw(game_time);
                return;
            }

            // The draw counters mirror the update counters, so the two rates can be compared.
            mCurrentDrawFrame++;
            mDrawsPerFrame++;

            if (mbClearScreenEveryFrame)
            {
                // This full clear is optional because RenderSky still clears depth and stencil
                // itself.
                base.GraphicsDevice.Clear(msBACKGROUND_COLOR);
            }

            // The scene state begins before the scene interface and ends after it. Everything
            // Sunburn renders sits between these two pairs of calls.
            mSceneState.BeginFrameRendering(msViewMatrix, msProjectionMatrix, game_time, mEnvironment, mFrameBuffers, true);
            mSceneInterface.BeginFrameRendering(mSceneState);
            
            
            // The sky is drawn first, with depth disabled, so the scene renders over it.
            RenderSky(mSceneState);
            
            // Resets sampler 0, which RenderSky left set to anisotropic, to point clamping for the
            // scene.
            mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            

            mSceneInterface.RenderManager.Render();
            
            

            if (mcParticleSystemManager != null)
            {
                // Particles and lens flares are drawn after the scene geometry, so they layer on
                // top of it.
                mcParticleSystemManager.DrawAllParticleSystems();
            }
            
            DrawAllLensFlares(mcSpriteBatch);

            mSceneInterface.EndFrameRendering();

            mSceneState.EndFrameRendering();

            if (mDebugMenu.mDebugOption_ShowSunburnStats)
            {
                // Sunburn statistics are drawn when the debug option is set, after the frame has
                // ended.
                SynapseGaming.LightingSystem.Core.SystemConsole.Render(base.GraphicsDevice, SystemStatisticCategory.Sunburn, true,
                        false, new Vector2(60, 120), Vector2.One, Color.White, game_time);
            }

            DrawDebugLines(mGraphics);
            
            {
            DrawDebugLine();
            }

            // Text is drawn after the debug lines, so it sits above them.
            DrawText(mGraphics);
            
            //Drawn at very end always over everything
            if (mForceFrameRateCounterOn)
            {
                // The frame counter is shown when forced on with F4.
                SynapseGaming.LightingSystem.Core.SystemConsole.Render(base.GraphicsDevice, SystemStatisticCategory.Frame, true,
                    false, new Vector2(30.0f, 20.0f), new Vector2(1.0f, 1.0f), Color.White, game_time);
            }
            else if (IsShowInGameHUD())
            {
                IsDebugMenu_SetupForVideoCapture();
            }

            base.Draw(game_time);
        }

        private void DrawAllLensFlares(SpriteBatch sprite_batch)
        {
            // Lens flares need the global assets.
            if (AreGlobalAssetsLoaded() == false)
            {
                return;
            }

            // Flare 0 is drawn in every state once assets are loaded. Each flare receives the
            // current view, projection and viewport right before it draws.
            mLensFlares[0].mView = msViewMatrix;
            mLensFlares[0].mProjection = msProjectionMatrix;
            mLensFlares[0].mViewport = GetViewPort();
            

            mLensFlares[0].Draw(sprite_batch, mGraphics);

            if (mGameState == Actions.GAMESTATE_GAME || mGameState == Actions.GAMESTATE_MAIN_MENU)
            {
                for (int i = 0; i < 4; i++)
                {
                    // In gameplay and the main menu, flare 1 is drawn once if any of the four ring
                    // sectors is active; the break stops it from drawing more than once.
                    if (IsRingSectorActive(i))
                    {
                        mLensFlares[1].mView = msViewMatrix;
                        mLensFlares[1].mProjection = msProjectionMatrix;
                        mLensFlares[1].mViewport = GetViewPort();
                        mLensFlares[1].Draw(sprite_batch, mGraphics);

                        break;
                    }
                }

                for (int i = 0; i < mSpaceShip.GetMaxPowershots(); i++)
                {
                    // Flares from index 2 onward match powershot slots, one per slot, and each is
                    // drawn only while active.
                    if (mLensFlares[2 + i].mIsActive)
                    {
                        mLensFlares[2 + i].mView = msViewMatrix;
                        mLensFlares[2 + i].mProjection = msProjectionMatrix;
                        mLensFlares[2 + i].mViewport = GetViewPort();
                        mLensFlares[2 + i].Draw(sprite_batch, mGraphics);
                    }
                }

                if (mGameState == Actions.GAMESTATE_GAME && mLensFlares[4].mIsActive == true)
                {
                    mLensFlares[4].mView = msViewMatrix;
                    mLensFlares[4].mProjection = msProjectionMatrix;
                    mLensFlares[4].mViewport = GetViewPort();
                    // Flare 4 is placed at the ship's engine position each frame and drawn only in
                    // gameplay while active.
                    mLensFlares[4].mLensFlarePos = mSpaceShip.GetEnginePositionForLensFlare();
                    mLensFlares[4].Draw(mcSpriteBatch, mGraphics);
                }
            }
        }

        protected void RenderSky(ISceneState scenestate)
        {
            if (mSkyBox == null)
            {
                // With no skybox, the target is cleared to black along with depth and stencil.
                mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                return;
            }

            //background

            mGraphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil, Color.Black, 1.0f, 0);

            // Only depth and stencil were cleared above. The sky then draws opaque with no depth
            // test or write, so later geometry always lands over it.
            mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;
            mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            mGraphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;

            for(int i = 1; i < 8; i++)
            {
                // Samplers 1 to 7 use point clamping, while sampler 0 stays anisotropic for the
                // sky texture.
                base.GraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
            }

            Matrix cloned = scenestate.View;
            // Removing the translation keeps the sky centred on the camera, so it never seems to
            // get closer as the camera moves.
            cloned.Translation = Vector3.Zero;

            if (mGameState == Actions.GAMESTATE_SHIP_SELECT_MENU ||
                mGuardianModeRingExploded == true)
            {
                // On the ship select screen, or after the guardian ring explodes, the sky ignores
                // the camera view and turns slowly about the view's up axis. It advances 0.0006
                // radians per draw and wraps after 2π.
                mShipSelectSkyRotation += 0.0006f;
                if (mShipSelectSkyRotation > MathHelper.TwoPi)
                    mShipSelectSkyRotation = mShipSelectSkyRotation - MathHelper.TwoPi;

                cloned = Matrix.CreateFromAxisAngle(msViewMatrix.Up, mShipSelectSkyRotation);  //look only
            }

            foreach (ModelMesh mesh in mSkyBox.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    if (effect is BasicEffect)
                    {
                        //DISABLE LIGHTING OR SKYDOME MESH DOES NOT RENDER CORRECTLY
                        BasicEffect e = (BasicEffect)effect;
                        e.LightingEnabled = false;

                        // A white diffuse colour leaves the texture colours unscaled.
                        e.DiffuseColor = new Vector3(1, 1, 1);
                        e.View = cloned;

                        // mSkyBoxWorld places the sky mesh, and the projection comes from the
                        // scene state, so the sky matches the scene's field of view.
                        e.World = mSkyBoxWorld;
                        e.Projection = scenestate.Projection;
                    }
                }
                mesh.Draw();
            }

            //cleanup
            mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
        
        void ProcessInput(GameTime game_time)
        {
            // Both input timers advance by this frame's elapsed time.
            float elapsed_seconds = (float)game_time.ElapsedGameTime.TotalSeconds;
            
            //Time Elapsed Since The Last Keyboard Read
            mcKeyboardInputTimeSpan += TimeSpan.FromSeconds(elapsed_seconds);
            
            //Time Elapsed Since The Last Button Pad Read
            mcButtonInputTimeSpan += TimeSpan.FromSeconds(elapsed_seconds);

            // The previous state is saved before the new one is read. Each update therefore holds
            // this frame's and last frame's keyboard and pad states for comparison.
            mcPreviousKeyboardState = mcCurrentKeyboardState;
            mcCurrentKeyboardState = Keyboard.GetState();

            PlayerIndex pi = GetPlayerIndex();
            // The gamepad is read for the player index returned by GetPlayerIndex.
            GamePadState gpcs = GamePad.GetState(pi);
            mcPreviousButtonState = mcCurrentButtonState;
            mcCurrentButtonState = gpcs;

            if (mcWaitForLeftStickDeadZone)
            {
                // While waiting, the left stick counts as centred only when both axes lie strictly
                // between -0.1 and 0.1. The first centred reading clears the wait flag.
                mcLeftStickWasInDeadZone = (gpcs.ThumbSticks.Left.X < 0.1f && gpcs.ThumbSticks.Left.X > -0.1f
                     && gpcs.ThumbSticks.Left.Y < 0.1f && gpcs.ThumbSticks.Left.Y > -0.1f);

                if (mcLeftStickWasInDeadZone)
                    mcWaitForLeftStickDeadZone = false;
            }

            //Open/Close The Debug Menu (F1 or the right stick click, which also closes it) once the game is loaded
            if (mGlobalAssetsLoaded && (KeyWasJustPressed(Keys.F1) || ButtonWasJustPressed(Buttons.RightStick)))
            {
                // Toggling flushes keyboard and controller state and returns, so no other shortcut
                // fires on the same press.
                mDebugMenu.Toggle();
                FlushKeyboardAndController();
                return;
            }

            #region KEYBOARD ONLY SHORTCUTS
            //KEYBOARD BUTTONS (ONLY KEYBOARD GETS THESE BUTTONS)
            //Turn Frame Rate Counter On/Off
            if (KeyWasJustPressed(Keys.F4))
            {
                // F4 toggles the forced frame-rate counter that Draw renders over everything.
                mForceFrameRateCounterOn = !mForceFrameRateCounterOn;
                return;
            }

            //Switch Sunburn Settings Between Running Slowly And Default
            if (KeyWasJustPressed(Keys.F3))
            {
                if (!mSunburnSettingsSetForRunningSlowly)
                {
                    // F3 applies the slow-running Sunburn settings when they are not active, and
                    // otherwise restores the defaults.
                    SetSunburnPreferencesBasedOnRunningSlowly();
                    return;
                }
                SetDefaultSunburnPreferences();
            }
        #endregion KEYBOARD ONLY SHORTCUTS
    }
}
}
