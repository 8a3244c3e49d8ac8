/*
 * Draws the in-game heads-up display: a score border with two power bars, the score, multiplier
 * and best-score text, and a wrap-around radar strip along the bottom of the screen. On that strip
 * the ship, boost gates, power shots, enemies and guardian ring sectors are placed by their angle
 * around the ring relative to the ship. The expected order is Initialize, then LoadContent, then
 * GameStart for each game, which scales the pooled textures, picks the ring texture for the mode
 * and caches every resolution-dependent position and font; after that Update advances the pulsing
 * alpha values and DrawText renders each frame. The enemy pass records the enemy nearest the
 * screen centre in shared fields that DrawWarningHUD reads, and the warning is drawn before that
 * pass, so it uses the previous frame's result. In full screen, resuming from suspension sets a
 * flag that makes DrawText reload the radar textures and then Update rescale them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;

namespace Orbitron
{
    /// <summary>
    /// Owns all HUD textures and cached layout values; every draw reads game state through the
    /// OrbitronGame reference stored by Initialize.
    /// </summary>
    class HUD
    {
        #region Constants
        /// <summary>
        /// Added to the HUD's top edge and subtracted from most enemy vertical positions; at 0 it
        /// changes neither.
        /// </summary>
        private const float HEIGHT_OFFSET = 0;

        /// <summary>
        /// Caps on icons drawn per frame for each pool; they also size the texture arrays, which
        /// hold one texture per icon slot.
        /// </summary>
        private const int MAX_ENEMY_HUD = 60;
        private const int MAX_DRILLER_HUD = 5;
        private const int MAX_CARRIER_HUD = 6;

        /// <summary>
        /// Pulsing overlays swing their alpha between these bounds, on the 0 to 255 byte scale they
        /// are cast to when drawn.
        /// </summary>
        private const float MIN_TRANSPARENCY = 75;
        private const float MAX_TRANSPARENCY = 255;

        /// <summary>
        /// Signed pulse rates, so these are not constants: Update negates each one whenever its
        /// alpha hits a bound, and the sign records whether that alpha is rising or falling.
        /// </summary>
        private float mDRILLER_HUD_TRANSPARENCY_SPEED = 10;
        private float mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED = 10;
        private float mWARNING_HUD_TRANSPARENCY_SPEED = 10;

        /// <summary>
        /// Screen-distance threshold for the warning, in reference units that CacheHUDVariables
        /// maps through the resolution; Init picks the smaller guardian value in guardian mode.
        /// </summary>
        private const float MIN_DISTANCE_BEFORE_TRIGGERING_WARNING = 90;
        private const float MIN_DISTANCE_BEFORE_TRIGGERING_WARNING__GUARDIAN = 75;
        private float mMinDistnaceBeforeTriggeringWarning = MIN_DISTANCE_BEFORE_TRIGGERING_WARNING;

        /// <summary>
        /// Tint per HUD element; the enemy icons all come from one texture and are told apart only
        /// by these colours.
        /// </summary>
        private Color RING_HUD_COLOR = Color.White;
		private Color SHIP_COLOR_RED = Color.Red;
		private Color SHIP_COLOR_BLUE = Color.LightBlue;
		private Color POWERSHOT_COLOR = Color.BlueViolet;
		private Color BOOSTGATE_COLOR = Color.Yellow;
		private Color LOCATOR_COLOR = Color.White;
		private Color RECON_COLOR = Color.Orange;
		private Color DRILLER_COLOR = Color.OrangeRed;
		private Color DRILLER_SECTOR_COLOR = Color.Orange;
		private Color FIGHTER_COLOR = Color.Yellow;
		private Color SCOUT_COLOR = Color.Green;
		private Color SCANNER_COLOR = Color.White;
		private Color CARRIER_COLOR = Color.Orange;
		private Color ATOM_COLOR = Color.Red;
		private Color QUARK_COLOR = Color.Red;
		private Color SWORD_COLOR = Color.Silver;
		#endregion

		#region Variables
		private OrbitronGame orbitron_game;

        /// <summary>
        /// Screen y of the HUD strip's top edge, 85% of the screen height: 720 rows give 612.
        /// </summary>
        private int HUD_VERTICAL_START_POS;

		private string mSignedInGamerTag = "";
		//
		//
		// score for current game
		//
		private string mCurrentPointsAsString = "0";
		//
		//
		// multiplier (1-5)
		//
		private int mPreviousMultiplierAsValue = 1;
		private string mCurrentMultiplierAsString = "1";
		//
		//
		// Best score
		//
		private string mHighestScore = "0";
		/// <summary>
		/// Name and score of the next score above the user's, filled by
		/// GetNextHighestScoreAndGamertagFromUser; an empty tag hides the best-score text.
		/// </summary>
		private string mHighestScoreGamerTag = "";
		private string mUsersBestScoreAsString = "";
		//
		//
		// Sector Healths
		//
		private int mPreviousSectorAHealthAsValue = 100;
		/// <summary>
		/// Each sector keeps its last shown value beside its string, so the string is rebuilt only
		/// when the rounded health changes.
		/// </summary>
		private string mCurrentSectorAHealthAsString = "100";
		private int mPreviousSectorBHealthAsValue = 100;
		private string mCurrentSectorBHealthAsString = "100";
		private int mPreviousSectorCHealthAsValue = 100;
		private string mCurrentSectorCHealthAsString = "100";
		private int mPreviousSectorDHealthAsValue = 100;
		private string mCurrentSectorDHealthAsString = "100";
		//
		//
		float mWidthOfHUD_Div2;
		/// <summary>
		/// Height of the chosen ring texture after resolution scaling; the radar's vertical bands
		/// are fractions of it.
		/// </summary>
		float mHUD_Height;
		/// <summary>
		/// Range of game heights that maps onto the radar band; see mScreenToHUD_VertMapping_Div2.
		/// </summary>
		float mPlayableRadarHeight;
		float mVertCenterOfHUD;
		float mVertTopOfActualRadar;
		float mVertBottomOfActualRadar;
		float mVertStartOfSectorHealthText;
		float mLocationVertPos;
		float mLocationHorizPos;
		/// <summary>
		/// Game-to-radar vertical scale, mHUD_Height / mPlayableRadarHeight / 2: a 100-pixel HUD
		/// gives 100 / 1010 / 2, about 0.0495 radar pixels per unit.
		/// </summary>
		float mScreenToHUD_VertMapping_Div2;
		float mPowerHud1_XPos;
		float mPowerHud1_YPos;
		float mPowerHud2_XPos;
		int mRingHUD_Width;
		int mRingHUD_Height;
		int mScoreBorder_Width;
		public int mScoreBorder_Height; // Used by replay systme.
		int mWarningHUD_Width;
		int mWarningHUD_Height;
		float mMinDistanceBeforeTriggeringWarning_Calculated;
		float mBestScoreString_XPos;
		float mBestScoreString_YPos;
		float mBestScoreActual_YPos;
		int mTurboHelpGuardianMode_XPos;
		int mTurboHelpGuardianMode_YPos;
		SpriteFont mTurboHelpGuardianMode_Font;
		string mTurboHelpGuardianMode_String;
		float mScoreHud_XPos;
		float mScoreHud_YPos;
		SpriteFont mScore_Font;
		float mMultiplierHud_XPos;
		float mMultiplierHud_YPos;
		float mMultiplierHudInReplay_LowRes_YPos;
		float mMultiplierHudInReplay_HighRes_YPos;
		SpriteFont mMultiplier_Font;
		int mRadarHelpTexture_Width;
		int mRadarHelpTexture_Height;
		//
		int mRingHudYPositionOffsetForDraw;
		//
		Color mShipColor;
		//
		//
		//
		int mPreviousPointsAsValue = 0;
		int mHighestScoreAsValue = 0;
		//
		float mPixelPerDegree;
		float mCenterInDegrees;
		/// <summary>
		/// Degrees of ring visible on either side of the ship and across the whole strip;
		/// CalculateAndDrawHUDTexture wraps gaps larger than the half value to the other side.
		/// </summary>
		float mDegreesForHalfHUD;
		float mDegreesForFullHUD;
		//
		Texture2D[] mBoostGateHUD = new Texture2D[2];
		/// <summary>
		/// One texture slot per icon drawn in a frame; the draw routines index these with their
		/// running count.
		/// </summary>
		Texture2D[] mEnemyHUD = new Texture2D[MAX_ENEMY_HUD];
		Texture2D[] mAttackHUD = new Texture2D[4];
		Texture2D[] mDrillerHUD = new Texture2D[MAX_DRILLER_HUD];
		Texture2D[] mCarrierHUD = new Texture2D[MAX_CARRIER_HUD];
		//
		//
		// Setup to tell if we should render an enemy because he is close to ship. Then 
		// draw closest warning hud accordingly.
		float mClosestEnemyDistanceToShip = -1;
		/// <summary>
		/// mClosestEnemyDistanceToShip uses -1 to mean no enemy recorded; DrawText resets it before
		/// the enemy pass, and this flag records which side of the centre that enemy was on.
		/// </summary>
		bool mRenderWarningHUDtoTheRightOfTheShip = false;
		/// <summary>
		/// Screen x of the HUD centre, where the ship sits; the warning measures enemy distances
		/// from it.
		/// </summary>
		float SHIP_HUD_POS_FOR_DISTANCE_TO_ENEMY_CHECK;
		//
		//
		//
		public bool mRenderTargetObjectsAlreadyScaled;
		//
		// If full screen, and use suspends orbitron, then the texture vars are released through the
		// cleanup method - so when unsuspended - must load them.
		//
		public bool mLoadAssetsAfterSuspendedGameRequired;
		/// <summary>
		/// Second stage of the resume sequence: DrawText sets it after reloading and Update clears
		/// it after rescaling.
		/// </summary>
		public bool mScaleAssetsAfterSuspendedGameRequired;
		//
		//
        //
		public Texture2D mScoreBorder;
		//
		// Shared...
		Texture2D mRadarHelpTexture;
		Texture2D mWarningHUD;
		public Texture2D mPowerHUD_1;
		public Texture2D mPowerHUDFull_1;
		public Texture2D mPowerHUD_2;
		public Texture2D mPowerHUDFull_2;
		Texture2D mRingHUD_Countdown;
		Texture2D mRingHUD_Guardian;
		/// <summary>
		/// Points at either the countdown ring or the guardian ring; GameStart chooses it and
		/// LoadStatsHUDBasedOnResolution clears it, so it is null until GameStart runs.
		/// </summary>
		Texture2D mRingHUD_ToUse;
		Texture2D mGuardianStatsHUD;
		Texture2D mSurvialStatsHUD;
		Texture2D mLocationHUD;
		Texture2D mShipHUD;
		Texture2D mPowerShot1HUD;
		Texture2D mPowerShot2HUD;
        //
        //
        float mDrillerHUDTransparency;
		/// <summary>
		/// Current pulse alphas; they start at 0, and Update clamps each one into the 75 to 255
		/// range the first time it steps it.
		/// </summary>
		float mGameModeHelpTextureTransparency;
		float mWarningHUDTransparency;
		//
		//
		//
		bool mDisplayTurboHelpInGuardianMode;
		//
		//
		//
		long _garbageAmountAtLastFPSUpdate;

		/// <summary>
		/// Average heap growth per update in KB, refreshed by GarbageCollectionStatsUpdate for the
		/// debug overlay.
		/// </summary>
		float _garbageAverageCreatedPerUpdateInKB;

		/// <summary>
		/// Fallback divisor for when the particle manager reports no updates;
		/// GarbageCollectionStatsUpdate resets it to 0 on each call.
		/// </summary>
		int _updatesPerSecond;
		#endregion

		#region Initialization
		public OrbitronGame OrbitronGame
		{
			get { return orbitron_game; }
			set { orbitron_game = value; }
		}

		/// <summary>
		/// Must run before LoadContent: it stores the game reference that every other member reads,
		/// sets the resolution-dependent positions and resets the score and warning state.
		/// </summary>
		public void Initialize(OrbitronGame orbitron_game)
		{
			this.OrbitronGame = orbitron_game;

			//
			// HUD locator will be red with transparency
			//
			LOCATOR_COLOR.A = 128;

			SetVarsBasedOnResolution();
			Init();
		}

		/// <summary>
		/// Acts only in full screen. A call with state false marks the radar textures for reload,
		/// which DrawText and Update then carry out over the next frames; a call with state true
		/// changes nothing.
		/// </summary>
		public void Suspend(bool state)
		{
			if (!(OrbitronGame.mGraphics.IsFullScreen))
				return;
			if (state)
				return;

			mLoadAssetsAfterSuspendedGameRequired = true;
		}

		void SetVarsBasedOnResolution()
		{
            // Example: 720 rows give (int)(0 + 612.0) = 612.
            HUD_VERTICAL_START_POS = (int)(HEIGHT_OFFSET + (OrbitronGame.gScreenSize_Height * 0.85f));

			SHIP_HUD_POS_FOR_DISTANCE_TO_ENEMY_CHECK = OrbitronGame.gScreenSize_Width / 2.0f;
		}

		/// <summary>
		/// Resets the cached score, multiplier, best-score and sector strings to their starting
		/// values and picks the warning threshold for the current mode; GameStart calls it again
		/// for each new game.
		/// </summary>
		void Init()
		{
			mPreviousPointsAsValue = 0;
			mCurrentPointsAsString = "0";

			mPreviousMultiplierAsValue = 1;
			mCurrentMultiplierAsString = "1";

			mHighestScoreAsValue = 0;
			mHighestScore = "0";
			mHighestScoreGamerTag = "";

			mPreviousSectorAHealthAsValue = 100;
			mCurrentSectorAHealthAsString = "100";

			mPreviousSectorBHealthAsValue = 100;
			mCurrentSectorBHealthAsString = "100";

			mPreviousSectorCHealthAsValue = 100;
			mCurrentSectorCHealthAsString = "100";

			mPreviousSectorDHealthAsValue = 100;
			mCurrentSectorDHealthAsString = "100";

			mSignedInGamerTag = OrbitronGame.GetSignedInGamerTag();

			if (OrbitronGame.IsGuardianMode())
				mMinDistnaceBeforeTriggeringWarning = MIN_DISTANCE_BEFORE_TRIGGERING_WARNING__GUARDIAN;
			else
				mMinDistnaceBeforeTriggeringWarning = MIN_DISTANCE_BEFORE_TRIGGERING_WARNING;
		}

		/// <summary>
		/// Loads the radar pool first through LoadAllRenderTargetObjects, then the border, rings
		/// and stats panels, then textures loaded straight from content; the radar pool is scaled
		/// later, in GameStart.
		/// </summary>
		public void LoadContent()
		{
			LoadAllRenderTargetObjects();
			//
			//
			LoadScoreBorderBasedOnResolution();
			LoadRingHUDsBasedOnResolution();
			LoadStatsHUDBasedOnResolution();
			//
			//
			mRadarHelpTexture = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/DestroyHUD");
			mWarningHUD = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/WarningHUD");
			mPowerHUD_1 = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/PowerHUD");
			mPowerHUDFull_1 = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/PowerHUDFull");
			// Each bar has its own pair of fields, though both pairs load the same assets;
			// DrawText picks the full texture when a bar is at its maximum.
			mPowerHUD_2 = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/PowerHUD");
			mPowerHUDFull_2 = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/PowerHUDFull");
		}

		/// <summary>
		/// Reloads only the radar icon pool; DrawText calls it directly after a full-screen resume.
		/// </summary>
		public void LoadAllRenderTargetObjects()
		{
			LoadRadarElementsBasedOnResolution();
		}

		void LoadScoreBorderBasedOnResolution()
		{
			OrbitronGame.JustLoadObjectProperly(ref mScoreBorder, "Textures/HUD/ScoreHUD");
		}

		void LoadRingHUDsBasedOnResolution()
		{
			OrbitronGame.JustLoadObjectProperly(ref mRingHUD_Countdown, "Textures/HUD/RingHUD_Countdown");
			OrbitronGame.JustLoadObjectProperly(ref mRingHUD_Guardian, "Textures/HUD/RingHUD_Guardian");
		}

		void LoadStatsHUDBasedOnResolution()
		{
			// Cleared here so GameStart makes the ring choice again for the next game.
			mRingHUD_ToUse = null;
			OrbitronGame.JustLoadObjectProperly(ref mGuardianStatsHUD, "Textures/HUD/GuardianStatsHUD");
			OrbitronGame.JustLoadObjectProperly(ref mSurvialStatsHUD, "Textures/HUD/ExtraStatsHUD");
		}

		/// <summary>
		/// Fills every slot of each icon pool, so every icon drawn in a frame has its own texture.
		/// </summary>
		void LoadRadarElementsBasedOnResolution()
		{
			OrbitronGame.JustLoadObjectProperly(ref mPowerShot1HUD, "Textures/HUD/PowerShotHUD");
			OrbitronGame.JustLoadObjectProperly(ref mPowerShot2HUD, "Textures/HUD/PowerShotHUD");
			OrbitronGame.JustLoadObjectProperly(ref mShipHUD, "Textures/HUD/ShipHUD");

			int i;

			for (i = 0; i < 2; i++)
				OrbitronGame.JustLoadObjectProperly(ref mBoostGateHUD[i], "Textures/HUD/BoostGateHUD");
			for (i = 0; i < MAX_ENEMY_HUD; i++)
				OrbitronGame.JustLoadObjectProperly(ref mEnemyHUD[i], "Textures/HUD/EnemyHUD");
			for (i = 0; i < MAX_DRILLER_HUD; i++)
				OrbitronGame.JustLoadObjectProperly(ref mDrillerHUD[i], "Textures/HUD/DrillerHUD");
			for (i = 0; i < MAX_CARRIER_HUD; i++)
				OrbitronGame.JustLoadObjectProperly(ref mCarrierHUD[i], "Textures/HUD/CarrierHUD");

			OrbitronGame.JustLoadObjectProperly(ref mLocationHUD, "Textures/HUD/LocationHUD");

			for (i = 0; i < 4; i++)
				OrbitronGame.JustLoadObjectProperly(ref mAttackHUD[i], "Textures/HUD/SectorDeadHUD");
		}

		/// <summary>
		/// Reloads all resolution-dependent textures and recomputes the HUD's vertical start;
		/// clearing mRenderTargetObjectsAlreadyScaled lets the next ScaleAllRenderTargetObjects
		/// call scale the reloaded pool.
		/// </summary>
		public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
		{
			//
			LoadScoreBorderBasedOnResolution();
			LoadRingHUDsBasedOnResolution();
			LoadStatsHUDBasedOnResolution();
			LoadAllRenderTargetObjects();

			mRenderTargetObjectsAlreadyScaled = false;

			SetVarsBasedOnResolution();
		}

		/// <summary>
		/// Scales the radar pool once per load; the flag stops a second call from scaling the same
		/// textures again.
		/// </summary>
		public void ScaleAllRenderTargetObjects()
		{
			if (mRenderTargetObjectsAlreadyScaled)
				return;

			OrbitronGame.JustScaleLoadedObjectProperly(ref mPowerShot1HUD);
			OrbitronGame.JustScaleLoadedObjectProperly(ref mPowerShot2HUD);
			OrbitronGame.JustScaleLoadedObjectProperly(ref mShipHUD);

			int i;

			for (i = 0; i < 2; i++)
				OrbitronGame.JustScaleLoadedObjectProperly(ref mBoostGateHUD[i]);
			for (i = 0; i < MAX_ENEMY_HUD; i++)
				OrbitronGame.JustScaleLoadedObjectProperly(ref mEnemyHUD[i]);
			for (i = 0; i < MAX_DRILLER_HUD; i++)
				OrbitronGame.JustScaleLoadedObjectProperly(ref mDrillerHUD[i]);
			for (i = 0; i < MAX_CARRIER_HUD; i++)
				OrbitronGame.JustScaleLoadedObjectProperly(ref mCarrierHUD[i]);

			OrbitronGame.JustScaleLoadedObjectProperly(ref mLocationHUD);

			for (i = 0; i < 4; i++)
				OrbitronGame.JustScaleLoadedObjectProperly(ref mAttackHUD[i]);

			mRenderTargetObjectsAlreadyScaled = true;
		}

        /// <summary>
        /// Disposes every loaded texture and sets its field to null; the null checks let it run
        /// even when some textures were never loaded.
        /// </summary>
        public void UnloadContent()
		{
            int i = 0;

            if (mScoreBorder != null)
            {
                mScoreBorder.Dispose();
                mScoreBorder = null;
            }

			if (mRadarHelpTexture != null)
			{
				mRadarHelpTexture.Dispose();
				mRadarHelpTexture = null;
			}

			if (mWarningHUD != null)
			{
				mWarningHUD.Dispose();
				mWarningHUD = null;
			}

			if (mRingHUD_Countdown != null)
			{
				mRingHUD_Countdown.Dispose();
				mRingHUD_Countdown = null;
			}
			if (mRingHUD_Guardian != null)
			{
				mRingHUD_Guardian.Dispose();
				mRingHUD_Guardian = null;
			}

			if (mRingHUD_ToUse != null)
			{
				mRingHUD_ToUse.Dispose();
				mRingHUD_ToUse = null;
			}

			if (mGuardianStatsHUD != null)
			{
				mGuardianStatsHUD.Dispose();
				mGuardianStatsHUD = null;
			}

			if (mSurvialStatsHUD != null)
			{
				mSurvialStatsHUD.Dispose();
				mSurvialStatsHUD = null;
			}

			if (mLocationHUD != null)
			{
				mLocationHUD.Dispose();
				mLocationHUD = null;
			}

			if (mShipHUD != null)
			{
				mShipHUD.Dispose();
				mShipHUD = null;
			}

			if (mPowerShot1HUD != null)
			{
				mPowerShot1HUD.Dispose();
				mPowerShot1HUD = null;
			}
			if (mPowerShot2HUD != null)
			{
				mPowerShot2HUD.Dispose();
				mPowerShot2HUD = null;
			}

			for (i = 0; i < 2; i++)
			{
				if (mBoostGateHUD[i] != null)
				{
					mBoostGateHUD[i].Dispose();
					mBoostGateHUD[i] = null;
				}
			}

			for (i = 0; i < 4; i++)
			{
				if (mAttackHUD[i] != null)
				{
					mAttackHUD[i].Dispose();
					mAttackHUD[i] = null;
				}
			}
			// The four pool arrays themselves are released as well as their entries.
			mAttackHUD = null;

			for (i = 0; i < MAX_ENEMY_HUD; i++)
			{
				if (mEnemyHUD[i] != null)
				{
					mEnemyHUD[i].Dispose();
					mEnemyHUD[i] = null;
				}
			}
			mEnemyHUD = null;

			for (i = 0; i < MAX_DRILLER_HUD; i++)
			{
				if (mDrillerHUD[i] != null)
				{
					mDrillerHUD[i].Dispose();
					mDrillerHUD[i] = null;
				}
			}
			mDrillerHUD = null;

			for (i = 0; i < MAX_CARRIER_HUD; i++)
			{
				if (mCarrierHUD[i] != null)
				{
					mCarrierHUD[i].Dispose();
					mCarrierHUD[i] = null;
				}
			}
			mCarrierHUD = null;

			if (mPowerHUD_1 != null)
			{
				mPowerHUD_1.Dispose();
				mPowerHUD_1 = null;
			}

			if (mPowerHUDFull_1 != null)
			{
				mPowerHUDFull_1.Dispose();
				mPowerHUDFull_1 = null;
			}

			if (mPowerHUD_2 != null)
			{
				mPowerHUD_2.Dispose();
				mPowerHUD_2 = null;
			}

			if (mPowerHUDFull_2 != null)
			{
				mPowerHUDFull_2.Dispose();
				mPowerHUDFull_2 = null;
			}
		}
		#endregion
		#region UpdateAndDraw

		/// <summary>
		/// Prepares the HUD for a new game: it scales the pool, picks the ring texture for the mode
		/// and derives every radar and text position from that ring's height. Init runs after the
		/// layout, so the score strings and warning threshold restart for each game.
		/// </summary>
		public void GameStart(GameTime game_time)
		{
			ScaleAllRenderTargetObjects();

			// Countdown and survival share the countdown ring; every other mode gets the guardian
			// ring, and the HUD height comes from whichever ring is chosen.
			if ((OrbitronGame.IsCountdownGameMode()) || (OrbitronGame.IsSurvivalMode()))
			{
				mRingHUD_ToUse = mRingHUD_Countdown;
				if (OrbitronGame.ShouldUseHiDefAssets())
					mHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mRingHUD_Countdown.Height);
				else
					mHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForLowResTextures(mRingHUD_Countdown.Height);
			}
			else
			{
				mRingHUD_ToUse = mRingHUD_Guardian;
				if (OrbitronGame.ShouldUseHiDefAssets())
					mHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mRingHUD_Guardian.Height);
				else
					mHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForLowResTextures(mRingHUD_Guardian.Height);
			}

			CacheHUDVariables();

			mShipColor = SHIP_COLOR_RED;
			if (!OrbitronGame.IsChosenShipRed())
				mShipColor = SHIP_COLOR_BLUE;

			//
			// Calculate Pixels-to-Degrees translation factor
			//
			mPixelPerDegree = OrbitronGame.gScreenSize_Width / 360.0f;
			//
			//
			mCenterInDegrees = 180.0f;
			//
			// Playable Height of HUD is 1010px
			//
			mPlayableRadarHeight = 1010;
			//
			//
			//
			mWidthOfHUD_Div2 = OrbitronGame.gScreenSize_Width / 2.0f;

			// At 1280 wide there are 3.556 pixels per degree, so mDegreesForHalfHUD = 640 / 3.556
			// = 180 and the full HUD spans 360; the result is the same at any width.
			mDegreesForHalfHUD = mWidthOfHUD_Div2 / mPixelPerDegree;
			mDegreesForFullHUD = mDegreesForHalfHUD * 2;

			// The guardian ring puts the radar band lower in the texture. Example, non-guardian,
			// with a start of 612 and a height of 100: top 633, centre 660, bottom 687.
			if (OrbitronGame.IsGuardianMode())
			{
				mVertTopOfActualRadar = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.36f));
				mVertCenterOfHUD = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.63f));
				mVertBottomOfActualRadar = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.90f));
			}
			else
			{
				mVertTopOfActualRadar = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.21f));
				mVertCenterOfHUD = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.48f));
				mVertBottomOfActualRadar = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.75f));
			}

			// Sector health text sits 12% of the way down the ring texture, above the radar band.
			mVertStartOfSectorHealthText = (int)((HUD_VERTICAL_START_POS) + (mHUD_Height * 0.12f));

			mLocationVertPos = mVertCenterOfHUD;
			// 180 degrees times pixels per degree is the screen's horizontal centre: 640 at 1280
			// wide.
			mLocationHorizPos = (int)(mCenterInDegrees * mPixelPerDegree);
			//
			mScreenToHUD_VertMapping_Div2 = mHUD_Height / mPlayableRadarHeight / 2.0f;
			//
			//
			//
			Init();
			//
			//
			//
			int users_best_score = 0;
			// List index 0 is countdown and 1 is guardian; any other index reads the survival
			// score.
			int list_index = OrbitronGame.GetListIndexBasedOnGameMode();
			if (list_index == 0)
				users_best_score = OrbitronGame.mUsersLocalScore_COUNTDOWN;
			else if (list_index == 1)
				users_best_score = OrbitronGame.mUsersLocalScore_GUARDIAN;
			else
				users_best_score = OrbitronGame.mUsersLocalScore_SURVIVAL;

			mUsersBestScoreAsString = users_best_score.ToString();
			// Fills the best-score text, its value and its gamer tag from the entry above the
			// user's own best.
			OrbitronGame.GetNextHighestScoreAndGamertagFromUser(users_best_score, ref mHighestScore, ref mHighestScoreAsValue, ref mHighestScoreGamerTag);
		}

		/// <summary>
		/// Converts reference positions and texture sizes into screen values once per game, so the
		/// draw calls only read fields. It reads mScoreBorder, mRingHUD_ToUse, mWarningHUD and
		/// mRadarHelpTexture, so those must be loaded and the ring chosen first.
		/// </summary>
		void CacheHUDVariables()
		{
			//
			//
			mScoreBorder_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mScoreBorder.Height);
			mScoreBorder_Width = mScoreBorder.Width;
			// Only widths strictly between 1280 and 1920 rescale the border width; at 1280 or
			// below, and at 1920 or above, the texture's own width is used.
			if ((OrbitronGame.gScreenSize_Width > 1280) && (OrbitronGame.gScreenSize_Width < 1920))
				mScoreBorder_Width = OrbitronGame.ScaleWidthToFitWithinResolution_ForFullScreenTextures(mScoreBorder_Width);
			//
			//
			if (OrbitronGame.gScreenSize_Width == 1920)
				mRingHUD_Width = mRingHUD_ToUse.Width;
			else
				mRingHUD_Width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mRingHUD_ToUse.Width);

			mRingHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mRingHUD_ToUse.Height);
			//
			//
			mPowerHud1_XPos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(800.0f);
			mPowerHud1_YPos = (int)((0) + (mScoreBorder_Height * 0.355));
			mPowerHud2_XPos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(853.0f);
			//
			//
			mWarningHUD_Width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mWarningHUD.Width);
			mWarningHUD_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mWarningHUD.Height);
			//
			//
			mMinDistanceBeforeTriggeringWarning_Calculated = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(mMinDistnaceBeforeTriggeringWarning);
			//
			mScoreHud_XPos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(65.0f);
			mScoreHud_YPos = (int)((0) + (mScoreBorder_Height * 0.30f));

			mBestScoreString_XPos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(1210.0f);
			mBestScoreString_YPos = (int)((0) + (mScoreBorder_Height * 0.49f));
			mBestScoreActual_YPos = (int)((0) + (mScoreBorder_Height * 0.30f));

			// Starts 75 pixels left of centre, moves 10 more for keyboard text and 50 more for
			// high-definition assets, which also use the larger font below.
			mTurboHelpGuardianMode_XPos = OrbitronGame.SCREEN_WIDTH_CENTER - 75;
			if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
				mTurboHelpGuardianMode_XPos -= 10;
			if (OrbitronGame.ShouldUseHiDefAssets())
				mTurboHelpGuardianMode_XPos -= 50;

			mTurboHelpGuardianMode_YPos = (int)OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(120.0f);

			mTurboHelpGuardianMode_Font = OrbitronGame.mcFont_12;
			if (OrbitronGame.ShouldUseHiDefAssets())
				mTurboHelpGuardianMode_Font = OrbitronGame.mcFont_20;

			mTurboHelpGuardianMode_String = "HOLD RT FOR\nTURBO BOOST";
			if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
				mTurboHelpGuardianMode_String = "HOLD SHIFT FOR\nTURBO BOOST";

			//
			//
			mScore_Font = OrbitronGame.mcFont_14;
			if (OrbitronGame.ShouldUseHiDefAssets_ForText())
			{
				mScore_Font = OrbitronGame.mcFont_20;
			}
			//
			//
			mMultiplierHud_XPos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(257.0f);
			mMultiplierHud_YPos = (int)((0) + (mScoreBorder_Height * 0.55f));
			//
			mMultiplierHudInReplay_LowRes_YPos = (int)((0) + (OrbitronGame.GetReplayborderHeight() * 0.55f));
			mMultiplierHudInReplay_HighRes_YPos = (int)((0) + (OrbitronGame.GetReplayborderHeight() * 0.55f));
			//
			mMultiplier_Font = OrbitronGame.mcFont_14;
			if (OrbitronGame.ShouldUseHiDefAssets_ForText())
			{
				mMultiplier_Font = OrbitronGame.mcFont_20;
			}
			//
			//
			mRadarHelpTexture_Width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mRadarHelpTexture.Width);
			mRadarHelpTexture_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mRadarHelpTexture.Height);
		}

		public void HandleGameOver_SettingUpForReplay(GameTime game_time)
		{
		}

		public void GameEnd()
		{
		}

		/// <summary>
		/// Advances the pulsing alphas once per frame: the help texture's in countdown, the driller
		/// sector alpha and the turbo-help check in guardian, and the warning alpha in every mode.
		/// It also finishes the resume sequence that DrawText starts.
		/// </summary>
		public void Update(GameTime game_time, SceneObject ringworld)
		{
			//
			// If we were tabbed out of the game, and just unsuspended it, this is necessary - need to check every update frame
			//
			if (mScaleAssetsAfterSuspendedGameRequired)
			{
				// Clearing the flag forces a rescale of the textures that DrawText just reloaded.
				mRenderTargetObjectsAlreadyScaled = false;
				ScaleAllRenderTargetObjects();

				mScaleAssetsAfterSuspendedGameRequired = false;
			}
			//
			//
			//
			if (OrbitronGame.IsCountdownGameMode())
			{
				// Ping-pong: if a step takes the alpha past 255 or below 75, the alpha is clamped
				// to that bound and the rate negated, so the next step moves the other way.
				float transparency_delta = OrbitronGame.GetFrameBasedTimer(game_time, mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED);
				mGameModeHelpTextureTransparency += transparency_delta;
				if (mGameModeHelpTextureTransparency > MAX_TRANSPARENCY)
				{
					mGameModeHelpTextureTransparency = MAX_TRANSPARENCY;
					mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED = -mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED;
				}
				else if (mGameModeHelpTextureTransparency < MIN_TRANSPARENCY)
				{
					mGameModeHelpTextureTransparency = MIN_TRANSPARENCY;
					mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED = -mGAME_MODE_HELP_TEXTURE_TRANSPARENCY_SPEED;
				}
			}
			else if (OrbitronGame.IsGuardianMode())
			{
				float transparency_delta = OrbitronGame.GetFrameBasedTimer(game_time, mDRILLER_HUD_TRANSPARENCY_SPEED);
				mDrillerHUDTransparency += transparency_delta;
				if (mDrillerHUDTransparency > MAX_TRANSPARENCY)
				{
					mDrillerHUDTransparency = MAX_TRANSPARENCY;
					mDRILLER_HUD_TRANSPARENCY_SPEED = -mDRILLER_HUD_TRANSPARENCY_SPEED;
				}
				else if (mDrillerHUDTransparency < MIN_TRANSPARENCY)
				{
					mDrillerHUDTransparency = MIN_TRANSPARENCY;
					mDRILLER_HUD_TRANSPARENCY_SPEED = -mDRILLER_HUD_TRANSPARENCY_SPEED;
				}

				CheckForDisplayingTurboHelpInGuardianMode();
			}

			float transparency_delta2 = OrbitronGame.GetFrameBasedTimer(game_time, mWARNING_HUD_TRANSPARENCY_SPEED);
			mWarningHUDTransparency += transparency_delta2;
			if (mWarningHUDTransparency > MAX_TRANSPARENCY)
			{
				mWarningHUDTransparency = MAX_TRANSPARENCY;
				mWARNING_HUD_TRANSPARENCY_SPEED = -mWARNING_HUD_TRANSPARENCY_SPEED;
			}
			else if (mWarningHUDTransparency < MIN_TRANSPARENCY)
			{
				mWarningHUDTransparency = MIN_TRANSPARENCY;
				mWARNING_HUD_TRANSPARENCY_SPEED = -mWARNING_HUD_TRANSPARENCY_SPEED;
			}
		}

		/// <summary>
		/// Turbo help shows only while exactly one driller has been killed and the player has not
		/// yet used turbo; a second kill hides it again.
		/// </summary>
		void CheckForDisplayingTurboHelpInGuardianMode()
		{
			if ((OrbitronGame.GetNumberOfDrillsKilled() == 1) && (!OrbitronGame.HasPlayerUsedTurboThisGame()))
			{
				mDisplayTurboHelpInGuardianMode = true;
			}
			else
			{
				mDisplayTurboHelpInGuardianMode = false;
			}
		}

		/// <summary>
		/// Draws the HUD for one frame. When the game is over, or a countdown game is playing back
		/// instead of recording, it draws only the stats panel and debug text and returns.
		/// Otherwise it draws the bars and border, the overlays, the text and then the radar from
		/// back to front, with the ship last.
		/// </summary>
		public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
		{
			if (!OrbitronGame.IsShowInGameHUD())
				return;
			//
			// If we were tabbed out of the game, and just unsuspended it, this is necessary - need to check every DRAW frame!
			//
			if (mLoadAssetsAfterSuspendedGameRequired)
			{
				// First stage of the resume sequence: the textures are reloaded here and the next
				// Update rescales them.
				LoadAllRenderTargetObjects();

				mLoadAssetsAfterSuspendedGameRequired = false;
				mScaleAssetsAfterSuspendedGameRequired = true;
			}
			//
			//
			//
			if ((OrbitronGame.IsGameOver()) || (((OrbitronGame.IsCountdownGameMode()) && (!OrbitronGame.IsReplaySystemRecording()))))
            {
				//
				//
				if ((OrbitronGame.IsGuardianMode()) && (OrbitronGame.mGuardianModeRingExploded))
				{
					//
					// Guardian recording entails pure play time - no time, or menu elements in it
					//
					ShowGameOverStats_GuardianMode(sprite_batch);
				}
				else if ((OrbitronGame.IsCountdownGameMode()) && (!OrbitronGame.IsReplaySystemRecording()))
				{
					//
					// Countdown mode is a pure replay recording, so we only care about... (Handling this in the rest of code path below)
					//
					ShowGameOverStats_CountdownMode(sprite_batch);
				}
				//
				//
				//
				if ((OrbitronGame.IsSurvivalMode()) && (OrbitronGame.mGameModeManager.mGameOverStates == GameModeManager.eGameOverStates.GAMEOVER_SHOW_STATS))
				{
					//
					// Survival mode is a pure replay recording, so we only care about...
					//
					ShowGameOverStats_SurvivalMode(sprite_batch);
				}
				//
				// shared debug stuff...
				//
				if (OrbitronGame.IsShowDebugInfo())
				{
					sprite_batch.DrawString(OrbitronGame.mcFont_14, "Active Audio Cues: " + OrbitronGame.mcAudioManager.GetNumActiveAudioCues().ToString() + "(" + OrbitronGame.mcAudioManager.GetHighWaterMarkForAudioCues() + ")", new Vector2(430.0f, 212.0f), Color.Yellow);
				}
				//
				//
				//
				return;
			}
			//
			//
			// Draw Power HUDs...
			//
			int index = 0;
			// Bar 0 shows its fraction of the maximum as a cropped source width: a 100-pixel
			// texture with 3 of 4 cells banked draws 75 pixels.
			int power_bar = OrbitronGame.GetPowerCellsBanked(index);
			int power_max = OrbitronGame.GetMaxPowerAttainable(index);
			//
			Texture2D texture = mPowerHUD_1;
			if (power_bar == power_max)
				texture = mPowerHUDFull_1;
			float width = (float)texture.Width;
			float height = (float)texture.Height;
			float pos_x = mPowerHud1_XPos;
			float pos_y = mPowerHud1_YPos;

			width *= (float)power_bar / (float)power_max;
			// Above 1280 wide the bar is drawn 1.5 times taller and its width is mapped through
			// the low-res scaling.
			if (OrbitronGame.gScreenSize_Width > 1280)
			{
				height = (float)(height * 1.50f);
				width = OrbitronGame.CalculateWidthBasedOnResolution_ForLowResTextures((int)width);
			}

			Rectangle source_rect = new Rectangle(0, 0, (int)width, (int)height);
			sprite_batch.Draw(texture, new Vector2(pos_x, pos_y), source_rect, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

			index = 1;
			power_bar = OrbitronGame.GetPowerCellsBanked(index);
			power_max = OrbitronGame.GetMaxPowerAttainable(index);
			//
			texture = mPowerHUD_2;
			if (power_bar == power_max)
				texture = mPowerHUDFull_2;
			// The second bar reuses source_rect, so it keeps the first bar's height and only its
			// width changes.
			width = (float)texture.Width;
			width *= (float)power_bar / (float)power_max;
			if (OrbitronGame.gScreenSize_Width > 1280)
			{
				width = OrbitronGame.CalculateWidthBasedOnResolution_ForLowResTextures((int)width);
			}
			source_rect.Width = (int)width;
			pos_x = mPowerHud2_XPos;
			sprite_batch.Draw(texture, new Vector2(pos_x, pos_y), source_rect, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
			//
			// Draw Hud Border
			//
			sprite_batch.Draw(mScoreBorder, new Rectangle(0, 0, mScoreBorder_Width, mScoreBorder_Height), null, Color.White);

			//##############HELP TEXT FOR COUNTDOWN#############
            if ((OrbitronGame.IsCountdownGameMode()) && (OrbitronGame.GetWave() == 1) &&
                (!OrbitronGame.IsDebugMenu_FreeCam()) && (!OrbitronGame.IsReplaySystemPaused()) &&
                (!OrbitronGame.IsGameOver()))
			{
				// Centred horizontally, 40 pixels above the HUD strip, with the pulsing help
				// alpha.
				pos_x = OrbitronGame.SCREEN_WIDTH_CENTER - (mRadarHelpTexture_Width / 2);
				pos_y = HUD_VERTICAL_START_POS - 40.0f;

				Color color = Color.White;
				color.A = (byte)mGameModeHelpTextureTransparency;

				sprite_batch.Draw(mRadarHelpTexture, new Rectangle((int)pos_x, (int)pos_y, mRadarHelpTexture_Width, mRadarHelpTexture_Height), null, color);
			}

			//
			//
			//
			DrawWarningHUD(sprite_batch);

			DrawTurboHelpInGuardianMode(sprite_batch);
			//
			// Draw Text stuff ontop of Hud Border
			//
			DrawScore(sprite_batch);
			DrawMultiplier(sprite_batch);
			DisplayHighestScoreInfo(sprite_batch);

			//
			// Now lets draw the HUD textures
			//
			//
			// Draw the Planet Ring HUD
			//
			float horiz_offset = OrbitronGame.GetSpaceshipHorizontalPosOffset();
			// The ship's ring offset is wrapped, then converted from radians to degrees; every
			// radar icon is placed relative to this angle.
			horiz_offset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(horiz_offset);
			float ship_pos_degrees_orig = (horiz_offset * (180.0f / (float)Math.PI));

			DrawRingHUD(sprite_batch, ship_pos_degrees_orig);
			//
			// Boostgates
			//
			DrawBoostGateHUD(sprite_batch, ship_pos_degrees_orig);

			//
			// Draw enemies
			//
			mClosestEnemyDistanceToShip = -1;
			// The reset above starts a fresh search. DrawWarningHUD reads the result on the next
			// frame, because it already ran earlier in this one.
			DrawAllEnemiesHUD(sprite_batch, ship_pos_degrees_orig);
			//
			// Draw Powershots
			//
			DrawPowerShotHUD(sprite_batch, ship_pos_degrees_orig, horiz_offset);
			//
			//
			// Location HUD (called 'Locator' in manual)
			//
			DrawLocatorHUD(sprite_batch);

			//
			// Draw Player Position on HUD LAST so it is drawn ontop of the enemy Hud elements
			//
			DrawShipHUD(sprite_batch, ship_pos_degrees_orig, horiz_offset);
			//
			// Debug stuff
			//
			if (OrbitronGame.IsShowDebugInfo())
			{
				if (OrbitronGame.mcParticleSystemManager != null)
					sprite_batch.DrawString(OrbitronGame.mcFont_14, "EFFECTS: " + OrbitronGame.mcParticleSystemManager.TotalNumberOfParticlesAllocatedInMemory.ToString(), new Vector2(430.0f, 135.0f), Color.Yellow);

				// Refreshes the averaged garbage figure printed below.
				GarbageCollectionStatsUpdate();

				sprite_batch.DrawString(OrbitronGame.mcFont_14, "GC KB Allocated: " + ((float)(System.GC.GetTotalMemory(false) / 1024f)).ToString("0.0"), new Vector2(430.0f, 152.0f), Color.Yellow);
				sprite_batch.DrawString(OrbitronGame.mcFont_14, "Avg Garbage Per Update (KB): " + _garbageAverageCreatedPerUpdateInKB.ToString("0.000"), new Vector2(430.0f, 172.0f), Color.Yellow);

				sprite_batch.DrawString(OrbitronGame.mcFont_14, "Active Audio Cues: " + OrbitronGame.mcAudioManager.GetNumActiveAudioCues().ToString() + "(" + OrbitronGame.mcAudioManager.GetHighWaterMarkForAudioCues() + ")", new Vector2(430.0f, 212.0f), Color.Yellow);

                index = 0;
                sprite_batch.DrawString(OrbitronGame.mcFont_14, OrbitronGame.GetPowerCellsBanked(index).ToString(), new Vector2(805.0f, 47.0f), Color.White);         
                index = 1;
                sprite_batch.DrawString(OrbitronGame.mcFont_14, OrbitronGame.GetPowerCellsBanked(index).ToString(), new Vector2(860.0f, 47.0f), Color.White);               
			}

			//
			// If using missile debug texture, draw it now.
			//
			OrbitronGame.SetDebugTextureLine(new Vector2(0.0f, mVertCenterOfHUD), Color.Red);
		}

		/// <summary>
		/// Measures an icon's horizontal distance from the screen centre and keeps the smallest one
		/// seen since DrawText's reset, along with its side. Example at 1280 wide: an icon at x 500
		/// is 140 from 640 on the left; a later icon at x 700 is 60 away on the right and replaces
		/// it.
		/// </summary>
		void UpdateIfEnemyIsClosestDistanceToShip(float horiz_offset_to_render_teture)
		{
			//
			// No warning checks in survival mode...
			if (OrbitronGame.IsSurvivalMode())
				return;

			bool render_hud_to_right = false;
			//
			if (horiz_offset_to_render_teture < SHIP_HUD_POS_FOR_DISTANCE_TO_ENEMY_CHECK)
			{
				horiz_offset_to_render_teture = SHIP_HUD_POS_FOR_DISTANCE_TO_ENEMY_CHECK - horiz_offset_to_render_teture;
				render_hud_to_right = false;
			}
			else
			{
				horiz_offset_to_render_teture = horiz_offset_to_render_teture - SHIP_HUD_POS_FOR_DISTANCE_TO_ENEMY_CHECK;
				render_hud_to_right = true;
			}

			if ((mClosestEnemyDistanceToShip == -1) ||
				((horiz_offset_to_render_teture < mClosestEnemyDistanceToShip)))
			{
				mClosestEnemyDistanceToShip = horiz_offset_to_render_teture;
				//
				mRenderWarningHUDtoTheRightOfTheShip = render_hud_to_right;
			}
		}

		/// <summary>
		/// Draws the warning arrow at the left or right screen edge, flipped on the right. It
		/// appears when a nearest enemy was recorded, the ship is not in a boost gate, and that
		/// enemy is at least mMinDistanceBeforeTriggeringWarning_Calculated pixels from the centre.
		/// </summary>
		void DrawWarningHUD(SpriteBatch sprite_batch)
		{
			//
			// If mClosestEnemyDistanceToShip is -1, no enemies in range - so return
			//
			if ((mClosestEnemyDistanceToShip == -1) || (OrbitronGame.IsShipBeingBoostgated()))
				return;

			//
			//
			if (mClosestEnemyDistanceToShip < mMinDistanceBeforeTriggeringWarning_Calculated)
				return;

			//
			// Warning - Draw it on Left/Right to side of HUD
			//
			float pos_x = 65;
			float pos_y = (OrbitronGame.SCREEN_HEIGHT_CENTER) - 66;
			SpriteEffects sprite_effects = SpriteEffects.None;
			//
			if (mRenderWarningHUDtoTheRightOfTheShip)
			{
				// 192 pixels plus a 20-pixel margin in from the right edge.
				pos_x = (OrbitronGame.gScreenSize_Width - 192) - 20;
				sprite_effects = SpriteEffects.FlipHorizontally;
			}

			float warning_hud_multiplier = 1.0f;

			if ((warning_hud_multiplier > 1.0f) && (mRenderWarningHUDtoTheRightOfTheShip))
			{
				pos_x -= 64;
			}
			//
			//
			//
			BlendState old_state = OrbitronGame.mGraphics.GraphicsDevice.BlendState;
			// The previous device blend state is saved above and put back at the end of the
			// method.
			OrbitronGame.mGraphics.GraphicsDevice.BlendState = BlendState.Additive;

			Color color = Color.White;
			color.A = (byte)mWarningHUDTransparency;
			sprite_batch.Draw(mWarningHUD, new Rectangle((int)pos_x, (int)pos_y, mWarningHUD_Width, mWarningHUD_Height), null, color, 0, new Vector2(0, 0), sprite_effects, 0);

			// The text goes 130 pixels below the arrow and 25 pixels further in on the right side;
			// with no message the string stays empty and nothing is drawn.
			string display_string = "";
			if (OrbitronGame.IsGuardianMode())
			{
				pos_x = pos_x + 0;
				pos_y = pos_y + 130;

				if (mRenderWarningHUDtoTheRightOfTheShip)
					pos_x -= 25;

				display_string = "SECTOR\nUNDER ATTACK";
			}
			else if ((OrbitronGame.IsCountdownGameMode()) && (OrbitronGame.GetWave() == 1) && (OrbitronGame.GetCurrentPowerAvailable() > 0))
			{
				if (mRenderWarningHUDtoTheRightOfTheShip)
					pos_x -= 25;

				pos_y += 130;
				if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
					display_string = "HOLD SHIFT FOR\nTURBO BOOST";
				else
					display_string = "HOLD RT FOR\nTURBO BOOST";
			}

			if (display_string != "")
			{
				Vector2 pos = new Vector2(pos_x, pos_y);
				sprite_batch.DrawString(OrbitronGame.mcFont_12, display_string, pos, color);
			}

			OrbitronGame.mGraphics.GraphicsDevice.BlendState = old_state;
		}

		/// <summary>
		/// Uses the warning pulse alpha, with the position, font and text that CacheHUDVariables
		/// chose for the input type and asset size.
		/// </summary>
		void DrawTurboHelpInGuardianMode(SpriteBatch sprite_batch)
		{
			if ((OrbitronGame.IsGuardianMode()) && (mDisplayTurboHelpInGuardianMode))
			{
				Color color = Color.White;
				color.A = (byte)mWarningHUDTransparency;
				Vector2 pos = new Vector2((float)mTurboHelpGuardianMode_XPos, (float)mTurboHelpGuardianMode_YPos);
				sprite_batch.DrawString(mTurboHelpGuardianMode_Font, mTurboHelpGuardianMode_String, pos, color);
			}
		}

		/// <summary>
		/// While recording, the score comes from the live game; otherwise it comes from the replay.
		/// When the score passes the cached best, the next score above is queried again, so the
		/// best-score text climbs as the player passes each entry.
		/// </summary>
		void DrawScore(SpriteBatch sprite_batch)
		{
			int score;
			if (OrbitronGame.IsReplaySystemRecording())
				score = OrbitronGame.GetPoints();
			else
				score = OrbitronGame.mReplaySystem.GetPoints();

			if (mPreviousPointsAsValue != score)
			{
				mPreviousPointsAsValue = score;
				mCurrentPointsAsString = score.ToString();

				if (score > mHighestScoreAsValue)
				{
					OrbitronGame.GetNextHighestScoreAndGamertagFromUser(score, ref mHighestScore, ref mHighestScoreAsValue, ref mHighestScoreGamerTag);
				}
			}
			sprite_batch.DrawString(mScore_Font, mCurrentPointsAsString, new Vector2(mScoreHud_XPos, mScoreHud_YPos), Color.White);
		}

		/// <summary>
		/// Uses the same source as DrawScore; at game over the y follows the replay border, picked
		/// by whether the screen is taller than 720.
		/// </summary>
		void DrawMultiplier(SpriteBatch sprite_batch)
		{
			int mult;
			if (OrbitronGame.IsReplaySystemRecording())
				mult = OrbitronGame.GetMultiplier();
			else
				mult = OrbitronGame.mReplaySystem.GetMultiplier();

			if (mPreviousMultiplierAsValue != mult)
			{
				mPreviousMultiplierAsValue = mult;
				mCurrentMultiplierAsString = mult.ToString();
			}

			float pos_y = mMultiplierHud_YPos;
			if (OrbitronGame.IsGameOver())
			{
				if (OrbitronGame.gScreenSize_Height > 720)
					pos_y = mMultiplierHudInReplay_HighRes_YPos;
				else
					pos_y = mMultiplierHudInReplay_LowRes_YPos;
			}

			sprite_batch.DrawString(mMultiplier_Font, mCurrentMultiplierAsString, new Vector2(mMultiplierHud_XPos, pos_y), Color.White);
		}

		/// <summary>
		/// Scrolls the ring strip opposite to the ship and draws a second copy one screen width
		/// away, so the strip wraps around the edge. Example at 1280 wide with the ship at 90
		/// degrees: (90 - 180 - 360) × 3.556 = -1600, which wraps to -320 and is negated to 320;
		/// the copy then goes at 320 - 1280 = -960.
		/// </summary>
		void DrawRingHUD(SpriteBatch sprite_batch, float ship_pos_degrees)
		{
			//
			// Figure out horiz screen pos of Ring HUD
			//
			float horiz_pos_of_ring_hud = (ship_pos_degrees - mCenterInDegrees);
			// 360 degrees is one full screen width, so the wrap below undoes this shift whenever
			// the result falls under -width.
			horiz_pos_of_ring_hud -= 360;

			horiz_pos_of_ring_hud *= mPixelPerDegree;

			if (horiz_pos_of_ring_hud < -OrbitronGame.gScreenSize_Width)
			{
				horiz_pos_of_ring_hud += OrbitronGame.gScreenSize_Width;
			}
			else if (horiz_pos_of_ring_hud > OrbitronGame.gScreenSize_Width)
			{
				horiz_pos_of_ring_hud -= OrbitronGame.gScreenSize_Width;
			}
			//
			//

			int hud_ring_vert_pos = HUD_VERTICAL_START_POS;
			// Only the guardian ring gets the extra vertical offset.
			if (mRingHUD_ToUse == mRingHUD_Guardian)
				hud_ring_vert_pos += mRingHudYPositionOffsetForDraw;

			horiz_pos_of_ring_hud = -horiz_pos_of_ring_hud;
			DrawRingHUD_Helper(sprite_batch, horiz_pos_of_ring_hud, hud_ring_vert_pos);

			//
			// Split ring hack....
			//
			if (horiz_pos_of_ring_hud > 0)
			{
				horiz_pos_of_ring_hud = horiz_pos_of_ring_hud - OrbitronGame.gScreenSize_Width;
				DrawRingHUD_Helper(sprite_batch, horiz_pos_of_ring_hud, hud_ring_vert_pos);
			}
			else if (horiz_pos_of_ring_hud < 0)
			{
				horiz_pos_of_ring_hud += OrbitronGame.gScreenSize_Width;
				DrawRingHUD_Helper(sprite_batch, horiz_pos_of_ring_hud, hud_ring_vert_pos);
			}
			else
			{
				// no ring hack needed, we're at exactly 0...
			}
		}

		/// <summary>
		/// Low-res assets go through DrawHUDTexture, scaled and anchored at their top-left;
		/// high-res assets are drawn straight into the cached ring rectangle.
		/// </summary>
		void DrawRingHUD_Helper(SpriteBatch sprite_batch, float horiz_offset_to_render_teture, int hud_vert_pos)
		{
			//
			// Due to HUD scaling, we need to move the texture based on resolution
			//
			bool do_scale_based_on_screen_res = true;

			//
			// If we're already using high res (non-Low Res) assets, don't need to subtract any pos offset...
			//
			if (!OrbitronGame.ShouldUseHiDefAssets())
			{
				bool is_ring_texture = true;
				DrawHUDTexture(sprite_batch, mRingHUD_ToUse, horiz_offset_to_render_teture, hud_vert_pos, RING_HUD_COLOR, SpriteEffects.None, do_scale_based_on_screen_res, is_ring_texture);
			}
			else
			{
				sprite_batch.Draw(mRingHUD_ToUse, new Rectangle((int)horiz_offset_to_render_teture, hud_vert_pos, mRingHUD_Width, mRingHUD_Height), null, RING_HUD_COLOR);
			}
		}

		/// <summary>
		/// Places the locator at the screen centre, shifted by the angle between the ship and the
		/// camera at 6 pixels per degree: 0.1 rad, about 5.73 degrees, moves it about 34 pixels
		/// left.
		/// </summary>
		void DrawLocatorHUD(SpriteBatch sprite_batch)
		{
			float horiz_pos = mLocationHorizPos;

			float ship_angle_horiz = OrbitronGame.HandlePositionOffsetAroundRingWrapping(OrbitronGame.GetSpaceshipHorizontalPosOffset());
			float cam_angle_horiz = OrbitronGame.HandlePositionOffsetAroundRingWrapping(OrbitronGame.mCamToRingPosOffset);

			float diff_angle_horiz = ship_angle_horiz - cam_angle_horiz;
			// A gap over 1 radian means one angle has wrapped past the ring's seam; adding 2π to
			// one of them puts both back on the same lap.
			if (Math.Abs(diff_angle_horiz) > 1)
			{
				if (cam_angle_horiz > 1.0f)
					ship_angle_horiz += (float)(Math.PI * 2.0);
				else
					cam_angle_horiz += (float)(Math.PI * 2.0);
				diff_angle_horiz = ship_angle_horiz - cam_angle_horiz;
			}

			horiz_pos -= (diff_angle_horiz * (180.0f / (float)Math.PI)) * 6.0f;

			Color color = LOCATOR_COLOR;

			//
			// Locator - Draw it on Left/Right to side of HUD
			//
			bool flip_texture = false;
			//
			// Due to HUD scaling, we need to move the texture based on resolution
			//
			bool do_scale_based_on_screen_res = false;

			// Both trailing flags are false, so the locator is drawn at native size, centred on
			// its point.
			DrawHUDTexture(sprite_batch, mLocationHUD, horiz_pos, mLocationVertPos, color, SpriteEffects.None, flip_texture, do_scale_based_on_screen_res);
		}

		void DrawShipHUD(SpriteBatch sprite_batch, float ship_pos_degrees_orig, float ship_pos_radians)
		{
			if (OrbitronGame.GetIsSpaceshipActive())
			{
				float spaceship_vert_pos = OrbitronGame.GetSpaceshipVerticalPos();
				// This value is passed as the flip flag, so the ship texture is mirrored while the
				// ship is not moving left.
				bool moving_left = !OrbitronGame.GetSpaceshipIsMovingLeft();
				Color color = mShipColor;
				int is_driller_sector_hud = -1;
				bool scale_if_hires = false;
				CalculateAndDrawHUDTexture(sprite_batch, mShipHUD, ship_pos_radians, spaceship_vert_pos, moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
			}
		}

		/// <summary>
		/// Draws one icon per active power shot, all using the first power-shot texture.
		/// </summary>
		void DrawPowerShotHUD(SpriteBatch sprite_batch, float ship_pos_degrees_orig, float ship_pos_radians)
		{
			Color color = POWERSHOT_COLOR;
			int is_driller_sector_hud = -1;
			//
			for (int i = 0; i < OrbitronGame.GetMaxPowershots(); i++)
			{
				if (OrbitronGame.GetIsPowerShotActive(i))
				{
					float horiz_offset_pos = OrbitronGame.GetPowerShotHorizPos(i);
					float vert_pos = OrbitronGame.GetPowerShotPos(i).Y;
					bool is_POWERSHOT_moving_left = OrbitronGame.GetPowerShotIsMovingLeft(i);
					//
					bool scale_if_hires = false;
					CalculateAndDrawHUDTexture(sprite_batch, mPowerShot1HUD, horiz_offset_pos, vert_pos, is_POWERSHOT_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
				}
			}
		}

		void DrawBoostGateHUD(SpriteBatch sprite_batch, float ship_pos_degrees_orig)
		{
			bool is_enemy_moving_left = false;
			Color color = BOOSTGATE_COLOR;
			int is_driller_sector_hud = -1;

			for (int i = 0; i < 2; i++)
			{
				if (OrbitronGame.GetIsBoostgateActive(i))
				{
					float horiz_offset_enemy_target_pos = OrbitronGame.GetBoostgateHorizontalPosOffset(i);

					float enemy_vert_pos = OrbitronGame.GetBoostgatePos(i).Y;
					bool scale_if_hires = false;
					CalculateAndDrawHUDTexture(sprite_batch, mBoostGateHUD[i], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
				}
			}
		}

		/// <summary>
		/// Draws the radar icons in priority order. Recons, fighters, scouts, scanners, atoms,
		/// quarks and swords share one count capped at MAX_ENEMY_HUD, so the later types are
		/// dropped first when it fills. Drillers and carriers have their own counts, and sector
		/// markers add to none.
		/// </summary>
		void DrawAllEnemiesHUD(SpriteBatch sprite_batch, float ship_pos_degrees_orig)
		{
			int enemy_hud_count = 0;
			int driller_hud_count = 0;
			int carrier_hud_count = 0;
			//
			// Start with the high priority enemies...
			//
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawReconsHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			//
			if (driller_hud_count < MAX_DRILLER_HUD)
				driller_hud_count = DrawDrillersHUD(sprite_batch, driller_hud_count, ship_pos_degrees_orig);
			//
			if ((OrbitronGame.IsGuardianMode()) && (enemy_hud_count < MAX_ENEMY_HUD))
				enemy_hud_count = DrawDrillersSectorHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			//
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawFightersHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			//
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawScoutsHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			//
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawScannersHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			//
			if (carrier_hud_count < MAX_CARRIER_HUD)
				carrier_hud_count = DrawCarriersHUD(sprite_batch, carrier_hud_count, ship_pos_degrees_orig);
			//
			//
			// Not sure about HUD for these three, so cram them in last two...
			//
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawAtomsHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawQuarksHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
			if (enemy_hud_count < MAX_ENEMY_HUD)
				enemy_hud_count = DrawSwordsHUD(sprite_batch, enemy_hud_count, ship_pos_degrees_orig);
		}

		/// <summary>
		/// Recons feed the nearest-enemy check only in countdown mode; the updated count is
		/// returned so the next type continues from it.
		/// </summary>
		int DrawReconsHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 14; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsReconActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset = OrbitronGame.GetReconHorizPosOffset(i);
					float vert_pos = OrbitronGame.GetReconVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsReconMovingLeft(i);
					Color color = RECON_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset, vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		/// <summary>
		/// Draws one marker per ring sector on the radar centre line, at that sector's driller
		/// position; the sector index goes in as is_driller_sector_hud, so
		/// CalculateAndDrawHUDTexture adds the health text.
		/// </summary>
		int DrawDrillersSectorHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			//
			// Sector stuff is only in guardian mode.
			//
			if (OrbitronGame.IsCountdownGameMode())
				return enemy_hud_count;

			for (int i = 0; i < 4; i++)
			{
				if (enemy_hud_count < MAX_ENEMY_HUD)
				{
					float horiz_offset_pos = OrbitronGame.GetDrillerHorizPosOffset(i);
					//
					// Always show at driller sector position
					//
					float vert_pos = mVertCenterOfHUD;
					//
					bool is_enemy_moving_left = false;
					Color color = DRILLER_SECTOR_COLOR;
					int is_driller_sector_hud = i;
					//
					bool scale_if_hires = false;
					CalculateAndDrawHUDTexture(sprite_batch, mAttackHUD[i], horiz_offset_pos, vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
				}
			}

			return enemy_hud_count;
		}

		/// <summary>
		/// Drillers always feed the warning check here, but the early return limits that to
		/// non-countdown modes, and UpdateIfEnemyIsClosestDistanceToShip ignores survival.
		/// </summary>
		int DrawDrillersHUD(SpriteBatch sprite_batch, int driller_hud_count, float ship_pos_degrees_orig)
		{
			//
			// Don't show driller in countdown mode.
			//
			if (OrbitronGame.IsCountdownGameMode())
				return driller_hud_count;

			for (int i = 0; i < 4; i++)
			{
				if ((driller_hud_count < MAX_DRILLER_HUD) && (OrbitronGame.GetIsDrillerActive(i)))
				{
					driller_hud_count += 1;
					//
					float horiz_offset_enemy_target_pos = OrbitronGame.GetDrillerHorizPosOffset(i);

					float enemy_vert_pos = OrbitronGame.GetDrillerVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = false;
					Color color = DRILLER_COLOR;
					int is_driller_sector_hud = -1;
					//
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mDrillerHUD[driller_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
				}
			}
			return driller_hud_count;
		}

		int DrawFightersHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			// Like the other shared-count types, fighters feed the warning only in countdown mode.
			for (int i = 0; i < 6; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsFighterActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetFighterHorizPosOffset(i);
					float enemy_vert_pos = OrbitronGame.GetFighterVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsFighterMovingLeft(i);
					Color color = FIGHTER_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		int DrawScoutsHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 10; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsScoutActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetScoutHorizPosOffset(i);
					float enemy_vert_pos = OrbitronGame.GetScoutVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsScoutMovingLeft(i);
					Color color = SCOUT_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		int DrawScannersHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 4; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsScannerActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetScannerHorizPosOffset(i);
					float enemy_vert_pos = OrbitronGame.GetScannerVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsScannerMovingLeft(i);
					Color color = SCANNER_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		/// <summary>
		/// Carriers use their own pool and count, up to MAX_CARRIER_HUD.
		/// </summary>
		int DrawCarriersHUD(SpriteBatch sprite_batch, int carrier_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 5; i++)
			{
				if ((carrier_hud_count < MAX_CARRIER_HUD) && (OrbitronGame.GetIsCarrierActive(i)))
				{
					//
					carrier_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetCarrierHorizPosOffset(i);

					float enemy_vert_pos = OrbitronGame.GetCarrierVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsCarrierMovingLeft(i);
					Color color = CARRIER_COLOR;
					int is_driller_sector_hud = -1;
					//
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mCarrierHUD[carrier_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}
			return carrier_hud_count;
		}

		int DrawAtomsHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 6; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsAtomActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetAtomHorizPosOffset(i);
					float enemy_vert_pos = OrbitronGame.GetAtomVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsAtomMovingLeft(i);
					Color color = ATOM_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		int DrawQuarksHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 18; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsQuarkActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetQuarkHorizPosOffset(i);
					// Unlike the other types, the quark height is used without subtracting
					// HEIGHT_OFFSET.
					float enemy_vert_pos = OrbitronGame.GetQuarkVertPos(i);
					bool is_enemy_moving_left = OrbitronGame.GetIsQuarkMovingLeft(i);
					Color color = QUARK_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					float horiz_offset_to_render_teture = CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
					if (OrbitronGame.IsCountdownGameMode())
					{
						UpdateIfEnemyIsClosestDistanceToShip(horiz_offset_to_render_teture);
					}
				}
			}

			return enemy_hud_count;
		}

		/// <summary>
		/// Swords are drawn but do not feed the warning check.
		/// </summary>
		int DrawSwordsHUD(SpriteBatch sprite_batch, int enemy_hud_count, float ship_pos_degrees_orig)
		{
			for (int i = 0; i < 1; i++)
			{
				if ((enemy_hud_count < MAX_ENEMY_HUD) && (OrbitronGame.GetIsSwordActive(i)))
				{
					//
					enemy_hud_count += 1;
					float horiz_offset_enemy_target_pos = OrbitronGame.GetSwordHorizPosOffset(i);
					float enemy_vert_pos = OrbitronGame.GetSwordVertPos(i) - HEIGHT_OFFSET;
					bool is_enemy_moving_left = OrbitronGame.GetIsSwordMovingLeft(i);
					Color color = SWORD_COLOR;
					int is_driller_sector_hud = -1;
					//
					bool scale_if_hires = false;
					CalculateAndDrawHUDTexture(sprite_batch, mEnemyHUD[enemy_hud_count], horiz_offset_enemy_target_pos, enemy_vert_pos, is_enemy_moving_left, ship_pos_degrees_orig, color, is_driller_sector_hud, scale_if_hires);
				}
			}

			return enemy_hud_count;
		}

		/// <summary>
		/// Converts an object's ring angle into a screen x relative to the ship, maps its height
		/// into the radar band, draws it, and returns the screen x, which callers use for the
		/// warning check. Sector markers, index 0 to 3, keep the vertical position passed in and
		/// also get their health text.
		/// </summary>
		float CalculateAndDrawHUDTexture(SpriteBatch sprite_batch, Texture2D texture, float object_horiz_pos_radians, float object_vert_pos, bool flip_texture, float ship_pos_degrees_orig, Color color, int is_driller_sector_hud, bool scale_if_hires)
		{
			object_horiz_pos_radians = OrbitronGame.HandlePositionOffsetAroundRingWrapping(object_horiz_pos_radians);
			//
			//
			//

			float horiz_pos_degrees = object_horiz_pos_radians * (180.0f / (float)Math.PI);

			// Measures the forward gap from ship to object in degrees; when the object's angle is
			// below the ship's, the gap runs through 360, and any gap beyond 180 is taken the
			// other way round. Examples: ship 100 and object 130 give 30; ship 100 and object 70
			// give 260 + 70 = 330, less 360 = -30; ship 350 and object 5 give 10 + 5 = 15.
			float half_object_tex_width_higher_deep = 0;
			float half_ship_width_higher_deep = ship_pos_degrees_orig;
			if (horiz_pos_degrees < ship_pos_degrees_orig)
			{
				half_object_tex_width_higher_deep = 360 - ship_pos_degrees_orig;
				half_ship_width_higher_deep = 0;
			}

			float diff_degrees = Math.Abs(horiz_pos_degrees - half_ship_width_higher_deep) + half_object_tex_width_higher_deep;
			if (diff_degrees > mDegreesForHalfHUD)
				diff_degrees -= mDegreesForFullHUD;

			float horiz_offset_to_render_teture = (diff_degrees) * mPixelPerDegree;

			// Offsets are measured from the screen centre, where the ship sits: 30 degrees at 1280
			// wide lands at 640 + 106.7 = 746.7.
			horiz_offset_to_render_teture = mWidthOfHUD_Div2 + horiz_offset_to_render_teture;

			if (is_driller_sector_hud == -1)
			{
				// A game height v maps to mVertCenterOfHUD - v × mScreenToHUD_VertMapping_Div2, so
				// positive heights go up: 505 units with a 100-pixel HUD land about 25 pixels
				// above the centre.
				if (object_vert_pos > 0)
				{
					object_vert_pos = mVertCenterOfHUD - (object_vert_pos * mScreenToHUD_VertMapping_Div2);
				}
				else
				{
					object_vert_pos = mVertCenterOfHUD - (object_vert_pos * mScreenToHUD_VertMapping_Div2);
				}
			}
			//
			//
			//
			SpriteEffects sprite_effects = SpriteEffects.None;
			if (flip_texture)
				sprite_effects = SpriteEffects.FlipHorizontally;

			//
			// Due to HUD scaling, we need to move the texture based on resolution
			//
			bool do_scale_based_on_screen_res = scale_if_hires;

			int sector_health;
			// Sector colour: dead sectors are solid red; sectors not under attack get alpha 0, so
			// their marker is skipped; attacked sectors pulse with the driller alpha and turn red
			// at 20 health or less.
			if (is_driller_sector_hud != -1)
			{
				sector_health = (int)OrbitronGame.GetRingSectorHealth(is_driller_sector_hud);
				if (OrbitronGame.IsRingSectorDead(is_driller_sector_hud))
				{
					color = Color.Red;
					color.A = 255;
				}
				//
				// Don't draw sector if not under attack
				//
				else if (!OrbitronGame.IsRingSectorUnderAttack(is_driller_sector_hud))
				{
					color = Color.White;
					color.A = 0;
				}
				else
				{
					if (sector_health <= 20)
						color = Color.Red;
					color.A = (byte)mDrillerHUDTransparency;
				}
			}

			bool is_ring_texture = false;
			if (color.A > 0)
			{
				DrawHUDTexture(sprite_batch, texture, horiz_offset_to_render_teture, object_vert_pos, color, sprite_effects, do_scale_based_on_screen_res, is_ring_texture);
			}
			//
			// Driller Sector health?
			//
			if (is_driller_sector_hud != -1)
			{
				// Health is rounded to the nearest whole number and capped at 100: 42.6 shows 43,
				// and 0 or less shows 0.
				int sector_health_to_display = 0;
				float driller_sector_health = OrbitronGame.GetRingSectorHealth(is_driller_sector_hud);
				if (driller_sector_health > 0)
				{
					sector_health_to_display = (int)(driller_sector_health + 0.5f);
					if (sector_health_to_display < 0)
						sector_health_to_display = 1;
					else if (sector_health_to_display > 100)
						sector_health_to_display = 100;
				}

				// Each of the four sectors caches its own string; any index other than 0, 1 or 2
				// uses the fourth slot.
				string sector_as_string = "";
				if (is_driller_sector_hud == 0)
				{
					if (mPreviousSectorAHealthAsValue != sector_health_to_display)
					{
						mPreviousSectorAHealthAsValue = sector_health_to_display;
						mCurrentSectorAHealthAsString = sector_health_to_display.ToString();
					}
					sector_as_string = mCurrentSectorAHealthAsString;
				}
				else if (is_driller_sector_hud == 1)
				{
					if (mPreviousSectorBHealthAsValue != sector_health_to_display)
					{
						mPreviousSectorBHealthAsValue = sector_health_to_display;
						mCurrentSectorBHealthAsString = sector_health_to_display.ToString();
					}
					sector_as_string = mCurrentSectorBHealthAsString;
				}
				else if (is_driller_sector_hud == 2)
				{
					if (mPreviousSectorCHealthAsValue != sector_health_to_display)
					{
						mPreviousSectorCHealthAsValue = sector_health_to_display;
						mCurrentSectorCHealthAsString = sector_health_to_display.ToString();
					}
					sector_as_string = mCurrentSectorCHealthAsString;
				}
				else
				{
					if (mPreviousSectorDHealthAsValue != sector_health_to_display)
					{
						mPreviousSectorDHealthAsValue = sector_health_to_display;
						mCurrentSectorDHealthAsString = sector_health_to_display.ToString();
					}
					sector_as_string = mCurrentSectorDHealthAsString;
				}

				// Text colour follows the marker colour, but dead sectors and sectors not under
				// attack are forced opaque, so only the numbers of attacked sectors pulse.
				SpriteFont font = OrbitronGame.mcFont_12;
				//
				if (OrbitronGame.IsRingSectorDead(is_driller_sector_hud))
				{
					color.A = 255;
				}
				//
				// Sector text is fully visible when not under attack
				//
				else if (!OrbitronGame.IsRingSectorUnderAttack(is_driller_sector_hud))
				{
					color.A = 255;
				}
				//
				float horiz_pos = horiz_offset_to_render_teture + 29.0f;
				float vert_pos = object_vert_pos - 8.0f;
				//
				horiz_pos = horiz_offset_to_render_teture;
				vert_pos = mVertStartOfSectorHealthText;
				//
				if (!OrbitronGame.ShouldUseHiDefAssets())
				{
					horiz_pos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(horiz_pos);
				}
				//
				Vector2 pos = new Vector2(horiz_pos, vert_pos);

				// Subtracting half the measured size and then restoring Y centres the text
				// horizontally only.
				Vector2 item_length = font.MeasureString(sector_as_string);
				pos -= (item_length / 2);
				pos.Y = vert_pos;

				sprite_batch.DrawString(font, sector_as_string, pos, color);
			}

			return horiz_offset_to_render_teture;
		}

		/// <summary>
		/// With low-res assets the x is mapped to the screen. With scaling the texture is drawn at
		/// the size the low-res calculations give, otherwise at native size. Every texture but the
		/// ring is centred on the given point; the ring is drawn from its top-left.
		/// </summary>
		void DrawHUDTexture(SpriteBatch sprite_batch, Texture2D texture, float horiz_pos, float vert_pos, Color color, SpriteEffects sprite_effects, bool do_scale_based_on_screen_res, bool is_ring_texture)
		{
			//
			// If we're already using high res (non-Low Res) assets, don't need to subtract any pos offset...
			//
			if (!OrbitronGame.ShouldUseHiDefAssets())
			{
				horiz_pos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(horiz_pos);
			}

			if (do_scale_based_on_screen_res)
			{
				int width = OrbitronGame.CalculateWidthBasedOnResolution_ForLowResTextures(texture.Width);
				int height = OrbitronGame.CalculateHeightBasedOnResolution_ForLowResTextures(texture.Height);
				//
				if (!is_ring_texture)
				{
					horiz_pos -= (width / 2.0f);
					vert_pos -= (height / 2.0f);
				}

				sprite_batch.Draw(texture, new Rectangle((int)horiz_pos, (int)vert_pos, width, height), null, color, 0, new Vector2(0, 0), sprite_effects, 0);
			}
			else
			{
				if (!is_ring_texture)
				{
					int width = (int)texture.Width;
					int height = (int)texture.Height;

					horiz_pos -= (width / 2.0f);
					vert_pos -= (height / 2.0f);
				}

				sprite_batch.Draw(texture, new Vector2(horiz_pos, vert_pos), null, color, 0, new Vector2(0, 0), 1.0f, sprite_effects, 0);
			}
		}

		/// <summary>
		/// Right-aligns the label and the score so both end at mBestScoreString_XPos: subtracting
		/// the measured size moves x left by the text width, and y is then put back. Nothing is
		/// drawn when no gamer tag was found.
		/// </summary>
		void DisplayHighestScoreInfo(SpriteBatch sprite_batch)
		{
			//
			// This info is never displayed in playback because it shows the user there very best score (across games).
			//
			if (!OrbitronGame.IsReplaySystemRecording())
				return;
			//
			//
			//
			if (mHighestScoreGamerTag != "")
			{
				string the_score = "Best Score";
				Vector2 pos = new Vector2(mBestScoreString_XPos, mBestScoreString_YPos);
				Vector2 font_size = mScore_Font.MeasureString(the_score);
				pos -= font_size;
				pos.Y = mBestScoreString_YPos;
				sprite_batch.DrawString(mScore_Font, the_score, pos, Color.White);
				//
				pos = new Vector2(mBestScoreString_XPos, mBestScoreActual_YPos);
				font_size = mScore_Font.MeasureString(mHighestScore);
				pos -= font_size;
				pos.Y = mBestScoreActual_YPos;
				sprite_batch.DrawString(mScore_Font, mHighestScore, pos, Color.White);
			}
		}

		public void PlayerDies()
		{
			int ships_remaining = OrbitronGame.GetShipsRemainingForSurvivalMode();
		}

		/// <summary>
		/// Takes the heap growth since the previous call in KB and divides it by the particle
		/// manager's updates per second, falling back to _updatesPerSecond when that is 0. For
		/// example, 204800 bytes of growth is 200 KB, which over 60 updates gives 3.333. If the
		/// heap shrank, the previous average is kept.
		/// </summary>
		void GarbageCollectionStatsUpdate()
		{
			long currentGarbageAmount = System.GC.GetTotalMemory(false);
			if (currentGarbageAmount > _garbageAmountAtLastFPSUpdate)
			{
				float garbageCreatedInKB = (currentGarbageAmount - _garbageAmountAtLastFPSUpdate) / 1024f;
				int totalUpdateCount = OrbitronGame.mcParticleSystemManager.UpdatesPerSecond;
				totalUpdateCount = totalUpdateCount > 0 ? totalUpdateCount : _updatesPerSecond;
				_garbageAverageCreatedPerUpdateInKB = garbageCreatedInKB / (float)totalUpdateCount;
			}
			_garbageAmountAtLastFPSUpdate = currentGarbageAmount;
			_updatesPerSecond = 0;
		}

		/// <summary>
		/// Countdown's game-over view is just the score, multiplier and best-score text.
		/// </summary>
		void ShowGameOverStats_CountdownMode(SpriteBatch sprite_batch)
		{
			DrawScore(sprite_batch);
			DrawMultiplier(sprite_batch);
			DisplayHighestScoreInfo(sprite_batch);
		}

		/// <summary>
		/// Centres the stats panel, dimmed to alpha 128 while the pause menu is open, and
		/// right-aligns three values in it: the points end at the panel centre 10% down, the drills
		/// killed sit 50% of the height below that, and the time sits 40% of the width further
		/// right on the top row.
		/// </summary>
		void ShowGameOverStats_GuardianMode(SpriteBatch sprite_batch)
		{
			//
			// Originally mGuardianStatsHUD was the actual height/width of out Game Over Screen texture. 
			//
			float transparency = MAX_TRANSPARENCY;
			if (OrbitronGame.IsPauseMenuActive())
				transparency = 128;
			//
			Color color = new Color(255, 255, 255, (int)(byte)transparency);
			//
			int height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mGuardianStatsHUD.Height);
			int width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mGuardianStatsHUD.Width);
			int pos_x = OrbitronGame.SCREEN_WIDTH_CENTER - (width / 2);
			int pos_y = OrbitronGame.SCREEN_HEIGHT_CENTER - (height / 2);
			sprite_batch.Draw(mGuardianStatsHUD, new Rectangle(pos_x, pos_y, width, height), null, color);

			SpriteFont font = OrbitronGame.mcFont_14;

			if (OrbitronGame.ShouldUseHiDefAssets_ForText())
			{
				font = OrbitronGame.mcFont_20;
			}

			pos_x += (int)(width * 0.50f);
			pos_y += (int)(height * 0.10f);
			string string_to_display = OrbitronGame.GetPoints().ToString();
			Vector2 pos = new Vector2(pos_x, pos_y);
			Vector2 font_size = font.MeasureString(string_to_display);
			pos -= font_size;
			pos.Y = pos_y;
			sprite_batch.DrawString(font, string_to_display, pos, color);
			//
			pos_y += (int)(height * 0.50f);
			string_to_display = OrbitronGame.GetNumberOfDrillsKilled().ToString();
			pos = new Vector2(pos_x, pos_y);
			font_size = font.MeasureString(string_to_display);
			pos -= font_size;
			pos.Y = pos_y;
			sprite_batch.DrawString(font, string_to_display, pos, color);

			//
			System.TimeSpan time_span = OrbitronGame.GetGameModeTimer();
			// Seconds are zero-padded: 65 seconds shows as 1:05.
			string seconds = time_span.Seconds.ToString();
			if (time_span.Seconds < 10)
				seconds = "0" + seconds;
			pos_x += (int)(width * 0.40f);
			pos_y = OrbitronGame.SCREEN_HEIGHT_CENTER - (height / 2);
			pos_y += (int)(height * 0.10f);
			string_to_display = time_span.Minutes.ToString() + ":" + seconds;
			pos = new Vector2(pos_x, pos_y);
			font_size = font.MeasureString(string_to_display);
			pos -= font_size;
			pos.Y = pos_y;
			sprite_batch.DrawString(font, string_to_display, pos, color);
		}

		/// <summary>
		/// Survival values are left-aligned 300 pixels in from the panel's left edge: the points
		/// 10% down and the time 43% of the height below them.
		/// </summary>
		void ShowGameOverStats_SurvivalMode(SpriteBatch sprite_batch)
		{
			float transparency = MAX_TRANSPARENCY;
			if (OrbitronGame.IsPauseMenuActive())
				transparency = 128;
			//
			Color color = new Color(255, 255, 255, (int)(byte)transparency);
			//
			int height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mSurvialStatsHUD.Height);
			int width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mSurvialStatsHUD.Width);
			int pos_x = OrbitronGame.SCREEN_WIDTH_CENTER - (width / 2);
			int pos_y = OrbitronGame.SCREEN_HEIGHT_CENTER - (height / 2);
			sprite_batch.Draw(mSurvialStatsHUD, new Rectangle(pos_x, pos_y, width, height), null, color);

			SpriteFont font = OrbitronGame.mcFont_14;

			if (OrbitronGame.ShouldUseHiDefAssets_ForText())
			{
				font = OrbitronGame.mcFont_20;
			}
			pos_x += 300;
			pos_y += (int)(height * 0.10f);
			string string_to_display = OrbitronGame.GetPoints().ToString();
			sprite_batch.DrawString(font, string_to_display, new Vector2(pos_x, pos_y), color);
			//
			System.TimeSpan time_span = OrbitronGame.GetGameModeTimer();
			string seconds = time_span.Seconds.ToString();
			if (time_span.Seconds < 10)
				seconds = "0" + seconds;
			pos_y += (int)(height * 0.43f);
			string_to_display = time_span.Minutes.ToString() + ":" + seconds;
			sprite_batch.DrawString(font, string_to_display, new Vector2(pos_x, pos_y), color);
		}
		#endregion
	}
}
