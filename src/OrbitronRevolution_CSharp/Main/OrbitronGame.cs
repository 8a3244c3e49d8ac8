using System;
using System.Linq;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


using DPSF.ParticleSystems;
using DPSF;

namespace Orbitron
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class OrbitronGame : Microsoft.Xna.Framework.Game
	{

#region Camera Input
		// Helper for updating the free-floating camera.
	public Matrix ProcessCameraInput(GameTime game_time)
		{
			if (mGameState == Actions.GAMESTATE_GAME)
			{
				// Pause toggling is ignored during a fade. The early return keeps this frame's
				// ship and camera input from being processed.
				if (KeyWasJustPressed(Keys.Escape) || ButtonWasJustPressed(Buttons.Start))
				{
					if (!IsFadeToBlackSystemActive())
					{
						FlushKeyboardAndController();
						TogglePauseMenu();
						return GetViewMatrix(game_time);
					}
				}

				// While leaving to the main menu, no input or camera movement is handled.
				if (mbIsExitingToMainMenu)
				{
					TransitionFromGameToMainMenu(game_time);
					return GetViewMatrix(game_time);
				}
			}


		float ring_rotation_angle_offset;
		if (mGameState == Actions.GAMESTATE_MAIN_MENU || mGameState == Actions.GAMESTATE_CREDITS)
		{
			ring_rotation_angle_offset = GetFrameBasedTimer(game_time, RING_ROTATION_SPEED_DURING_MENU);
			// The wrap keeps the accumulated menu rotation within the range
			// HandlePositionOffsetAroundRingWrapping allows.
			mCamToRingPosOffset += ring_rotation_angle_offset;
			mCamToRingPosOffset = HandlePositionOffsetAroundRingWrapping(mCamToRingPosOffset);
		}
		else if (mGameState == Actions.GAMESTATE_GAME && IsSurvivalMode() && IsGameOver())
		{
			ring_rotation_angle_offset = GetFrameBasedTimer(game_time, RING_ROTATION_SPEED_DURING_END_OF_SURVIVAL_MODE);
			mCamToRingPosOffset += ring_rotation_angle_offset;
			mCamToRingPosOffset = HandlePositionOffsetAroundRingWrapping(mCamToRingPosOffset);
		}
		

		// Everything below reads the ring's first mesh, so the current view is returned until the
		// ring is loaded.
		if (mRingWorld == null || mRingWorld.SceneObject.RenderableMeshes[0] == null)			// Is Ring Loaded?  (the isvalid() may not be the same as ring being loaded :) )
		{
			return GetViewMatrix(game_time);
		}


// Gamepad Camera and Keyboard input
		var ring_matrix = mRingWorld.SceneObject.RenderableMeshes[0].MeshToObject;
		GamePadState gp_state = GamePad.GetState(GetPlayerIndex());
		
		// Input is read only while the window has focus. The camera position and mouse visibility
		// are still updated when it does not.
		if (IsActive)
		{
		float elapsed_time = (float)game_time.ElapsedGameTime.TotalSeconds;

		// At full stick deflection this is 3 radians per second of rotation and 100 units per
		// second of free-cam movement.
		float game_pad_rotation_speed = 3 * elapsed_time; 				// Controlls the rotation speed of the camera using the Gamepad
		float move_speed = elapsed_time * 100;							// Controlls how fast the camera can roam around the location manually

		// Gamepad Slow down with trigger
		if (gp_state.IsConnected)
		{
			// A fully pulled right trigger halves both speeds: 1 - 1 * 0.5 = 0.5.
			game_pad_rotation_speed *= 1.0f - (gp_state.Triggers.Right * 0.5f);
			move_speed *= 1.0f - (gp_state.Triggers.Right * 0.5f);
		}

		// Should we invert the buttons to look up and down on the controller?  (I like the default to be Invert position)
		float invert_y_for_normal_for_invert_position = -1.0f;


		// Handle User Rotating View
		// --------------------------
		if (gp_state.IsConnected)
		{
			//Gamepad Rotation
			float right_s_x = 0f, right_s_y = 0f;
			right_s_x = gp_state.ThumbSticks.Right.X;
			right_s_y = gp_state.ThumbSticks.Right.Y;

			// With the invert factor of -1, pushing the right stick up increases mViewRotation.Y.
			mViewRotation -= new Vector3(right_s_x * game_pad_rotation_speed, right_s_y * invert_y_for_normal_for_invert_position * game_pad_rotation_speed, 0.0f);
		}

		// The pitch is kept 0.01 radians short of straight up or down.
		if (mViewRotation.Y > MathHelper.PiOver2 - 0.01f)			// Clamp angle of rotations to something less straight up or straight down to prevent weird rolling
		{
			mViewRotation.Y = MathHelper.PiOver2 - 0.01f;
		}
		else if (mViewRotation.Y < -MathHelper.PiOver2 + 0.01f)
		{
			mViewRotation.Y = -MathHelper.PiOver2 + 0.01f;
		}


		// Calculate the rotation matrix for the camera and then use that for the calculating the view position.
		var rot_mat = Quaternion.CreateFromYawPitchRoll(mViewRotation.X, mViewRotation.Y, mViewRotation.Z);
		
		
		// Handle User Debug Free Cam Roaming Around Location
		bool gamepad_dpad_or_left_stick_up = false;
		bool gamepad_dpad_or_left_stick_down = false;
		bool gamepad_dpad_or_left_stick_left = false;
		bool gamepad_dpad_or_left_stick_right = false;

		if (gp_state.IsConnected)
		{
			if (mDebugMenu.mDebugOption_FreeCam)
			{
				mViewPosition += Vector3.Transform(new Vector3(move_speed, 0, move_speed) *
													new Vector3(-gp_state.ThumbSticks.Left.X, 0f, gp_state.ThumbSticks.Left.Y), rot_mat);
			}
			else if (mGameState == Actions.GAMESTATE_GAME && !mPlayerIsDead && !mGuardianModeRingExploded)
			{
				if (gp_state.ThumbSticks.Left.Y > 0f || gp_state.DPad.Up == ButtonState.Pressed)
				{
					gamepad_dpad_or_left_stick_up = true;
					if (!mSpaceShip.IsMovingUp())
						mSpaceShip.mShipIsInTopOrBottomBuffer = false;
					mSpaceShip.HandleShipMovingUp(game_time);
				}
				else if (gp_state.ThumbSticks.Left.Y < 0f || gp_state.DPad.Down == ButtonState.Pressed)
				{
					gamepad_dpad_or_left_stick_down = true;
					if (mSpaceShip.IsMovingUp())
						mSpaceShip.mShipIsInTopOrBottomBuffer = false;
					mSpaceShip.HandleShipMovingDown(game_time);
				}

				// Handle the Left/Right Controls
				// If ship is currently being boostgated, ignore all gamepad left/right logic
				if (!mSpaceShip.IsShipBeingBoostgated())
				{
					// Active turbo keeps requesting thrust in the current direction even with no
					// stick or pad input.
					if (gp_state.ThumbSticks.Left.X < -0.1f || gp_state.DPad.Left == ButtonState.Pressed || (mSpaceShip.IsTurboActive() && mSpaceShip.IsMovingLeft()))
					{
						// Thrust is only requested while the per-frame speed is not above the
						// ship's maximum.
						if (GetSpaceshipSpeedIncreasePerFrame() <= mSpaceShip.GetShipMaxSpeed(game_time))
						{
							gamepad_dpad_or_left_stick_left = true;
							ShipControlRequested_Left(game_time);
						}
					}
					if (gp_state.ThumbSticks.Left.X > 0.1f || gp_state.DPad.Right == ButtonState.Pressed || (mSpaceShip.IsTurboActive() && !mSpaceShip.IsMovingLeft()))
					{
						if (GetSpaceshipSpeedIncreasePerFrame() <= mSpaceShip.GetShipMaxSpeed(game_time))
						{
							gamepad_dpad_or_left_stick_right = true;
							ShipControlRequested_Right(game_time);
						}
					}
				}
				
				// Handle (Manual Firing, and Toggling Between Manual and Auto Firing), PowerShot, Wavebomb, and other gamepad input
				if (!mAutoFireIsUsingKeyboard && ButtonIsUp(Buttons.A))			// Using the Gamepad's A Button
				{
					mIsAutoFiring = false;
					mIgnoreShipFireRequest = false;
				}
				else if (!mIgnoreShipFireRequest && ButtonIsDown(Buttons.A))	// Using the Gamepad's A Button
				{
					AIEvent_HandleShipFireRequest(game_time, mIsAutoFiring);
					mIsAutoFiring = true;
					mAutoFireIsUsingKeyboard = false;
				}

				if (ButtonWasJustPressed(Buttons.X))
				{
					AIEvent_HandlePowerShotRequest();
				}
				if (ButtonWasJustPressed(Buttons.Y))
				{
					AIEvent_HandleWaveBombRequest();
				}
			}
		}




// Handle Keyboard Input
		
		Vector3 relative_move_vector = Vector3.Zero;

		// Handle User Debug Free Cam Roaming Around Location
		if (mDebugMenu.mDebugOption_FreeCam)
		{
			if (KeyIsDown(Keys.W) || KeyIsDown(Keys.Up))
			{
				relative_move_vector.Z += 1f;
			}
			if (KeyIsDown(Keys.S) || KeyIsDown(Keys.Down))
			{
				relative_move_vector.Z -= 1f;
			}
			if (KeyIsDown(Keys.A) || KeyIsDown(Keys.Left))
			{
				relative_move_vector.X += 1f;
			}
			if (KeyIsDown(Keys.D) || KeyIsDown(Keys.Right))
			{
				relative_move_vector.X -= 1f;
			}
			
			// Handle Keys for Moving Behind and Ahead of Ring
			if (KeyIsDown(Keys.NumPad0))
				mCAMERA_TO_RING_DISTANCE_OFFSET -= 0.1f;
			else if (KeyIsDown(Keys.NumPad1))
				mCAMERA_TO_RING_DISTANCE_OFFSET += 0.1f;
		}


		// Handle User Moving the Ship Around
		else if (mGameState == Actions.GAMESTATE_GAME && !mPlayerIsDead && !mGuardianModeRingExploded)
		{
			// Handle the Left/Right Controls
			// If ship is currently being boostgated, ignore all gamepad left/right logic
			if (!mSpaceShip.IsShipBeingBoostgated())
			{
				bool keyboard_left_or_right_was_held = false;
				// Handle the Left/Right Controls
				if (KeyIsDown(Keys.A) || KeyIsDown(Keys.Left) || (mSpaceShip.IsTurboActive() && mSpaceShip.IsMovingLeft()))
				{
					// The first direction held sets a lockout that blocks the opposite key until
					// both of its keys are released, so holding both keys keeps the first
					// direction. The gamepad flag stops a second request in the same frame.
					if (!gamepad_dpad_or_left_stick_left && GetSpaceshipSpeedIncreasePerFrame() <= mSpaceShip.GetShipMaxSpeed(game_time) && !mShipControlRightLockout)
					{
						keyboard_left_or_right_was_held = true;
						gamepad_dpad_or_left_stick_left = true;
						ShipControlRequested_Left(game_time);
						mShipControlLeftLockout = true;
					}
				}
				if (KeyIsUp(Keys.A) && KeyIsUp(Keys.Left))
				{
					mShipControlLeftLockout = false;
				}
				

				if (KeyIsDown(Keys.D) || KeyIsDown(Keys.Right) || (mSpaceShip.IsTurboActive() && !mSpaceShip.IsMovingLeft()))
				{
					if (!gamepad_dpad_or_left_stick_right && GetSpaceshipSpeedIncreasePerFrame() <= mSpaceShip.GetShipMaxSpeed(game_time) && !mShipControlLeftLockout)
					{
						keyboard_left_or_right_was_held = true;
						gamepad_dpad_or_left_stick_right = true;
						ShipControlRequested_Right(game_time);
						mShipControlRightLockout = true;
					}
				}
				if (KeyIsUp(Keys.D) && KeyIsUp(Keys.Right))
				{
					mShipControlRightLockout = false;
				}


				// With no horizontal input from either device, the ship coasts down and the lean
				// decays.
				if (!keyboard_left_or_right_was_held && !gamepad_dpad_or_left_stick_left && !gamepad_dpad_or_left_stick_right)
				{
					ShipControlRequested_NoLongerLeftOrRight(game_time);
				}
			}


			// Handle Up and Down
			if (KeyIsDown(Keys.W) || KeyIsDown(Keys.Up) && !gamepad_dpad_or_left_stick_up)
			{
				gamepad_dpad_or_left_stick_up = true;
				if (!mSpaceShip.IsMovingUp())
					mSpaceShip.mShipIsInTopOrBottomBuffer = false;
				mSpaceShip.HandleShipMovingUp(game_time);
			}
			else if (KeyIsDown(Keys.S) || KeyIsDown(Keys.Down) && !gamepad_dpad_or_left_stick_down)
			{
				gamepad_dpad_or_left_stick_down = true;
				if (mSpaceShip.IsMovingUp())
					mSpaceShip.mShipIsInTopOrBottomBuffer = false;
				mSpaceShip.HandleShipMovingDown(game_time);
			}
			else if (mSpaceShip.mShipVerticalSpeedIncreasePerFrame > 0.0f && !gamepad_dpad_or_left_stick_up && !gamepad_dpad_or_left_stick_down)
			{
				mSpaceShip.mShipIsInTopOrBottomBuffer = false;
				mSpaceShip.HandleShipNoLongerMovingUpOrDown(game_time);
			}

			// Handle (Manual Firing, and Toggling Between Manual and Auto Firing), PowerShot, Wavebomb, and other gamepad input
			if (mIgnoreShipFireRequest && KeyIsUp(Keys.Enter))
			{
				mIgnoreShipFireRequest = false;
			}
			if (mAutoFireIsUsingKeyboard && KeyIsUp(Keys.Enter) && KeyIsUp(Keys.Space))				// Using the Keyboard's Enter/Space Key
			{
				mIsAutoFiring = false;
			}
			else if (!mIgnoreShipFireRequest && (KeyIsDown(Keys.Enter) || KeyIsDown(Keys.Space)))		// Using the Keyboard's Enter/Space Key
			{
				AIEvent_HandleShipFireRequest(game_time, mIsAutoFiring);
				mIsAutoFiring = true;
				mAutoFireIsUsingKeyboard = true;
			}

			if (KeyWasJustPressed(Keys.Back))
			{
				AIEvent_HandlePowerShotRequest();
			}
			if (KeyWasJustPressed(Keys.OemPlus))
			{
				AIEvent_HandleWaveBombRequest();
			}
		}



		// Handle User Debug Free Cam Roaming Around Location
		if (mDebugMenu.mDebugOption_FreeCam)
		{
			// NOTE:  Share it as part of the camera's rotation matrix so it moves relative to where its facing
			mViewPosition += Vector3.Transform(new Vector3(move_speed, 0, move_speed) * relative_move_vector, rot_mat);
		}
		}

		if (!mDebugMenu.mDebugOption_FreeCam)
		{
			UpdateCameraPosition(game_time);
		}


		// Handle the camerashake and finalize viewmatrix
		// Notes:  The Screenshake automatically determines if the screenshake is on or not for us ;)
		if (!IsActive)
		{
			IsMouseVisible = true;
		}
		else
		{
			IsMouseVisible = false;
		}
		
		return GetViewMatrix(game_time);
	}

	private void ShipControlRequested_Left(GameTime game_time)
	{
		if (IsSurvivalMode() && IsGameOver())
			return;
		// Ship control only acts while the replay system records, so these requests never drive
		// the ship at other times.
		if (!IsReplaySystemRecording())
			return;


		if (!IsGameOver() && !mcAudioManager.IsPlaying(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained))
		{
			mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained, mAudioCameraObject);
		}


		// Huge 180 turns cause camera to flip over completely inside of ring, hiding the player ship entirely so requires to clamp reversing inside of boostgates with some bufferzone
		if (!mSpaceShip.IsMovingLeft())
		{
			// Inside the buffer zone a reversal request is dropped entirely, including the thrust
			// below, not only the camera slide.
			if (IsShipInBoostgateBufferZone())
			{
				return;
			}

			HandleReverseFromRightToLeft(game_time);
		}


		mSpaceShip.HandleShipThrustLeft(game_time);
		mCamToRingPosOffset -= GetSpaceshipSpeedIncreasePerFrame();
		float cam_skewing_offset = GetFrameBasedTimer(game_time, CAM_SKEW_SPEED);
		mCamSkewOffset -= cam_skewing_offset;
		float camskewing_for_secondary_cameramovement_offsetsync = cam_skewing_offset;

		// Past the lean limit, the skew step is undone and the offset is not compensated. Below
		// the limit, part of the travel is given back, so the camera trails the ship by the lean.
		if (mCamSkewOffset < -MAX_CAM_SKEW_SPEED_AMOUNT)
		{
			mCamSkewOffset += cam_skewing_offset;
		}
		else
		{
			mCamToRingPosOffset += camskewing_for_secondary_cameramovement_offsetsync;
			mReverseCamOffsetPosToReach += camskewing_for_secondary_cameramovement_offsetsync;
		}

		// While a reverse slide still has a gap, the target moves with the ship, keeping the
		// slide's distance relative to the current motion.
		if (Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach) > 0.0f)
		{
			mReverseCamOffsetPosToReach -= GetSpaceshipSpeedIncreasePerFrame();
		}
	}

	private void ShipControlRequested_Right(GameTime game_time)
	{
		if (IsSurvivalMode() && IsGameOver())
			return;
		if (!IsReplaySystemRecording())
			return;


		if (!IsGameOver() && !mcAudioManager.IsPlaying(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained))
		{
			mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained, mAudioCameraObject);
		}


		// Huge 180 turns cause camera to flip over completely inside of ring, hiding the player ship entirely so requires to clamp reversing inside of boostgates with some bufferzone
		if (mSpaceShip.IsMovingLeft())
		{
			if (IsShipInBoostgateBufferZone())
			{
				return;
			}

			HandleReverseFromLeftToRight(game_time);
		}

		mSpaceShip.HandleShipThrustRight(game_time);
		mCamToRingPosOffset += GetSpaceshipSpeedIncreasePerFrame();
		float cam_skewing_offset = GetFrameBasedTimer(game_time, CAM_SKEW_SPEED);
		mCamSkewOffset += cam_skewing_offset;
		float camskewing_for_secondary_cameramovement_offsetsync = cam_skewing_offset;

		if (mCamSkewOffset > MAX_CAM_SKEW_SPEED_AMOUNT)
		{
			mCamSkewOffset -= cam_skewing_offset;
		}
		else
		{
			mCamToRingPosOffset -= camskewing_for_secondary_cameramovement_offsetsync;
			mReverseCamOffsetPosToReach -= camskewing_for_secondary_cameramovement_offsetsync;
		}

		if (Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach) > 0.0f)
		{
			mReverseCamOffsetPosToReach += GetSpaceshipSpeedIncreasePerFrame();
		}
	}
	
	private void ShipControlRequested_NoLongerLeftOrRight(GameTime game_time)
	{
		if (IsSurvivalMode() && IsGameOver())
			return;
		if (!IsReplaySystemRecording())
			return;


		if (GetSpaceshipSpeedIncreasePerFrame() > 0.0f)
		{
			bool lerp_to_new_pos_while_curbing = false;
			if (Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach) > 0.0f)
			{
				lerp_to_new_pos_while_curbing = true;
			}

			mSpaceShip.HandleShipNoLongerMovingLeftOrRight(game_time);

			if (mSpaceShip.IsMovingLeft())
			{
				mCamToRingPosOffset -= GetSpaceshipSpeedIncreasePerFrame();
			}
			else
			{
				mCamToRingPosOffset += GetSpaceshipSpeedIncreasePerFrame();
			}

			// With no slide pending, the target follows the offset exactly. Otherwise it advances
			// by the same step so the slide gap is preserved while coasting.
			if (!lerp_to_new_pos_while_curbing)
			{
				mReverseCamOffsetPosToReach = mCamToRingPosOffset;
			}
			else
			{
				if (mSpaceShip.IsMovingLeft())
				{
					mReverseCamOffsetPosToReach -= GetSpaceshipSpeedIncreasePerFrame();
				}
				else
				{
					mReverseCamOffsetPosToReach += GetSpaceshipSpeedIncreasePerFrame();
				}
			}
		}

		// Make camera move back to center from lean
		float cam_skewing_offset = GetFrameBasedTimer(game_time, CAM_SKEW_SPEED);
		// This code fixes the camera skewing to the left or right after you BREIFLY turn QUICKLY in a direction... 
		// I think its just because it was going too fast, but this seems to be a little better.... 
		if (mSpaceShip.IsMovingLeft())
		{
			if (mCamSkewOffset < 0.0f)
			{
				mCamSkewOffset += cam_skewing_offset;
				// The return step is scaled by how far the lean still is from zero, so the camera
				// recentres fast from a full lean and slowly near centre. At half of
				// MAX_CAM_SKEW_SPEED_AMOUNT, the skew moves back by about half a step.
				float camskew_progress = Math.Abs(mCamSkewOffset / MAX_CAM_SKEW_SPEED_AMOUNT);
				float lerped_camskew = MathHelper.Lerp(0.0f, cam_skewing_offset, camskew_progress);
				mCamSkewOffset = mCamSkewOffset - cam_skewing_offset + lerped_camskew;

				// Crossing zero is clamped so the decay never pushes the lean to the other side.
				if (mCamSkewOffset > 0.0f)
				{
					mCamSkewOffset = 0.0f;
				}
				else
				{
					// The ring offset and its reverse target move by the same amount, so the gap a
					// slide relies on is kept.
					mCamToRingPosOffset -= lerped_camskew;

					// Preventing slide back issue when changing left to right or right to left very quickly
					mReverseCamOffsetPosToReach -= lerped_camskew;
				}
			}
			else if (mCamSkewOffset > 0.0f)
			{
				mCamSkewOffset -= cam_skewing_offset;
				float camskew_progress = Math.Abs(mCamSkewOffset / MAX_CAM_SKEW_SPEED_AMOUNT);
				float lerped_camskew = MathHelper.Lerp(0.0f, cam_skewing_offset, camskew_progress);
				mCamSkewOffset = mCamSkewOffset + cam_skewing_offset - lerped_camskew;

				if (mCamSkewOffset < 0.0f)
				{
					mCamSkewOffset = 0.0f;
				}
				else
				{
					mCamToRingPosOffset += lerped_camskew;

					// Preventing slide back issue when changing left to right or right to left very quickly
					mReverseCamOffsetPosToReach += lerped_camskew;
				}
			}
		}
		else
		{
			if (mCamSkewOffset > 0.0f)
			{
				mCamSkewOffset -= cam_skewing_offset;
				float camskew_progress = Math.Abs(mCamSkewOffset / MAX_CAM_SKEW_SPEED_AMOUNT);
				float lerped_camskew = MathHelper.Lerp(0.0f, cam_skewing_offset, camskew_progress);
				mCamSkewOffset = mCamSkewOffset + cam_skewing_offset - lerped_camskew;

				if (mCamSkewOffset < 0.0f)
				{
					mCamSkewOffset = 0.0f;
				}
				else
				{
					mCamToRingPosOffset += lerped_camskew;

					// Preventing slide back issue when changing left to right or right to left very quickly
					mReverseCamOffsetPosToReach += lerped_camskew;
				}
			}
			else if (mCamSkewOffset < 0.0f)
			{
				mCamSkewOffset += cam_skewing_offset;
				float camskew_progress = Math.Abs(mCamSkewOffset / MAX_CAM_SKEW_SPEED_AMOUNT);
				float lerped_camskew = MathHelper.Lerp(0.0f, cam_skewing_offset, camskew_progress);
				mCamSkewOffset = mCamSkewOffset - cam_skewing_offset + lerped_camskew;

				if (mCamSkewOffset > 0.0f)
				{
					mCamSkewOffset = 0.0f;
				}
				else
				{
					mCamToRingPosOffset -= lerped_camskew;

					// Preventing slide back issue when changing left to right or right to left very quickly
					mReverseCamOffsetPosToReach -= lerped_camskew;
				}
			}
		}
	}

	private void HandleReverseFromLeftToRight(GameTime game_time)
	{
		if (!mcAudioManager.IsPlaying(AUDIO_STRING__SND_PlayerShip_180WhipTurn))
		{
			mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_180WhipTurn, mAudioCameraObject);
		}


		float CamToRingOffsetsToReachDif = Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach);
		// A zero timer or no gap means no slide is in progress, so the target is simply 0.12 ahead
		// in the new direction.
		if (mReverseCamSlideTimer == 0.0f || CamToRingOffsetsToReachDif <= 0.0f)
		{
			mReverseCamOffsetPosToReach = mCamToRingPosOffset + 0.12f;
		}
		else
		{
			// A reversal during an unfinished slide subtracts the gap still left, so quick
			// back-and-forth turns do not stack 0.12 each time. With offset 1.0 and gap 0.05, the
			// target becomes 1.07.
			mReverseCamOffsetPosToReach = mCamToRingPosOffset + 0.12f - CamToRingOffsetsToReachDif;
		}

		// 20 ms bufferzone helps make the transition smooth, so we cant "repress" while its already in middle of moving
		mReverseCamSlideTimer = game_time.ElapsedGameTime.Milliseconds + 20;
	}

	private void HandleReverseFromRightToLeft(GameTime game_time)
	{
		if (!mcAudioManager.IsPlaying(AUDIO_STRING__SND_PlayerShip_180WhipTurn))
		{
			mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_180WhipTurn, mAudioCameraObject);
		}


		float CamToRingOffsetsToReachDif = Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach);
		if (mReverseCamSlideTimer == 0.0f || CamToRingOffsetsToReachDif <= 0.0f)
		{
			mReverseCamOffsetPosToReach = mCamToRingPosOffset - 0.12f;
		}
		else
		{
			mReverseCamOffsetPosToReach = mCamToRingPosOffset - 0.12f + CamToRingOffsetsToReachDif;
		}

		// 20 ms bufferzone helps make the transition smooth, so we cant "repress" while its already in middle of moving
		mReverseCamSlideTimer = game_time.ElapsedGameTime.Milliseconds + 20;
	}

	private bool IsShipInBoostgateBufferZone()
	{
		// While the ship is inside a boostgate this reports false. Only active gates within
		// RADIUS_BOOSTGATE_INVALID_BUFFER_FOR_REVERSING count.
		if (IsShipBeingBoostgated())
			return false;

		var ship_mat = mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject;
		Vector3 ShipPosition = ship_mat.Translation;
		for (int i = 0; i < mBoostgates.Count; i++)
		{
			if (mBoostgates[i].IsActive())
			{
				Vector3 BoostgatePosition = mBoostgates[i].SceneObject.RenderableMeshes[0].MeshToObject.Translation;
				float DistanceBetweenBoostgateAndShip = Vector3.Distance(ShipPosition, BoostgatePosition);
				if (DistanceBetweenBoostgateAndShip < RADIUS_BOOSTGATE_INVALID_BUFFER_FOR_REVERSING)
				{
					return true;
				}
			}
		}

		return false;
	}

	private void UpdateCameraPosition(GameTime game_time)
	{
		// The camera follows the ring while recording, in the main menu and in the credits; otherwise only the camera shake is updated
		if (IsReplaySystemRecording() || mGameState == Actions.GAMESTATE_MAIN_MENU || mGameState == Actions.GAMESTATE_CREDITS)
		{
			// Only freeze the camera if user loss in Guardian mode
			if (mGameState == Actions.GAMESTATE_GAME && IsGuardianMode() && IsGameOver())
			{
				UpdateCameraShake(game_time);
			}
			else
			{
				CalculateCameraPosition(game_time);
			}
		}
		else
		{
			UpdateCameraShake(game_time);
		}
	}

	private void CalculateCameraPosition(GameTime game_time)
	{
		var ring_matrix = mRingWorld.SceneObject.RenderableMeshes[0].MeshToObject;
		// The same offset angle rotates about both X and Y, placing the camera on its orbit around
		// RING_POSITION at mCAMERA_TO_RING_DISTANCE_OFFSET.
		var real_ring_mat = ring_matrix * Matrix.CreateRotationX(mCamToRingPosOffset) * Matrix.CreateRotationY(mCamToRingPosOffset);
		mViewPosition = RING_POSITION + Vector3.Transform(RING_ROTATION_RIGHT, real_ring_mat) * mCAMERA_TO_RING_DISTANCE_OFFSET;

		if (mGameState == Actions.GAMESTATE_GAME)
		{
			ApplyPostCameraOffsets(game_time);
		}
	}

	private void ApplyPostCameraOffsets(GameTime game_time)
	{
		bool ship_in_boostgate = IsShipBeingBoostgated();
		float ship_pos_y = mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject.Translation.Y;
		float ship_topmost_pos = mSpaceShip.GetShipTopMostVerticalPos();
		float ship_bottommost_pos = mSpaceShip.GetShipBottomMostVerticalPos();
		// Both comparison values equal the midpoint of the vertical range, and the camera shifts
		// by 1/25 of the ship's distance from it. With top 10 and bottom -10, a ship at 5 raises
		// the view by 0.2, and one at -5 lowers it by 0.2.
		float half_of_vertical_travel_distance = (ship_topmost_pos - ship_bottommost_pos) / 2.0f;
		float compare_pos_to_top_for_positive = ship_topmost_pos - half_of_vertical_travel_distance;
		float compare_pos_to_bottom_for_negative = ship_bottommost_pos + half_of_vertical_travel_distance;

		if (ship_pos_y > compare_pos_to_top_for_positive)
		{
			mViewPosition.Y -= (compare_pos_to_top_for_positive - ship_pos_y) / 25.0f;
		}
		else if (ship_pos_y < compare_pos_to_bottom_for_negative)
		{
			mViewPosition.Y += (ship_pos_y - compare_pos_to_bottom_for_negative) / 25.0f;
		}





		// The vertical follow above applies in every game frame. The reverse slide, death
		// pull-back and shake below run only while recording.
		if (!IsReplaySystemRecording())
			return;


		// For Left/right smooth camera reversing!
		if (game_time.ElapsedGameTime.Milliseconds < mReverseCamSlideTimer)
		{
			float CamToRingOffsetsToReachDif = Math.Abs(mCamToRingPosOffset - mReverseCamOffsetPosToReach);
			// Below 0.0001 the offset snaps onto the target, and the zeroed timer marks the slide
			// as finished for the reverse handlers.
			if (CamToRingOffsetsToReachDif > 0.0001f)
			{
				// Exponential effect
				float test2 = CamToRingOffsetsToReachDif * 10.0f;
				float moves_per_frame_constant = 0.003f;
				// Lerp does not clamp its amount, so the step grows with the gap and can pass
				// 0.003. A gap of 0.12 gives an amount of 1.2 and a step of 0.0036. A gap of 0.05
				// gives 0.5 and a step of 0.0015. The slide slows as it closes in.
				float lerp_power = MathHelper.Lerp(0.0f, moves_per_frame_constant, test2);

				if (mCamToRingPosOffset < mReverseCamOffsetPosToReach)
				{
					mCamToRingPosOffset += lerp_power;
				}
				else
				{
					mCamToRingPosOffset -= lerp_power;
				}
			}
			else
			{
				mCamToRingPosOffset = mReverseCamOffsetPosToReach;
				mReverseCamSlideTimer = 0.0f;
			}
		}
		else
		{
			mReverseCamSlideTimer = 0.0f;
		}


		// Move the camera away when player dies so you can see explosion :)
		if (mPlayerIsDead)
		{
			// This grows by 0.2 every frame while dead, not by elapsed time.
			mCAMERA_TO_RING_DISTANCE_OFFSET += 2f * 0.1f;
		}


		UpdateCameraShake(game_time);
	}
		#endregion

	}
}
