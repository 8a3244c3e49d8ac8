/*
 * Runs a ship-selection screen where the camera glides between two ships in a bay, an info panel
 * fades out and back in around each move, and confirming a pick flies the chosen ship forward
 * before handing off to gameplay. Update handles input, panel fade, the fly-out and the spinning
 * bay light each frame unless the pause menu is up. The host places the camera with
 * GetCameraPosition and GetViewRotation and draws through DrawText, which also positions both
 * ships. Control passes through shared flags: the TransitionTo methods start a move and a
 * fade-down, GetCameraPosition ends the move and starts the fade-up, and UpdateTransparency clears
 * each fade flag at its limit. Initialize must run before LoadContent or Update, since Reset and
 * all loading go through the stored game object.
 */
namespace Orbitron
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;

	using SynapseGaming.LightingSystem.Core;
	using SynapseGaming.LightingSystem.Lights;

	// SHIP SELECT MENU CLASS
	class ShipSelectMenu : IAudioEmitter
	{
		/// <summary>
		/// Only one state exists; Count holds the number of states.
		/// </summary>
		public enum Actions
		{
			MENU_FULL_MENU = 0,
			Count = 1
		};
		private OrbitronGame orbitron_game;
		private Vector3 position;
		private Vector3 forward;
		private Vector3 up;
		private Vector3 velocity;

		public OrbitronGame OrbitronGame
		{
			get
			{
				return orbitron_game;
			}
			set
			{
				orbitron_game = value;
			}
		}

		public Vector3 Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public Vector3 Forward
		{
			get
			{
				return forward;
			}
			set
			{
				forward = value;
			}
		}

		public Vector3 Up
		{
			get
			{
				return up;
			}
			set
			{
				up = value;
			}
		}

		public Vector3 Velocity
		{
			get
			{
				return velocity;
			}

			protected set
			{
				velocity = value;
			}
		}
		
		Actions mState;

		private Texture2D mShipSelectHUD_Texture;
		private Texture2D mWildFireHUD_Texture;
		private Texture2D mPilotRedHUD_Texture;
		private Texture2D mBlindFireHUD_Texture;
		private Texture2D mPilotBlueHUD_Texture;
		private Texture2D mShipLockedHUD_Texture;
		/// <summary>
		/// At most one of these is true after Reset, since each TransitionTo method and
		/// GetCameraPosition set them as a pair; fading up stops at MAX_TRANSPARENCY and fading
		/// down stops at MIN_TRANSPARENCY.
		/// </summary>
		private bool mFadeShipInfoUp;
		private bool mFadeShipInfoDown;
		/// <summary>
		/// Kept between 0 and 255 and used directly as the alpha byte of the info panel and pilot
		/// portrait.
		/// </summary>
		private float mShipInfoTransparency;
		/// <summary>
		/// Flips only when a camera move completes in GetCameraPosition, so during a move it still
		/// names the ship the camera left.
		/// </summary>
		private bool mIsLookingAtRedShip = true;
		/// <summary>
		/// Set by TransitionToRedShip or TransitionToBlueShip and cleared by GetCameraPosition when
		/// the camera arrives.
		/// </summary>
		private bool mTransitionToRedShip;
		private bool mTransitionToBlueShip;
		/// <summary>
		/// Distance covered so far in the current camera move, measured against the Z gap between
		/// the two rest positions; reset to 0 when the move completes.
		/// </summary>
		private float mCameraPositionTransition;
		/// <summary>
		/// Set by the first confirm press; it drives the fly-out in UpdateShips and blocks
		/// switching ships until the fly-out ends.
		/// </summary>
		private bool mStartTransitioningToGame;
		/// <summary>
		/// Lets UpdateShips call TransitionFromMainMenuToGame at most once per fly-out.
		/// </summary>
		private bool mTransitionToGameActivated;
		private bool mFirstTimeIn = true;

		/// <summary>
		/// Added to each ship's fixed bay position in DrawShips; the X offsets grow during the
		/// fly-out and Reset zeroes them.
		/// </summary>
		private float mRedShipMoveOffset_X;
		private float mRedShipMoveOffset_Y;
		private float mBlueShipMoveOffset_X;
		private float mBlueShipMoveOffset_Y;
		/// <summary>
		/// Starts at -pi/2 and climbs past 0 during the fly-out, which ends the flip phase in
		/// UpdateShips.
		/// </summary>
		private float mRedShipFlipRotation = INITIAL_SHIP_FLIP_ROTATION;
		private float mBlueShipFlipRotation = INITIAL_SHIP_FLIP_ROTATION;

		/// <summary>
		/// Captured by ToggleLightsInShipBay when the bay lights come on; UpdateRotatingLight does
		/// nothing while it is null.
		/// </summary>
		private ILight mShipBayLightToRotate;
		private float mCurrentLightSpin;

		/// <summary>
		/// Panel alpha change per second before GetFrameBasedTimer adjusts it; at 60 frames per
		/// second that is 10 per frame, so a full 0 to 255 fade takes about 26 frames.
		/// </summary>
		private float FADE_TO_BLACK_TRANSPARENCY_SPEED_PER_SECOND = 600;
		/// <summary>
		/// Camera-move step per GetCameraPosition call, before GetFrameBasedTimer adjusts it.
		/// </summary>
		private float MAX_CAMERA_TRANSITION_SPEED = 1.5f;

		/// <summary>
		/// The rest positions share X and Y and differ only in Z (10.8 against -37.2), so a move
		/// spans 48 units.
		/// </summary>
		private Vector3 mBlueShipAtRestPosition = new Vector3(584.75f, -6.5f, 10.8f);
		private Vector3 mRedShipAtRestPosition = new Vector3(584.75f, -6.5f, -37.2f);
		/// <summary>
		/// Both targets hold the same values, so GetViewRotation points the camera the same way at
		/// either ship.
		/// </summary>
		private Vector3 mBlueShipCameraTarget = new Vector3(-0.424f, -0.184f, 0f);
		private Vector3 mRedShipCameraTarget = new Vector3(-0.424f, -0.184f, 0f);

		private const float MIN_TRANSPARENCY = 0.0f;
		private const float MAX_TRANSPARENCY = 255.0f;
		private const float INITIAL_SHIP_FLIP_ROTATION = -MathHelper.PiOver2;
		private const float MAX_SPEED_TO_FLIP_SHIP = 0.03f;
		/// <summary>
		/// Degrees per elapsed millisecond, so 16 ms gives a 2.4 degree turn.
		/// </summary>
		private const float LIGHT_SPIN_SPEED = 0.15f;

		/// <summary>
		/// The game object is stored before Reset because Reset calls into it.
		/// </summary>
		public void Initialize(OrbitronGame orbitron_game)
		{
			this.OrbitronGame = orbitron_game;
			Reset();
		}

		/// <summary>
		/// Returns to the red ship at rest with the panel invisible but already fading up, both
		/// ships flipped to -pi/2 at their bay positions and visible.
		/// </summary>
		public void Reset()
		{
			mState = Actions.MENU_FULL_MENU;

			mShipInfoTransparency = MIN_TRANSPARENCY;
			mIsLookingAtRedShip = true;
			mFadeShipInfoUp = true;
			mFadeShipInfoDown = false;

			mTransitionToRedShip = false;
			mTransitionToBlueShip = false;
			mCameraPositionTransition = 0.0f;
			mStartTransitioningToGame = false;
			mTransitionToGameActivated = false;
			mRedShipFlipRotation = INITIAL_SHIP_FLIP_ROTATION;
			mRedShipMoveOffset_X = 0.0f;
			mRedShipMoveOffset_Y = 0.0f;

			mBlueShipFlipRotation = INITIAL_SHIP_FLIP_ROTATION;
			mBlueShipMoveOffset_X = 0.0f;
			mBlueShipMoveOffset_Y = 0.0f;

			this.OrbitronGame.SetRedShipVisibility(true);
			this.OrbitronGame.SetBlueShipVisibility(true);

			this.OrbitronGame.IncrementCurrentLoadingScreenTipsToDisplay();
		}

		/// <summary>
		/// The locked-ship badge loads once here; the other five textures go through
		/// LoadShipTexturesBasedOnResolution so they can be reloaded on a resolution change.
		/// </summary>
		public void LoadContent()
		{
			LoadShipTexturesBasedOnResolution();

			mShipLockedHUD_Texture = this.OrbitronGame.Content.Load<Texture2D>("Textures/ShipSelectMenu/ShipLockedHUD");
		}

		private void LoadShipTexturesBasedOnResolution()
		{
			this.OrbitronGame.JustLoadObjectProperly(ref mShipSelectHUD_Texture, "Textures/ShipSelectMenu/ShipSelectHUD");
			this.OrbitronGame.JustLoadObjectProperly(ref mWildFireHUD_Texture, "Textures/ShipSelectMenu/WildFireHUD");
			this.OrbitronGame.JustLoadObjectProperly(ref mPilotRedHUD_Texture, "Textures/ShipSelectMenu/PilotRedHUD");
			this.OrbitronGame.JustLoadObjectProperly(ref mBlindFireHUD_Texture, "Textures/ShipSelectMenu/BlindFireHUD");
			this.OrbitronGame.JustLoadObjectProperly(ref mPilotBlueHUD_Texture, "Textures/ShipSelectMenu/PilotBlueHUD");
		}

		/// <summary>
		/// The flag is ignored; the five resolution-dependent textures are always reloaded, and the
		/// locked badge is kept.
		/// </summary>
		public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
		{
			LoadShipTexturesBasedOnResolution();
		}

		/// <summary>
		/// Each texture is disposed only if present and then set to null, so a second call does
		/// nothing.
		/// </summary>
		public void UnloadContent()
		{
			if (mShipSelectHUD_Texture != null)
			{
				mShipSelectHUD_Texture.Dispose();
				mShipSelectHUD_Texture = null;
			}
			if (mWildFireHUD_Texture != null)
			{
				mWildFireHUD_Texture.Dispose();
				mWildFireHUD_Texture = null;
			}
			if (mBlindFireHUD_Texture != null)
			{
				mBlindFireHUD_Texture.Dispose();
				mBlindFireHUD_Texture = null;
			}
			if (mPilotRedHUD_Texture != null)
			{
				mPilotRedHUD_Texture.Dispose();
				mPilotRedHUD_Texture = null;
			}
			if (mPilotBlueHUD_Texture != null)
			{
				mPilotBlueHUD_Texture.Dispose();
				mPilotBlueHUD_Texture = null;
			}
			if (mShipLockedHUD_Texture != null)
			{
				mShipLockedHUD_Texture.Dispose();
				mShipLockedHUD_Texture = null;
			}
		}
		
		/// <summary>
		/// Switches the scene between bay lighting and gameplay lighting from the game's current
		/// state, so it must be called after mGameState changes. Lights the manager cannot find are
		/// skipped.
		/// </summary>
		public void ToggleLightsInShipBay()
		{
			bool toggled_on = this.OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU;
			ILight light;

			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("AmbientGameplay", out light))
			{
				light.Enabled = toggled_on ? false : true;
			}
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("AmbientShipBay", out light))
			{
				light.Enabled = toggled_on ? true : false;
			}

			// BayLight01 stays on in both modes; only in the bay does it cast shadows from all
			// objects.
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("BayLight01", out light))
			{
				if (toggled_on)
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.AllObjects;

				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}

			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("BayLight02", out light))
			{
				if (toggled_on)
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}

			// The bay omni and spot lights shine only in the bay, without shadows.
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("BayOmniSO01", out light))
			{
				if (toggled_on)
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
				else
				{
					light.Enabled = false;
				}
			}

			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("BayOmniSO02", out light))
			{
				if (toggled_on)
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
				else
				{
					light.Enabled = false;
				}
			}

			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("BaySpotSO01", out light))
			{
				if (toggled_on)
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
				else
				{
					light.Enabled = false;
				}
			}

			// The four sector spots shine only in gameplay, without shadows.
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SpotSectorA", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SpotSectorB", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SpotSectorC", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SpotSectorD", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
			}

			// The rotating spot is stored only when entering the bay. Leaving turns it off but
			// keeps the reference.
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SpotShipBayRotate", out light))
			{
				if (toggled_on)
				{
					mShipBayLightToRotate = light;
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.None;
				}
				else
				{
					light.Enabled = false;
				}
			}

			// Only the gameplay sun casts shadows from all objects; the bay sun stays off in both
			// modes.
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SunGameplay", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = true;
					light.ShadowSource.ShadowType = SynapseGaming.LightingSystem.Shadows.ShadowType.AllObjects;
				}
			}
			if (this.OrbitronGame.mSceneInterface.LightManager.Find<ILight>("SunShipBay", out light))
			{
				if (toggled_on)
				{
					light.Enabled = false;
				}
				else
				{
					light.Enabled = false;
				}
			}
		}

		/// <summary>
		/// While the pause menu is active the fade, fly-out and light spin freeze. Camera moves
		/// advance in GetCameraPosition, not here.
		/// </summary>
		public void Update(GameTime game_time)
		{
			if (mFirstTimeIn)
			{
				mFirstTimeIn = false; //first time in, after initialize and reset
			}

			if (this.OrbitronGame.IsPauseMenuActive() == true)
			{
				return;
			}

			switch (mState)
			{
				case Actions.MENU_FULL_MENU:
					{
						// Input runs first so that a ship switch started this frame begins its
						// fade-down in the same frame.
						ProcessInput(game_time);
						UpdateTransparency(game_time);
						UpdateShips(game_time);
						UpdateRotatingLight(game_time);

						break;
					}

				default:
					break;
			}
		}
		
		public void GameStart(GameTime game_time)
		{
			mState = Actions.MENU_FULL_MENU;
		}

		public void HandleGameOver_SettingUpForReplay(GameTime game_time)
		{
		
		}

		public void GameEnd()
		{
			mState = Actions.MENU_FULL_MENU;
			mFirstTimeIn = true; //first time in, after initialize and reset
		}

		/// <summary>
		/// All input is ignored during a fade to black or while the debug free camera is active.
		/// </summary>
		private void ProcessInput(GameTime game_time)
		{
			if (this.OrbitronGame.IsFadeToBlackSystemActive() || this.OrbitronGame.IsDebugMenu_FreeCam())
			{
				return;
			}

			GamePadState gamePadState = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

			// The else-if chain means a pause press and a direction press never both act in one
			// frame.
			if (this.OrbitronGame.KeyWasJustPressed(Keys.Escape) || this.OrbitronGame.ButtonWasJustPressed(Buttons.Start))
			{
				this.OrbitronGame.FlushKeyboardAndController();
				this.OrbitronGame.TogglePauseMenu();
			}
			else if (this.OrbitronGame.KeyWasJustPressed(Keys.Up) || this.OrbitronGame.KeyWasJustPressed(Keys.W) || this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp) || this.OrbitronGame.LeftStickWasJustPushedUp(gamePadState))
			{
				// Up goes from red to blue only while resting on red. A move can't be reversed
				// midway, because mIsLookingAtRedShip changes only when the move completes.
				if (mStartTransitioningToGame == false)
				{
					if (mIsLookingAtRedShip && mTransitionToBlueShip == false)
					{
						TransitionToBlueShip();
					}
				}
			}
			else if (this.OrbitronGame.KeyWasJustPressed(Keys.Down) || this.OrbitronGame.KeyWasJustPressed(Keys.S) || this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown) || this.OrbitronGame.LeftStickWasJustPushedDown(gamePadState))
			{
				if (mStartTransitioningToGame == false)
				{
					if (mIsLookingAtRedShip == false && mTransitionToRedShip == false)
					{
						TransitionToRedShip();
					}
				}
			}

			// Back is checked apart from the direction chain and works even during the fly-out.
			if (this.OrbitronGame.ButtonWasJustPressed(Buttons.B))
			{
				this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());
				this.OrbitronGame.TransitionFromShipSelectToMainMenu();
			}
			else if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter) || this.OrbitronGame.ButtonWasJustPressed(Buttons.A))
			{
				// Confirm is ignored while the camera is moving, so inside this block
				// mIsLookingAtRedShip alone picks the ship.
				if (!mTransitionToRedShip && !mTransitionToBlueShip)
				{
					if (mStartTransitioningToGame == false)
					{
						this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionSelection", this.OrbitronGame.GetAudioCameraObject());
						if (mIsLookingAtRedShip || mTransitionToRedShip)
						{
							if (mTransitionToBlueShip == false)
							{
								this.OrbitronGame.SetShipToUse_Red();
								this.OrbitronGame.mcAudioManager.Play3DCue("VO_Y8", this.OrbitronGame.GetAudioCameraObject());
							}
						}
						else
						{
							// In trial mode the blue ship can't be chosen. The refusal cue plays
							// unless it is already playing, and the early return leaves the
							// fly-out unstarted.
							if (this.OrbitronGame.IsTrialMode() == false)
							{
								this.OrbitronGame.SetShipToUse_Blue();
								this.OrbitronGame.mcAudioManager.Play3DCue("VO_X8", this.OrbitronGame.GetAudioCameraObject());
							}
							else
							{
								if (this.OrbitronGame.mcAudioManager.IsPlaying("TrialMode_CantAccess") == false)
								{
									this.OrbitronGame.mcAudioManager.Play3DCue("TrialMode_CantAccess", this.OrbitronGame.GetAudioCameraObject());
								}

								return;
							}
						}

						// Flushing input keeps this press from being read again next frame.
						this.OrbitronGame.FlushKeyboardAndController();
						mStartTransitioningToGame = true;

						this.OrbitronGame.SetCameraFOVToReach(this.OrbitronGame.CAMERA_FOV__SHIP_SELECT);
					}
					else
					{
						// A second confirm during the fly-out starts the game transition at once,
						// without waiting for the ship to pass offset 75.
						this.OrbitronGame.TransitionFromMainMenuToGame(game_time);
						mTransitionToGameActivated = true;
					}
				}
			}
		}

		/// <summary>
		/// Ship placement happens here as well as the HUD, so the ships' 3D positions refresh only
		/// when this is called.
		/// </summary>
		public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
		{
			switch (mState)
			{
				case Actions.MENU_FULL_MENU:
					{
						DrawShips();
						DrawHUD(graphics, sprite_batch, this.OrbitronGame.mcFont_24);

						break;
					}

				default:
					break;
			}
		}

		/// <summary>
		/// The panel holds its alpha while the screen fades in from black. Each step is elapsed
		/// seconds times the speed, passed through GetFrameBasedTimer.
		/// </summary>
		private void UpdateTransparency(GameTime game_time)
		{
			if (this.OrbitronGame.IsFadingFromBlack())
			{
				return;
			}

			float transparency_amount_to_change = (float)game_time.ElapsedGameTime.TotalSeconds * FADE_TO_BLACK_TRANSPARENCY_SPEED_PER_SECOND;
			transparency_amount_to_change = this.OrbitronGame.GetFrameBasedTimer(game_time, transparency_amount_to_change);

			// Overshoot is clamped: at 250 with a step of 10 the alpha becomes 255 and the fade-up
			// flag clears.
			if (mFadeShipInfoUp)
			{
				//increase transparency

				if (mShipInfoTransparency + transparency_amount_to_change > MAX_TRANSPARENCY)
				{
					mShipInfoTransparency = MAX_TRANSPARENCY;
					mFadeShipInfoUp = false;
				}
				else
				{
					mShipInfoTransparency += transparency_amount_to_change;
				}
			}

			if (mFadeShipInfoDown)
			{
				//decrease transparency

				if (mShipInfoTransparency - transparency_amount_to_change < MIN_TRANSPARENCY)
				{
					mShipInfoTransparency = MIN_TRANSPARENCY;
					mFadeShipInfoDown = false;
				}
				else
				{
					mShipInfoTransparency -= transparency_amount_to_change;
				}
			}
		}

		/// <summary>
		/// The background panel keeps its texture width except at screen widths strictly between
		/// 1280 and 1920, where it is scaled; its height always goes through the resolution helper.
		/// </summary>
		private void DrawHUD(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
		{
			int screen_width = mShipSelectHUD_Texture.Width;
			if (this.OrbitronGame.gScreenSize_Width > 1280 && this.OrbitronGame.gScreenSize_Width < 1920)
			{
				screen_width = this.OrbitronGame.ScaleWidthToFitWithinResolution_ForFullScreenTextures(mShipSelectHUD_Texture.Width);
			}

			int screen_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mShipSelectHUD_Texture.Height);

			//Pilot Selection HUD
			sprite_batch.Draw(mShipSelectHUD_Texture, new Rectangle(0,
														  0,
														  screen_width,
														  screen_height), Color.White);

			this.OrbitronGame.DrawSelectButtonHUD(sprite_batch);
			this.OrbitronGame.DrawBackButtonHUD(sprite_batch);
            this.OrbitronGame.DrawNavigationButtonsHUD(sprite_batch);

			// The red ship's info and pilot textures are the default; UseRedShipTexture swaps in
			// the blue pair.
			Texture2D tmp_texture = mWildFireHUD_Texture;
			Texture2D tmp_texture_pilot = mPilotRedHUD_Texture;
			
			if (!UseRedShipTexture())
			{
				tmp_texture = mBlindFireHUD_Texture;
				tmp_texture_pilot = mPilotBlueHUD_Texture;
			}
			
			float xPos = 0.0f;
			// 489 + 37 = 526 is the panel's top in reference coordinates, converted to the current
			// resolution.
			float yPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution((float)489 + 37);

			Color color2 = new Color(255, 255, 255, (int)(byte)mShipInfoTransparency);

			screen_width = tmp_texture.Width;
			if (this.OrbitronGame.gScreenSize_Width > 1280 && this.OrbitronGame.gScreenSize_Width < 1920)
			{
				screen_width = this.OrbitronGame.ScaleWidthToFitWithinResolution_ForFullScreenTextures(tmp_texture.Width);
			}

			screen_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(tmp_texture.Height);

			sprite_batch.Draw(tmp_texture, new Rectangle((int)0, (int)yPos, screen_width, screen_height), color2);

			int tmp_texture_pilot_new_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(tmp_texture_pilot.Height);

			xPos = 58.0f;
			xPos = this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(xPos);
			// The portrait is raised by its own height, so its bottom sits 50 pixels below the
			// info panel's top.
			yPos = yPos - tmp_texture_pilot_new_height + 50.0f;
			
			screen_width = tmp_texture_pilot.Width;
			if (this.OrbitronGame.ShouldUseHiDefAssets())
			{
				screen_width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(screen_width);
			}

			sprite_batch.Draw(tmp_texture_pilot, new Rectangle((int)xPos, (int)yPos, screen_width, tmp_texture_pilot_new_height), color2);

			// The lock badge appears in trial mode whenever the blue ship's info is shown. It sits
			// right of the portrait with its bottom 30 pixels above the portrait's bottom, and it
			// takes its width from the portrait's width.
			if (this.OrbitronGame.IsTrialMode() && !UseRedShipTexture())
			{
				screen_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mShipLockedHUD_Texture.Height);
				
				xPos = xPos + screen_width;
				yPos = yPos + tmp_texture_pilot_new_height - screen_height - 30.0f;
				
				if (this.OrbitronGame.ShouldUseHiDefAssets())
				{
					screen_width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(screen_width);
				}

				sprite_batch.Draw(mShipLockedHUD_Texture, new Rectangle((int)xPos, (int)yPos, screen_width, screen_height), color2);
			}

			if (this.OrbitronGame.IsShowDebugInfo())
			{
				sprite_batch.DrawString(this.OrbitronGame.mcFont_14, "Cam Pos: " + this.OrbitronGame.mViewPosition, new Vector2(430, 30), Color.Yellow);
				sprite_batch.DrawString(this.OrbitronGame.mcFont_14, "Cam Rot: " + this.OrbitronGame.mViewRotation, new Vector2(430, 50), Color.Yellow);
			}
		}

		/// <summary>
		/// Chooses which ship the panel describes so it fades out still showing the ship being left
		/// and fades in showing the destination. At rest or fading down, mIsLookingAtRedShip
		/// decides. Fading up mid-move, the move's target decides. Any other combination shows blue
		/// only during a move to blue.
		/// </summary>
		private bool UseRedShipTexture()
		{
			bool result = true;

			if (!mFadeShipInfoUp && !mFadeShipInfoDown && !mTransitionToRedShip && !mTransitionToBlueShip)
			{
				if (!mIsLookingAtRedShip)
				{
					result = false;
				}
			}
			else if (mFadeShipInfoUp && !mFadeShipInfoDown && !mTransitionToRedShip && !mTransitionToBlueShip)
			{
				if (!mIsLookingAtRedShip)
				{
					result = false;
				}
			}
			else if (mFadeShipInfoUp && !mFadeShipInfoDown && (mTransitionToRedShip || mTransitionToBlueShip))
			{
				if (!mTransitionToRedShip)
				{
					result = false;
				}
			}
			else if (!mFadeShipInfoUp && mFadeShipInfoDown && !mTransitionToRedShip && !mTransitionToBlueShip)
			{
				if (!mIsLookingAtRedShip)
				{
					result = false;
				}
			}
			else if (!mFadeShipInfoUp && mFadeShipInfoDown && (mTransitionToRedShip || mTransitionToBlueShip))
			{
				if (!mIsLookingAtRedShip)
				{
					result = false;
				}
			}
			else if (mTransitionToBlueShip)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Runs the fly-out after a confirm. The ship first flips up from -pi/2 while drifting at
		/// half speed, then thrusts forward; past offset 75 it starts the game transition once, and
		/// past 150 the fly-out stops. If GetFrameBasedTimer leaves the steps unchanged, the flip
		/// takes 53 frames and ends at offset 53, and 12 more frames at 2 per frame pass 75.
		/// </summary>
		private void UpdateShips(GameTime game_time)
		{
			const float MAX_DESIRED_SPEED = 2.0f;
			float tmp_move_speed = MAX_DESIRED_SPEED;
			tmp_move_speed = this.OrbitronGame.GetFrameBasedTimer(game_time, tmp_move_speed);
			float flip_speed = MAX_SPEED_TO_FLIP_SHIP;
			flip_speed = this.OrbitronGame.GetFrameBasedTimer(game_time, flip_speed);
			
			if (mStartTransitioningToGame)
			{
				// Confirm is accepted only while no move is under way, so this reduces to
				// whichever ship the camera rests on.
				if (mIsLookingAtRedShip && !mTransitionToBlueShip)
				{
					if (mRedShipFlipRotation <= 0.0f)
					{
						mRedShipFlipRotation += flip_speed;
						mRedShipMoveOffset_X += tmp_move_speed / 2.0f;
					}
					else
					{
						if (this.OrbitronGame.mcAudioManager.IsPlaying("SND_PlayerShip_ForwardThrustSustained") == false)
						{
							this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_ForwardThrustSustained", this.OrbitronGame.GetAudioCameraObject());
						}

						if (mRedShipMoveOffset_X <= 150.0f)
						{
							mRedShipMoveOffset_X += tmp_move_speed;

							if (mRedShipMoveOffset_X > 75.0f)
							{
								if (!mTransitionToGameActivated && !this.OrbitronGame.IsFadeToBlackSystemActive())
								{
									this.OrbitronGame.TransitionFromMainMenuToGame(game_time);
									mTransitionToGameActivated = true;
								}
							}
						}
						else
						{
							// The ship stays at its final offset until Reset moves it back.
							mStartTransitioningToGame = false;
						}
					}
				}
				else
				{
					if (mBlueShipFlipRotation <= 0.0f)
					{
						mBlueShipFlipRotation += flip_speed;
						mBlueShipMoveOffset_X += tmp_move_speed / 2.0f;
					}
					else
					{
						if (mBlueShipMoveOffset_X <= 150.0f)
						{
							if (this.OrbitronGame.mcAudioManager.IsPlaying("SND_PlayerShip_ForwardThrustSustained") == false)
							{
								this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_ForwardThrustSustained", this.OrbitronGame.GetAudioCameraObject());
							}

							mBlueShipMoveOffset_X += tmp_move_speed;

							if (mBlueShipMoveOffset_X > 75.0f)
							{
								if (!mTransitionToGameActivated && !this.OrbitronGame.IsFadeToBlackSystemActive())
								{
									this.OrbitronGame.TransitionFromMainMenuToGame(game_time);
									mTransitionToGameActivated = true;
								}
							}
						}
						else
						{
							mStartTransitioningToGame = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the light's world matrix from a Y spin by the accumulated angle followed by a
		/// translation to the light's current position, so it turns in place. The zero X rotation
		/// is the identity. Milliseconds is the integer millisecond part of the frame time.
		/// </summary>
		private void UpdateRotatingLight(GameTime game_time)
		{
			if (mShipBayLightToRotate == null)
			{
				return;
			}

			Matrix spin = Matrix.Identity;

			Matrix spin_offset = Matrix.CreateTranslation(mShipBayLightToRotate.World.Translation);
			Matrix spin_rotation = Matrix.CreateRotationX(0);
			float spin_speed = game_time.ElapsedGameTime.Milliseconds * LIGHT_SPIN_SPEED;
			this.mCurrentLightSpin += spin_speed;
			spin_rotation *= Matrix.CreateRotationY(MathHelper.ToRadians(mCurrentLightSpin));

			spin = spin_rotation;
			spin *= spin_offset;

			mShipBayLightToRotate.World = spin;
		}
		
		/// <summary>
		/// Each ship is forced to its fixed bay point plus its offsets, with its flip rotation; red
		/// sits at Z -243 and blue at Z 239.
		/// </summary>
		private void DrawShips()
		{
			bool is_redship = true;
			float x = 5750f;
			float y = -29f + -0f;
			float z = -243f;
			x = x + mRedShipMoveOffset_X;
			y = y + mRedShipMoveOffset_Y;
			this.OrbitronGame.ForceSpaceShipPosAndRot(is_redship, new Vector3(x, y, z), mRedShipFlipRotation);

			is_redship = false;
			x = 5742f + 0f;
			y = -29f + -0f;
			float z2 = 239f;
			x = x + mBlueShipMoveOffset_X;
			y = y + mBlueShipMoveOffset_Y;
			this.OrbitronGame.ForceSpaceShipPosAndRot(is_redship, new Vector3(x, y, z2), mBlueShipFlipRotation);
		}

		/// <summary>
		/// Advances a camera move by one step per call, so calling it more than once per frame
		/// speeds the move up. The move starts from the rest position of the ship being left. The
		/// step is 1.5 until less than 48 / 6 = 8 units remain, then it shrinks in proportion to
		/// what remains: at 44 covered, 4 remain and the step is 0.75.
		/// </summary>
		public Vector3 GetCameraPosition(GameTime game_time)
		{
			Vector3 result = Vector3.Zero;

			if (mIsLookingAtRedShip)
			{
				result = mRedShipAtRestPosition;
			}
			else
			{
				result = mBlueShipAtRestPosition;
			}

			if (!mTransitionToRedShip && !mTransitionToBlueShip)
			{
				return result;
			}
			
			float total_distance = Math.Abs(mBlueShipAtRestPosition.Z - mRedShipAtRestPosition.Z);
			float camera_transition_speed = MAX_CAMERA_TRANSITION_SPEED;
			camera_transition_speed = this.OrbitronGame.GetFrameBasedTimer(game_time, camera_transition_speed);
			float slow_down_portion = total_distance / 6.0f;
			float remaining_distance = Math.Abs(mCameraPositionTransition - total_distance);

			if (remaining_distance < slow_down_portion)
			{
				float percentage = remaining_distance / slow_down_portion;
				camera_transition_speed = MathHelper.Lerp(0.0f, camera_transition_speed, percentage);
			}

			mCameraPositionTransition += camera_transition_speed;

			// The panel starts fading up near the end of the move: below a 0.5 step, about 2.7
			// units before arrival if the timer leaves the step unchanged.
			if (camera_transition_speed < 0.5 && mFadeShipInfoUp == false)
			{
				mFadeShipInfoUp = true;
				mFadeShipInfoDown = false;
			}

			bool completed_transition_x = false;
			bool completed_transition_z = false;
			// The two rest X values are equal, so the X check clamps on the first step and only Z
			// really moves. Z completes once it passes the target or the step falls below 0.01.
			if (mTransitionToRedShip)
			{
				float temp_x_to_use = mCameraPositionTransition / 15.0f;
				result.X = result.X + temp_x_to_use;

				if (result.X > mRedShipAtRestPosition.X || camera_transition_speed < 0.01)
				{
					result.X = mRedShipAtRestPosition.X;
					completed_transition_x = true;
				}

				result.Z = result.Z - (mCameraPositionTransition * 1.0005f);

				if (result.Z < mRedShipAtRestPosition.Z || camera_transition_speed < 0.01f)
				{
					result.Z = mRedShipAtRestPosition.Z;
					completed_transition_z = true;
				}

				// On arrival the resting ship changes, the distance resets and ring motion blur is
				// turned off.
				if (completed_transition_x && completed_transition_z)
				{
					mTransitionToRedShip = false;
					mIsLookingAtRedShip = true;
					mCameraPositionTransition = 0.0f;
					this.OrbitronGame.DisableMotionBlurOnRing();
				}
			}
			else if (mTransitionToBlueShip)
			{
				// Mirrors the red case: moving off red from Z -37.2 reaches blue's 10.8 once about
				// 47.98 units are covered.
				float temp_x_to_use = mCameraPositionTransition / 15.0f;
				result.X = result.X - temp_x_to_use;

				if (result.X < mBlueShipAtRestPosition.X || camera_transition_speed < 0.01f)
				{
					result.X = mBlueShipAtRestPosition.X;
					completed_transition_x = true;
				}

				result.Z = result.Z + (mCameraPositionTransition * 1.0005f);

				if (result.Z > mBlueShipAtRestPosition.Z || camera_transition_speed < 0.01f)
				{
					result.Z = mBlueShipAtRestPosition.Z;
					completed_transition_z = true;
				}

				if (completed_transition_x && completed_transition_z)
				{
					mTransitionToBlueShip = false;
					mIsLookingAtRedShip = false;
					mCameraPositionTransition = 0.0f;
					this.OrbitronGame.DisableMotionBlurOnRing();
				}
			}

			return result;
		}

		/// <summary>
		/// Shifts the look target's X by the selected ship's fly-out offset divided by 240, so the
		/// view follows the departing ship; an offset of 150 adds 0.625. The red ship's offset is
		/// used while resting on red.
		/// </summary>
		public Vector3 GetViewRotation()
		{
			Vector3 result = Vector3.Zero;
			float x_offset = 0.0f;
			if (mIsLookingAtRedShip)
			{
				result = mBlueShipCameraTarget;
				x_offset = mRedShipMoveOffset_X / 240.0f;
			}
			else
			{
				result = mRedShipCameraTarget;
				x_offset = mBlueShipMoveOffset_X / 240.0f;
			}

			result.X = result.X + x_offset;
			
			if (!mTransitionToRedShip && !mTransitionToBlueShip)
			{
				return result;
			}
			
			return result;
		}

		/// <summary>
		/// Starts a move to the red ship and fades the panel down at the same time;
		/// GetCameraPosition finishes the move and starts the fade-up.
		/// </summary>
		void TransitionToRedShip()
		{
			this.OrbitronGame.mcAudioManager.Play3DCue("SND_ShipSelectScreen_Camera", this.OrbitronGame.GetAudioCameraObject());

			mTransitionToRedShip = true;
			mTransitionToBlueShip = false;
			mFadeShipInfoUp = false;
			mFadeShipInfoDown = true;
		}

		/// <summary>
		/// Mirrors TransitionToRedShip for a move to the blue ship.
		/// </summary>
		void TransitionToBlueShip()
		{
			this.OrbitronGame.mcAudioManager.Play3DCue("SND_ShipSelectScreen_Camera", this.OrbitronGame.GetAudioCameraObject());

			mTransitionToRedShip = false;
			mTransitionToBlueShip = true;
			mFadeShipInfoUp = false;
			mFadeShipInfoDown = true;
		}
	}
}
