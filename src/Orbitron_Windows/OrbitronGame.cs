#region Using Statements

using System;
using System.Linq;
using System.IO.Compression;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;

using DPSF;


#endregion // Using Statements

#region Additional Using Statements

using Microsoft.Xna.Framework.Net;

#endregion


namespace Orbitron
{
    /////////////////////////////////////////////////////////////////////////////////////////
    ////////////////////////////////  MAIN GAME CLASS  //////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// This is the main type for your game 
    /// </summary>
    /// 
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {

        //////////////////////////////////////////////////////////////////////////////
        /////////////  GRAPHICS  /////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////

        private Matrix GetViewMatrix(GameTime game_time)
        {
            // 
            //	If we're in a replay, then use the view matrix from the replay cam
            //
            if (!IsReplaySystemRecording() &&
                mGameState != Actions.GAMESTATE_MAIN_MENU &&
                mGameState != Actions.GAMESTATE_SHIP_SELECT_MENU &&
                mGameState != Actions.GAMESTATE_CREDITS &&
                !mDebugMenu.mDebugOption_FreeCam
               )
            {
                // Get it from the replay system..
                Matrix lcReplayViewMatrix = mReplaySystem.GetReplayCam_ViewMatrix();

                // We want the camera to be located at the ship, and face the ship. :)
                if (mAudioCameraObject != null)
                {
                    // The listener takes the replay matrix's translation and forward, and world
                    // up.
                    mAudioCameraObject.Position = lcReplayViewMatrix.Translation;
                    mAudioCameraObject.Forward = lcReplayViewMatrix.Forward;
                    mAudioCameraObject.Up = Vector3.Up;
                }

                return lcReplayViewMatrix;
            }


            // From here on this method changes state as well as computing a matrix: mViewPosition,
            // mViewRotation, mPlayerIsDead, mGuardianMode_GameOverCameraSkew and the audio
            // listener. Calling it more than once per frame moves the camera and the roll more
            // than once.
            Matrix lcAnglesMatrix = Matrix.CreateFromYawPitchRoll(mViewRotation.X, mViewRotation.Y, mViewRotation.Z);
            Vector3 lcViewPosToLookAt = Vector3.Zero;

            //
            //	Make the camera rotate around the ring....
            //
            if (mDebugMenu.mDebugOption_FreeCam)
            {
                // The target is one unit along the rotated +Z axis. CreateLookAt only uses the
                // direction, so the distance does not matter.
                lcViewPosToLookAt = mViewPosition + Vector3.Transform(Vector3.Backward, lcAnglesMatrix);
            }
            else
            {

                // First, make sure the ring is loaded..
                if ((mRingWorld != null) && (mRingWorld.SceneObject.RenderableMeshes[0] != null))
                {
                    // Get the ring's world matrix...
                    Matrix lcRingWorldMatrix = mRingWorld.SceneObject.RenderableMeshes[0].MeshToObject;

                    //
                    //	Make the camera look at the center of the ring..
                    //
                    lcViewPosToLookAt = RING_POSITION;

                    //
                    //	Have the camera track the ship, if the player dies...
                    //
                    if (mGameState == Actions.GAMESTATE_GAME)
                    {
                        //
                        // If we're in Guardian Mode, and the game is over, then we want
                        // the Guardian to be looking at the ring, while the camera shakes...
                        //
                        if (IsGameOver() &&
                            IsGuardianMode())
                        {
                            // We want the guardian to look at the ring...
                            if (!mGuardianModeRingExploded)
                            {
                                // This direction runs from the ring centre out to the ship. If the
                                // ship sits exactly on RING_POSITION, the vector is zero and
                                // Normalize yields NaN components.
                                Vector3 lcCameraToShipDirection = mSpaceShip.Position - RING_POSITION;
                                lcCameraToShipDirection.Normalize();

                                //
                                //	Make the camera move a little closer...
                                //
                                mViewPosition.X += lcCameraToShipDirection.X * 4;
                                // These offsets are added on every call, so the camera keeps
                                // creeping 4 units toward the ship in X/Z and 0.7 up each frame
                                // until the ring explodes.
                                mViewPosition.Y += 0.7f;
                                mViewPosition.Z += lcCameraToShipDirection.Z * 4;
                            }
                            else
                            {
                                //
                                //	Lower the camera down as the ring sinks...
                                //
                                mViewPosition.Y -= 1000f;   // Make the screen go black, like the entire game just dies..
                            }

                            // We want the ship to appear at this point...
                            mPlayerIsDead = false;
                        }
                        else if (mPlayerIsDead)
                        {
                            // While the player is dead, the camera stays where it is and only
                            // turns to follow the ship mesh's world position.
                            Matrix lcShipWorldMatrix = mSpaceShip.SceneObject.RenderableMeshes[0].World;
                            lcViewPosToLookAt = lcShipWorldMatrix.Translation;
                        }
                        else if (gBOOSTGATE_CAMERA_2)
                        {
                            // In this mode the camera sits at one tenth of the ship's position
                            // raised 150 units along the ship mesh's up axis, and it ignores the
                            // ring-centre target set above.
                            Vector3 upv = mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject.Up;

                            Vector3 v = mSpaceShip.Position;
                            mViewPosition = v;
                            mViewPosition += (upv * 150f);
                            mViewPosition /= 10f;
                            mViewPosition.Y += 0f;

                            // The look-at point does not depend on the ship's position. With v =
                            // ship position and u = upv, the view position is (v + 150u) / 10, so
                            // v/10 minus the view position is -15u, and multiplying by 500 gives a
                            // target of -7500u. For example, ship (1000, 0, 0) with up (0, 1, 0)
                            // puts the camera at (100, 15, 0) looking at (0, -7500, 0).
                            lcViewPosToLookAt = -(v / 10f - mViewPosition) * -500f;
                        }
                        else if (bEnableCameraSkewDownRing)
                        {
                            #region camera skewing code
                            // The skew displaces the look-at point away from RING_POSITION by
                            // |mCamSkewOffset| * 10000 units. An offset of -0.02 moves it 200
                            // units.
                            float goalSkew = Math.Abs(mCamSkewOffset);

                            Matrix ringworld_matrix = mRingWorld.SceneObject.RenderableMeshes[0].MeshToObject;//getting ringworld matrix
                            // This takes the ring's mesh matrix, rotates it about X and then about
                            // Y by the same angle, and scales RING_ROTATION_RIGHT by the ship's
                            // distance offset to get a point on the ring ahead of the ship. vect
                            // is the unit direction from that point to the ship.
                            float jmpt = mSpaceShip.mObjectToRingPosOffset + SECTOR_A_POS_PLUS_RAMP_DISTANCE;//to adjust for jumping pad sector
                            Matrix m_temp = ringworld_matrix * Matrix.CreateRotationX(jmpt) * Matrix.CreateRotationY(jmpt);
                            Vector3 pad_temp = RING_POSITION + Vector3.Transform(RING_ROTATION_RIGHT, m_temp) * mSpaceShip.mObjectToRingDistanceOffset;//calculting the position of the ship
                            Vector3 vect = mSpaceShip.Position - pad_temp;//position of the ship
                            vect.Normalize();

                            // This is the same construction with the ramp distance subtracted
                            // instead of added, which gives a point behind the ship. vect2 points
                            // from there to the ship.
                            jmpt = mSpaceShip.mObjectToRingPosOffset - SECTOR_A_POS_PLUS_RAMP_DISTANCE;//for skewing the camera to the left
                            m_temp = ringworld_matrix * Matrix.CreateRotationX(jmpt) * Matrix.CreateRotationY(jmpt);
                            pad_temp = RING_POSITION + Vector3.Transform(RING_ROTATION_RIGHT, m_temp) * mSpaceShip.mObjectToRingDistanceOffset;
                            Vector3 vect2 = mSpaceShip.Position - pad_temp;//position of the ship
                            vect2.Normalize();

                            // Both branches end up choosing vect for a positive skew offset and
                            // vect2 for a negative one. They differ only when the offset is zero,
                            // where goalSkew is zero and the look-at point does not move.
                            if (mSpaceShip.IsMovingLeft())
                            {
                                if (mCamSkewOffset > 0)
                                    lcViewPosToLookAt -= vect * (goalSkew * 10000f);
                                else
                                    lcViewPosToLookAt -= vect2 * (goalSkew * 10000f);
                            }
                            else
                            {
                                if (mCamSkewOffset < 0)
                                    lcViewPosToLookAt -= vect2 * (goalSkew * 10000f);
                                else
                                    lcViewPosToLookAt -= vect * (goalSkew * 10000f);
                            }
                            #endregion
                        }
                    }
                    else if (mGameState == Actions.GAMESTATE_SHIP_SELECT_MENU)
                    {
                        //
                        // Make the camera cycle through different views of the shipbay...

                        //
                        //	Update this.ViewPosition and this.ViewRotation
                        //
                        mViewPosition = mShipSelectMenu.GetCameraPosition(game_time);
                        mViewRotation = mShipSelectMenu.GetViewRotation();
                        // mViewRotation changed after the matrix was first built from it, so the
                        // angles matrix must be rebuilt before the look-at point is taken from it.
                        lcAnglesMatrix = Matrix.CreateFromYawPitchRoll(mViewRotation.X, mViewRotation.Y, mViewRotation.Z);

                        lcViewPosToLookAt = mViewPosition + Vector3.Transform(Vector3.Backward, lcAnglesMatrix);
                    }
                    else
                    {
                        //
                        //	Make the camera rotate slowly around the ring's center...
                        //

                        // Get the Angle to the ring...
                        Vector3 lcCamPosToRingPos = lcViewPosToLookAt - mViewPosition;
                        // Atan2(X, Z) gives the yaw about Y. This matches the rotation used below,
                        // since rotating Vector3.Backward by angle a about Y gives (sin a, 0, cos
                        // a).
                        float lcAngleToRingCenter = (float)Math.Atan2(lcCamPosToRingPos.X, lcCamPosToRingPos.Z);

                        //
                        //	Get that angle, add a little bit to it, and use it to make a newly
                        //	rotated camera view for us..
                        //
                        if (mGameState == Actions.GAMESTATE_CREDITS)
                        {
                            // credits amount
                            lcAngleToRingCenter += RING_CAME_SKEW_AMOUNT_DURING_CREDITS;
                        }
                        else
                        {
                            // menu amount
                            lcAngleToRingCenter += RING_CAME_SKEW_AMOUNT_DURING_MENU;
                        }

                        //
                        //	Make up the angles...
                        //
                        lcAnglesMatrix = Matrix.CreateRotationY(lcAngleToRingCenter);
                        // The look-at point is one unit away on the horizontal plane, so in menus
                        // and credits the camera has no pitch. The angle is recomputed from the
                        // positions on every call rather than accumulated, so the skew is a
                        // constant offset from the ring centre.
                        lcViewPosToLookAt = mViewPosition + Vector3.Transform(Vector3.Backward, lcAnglesMatrix);
                    }


                }
            }


            //
            //	Compute the view matrix to use, and then assign it to the view matrix var...
            //

            Vector3 lcViewRotationUp = Vector3.Up;

            // The roll is applied only in Guardian mode once the game is over. It tilts the up
            // vector along Z.
            if (mGameState == Actions.GAMESTATE_GAME &&
                IsGameOver() &&
                IsGuardianMode())
            {
                lcViewRotationUp.Z += mGuardianMode_GameOverCameraSkew;

                // The skew shrinks by 0.001 on every call with no lower bound. After 100 frames
                // the up vector is (0, 1, -0.1). HandleGameOver_ReturnToMenu sets it back to 0.
                mGuardianMode_GameOverCameraSkew -= 0.001f;
            }

            //
            //	Shake the camera if needed...
            //
            if (mCameraShakeInfo.mShaking)
            {
                // The same offset goes on both the eye and the target, so the view direction is
                // kept and only the camera position shifts. mViewPosition is a field, so the
                // offset stays in it after this call.
                mViewPosition += mCameraShakeInfo.mShakeOffset;
                lcViewPosToLookAt += mCameraShakeInfo.mShakeOffset;
            }


            //
            //	Calculate the view matrix...
            //
            Matrix lcViewMatrix = Matrix.CreateLookAt(
                                        mViewPosition,
                                        lcViewPosToLookAt,
                                        lcViewRotationUp);

            if (mAudioCameraObject != null)
            {
                mAudioCameraObject.Position = mViewPosition;
                // The listener's up is always world up, even when the view's up vector is skewed.
                mAudioCameraObject.Forward = lcViewMatrix.Forward;
                mAudioCameraObject.Up = Vector3.Up;
            }

            return lcViewMatrix;
        }
        //////////////////////////////////////////////////////////////////////////////






        //////////////////////////////////////////////////////////////////////////////
        /////////////  GAME MANAGEMENT  //////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////

        public void SignPlayerOut()
        {
            ResetLocalScores();
            SetServerName("");
            ResetAudioVolume();
        }

        /// <summary>
        /// HandleGameOver_ReturnToMenu runs only when leaving a game, and it runs while mGameState
        /// still reads GAMESTATE_GAME. Every other state just switches straight to the main menu.
        /// </summary>
        public void ResetToPressStartScreen()
        {

            //
            //	Reset ourselves to the beginning...
            //
            if (mGameState == Actions.GAMESTATE_GAME)
            {
                HandleGameOver_ReturnToMenu();
                mGameState = Actions.GAMESTATE_MAIN_MENU;
            }
            else
            {
                //
                //	Whether or not we need to reset what we're currently doing.
                //
                mGameState = Actions.GAMESTATE_MAIN_MENU;
            }

            //
            //	Make sure the lights in the shipbay are on..
            //												   
            mShipSelectMenu.ToggleLightsInShipBay();


            //
            //	Stop any ambient audio for the ship select screen..
            //
            StopAllAmbientAudioForMainMenu();

            //
            //	Let's play the main menu audio if it isn't playing..
            //
            if (!mcAudioManager.IsPlaying(AUDIO_STRING__Orbitron_Menu))
            {
                // The IsPlaying guard stops a second copy of the menu cue starting on top of the
                // one already playing.
                mcAudioManager.Play3DCue(
                    AUDIO_STRING__Orbitron_Menu,
                    mAudioCameraObject);
            }

            //
            //	Make the camera move a little closer to the ring again...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_MENU;


            //
            //	Unload the splashscreen so it's ready for its animation again...
            //
            mSplashScreen.UnloadContent();


            //
            //	Reset the scoreboard..
            //
            ResetLocalScores();
            SetServerName("");

            //
            //	Let's set the survival mode setting back to locked...
            //
            gSURVIVAL_MODE_UNLOCKED = false;

            //
            //	Reset the achievements...
            //
            mAchievementManager.ResetAllAchievements();

            //
            //	Make sure the replay hud is turned off..
            //
            if (mReplaySystem != null)
            {
                // This is null-guarded, so the reset works whether or not the replay system exists
                // yet.
                mReplaySystem.mShowReplayHUD = false;
            }

            //
            //	Make sure the game over message is turned off..
            //
            if (mGameModeManager != null)
            {
                mGameModeManager.mDisplayGameOverTexture = false;
            }

            //
            //	Make sure the ring is no longer exploded for the guardian mode..
            //
            mGuardianModeRingExploded = false;

            //
            //	Let's say we don't have the storage device currently disconnected...
            //
            mSaveLoadManager.SetStorageDeviceDisconnectedState(false);
            SetOnlineSystemMessage("");
            SetOnlineSystemMessage_Detailed("");
            // The main menu's own reset comes last, after the shared state it may read has been
            // cleared.
            mMainMenu.ResetToPressStartScreen();
        }

        public void TransitionFromSplashScreenToMainMenu(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {
                // Each transition method passes its own value as the second argument. This early
                // return leaves the game state unchanged until a later call finds the screen fully
                // black.
                DoFadeToBlack(
                    200f,
                    1);
                return;
            }

            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the main menu visible...
            //
            mGameState = Actions.GAMESTATE_MAIN_MENU;


            //
            //	Finish preloading the audio..
            //
            PreloadAudio_End();


            //
            //	Reset everything back to the main menu!
            //
            ResetToPressStartScreen();
        }

        /// <summary>
        /// Motion blur is switched on during every call that is still fading, and it is switched
        /// off once the screen is black.
        /// </summary>
        public void TransitionFromMainMenuToShipSelect(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {
                //
                //	Kick on motion blur...
                //
                EnableMotionBlurOnRing();

                DoFadeToBlack(
                    200f,
                    3);
                return;
            }

            //
            //	Disable motion blur on the ring during the load..
            //
            DisableMotionBlurOnRing();

            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the ship select screen visible...
            //
            mGameState = Actions.GAMESTATE_SHIP_SELECT_MENU;

            //
            //	Reset the ship select screen...
            //
            mShipSelectMenu.Reset();

            //
            //	Make the lights in the shipbay come on again...
            //
            mShipSelectMenu.ToggleLightsInShipBay();

            //
            //	Make sure the cutscene framerate is locked...
            //
            LockFrameRate();

            //
            //	Stop the main menu voice over audio...
            //
            mcAudioManager.Stop3DCue(AUDIO_STRING__Orbitron_Menu);

            //
            //	Turn off scanlines...
            //
            SetVisibleDisance(100f);


            //
            //	Let's play the ship select audio...
            //
            mcAudioManager.Play3DCue(
                AUDIO_STRING__Orbitron_Ship_Select,
                mAudioCameraObject);

            //
            //	Let's play the ship bay ambient audio for the ship select screen...
            //
            mcAudioManager.Play3DCue(
                AUDIO_STRING__SND_ShipSelectScreen_ShipBayAmb,
                mAudioCameraObject);
        }

        /// <summary>
        /// The reverse-offset target uses the menu constant, as it does on every return to the main
        /// menu.
        /// </summary>
        public void TransitionFromMainMenuToCredits(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {
                DoFadeToBlack(
                    200f,
                    5);
                return;
            }

            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the credits visible...
            //
            mGameState = Actions.GAMESTATE_CREDITS;

            //
            //	Make the camera move back a little for credits...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_CREDITS;
            mReverseCamOffsetPosToReach = CAMERA_TO_RING_POSITION_OFFSET__DURING_MENU;


            //
            //	Turn on all the scanlines...
            //
            SetVisibleDisance(750f);


            //
            //	Reset the credits menu...
            //
            mCredits.Reset();

            //
            //	Make sure the credits framerate is locked...
            //
            LockFrameRate();
        }

        /// <summary>
        /// After the fade completes, this hands off to the ship-select transition. Nothing runs
        /// between the two fade checks, so that check sees the same fade state and its setup runs
        /// in the same call.
        /// </summary>
        public void TransitionFromMainMenuToLoadingScreen(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {
                DoFadeToBlack(
                    200f,
                    2);
                return;
            }

            // Skip the shipselect
            TransitionFromMainMenuToShipSelect(game_time);
        }





        public void TransitionFromShipSelectToMainMenu()
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {
                DoFadeToBlack(
                    200f,
                    4);
                return;
            }
            mFirstTimeIn = true;

            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the main menu visible...
            //
            mGameState = Actions.GAMESTATE_MAIN_MENU;


            //
            //	Move the camera back to its menu distance...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_MENU;
            mReverseCamOffsetPosToReach = CAMERA_TO_RING_POSITION_OFFSET__DURING_MENU;

            //
            //	Stop the ambient shipbay audio...
            //
            StopAllAmbientAudioForMainMenu();

            //
            //	Make the lights in the shipbay go out again...
            //												   
            mShipSelectMenu.ToggleLightsInShipBay();

            //
            //	Let's play the main menu audio if it isn't playing..
            //
            if (!mcAudioManager.IsPlaying(AUDIO_STRING__Orbitron_Menu))
            {
                mcAudioManager.Play3DCue(
                    AUDIO_STRING__Orbitron_Menu,
                    mAudioCameraObject);
            }


            //
            //	Reset the main menu to its full state...
            //
            mMainMenu.ResetToFullMenu();
        }

        public void TransitionFromCreditsToMainMenu()
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {

                DoFadeToBlack(
                    200f,
                    6);
                return;
            }
            mFirstTimeIn = true;

            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the main menu visible...
            //
            mGameState = Actions.GAMESTATE_MAIN_MENU;

            //
            //	Move the camera back to its menu distance...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_MENU;
            mReverseCamOffsetPosToReach = CAMERA_TO_RING_POSITION_OFFSET__DURING_MENU;

            //
            //	Reset the main menu to its full state...
            //
            mMainMenu.ResetToFullMenu();
        }

        /// <summary>
        /// mGameState is set to GAMESTATE_GAME before RestartGame runs, so everything RestartGame
        /// starts already sees the in-game state.
        /// </summary>
        public void TransitionFromMainMenuToGame(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {

                DoFadeToBlack(
                    200f,
                    7);
                return;
            }


            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Start the game...
            //
            mGameState = Actions.GAMESTATE_GAME;


            //
            //	Make sure the framerate is locked...
            //
            LockFrameRate();


            //
            //	Make sure the scores are synched...
            //
            EnsureScoreboardAndLocalScoresAreInSync();
            SetServerName("");
            SetOnlineSystemMessage("");
            SetOnlineSystemMessage_Detailed("");


            //
            //	Set the sleep time before the game starts...
            //
            SetSleepDurationTime_ForGame();


            //
            //	Update the particle system information to match the challenge mode we're in...
            //
            InitializeCurrentParticleSystem();



            //
            //	Turn on the ship point light for glow...
            //
            mShipPointLight.Enabled = true;

            //
            //	Set the color of the light to match the color of the ship...
            //
            if (IsChosenShipRed())
            {
                mShipPointLight.DiffuseColor = Color.Red.ToVector3();
            }
            else
            {
                mShipPointLight.DiffuseColor = Color.Blue.ToVector3();
            }


            //
            //	Make the lights in the shipbay go out again....
            //												   
            mShipSelectMenu.ToggleLightsInShipBay();


            //
            //	Prepare the boost gates for the start of the game...
            //
            for (int ii = 0; ii < mBoostgates.Count; ii++)
            {
                // GameEnd runs on the boost gates here, and RestartGame then runs GameStart on
                // each of them.
                mBoostgates[ii].GameEnd();
            }

            //
            //	Start the game now...
            //
            RestartGame(game_time);

            //
            //	Play the enemy voice over...unless we're in countdown mode..
            //
            if (!IsCountdownGameMode())
            {
                // This cue must be played after RestartGame, because RestartGame calls
                // StopAllAmbientAudioForMainMenu, which also stops
                // AUDIO_STRING__Orbitron_Guardian. In countdown mode the wave 1 voice-over from
                // SendOutWaveStartMessage plays instead.
                mcAudioManager.Play3DCue(
                    AUDIO_STRING__Orbitron_Guardian,
                    mAudioCameraObject);
            }

            //
            //	Stop the scripted sequence for the ship select menu...
            //
            mcAudioManager.Stop3DCue(AUDIO_STRING__Orbitron_Ship_Select);

            //
            //	Stop the ship bay ambient audio...
            //
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_ShipSelectScreen_ShipBayAmb);

            //
            //	Stop the ship thrust audio in case the player had left it in there...
            //
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained);
        }


        /// <summary>
        /// The exiting flag is cleared and the game mode manager is notified on every call,
        /// including calls that are still waiting for the fade to finish.
        /// </summary>
        public void TransitionFromGameToMainMenu(GameTime game_time)
        {
            //
            //	Clear the exiting-to-main-menu flag..
            //
            mbIsExitingToMainMenu = false;


            //
            //	Let the game mode manager know we're leaving the game...
            //
            mGameModeManager.TransitionFromGameToMainMenu();


            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {

                DoFadeToBlack(
                    200f,
                    8);
                return;
            }


            //
            //	Save the achievements we earned during our play session...
            //
            if (mAchievementsNeedToBeSaved)
            {
                // The flag is cleared after saving, so repeated calls save only once.
                SaveAchievements();
                mAchievementsNeedToBeSaved = false;
            }

            // This runs only after the fade has completed.
            mFirstTimeIn = true;


            //
            //	Clear the back buffers using the color the guardian ship will be...
            //
            base.GraphicsDevice.Clear(msBACKGROUND_COLOR);


            //
            //	Make the main menu visible...
            //
            mGameState = Actions.GAMESTATE_MAIN_MENU;


            //
            //	Make the framerate return to normal...
            //
            LockFrameRate();


            //
            //	Move the camera back to its menu distance...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_MENU;
            mReverseCamOffsetPosToReach = CAMERA_TO_RING_POSITION_OFFSET__DURING_MENU;


            //
            //	Turn off the ship point light for glow...
            //
            mShipPointLight.Enabled = false;


            mGuardianModeRingExploded = false;



            //
            //	Stop all voice over audio...
            //
            StopAllVoiceOverAudio();


            //
            //	Stop the countdown sounds in case they had started already...
            //
            StopAllAmbientAudioForMainMenu();


            //
            //	Let's play the main menu audio if it isn't playing..
            //
            if (!mcAudioManager.IsPlaying(AUDIO_STRING__Orbitron_Menu))
            {
                mcAudioManager.Play3DCue(
                    AUDIO_STRING__Orbitron_Menu,
                    mAudioCameraObject);
            }


            //
            //	Destroy any particle systems that are still around...
            //
            if (mcWarpInParticleSystem != null)
            {
                // Each particle system is destroyed only if it exists; none of the references are
                // nulled here.
                mcWarpInParticleSystem.Destroy();
            }
            if (mcShipDeathParticleSystem != null)
            {
                mcShipDeathParticleSystem.Destroy();
            }
            if (mcExplosionShockwaveParticleSystem != null)
            {
                mcExplosionShockwaveParticleSystem.Destroy();
            }
            if (mcWaveBombParticleSystem != null)
            {
                mcWaveBombParticleSystem.Destroy();
            }
            if (mcRingShockwaveParticleSystem != null)
            {
                mcRingShockwaveParticleSystem.Destroy();
            }
            if (mcRingSectorExplosionParticleSystem != null)
            {
                mcRingSectorExplosionParticleSystem.Destroy();
            }
            if (mcExplosionParticleSystem != null)
            {
                mcExplosionParticleSystem.Destroy();
            }
            if (mcExplosionDebrisParticleSystem != null)
            {
                mcExplosionDebrisParticleSystem.Destroy();
            }
            if (mcFlyingSparksParticleSystem != null)
            {
                mcFlyingSparksParticleSystem.Destroy();
            }


            //
            //	Reset the main menu to its full state...
            //
            mMainMenu.ResetToFullMenu();


            //------------------------------------
            // End the game and return everything to the menu
            //------------------------------------
            HandleGameOver_ReturnToMenu();
        }

        /// <summary>
        /// The loop bound is fixed at 11, so mMultiplierAudioStrings must hold at least 11 entries
        /// or the index throws.
        /// </summary>
        public void StopAllMultiplierAudio()
        {
            for (int ii = 0; ii < 11; ii++)
            {
                mcAudioManager.Stop3DCue(mMultiplierAudioStrings[ii]);
            }
        }

        public void StopAllVoiceOverAudio()
        {
            mcAudioManager.StopAllVoiceOverAudio();
        }

        /// <summary>
        /// This also stops the guardian and countdown cues, so any caller that wants those cues
        /// must start them after this call.
        /// </summary>
        public void StopAllAmbientAudioForMainMenu()
        {
            mcAudioManager.Stop3DCue(AUDIO_STRING__Orbitron_Ship_Select);
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_ShipSelectScreen_ShipBayAmb);
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained);
            mcAudioManager.Stop3DCue(AUDIO_STRING__Orbitron_Countdown);
            mcAudioManager.Stop3DCue(AUDIO_STRING__Orbitron_Guardian);
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_Fighter_Thust);
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_ProtonPowerShot_Amb);
            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_Driller_Firing);
        }



        /// <summary>
        /// Every subsystem and every entity list gets the replay-setup call. Lists are walked by
        /// index, so an empty list does nothing.
        /// </summary>
        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            SetCameraFOVToReach(CAMERA_FOV__DEFAULT);

            mMainMenu.HandleGameOver_SettingUpForReplay(game_time);
            mShipSelectMenu.HandleGameOver_SettingUpForReplay(game_time);
            mCredits.HandleGameOver_SettingUpForReplay(game_time);
            mDebugMenu.HandleGameOver_SettingUpForReplay(game_time);
            mPauseMenu.HandleGameOver_SettingUpForReplay(game_time);
            mReplaySystem.HandleGameOver_SettingUpForReplay(game_time);
            mSaveLoadManager.HandleGameOver_SettingUpForReplay(game_time);
            mWaveManager.HandleGameOver_SettingUpForReplay(game_time);
            mSpawnManager.HandleGameOver_SettingUpForReplay(game_time);
            mGameModeManager.HandleGameOver_SettingUpForReplay(game_time);
            mAchievementManager.HandleGameOver_SettingUpForReplay(game_time);
            mFadeToBlackSystem.HandleGameOver_SettingUpForReplay(game_time);
            mRingWorld.HandleGameOver_SettingUpForReplay(game_time);
            mSpaceShip.HandleGameOver_SettingUpForReplay(game_time);
            mHUD.HandleGameOver_SettingUpForReplay(game_time);
            mDrillerManager.HandleGameOver_SettingUpForReplay(game_time);

            for (int ii = 0; ii < mBoostgates.Count; ii++)
            {
                mBoostgates[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mRecons.Count; ii++)
            {
                mRecons[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mFighters.Count; ii++)
            {
                mFighters[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mScanners.Count; ii++)
            {
                mScanners[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mCarriers.Count; ii++)
            {
                mCarriers[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mScouts.Count; ii++)
            {
                mScouts[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mPowerCells.Count; ii++)
            {
                mPowerCells[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mMultiplierModels.Count; ii++)
            {
                mMultiplierModels[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mSwords.Count; ii++)
            {
                mSwords[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mAtoms.Count; ii++)
            {
                mAtoms[ii].HandleGameOver_SettingUpForReplay(game_time);
            }

            for (int ii = 0; ii < mQuarks.Count; ii++)
            {
                mQuarks[ii].HandleGameOver_SettingUpForReplay(game_time);
            }
        }


        /// <summary>
        /// RestartGame_FromPauseMenu and the menu transitions use this before any GameStart, so
        /// that each object receives GameEnd before a new game begins.
        /// </summary>
        public void HandleGameOver_ReturnToMenu()
        {
            mPlayerIsDead = false;
            mDebugMenu.mDebugOption_FreeCam = false;


            mGameModeManager.GameEnd();
            mMainMenu.GameEnd();
            mShipSelectMenu.GameEnd();
            mCredits.GameEnd();
            mDebugMenu.GameEnd();
            mPauseMenu.GameEnd();
            mReplaySystem.GameEnd();
            mSaveLoadManager.GameEnd();
            mWaveManager.GameEnd();
            mSpawnManager.GameEnd();
            mAchievementManager.GameEnd();
            mFadeToBlackSystem.GameEnd();
            mRingWorld.GameEnd();
            mSpaceShip.GameEnd();
            mHUD.GameEnd();
            mDrillerManager.GameEnd();

            for (int ii = 0; ii < mBoostgates.Count; ii++)
            {
                mBoostgates[ii].GameEnd();
            }

            for (int ii = 0; ii < mRecons.Count; ii++)
            {
                mRecons[ii].GameEnd();
            }

            for (int ii = 0; ii < mFighters.Count; ii++)
            {
                mFighters[ii].GameEnd();
            }

            for (int ii = 0; ii < mScanners.Count; ii++)
            {
                mScanners[ii].GameEnd();
            }

            for (int ii = 0; ii < mCarriers.Count; ii++)
            {
                mCarriers[ii].GameEnd();
            }

            for (int ii = 0; ii < mScouts.Count; ii++)
            {
                mScouts[ii].GameEnd();
            }

            for (int ii = 0; ii < mPowerCells.Count; ii++)
            {
                mPowerCells[ii].GameEnd();
            }

            for (int ii = 0; ii < mMultiplierModels.Count; ii++)
            {
                mMultiplierModels[ii].GameEnd();
            }

            for (int ii = 0; ii < mSwords.Count; ii++)
            {
                mSwords[ii].GameEnd();
            }

            for (int ii = 0; ii < mAtoms.Count; ii++)
            {
                mAtoms[ii].GameEnd();
            }

            for (int ii = 0; ii < mQuarks.Count; ii++)
            {
                mQuarks[ii].GameEnd();
            }
            mCamSkewOffset = 0f;
            mReverseCamSlideTimer = 0;
            // The current ring offset becomes the target for the reverse-camera offset.
            mReverseCamOffsetPosToReach = mCamToRingPosOffset;
            mGuardianMode_GameOverCameraSkew = 0;


            //------------------------------------
            // Perform garbage collection
            //------------------------------------
            Do_GarbageCollection();
        }

        /// <summary>
        /// This resets everything with GameEnd and then starts a fresh game, without changing
        /// mGameState.
        /// </summary>
        public void RestartGame_FromPauseMenu(GameTime game_time)
        {
            //
            //	We need to wait until the screen is black to actually transition
            //	things.
            //
            if (!IsFadeToBlackFullyBlack())
            {

                DoFadeToBlack(
                    200f,
                    9);
                return;
            }


            HandleGameOver_ReturnToMenu();


            RestartGame(game_time);
        }


        /// <summary>
        /// mGameState is not changed here; callers set it. Subsystems get GameStart before
        /// SendOutWaveStartMessage, which reads the wave and starts it.
        /// </summary>
        public void RestartGame(GameTime game_time)
        {
            DisableMotionBlurOnRing();

            mPlayerIsDead = false;
            mPoints = 0;


            ResetCameraFOV();
            mGuardianModeRingExploded = false;
            ResetVisibleDistance();


            //
            //	Reset the user's in-game music and effects audio volume levels
            //	to the levels the user selected..
            //
            ResetUserPreferences_MusicVolume();
            ResetUserPreferences_EffectsVolume();

            //
            //	Reset the multiplier stuff...
            //
            mMultiplier = 1;
            mMultiplier_HighWaterMark = 1;
            mMultiplier_ReverseKillCountTimer = TimeSpan.FromSeconds(0);
            // Stopwatch.Stop keeps the elapsed time; it is not zeroed here.
            mMultiplier_Stopwatch.Stop();

            //
            //	Disable free camera mode if it's on...
            //
            mDebugMenu.mDebugOption_FreeCam = false;


            //
            //	Rest the camera to its nice distance from the ring...
            //
            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_GAME;

            //
            //	Reset the warking while stopped stuff..
            //
            mCamToRingPosOffset = 0;

            //
            //	Reset the warping position..
            //
            mCamToRingPosOffset += 0;

            //
            //	Reset the camera skew to 0..
            //
            mCamSkewOffset = 0;

            //
            //	Reset the main Menu..
            //
            mMainMenu.GameStart(game_time);

            //
            //	Reset the ship select screen..
            //
            mShipSelectMenu.GameStart(game_time);

            //
            //	Reset the credits...
            //
            mCredits.GameStart(game_time);

            //
            //	Reset the debug menu...
            //
            mDebugMenu.GameStart(game_time);

            //
            //	Reset the pause menu...
            //
            mPauseMenu.GameStart(game_time);

            //
            //	Reset the replay system...
            //
            mReplaySystem.GameStart(game_time);

            //
            //	Reset the save load manager..
            //
            mSaveLoadManager.GameStart(game_time);

            //
            //	Reset the wave manager..
            //
            mWaveManager.GameStart(game_time);

            //
            //	Reset the spawn manager..
            //
            mSpawnManager.GameStart(game_time);

            //
            //	Reset the game mode manager..
            //
            mGameModeManager.GameStart(game_time);

            //
            //	Reset the achievments manager..
            //
            mAchievementManager.GameStart(game_time);

            //
            //	Reset the fade to black system..
            //
            mFadeToBlackSystem.GameStart(game_time);

            //
            //	Reset the space ship...
            //
            mSpaceShip.GameStart(game_time);

            //
            //	Reset the HUD...
            //
            mHUD.GameStart(game_time);

            //
            //	Reset the driller manager..
            //
            mDrillerManager.GameStart(game_time);

            //
            //	Reset the ring world...
            //
            mRingWorld.GameStart(game_time);

            //
            //	Reset all the boostgates..
            //
            for (int ii = 0; ii < mBoostgates.Count; ii++)
            {
                // Entity lists are started in the same fixed order that
                // HandleGameOver_ReturnToMenu ends them.
                mBoostgates[ii].GameStart(game_time);
            }

            //
            //	Reset all the reconditioners..
            //
            for (int ii = 0; ii < mRecons.Count; ii++)
            {
                mRecons[ii].GameStart(game_time);
            }

            //
            //	Reset all the fighters..
            //
            for (int ii = 0; ii < mFighters.Count; ii++)
            {
                mFighters[ii].GameStart(game_time);
            }

            //
            //	Reset all the scanners..
            //
            for (int ii = 0; ii < mScanners.Count; ii++)
            {
                mScanners[ii].GameStart(game_time);
            }

            //
            //	Reset all the carriers..
            //
            for (int ii = 0; ii < mCarriers.Count; ii++)
            {
                mCarriers[ii].GameStart(game_time);
            }

            //
            //	Reset all the scouts..
            //
            for (int ii = 0; ii < mScouts.Count; ii++)
            {
                mScouts[ii].GameStart(game_time);
            }

            //
            //	Reset all the powercells..
            //
            for (int ii = 0; ii < mPowerCells.Count; ii++)
            {
                mPowerCells[ii].GameStart(game_time);
            }

            //
            //	Reset all the multipliermodels..
            //
            for (int ii = 0; ii < mMultiplierModels.Count; ii++)
            {
                mMultiplierModels[ii].GameStart(game_time);
            }

            //
            //	Reset all the swordpickups
            //
            for (int ii = 0; ii < mSwords.Count; ii++)
            {
                mSwords[ii].GameStart(game_time);
            }

            //
            //	Reset all the atompickups
            //
            for (int ii = 0; ii < mAtoms.Count; ii++)
            {
                mAtoms[ii].GameStart(game_time);
            }

            //
            //	Reset all the quarkmodels
            //
            for (int ii = 0; ii < mQuarks.Count; ii++)
            {
                mQuarks[ii].GameStart(game_time);
            }


            //
            //	Send out a game start message...
            //
            SendOutWaveStartMessage(game_time);


            //
            //	Say that there are no active enemies on the screen..
            //
            mNumActiveEnemies = 0;


            //
            //	Stop all ambient audio...
            //
            StopAllAmbientAudioForMainMenu();


            //
            //	Save the achievements we earned during our play session...
            //
            if (mAchievementsNeedToBeSaved)
            {
                // Achievements are saved only when flagged, and the flag is cleared so the same
                // session is not saved twice.
                SaveAchievements();
                mAchievementsNeedToBeSaved = false;
            }


            //
            //	Make sure we don't accidentally fire right at the beginning...
            //
            mIgnoreShipFireRequest = true;


            //------------------------------------
            // Perform garbage collection
            //------------------------------------
            Do_GarbageCollection();
        }


        public void SendOutWaveStartMessage(GameTime game_time)
        {
            //
            //	If we're in countdown mode, send out a voice command to indicate
            //	that the next wave is beginning....
            //
            if (IsCountdownGameMode() &&
                GetWave() == 1)
            {
                // In countdown mode, wave 1 uses the first wave cue. Later waves get their cue
                // from PlayWaveChangeAudio at the end of each wave.
                mcAudioManager.Play3DCue(
                    mWaveAudioStrings[0],
                    mAudioCameraObject);
            }

            //
            //	Update the camera position...
            //
            CalculateCameraPosition(game_time);
            

            //
            //	Send out the messags to start a wave...
            //
            mAchievementManager.WaveStart();
            
            // The achievement manager sees the wave start before the wave, spawn and driller
            // managers do.
            mWaveManager.WaveStart(game_time);
            mSpawnManager.WaveStart(game_time);
            mDrillerManager.WaveStart(game_time);
        }

        public void SendOutWaveEndMessage(GameTime game_time)
        {
            //
            //	If we're in countdown mode, play the appropriate
            //	voice command unless otherwise overridden..
            //
            if (IsCountdownGameMode())
            {
                // GetWave is read inside PlayWaveChangeAudio before mWaveManager.WaveEnd runs
                // below.
                PlayWaveChangeAudio();
            }



            //
            //	Send out the messages to end a wave...
            //
            mWaveManager.WaveEnd(game_time);
            mSpawnManager.WaveEnd(game_time);
        }

        public void PlayWaveChangeAudio()
        {
            //
            //	Get the next wave properly...
            //
            int lcNextWave = GetWave();


            //
            //	Reset the audio that will play during the spawning...
            //
            StopAllMultiplierAudio();

            // Waves 1 to 19 use their own entry, so mWaveAudioStrings needs at least 20 entries.
            // Zero, negative values and 20 or more fall back to the generic next-wave cue.
            if (lcNextWave > 0 && lcNextWave < 20)
            {
                mcAudioManager.Play3DCue(
                    mWaveAudioStrings[lcNextWave],
                    mAudioCameraObject);

                // Both branches record the cue that was just started.
                mVoiceOverAudioNotToBeTrumped = mWaveAudioStrings[lcNextWave];
            }
            else
            {
                mcAudioManager.Play3DCue(
                    AUDIO_STRING__VO_Wave_NextWave,
                    mAudioCameraObject);

                mVoiceOverAudioNotToBeTrumped = AUDIO_STRING__VO_Wave_NextWave;
            }
        }





        public bool IsShowDebugInfo()
        {
            return mDebugMenu.mDebugOption_ShowDebugInfo;
        }

        public bool IsShowInGameHUD()
        {
            // An active replay with its HUD hidden always hides the in-game HUD. Without a replay
            // system, the debug option alone decides.
            if (mReplaySystem != null &&
                mReplaySystem.IsActive() &&
                !mReplaySystem.ShouldShowReplayHUD())
            {
                return false;
            }

            return mDebugMenu.mDebugOption_ShowInGameHUD;
        }
        //////////////////////////////////////////////////////////////////////////////

    }
}
