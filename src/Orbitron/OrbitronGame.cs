/*
 * Declares the fields and constants of the game class: screen sizing, lighting-system objects,
 * loading-screen thread handles, frame counters, camera and ring tuning values, per-enemy score
 * and power-cell tables, entity lists, managers, menus, fonts and audio cue names. No game logic
 * appears among these members. The only work done at construction is the field initializers, such
 * as the default screen size, the identity ring rotation and the two-slot debug vertex array.
 * Identifier groups like sectors, wave objects, fade-to-black return functions and particle events
 * are small integers numbered from 0. Two external Windows API declarations for reading and
 * writing the sticky-keys setting sit next to a static field of the same structure type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using DPSF;
using EasyStorage;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;




namespace Orbitron
{
	public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {
        // Video quality image modes:
        public const int MIN_SCREEN_SIZE_WIDTH = 1280;
        /// <summary>
        /// Both bounds are 16:9, since 1280/720 and 1920/1080 each reduce to 16/9, so moving
        /// between them keeps the aspect ratio.
        /// </summary>
        public const int MIN_SCREEN_SIZE_HEIGHT = 720;
        public const int MAX_SCREEN_SIZE_WIDTH = 1920;
        public const int MAX_SCREEN_SIZE_HEIGHT = 1080;

        /// <summary>
        /// The default equals the minimum, 1280 x 720, so a fresh instance starts at the smallest
        /// allowed size.
        /// </summary>
        public const int DEFAULT_SCREEN_SIZE_HORIZONTAL = 1280;
        public const int DEFAULT_SCREEN_SIZE_VERTICAL   = 720;

        /// <summary>
        /// Objects from the SynapseGaming lighting-system library used for scene rendering. Only
        /// mSceneInterface is public, so it is the only one of these that code outside the class
        /// can reach directly.
        /// </summary>
        private SynapseGaming.LightingSystem.Core.LightingSystemManager      mLightingSystemManager;
        private SynapseGaming.LightingSystem.Core.FrameBuffers               mFrameBuffers;
        public  SynapseGaming.LightingSystem.Core.SceneInterface             mSceneInterface;
        private SynapseGaming.LightingSystem.Core.SceneState                 mSceneState;
        private SynapseGaming.LightingSystem.Core.SceneEnvironment           mEnvironment;
        private SynapseGaming.LightingSystem.Core.LightingSystemPreferences  mPreferences;
        private SynapseGaming.LightingSystem.Rendering.SplashScreenGameComponent mSplashScreenGameComponent;

        /// <summary>
        /// The current size starts at the 1280 x 720 default. These are public, non-constant
        /// fields, so unlike the MIN/MAX bounds they can change while the game runs.
        /// </summary>
        public int gScreenSize_Width  = DEFAULT_SCREEN_SIZE_HORIZONTAL;
        public int gScreenSize_Height = DEFAULT_SCREEN_SIZE_VERTICAL;

        public const int SCREEN_LEFT_POS = 0;
        /// <summary>
        /// The two center fields have no initializer, so they read 0 until code sets them. A value
        /// taken from the default width would be 640.
        /// </summary>
        public int       SCREEN_WIDTH_CENTER;
        public int       SCREEN_HEIGHT_CENTER;

        /// <summary>
        /// Survival mode starts locked on every new instance.
        /// </summary>
        public bool gSURVIVAL_MODE_UNLOCKED = false;


        //
        // These used to be defines (#def) but I've made this programatic so that they
        //  can be unlocked when the player completes certain tasks.
        //

		System.Threading.Thread				mLoadingScreen_BackgroundThread;
		/// <summary>
		/// The background thread runs outside the game loop. The EventWaitHandle is the
		/// synchronization object that both the thread and the game loop can signal or wait on, so
		/// the loop can coordinate with it without polling shared flags.
		/// </summary>
		System.Threading.EventWaitHandle	mLoadingScreen_BackgroundThreadExit;
        /// <summary>
        /// GameTime is a value captured at a point in time, so this records when loading began
        /// rather than tracking the current time.
        /// </summary>
        Microsoft.Xna.Framework.GameTime    mLoadingScreen_LoadStartTime;

        GraphicsDevice                      mLoadingScreen_GraphicsDevice;


        //
        // Motion Blur:
        //
        MotionBlurPostProcessor     mMotionBlur;
        /// <summary>
        /// The bool defaults to false, so motion blur starts inactive until code turns it on.
        /// </summary>
        bool                        mMotionBlurIsActive;
        Microsoft.Xna.Framework.Graphics.Effect              mMotionBlurDefaultEffect;



        /// <summary>
        /// These are public constants so other classes read the same values. The point-light value,
        /// 4, is twice the collision value, 2.
        /// </summary>
        public const int UPDATE_LOGIC_FREQUENCY__SHIP_COLLISION = 2;
        public const int UPDATE_LOGIC_FREQUENCY__SHIP_POINT_LIGHT = 4;

		/// <summary>
		/// mCurrentUpdateFrame is public, while its draw-side twin mCurrentDrawFrame is private.
		/// All of these counters hold 0 until assigned.
		/// </summary>
		public	int							mCurrentUpdateFrame;
		int									mUpdatesPerFrame;
		/// <summary>
		/// At FRAMES_PER_SECOND = 60, one frame lasts 1000 / 60 ≈ 16.67 ms.
		/// </summary>
		int									mMillisecondsPerFrame;

		int									mCurrentDrawFrame;
		int									mDrawsPerFrame;


		/// <summary>
		/// As a const bool this is fixed at build time, so any branch on it cannot switch while the
		/// game runs.
		/// </summary>
		public const bool					SUPPORT_60_FPS = true;
        public const float FRAMES_PER_SECOND = 60.0f;




		//
		// Camera FOV Animation:
		//
		float								mCameraFOV;
		/// <summary>
		/// A current field of view paired with the value it is meant to reach. Both read 0.0f until
		/// assigned.
		/// </summary>
		float								mCameraFOVToReach;

		OrbitronGame.eReplayCameras			mReplayCamera;

		public bool							mGuardianModeRingExploded;










        /////////////////////////////////////////////////////////
		// Audio:
		////////////////////

        public const float MAX_VOLUME = 1.0f;


        /////////////////////////////////////////////////////////
        //
        // Trial info:
        //
        public const int TRIAL_TIME_MINUTES = 8;
        /// <summary>
        /// The trial lasts 8 × 60 = 480 seconds, so a nag shown 15 seconds before the end falls at
        /// 465 seconds of trial time.
        /// </summary>
        public const int NUM_SECONDS_BEFORE_TRIAL_ENDS_TO_BRING_UP_NAG_SCREEN = 15;

        public const int GAME_MODE_COUNTDOWN_MAX_TIME = 3;


        /////////////////////////////////////////////////////////
        //
        // Ring sectors:
        //
        public const int RING_SECTOR_A = 0;
        /// <summary>
        /// Sector identifiers run from 0 to 3, so they can index an array of length MAX_SECTORS,
        /// which is 4.
        /// </summary>
        public const int RING_SECTOR_B = 1;
        public const int RING_SECTOR_C = 2;
        public const int RING_SECTOR_D = 3;
        public const int MAX_SECTORS   = 4;

        /// <summary>
        /// Upper bound on wave count as a public constant.
        /// </summary>
        public const int MAX_WAVES = 20;


        /////////////////////////////////////////////////////////
        //
        // Wave objects:
        //
        public const int WAVE_OBJECT_RECON          = 0;
        /// <summary>
        /// Wave object identifiers run from 0 to 7 without gaps. MAX_WAVE_OBJECT_TYPE, at 8, is
        /// their count and fits as an array length.
        /// </summary>
        public const int WAVE_OBJECT_ATOM           = 1;
        public const int WAVE_OBJECT_CARRIER        = 2;
        public const int WAVE_OBJECT_FIGHTER        = 3;
        public const int WAVE_OBJECT_SCANNER        = 4;
        public const int WAVE_OBJECT_SCOUT          = 5;
        public const int WAVE_OBJECT_SWORD          = 6;
        public const int WAVE_OBJECT_BOOSTGATE      = 7;
        public const int MAX_WAVE_OBJECT_TYPE       = 8;


        /////////////////////////////////////////////////////////
        //
        // Fade to black:
        //
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_TO_PLAYER_RESPAWNS                     = 0;
        /// <summary>
        /// Identifiers for fade-to-black return functions, numbered 0 to 11 without gaps. Adding a
        /// transition means taking an unused value, because two transitions sharing a number could
        /// not be told apart.
        /// </summary>
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_SPLASH_SCREEN_TO_MAIN_MENU        = 1;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_MAIN_MENU_TO_LOADING_SCREEN       = 2;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_MAIN_MENU_TO_SHIP_SELECT          = 3;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_SHIP_SELECT_TO_MAIN_MENU          = 4;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_MAIN_MENU_TO_CREDITS              = 5;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_CREDITS_TO_MAIN_MENU              = 6;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_MAIN_MENU_TO_GAME                 = 7;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_GAME_TO_MAIN_MENU                 = 8;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_PAUSE_MENU_TO_RESTART_GAME        = 9;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_FROM_EXIT_GAME                         = 10;
        public const int FADE_TO_BLACK_RETURN_FUNCTION_TRANSITION_TO_RESTART_REPLAY                      = 11;
        public const int MAX_FADE_TO_BLACK_RETURN_FUNCTIONS                                              = 11;

        /// <summary>
        /// Each speed doubles the one before it: 100, 200, 400, 800. NORMAL has the same value as
        /// MEDIUM, 200, so switching between those two changes nothing.
        /// </summary>
        public const float FADE_TO_BLACK_SPEED__SLOW        = 100.0f;
        public const float FADE_TO_BLACK_SPEED__MEDIUM      = 200.0f;
        public const float FADE_TO_BLACK_SPEED__FAST        = 400.0f;
        public const float FADE_TO_BLACK_SPEED__SUPER_FAST  = 800.0f;
        public const float FADE_TO_BLACK_SPEED__NORMAL      = 200.0f;


        /////////////////////////////////////////////////////////
        //
        // View/Camera info:
        //
        //

        const float CAMERA_TO_RING_POSITION_OFFSET__DURING_GAME = 0.0f;
        /// <summary>
        /// During the menu the camera's position offset is -0.11, while in game and during respawn
        /// it is 0.0, so only the menu view is shifted.
        /// </summary>
        const float CAMERA_TO_RING_POSITION_OFFSET__DURING_MENU = -0.11f;

        /// <summary>
        /// The menu camera sits at 700, closer than the in-game 795, and credits closer still at
        /// 500. The game distance is private, while the menu and credits distances are public.
        /// </summary>
        const float CAMERA_TO_RING_DISTANCE_OFFSET__DURING_GAME = 795.0f;
        public const float CAMERA_TO_RING_DISTANCE_OFFSET__DURING_MENU = 700.0f;
		public const float CAMERA_TO_RING_DISTANCE_OFFSET__DURING_CREDITS = 500.0f;

        /// <summary>
        /// The end-of-survival rotation speed, 0.0002, is exactly half the menu speed, 0.0004.
        /// </summary>
        const float RING_ROTATION_SPEED_DURING_MENU = 0.0004f;
		const float RING_ROTATION_SPEED_DURING_END_OF_SURVIVAL_MODE = 0.0002f;

        /// <summary>
        /// The menu and credits skews have opposite signs, +1.3 and -1.5, so the two views lean in
        /// opposite directions.
        /// </summary>
        const float RING_CAME_SKEW_AMOUNT_DURING_MENU = 1.3f;
		const float RING_CAME_SKEW_AMOUNT_DURING_CREDITS = -1.5f;

        /// <summary>
        /// A rotation about Y by 0 radians is the identity matrix. Matrix is a struct and cannot be
        /// const, so despite its uppercase name this is a public field that any code can overwrite.
        /// </summary>
        public	Microsoft.Xna.Framework.Matrix RING_ROTATION_MATRIX = Microsoft.Xna.Framework.Matrix.CreateRotationY( 0 );

        /// <summary>
        /// Public camera shake state of type tCameraShakeInfo, held by value in the game object.
        /// </summary>
        public tCameraShakeInfo mCameraShakeInfo;

        public float mInitialTestsIndicateMessage_Y;

        public const float SHIP_TO_RING_DISTANCE_OFFSET = 6700.0f;

        /// <summary>
        /// mReverseCamSlideTimer starts at this value plus one, 21, which keeps it above the limit
        /// until it is reset to count up.
        /// </summary>
        const int REVERSE_CAM_SLIDE_TIMER = 20;


        /////////////////////////////////////////////////////////
		//
		// Models Positions:
		//
		//
        public const float SHIPS_NOSE_OFFSET_FROM_CENTER = 0.022f;


		/// <summary>
		/// Buffer in the same units as the ring offsets, e.g. SHIPS_NOSE_OFFSET_FROM_CENTER at
		/// 0.022. It is a private constant, so only this class reads it.
		/// </summary>
		const float SAFE_BUFFER_AROUND_SHIP_DURING_RESPAWNS		= 0.1f;



		// Acceptable range for input before it's considered moving
		const float HORIZONTAL_INPUT_DEADZONE_AMOUNT				= 0.1f;


        /////////////////////////////////////////////////////////
        //
        // Collision radii:
        //
        float       RADIUS_SPACESHIP;
        /// <summary>
        /// The radii are instance fields rather than constants, so each reads 0.0f until assigned.
        /// Only RADIUS_BOOSTGATE is public.
        /// </summary>
        float       RADIUS_ATOM;
        float       RADIUS_RECON;
        float       RADIUS_QUARK;
        float       RADIUS_FIGHTER;
        float       RADIUS_SCANNER;
        float       RADIUS_SCANNER_PROJECTILE;
        float       RADIUS_CARRIER;
        float       RADIUS_SCOUT;
        float       RADIUS_POWERCELL;
        public float RADIUS_BOOSTGATE;
        float       RADIUS_BOOSTGATE_INVALID_BUFFER_FOR_REVERSING;


        /////////////////////////////////////////////////////////
        //
        // Wave bombs request:
        //
        public const int WAVE_BOMB_REQUEST__INVALID = 0;
        /// <summary>
        /// 0 marks the invalid request, and IF_POSSIBLE and FORCE follow as 1 and 2, so any
        /// non-zero value is a real request.
        /// </summary>
        public const int WAVE_BOMB_REQUEST__IF_POSSIBLE = 1;
        public const int WAVE_BOMB_REQUEST__FORCE = 2;


        /////////////////////////////////////////////////////////
        //
        // Conversions:
        //
        //
        public const float DEGREE_TO_RADIAN = (float)Math.PI / 180.0f;
        /// <summary>
        /// DEGREE_TO_RADIAN is π/180 ≈ 0.0174533, so 90 degrees times it gives ≈ 1.5707964.
        /// RADIAN_TO_DEGREE is its reciprocal, ≈ 57.29578. Both come from Math.PI cast to float, so
        /// they carry only single precision.
        /// </summary>
        public const float RADIAN_TO_DEGREE = (180.0f / (float)Math.PI);



        /// <summary>
        /// Private constant for a delay before counting down.
        /// </summary>
        const int MIN_TIME_BEFORE_COUNTING_DOWN_TIME = 5;

        // Points:
        const int POINTS_FOR_KILLING_RECON                      = 25;
        /// <summary>
        /// Points per enemy type match the power-cell table below by name suffix. The sword gives
        /// the most points, 500, and the scanner projectile gives 100 points but 0 power cells.
        /// Only the driller values are public.
        /// </summary>
        const int POINTS_FOR_KILLING_ATOM                       = 100;
        const int POINTS_FOR_KILLING_QUARK                      = 50;
        const int POINTS_FOR_KILLING_FIGHTER                    = 100;
        const int POINTS_FOR_KILLING_SCANNER                    = 200;
        const int POINTS_FOR_KILLING_SCANNER_PROJECTILE         = 100;
        const int POINTS_FOR_KILLING_CARRIER                    = 200;
        const int POINTS_FOR_KILLING_SCOUT                      = 50;
        const int POINTS_FOR_KILLING_SWORD                      = 500;
        public  const int POINTS_FOR_KILLING_DRILLER              = 250;


        // Power cells spawned:
        const int POWER_CELLS_SPAWNED_FOR_KILLING_RECON                 = 1;
        /// <summary>
        /// The carrier yields the most cells, 4, followed by sword and driller at 3 and scanner at
        /// 2. Every other type yields 1, except the scanner projectile at 0.
        /// </summary>
        const int POWER_CELLS_SPAWNED_FOR_KILLING_ATOM                  = 1;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_QUARK                 = 1;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_FIGHTER               = 1;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_SCANNER               = 2;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_SCANNER_PROJECTILE    = 0;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_CARRIER               = 4;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_SCOUT                 = 1;
        const int POWER_CELLS_SPAWNED_FOR_KILLING_SWORD                 = 3;
        public	const int POWER_CELLS_SPAWNED_FOR_KILLING_DRILLER         = 3;



        /// <summary>
        /// The respawn position offset is 0.0, matching the in-game value and differing from the
        /// menu's -0.11.
        /// </summary>
        const float CAMERA_TO_RING_POSITION_OFFSET__DURING_RESPAWN = 0.0f;



        /// <summary>
        /// 30 updates per second is half of FRAMES_PER_SECOND, one particle update per ≈ 33.3 ms.
        /// </summary>
        const int miPARTICLE_SYSTEM_UPDATES_PER_SECOND = 30;

        /// <summary>
        /// The base skew speed is 0.002 and the cap is 0.05, so the cap is 25 times the base speed.
        /// </summary>
        const float CAM_SKEW_SPEED = (2.0f / 1000.0f);
        const float MAX_CAM_SKEW_SPEED_AMOUNT = 50.0f / 1000.0f;


        /// <summary>
        /// At 60 frames per second, 2 seconds is 120 frames.
        /// </summary>
        const int MAX_SECONDS_FOR_SHIP_DEATH = 2;

        /// <summary>
        /// At 0.03 per frame, a rise of 1.0 in intensity takes 34 frames, since 1.0 / 0.03 ≈ 33.3
        /// rounds up. That is about 0.57 s at 60 frames per second.
        /// </summary>
        const float    SHIP_DEATH_POINT_LIGHT_INTENSITY_INCREASE_PER_FRAME = 0.03f;

        // Max number of audio cues being played at once.
        // When this hits, we'll stop playing additional audio cues until
        // a currently playing audio cue finishes.
        public const int MAX_AUDIO_CUES_PLAYED_AT_ONCE = 10;
        /// <summary>
        /// Public multiplier cap.
        /// </summary>
        public const int MAX_MULTIPLIER = 100;

        /// <summary>
        /// Public time threshold for the multiplier kill count.
        /// </summary>
        public const int MIN_TIME_BEFORE_REDUCING_MULTIPLIER_KILL_COUNT = 2;

        // For checking how far controller stick has to move to control a camera move:
		const float LEFT_STICK_DEAD_ZONE = 0.1f;


		public const int ORBITRON_MAJOR_VERSION = 1;
		public const int ORBITRON_MINOR_VERSION = 1;

		/// <summary>
		/// The save-data metadata version is bound to the game version through const references, so
		/// raising ORBITRON_MAJOR_VERSION or ORBITRON_MINOR_VERSION also changes the version
		/// stamped on save data (currently 1.1). The server version stays separate at 1.0.
		/// </summary>
		public const int METADATA_GAME_SAVE_DATA_MAJOR = ORBITRON_MAJOR_VERSION;
		public const int METADATA_GAME_SAVE_DATA_MINOR = ORBITRON_MINOR_VERSION;

		public const int ORBITRON_SERVER_MAJOR_VERSION = 1;
		public const int ORBITRON_SERVER_MINOR_VERSION = 0;

		//
		// Constants:
		//
        public const int MAX_BOOSTGATES             = 2;
		/// <summary>
		/// Per-type entity caps as public constants, from 1 sword and 1 scanner projectile up to 50
		/// power cells.
		/// </summary>
		public const int MAX_RECONS					= 14;
		public const int MAX_FIGHTERS				= 6;
		public const int MAX_SCANNERS				= 4;
		public const int MAX_SCANNER_PROJECTILES	= 1;
		public const int MAX_CARRIERS				= 5;
		public const int MAX_SCOUTS					= 10;
		public const int MAX_POWERCELLS				= 50;           // The max number of power cells on-screen at once.
		public const int MAX_MULTIPLIER_MODELS		= 11;	        // Number of multiplier cells onscreen

        public const int MAX_SWORDS					= 1;
		public const int MAX_ATOMS					= 6;
        private const int MAX_QUARKS_SPAWNED_FROM_ATOM = 3;
		/// <summary>
		/// The existing note holds with the current values: MAX_ATOMS 6 ×
		/// MAX_QUARKS_SPAWNED_FROM_ATOM 3 = 18. Changing either factor without updating MAX_QUARKS
		/// breaks that relation.
		/// </summary>
		public const int MAX_QUARKS					= 18;           // NOTE: MAX_QUARKS should always be MAX_ATOMS * MAX_QUARKS_SPAWNED_FROM_ATOM

        /// <summary>
        /// Cap on drillers at once.
        /// </summary>
        public const int MAX_DRILLERS               = 4;



        /////////////////////////////////////////////////////////
		// Directional Warning Arrows:
		////////////////////


        // Sector thresholds:
        public const int MIN_SECTOR_HEALTH_BEFORE_UNDER_ATTACK_VO = 99;
        /// <summary>
        /// The critical threshold, 20, lies far below the under-attack threshold, 99, so a sector's
        /// health crosses the under-attack level first as it falls.
        /// </summary>
        public const int MIN_SECTOR_HEALTH_BEFORE_CRITICAL_VO = 20;



        /////////////////////////////////////////////////////////
        //
        // Lens Floor Stuff:
        //
        //
        public const int MAX_LENS_FLARES = 5;


        /// <summary>
        /// Private scale factor, 100.0f.
        /// </summary>
        const float moveScale = 100.0f;



        const int BACKGROUND_THREAD_PROCESSOR_AFFINITY = 5;


		/////////////////////////////////////////////////////////
		//
		// Ship Light Info:
		//
		//

        // All of these values are in radians. To convert to degrees, use  MathHelper.ToDegrees()
        const float DARK_REGION_START__SHIP_LIGHT                   = 2.3561945f;
        /// <summary>
        /// The full-dark span is the dark span pulled in by RAMP_UP_DISTANCE at each end: 2.3561945
        /// + 0.3926991 ≈ 2.7488937 and 5.4977875 − 0.3926991 ≈ 5.1050884. This leaves a band
        /// 0.3926991 radians wide between the outer and inner limits on each side.
        /// </summary>
        const float DARK_REGION_END__SHIP_LIGHT                     = 5.4977875f;
        const float RAMP_UP_DISTANCE                                = 0.3926991f;
        const float DARK_REGION_START_FULL__SHIP_LIGHT              = 2.7488937f;
        const float DARK_REGION_END_FULL__SHIP_LIGHT                = 5.105088f;

        /// <summary>
        /// The ship light spans 0.0 to 1.0, while the sun light spans 1.2 to 1.5.
        /// </summary>
        const float MIN_INTENSITY__SHIP_LIGHT						= 0.0f;
        const float MAX_INTENSITY__SHIP_LIGHT						= 1.0f;

		const float MIN_INTENSITY__SUN_LIGHT						= 1.2f;
		const float MAX_INTENSITY__SUN_LIGHT						= 1.5f;

		// Sector A position on the ring, in radians
		const float SECTOR_A_POS = 0.0f;
		/// <summary>
		/// Sector A sits at 0 radians, and its neighbors lie a quarter turn away on either side.
		/// The plus value is 0 + 1.5707964, and the minus value is wrapped into the positive range
		/// as 2π − 1.5707964 ≈ 4.712389.
		/// </summary>
		const float SECTOR_A_POS_PLUS_RAMP_DISTANCE = 1.5707964f;
		const float SECTOR_A_POS_MINUS_RAMP_DISTANCE = 4.712389f;


        // Event Posibilities (one must be chosen!)
        public const int PARTICLE_EVENT_INVALID                 = -1;
        /// <summary>
        /// -1 is the invalid marker, and real events run from 0 to 9 without gaps.
        /// </summary>
        public const int PARTICLE_EVENT_BLASTWAVE_FULL_EFFECT   = 0;
        public const int PARTICLE_EVENT_BLASTWAVE_SPAWN_EFFECT  = 1;
        public const int PARTICLE_EVENT_WARP_IN_SPAWN_EFFECT    = 2;
        public const int PARTICLE_EVENT_SHIP_DEATH_EFFECT       = 3;
        public const int PARTICLE_EVENT_EXPLOSION_EFFECT        = 4;
        public const int PARTICLE_EVENT_EXPLOSION_DEBRIS_EFFECT = 5;
        public const int PARTICLE_EVENT_FLYING_SPARKS_EFFECT    = 6;
        public const int PARTICLE_EVENT_WAVE_BOMB               = 7;
        public const int PARTICLE_EVENT_BOOSTGATE_BOMB          = 8;
        public const int PARTICLE_EVENT_BLASTWAVE_ENEMY_KILLED  = 9;


        /// <summary>
        /// One DPSF particle system per effect. All nine are private and null until created.
        /// </summary>
        DPSF.ParticleSystems.ShockwaveParticleSystem mcExplosionShockwaveParticleSystem;
        DPSF.ParticleSystems.WaveBombParticleSystem mcWaveBombParticleSystem;
        DPSF.ParticleSystems.RingShockwaveParticleSystem        mcRingShockwaveParticleSystem;
		DPSF.ParticleSystems.RingSectorExplosionParticleSystem  mcRingSectorExplosionParticleSystem;
		DPSF.ParticleSystems.FlyingSparksParticleSystem         mcFlyingSparksParticleSystem;
        DPSF.ParticleSystems.ExplosionParticleSystem mcExplosionParticleSystem;
        DPSF.ParticleSystems.ExplosionDebrisParticleSystem mcExplosionDebrisParticleSystem;
        DPSF.ParticleSystems.WarpInParticleSystem mcWarpInParticleSystem;
        DPSF.ParticleSystems.ShipDeathParticleSystem mcShipDeathParticleSystem;


        // Visible distance stuff:
        float   mVisibleDistance_Fixed;
        /// <summary>
        /// Two visible-distance values, one fixed and one variable. Both read 0.0f until assigned.
        /// </summary>
        float   mVisibleDistance_Variable;


        //
        // Misc stuff:
        //

        public OrbitronGame.Actions mGameState;         // Keeps track of the game's overall state

        /// <summary>
        /// Starts false, so a new instance is not exiting to the main menu.
        /// </summary>
        public bool mbIsExitingToMainMenu = false;


        //
        // Skybox
        //
        Microsoft.Xna.Framework.Graphics.Model           mSkyBox;
        /// <summary>
        /// The camera skew offset starts at 0.0f, i.e. no skew.
        /// </summary>
        float			mCamSkewOffset = 0.0f;

        // Count-up timer for sliding the camera into the 180 degree whip turn
        public float mReverseCamSlideTimer = REVERSE_CAM_SLIDE_TIMER + 1;	// by default, this is GREATER than SLIDE_TIMER, 
        // so IF the slide timer is equal-to or less than, we're not sliding

        public float mReverseCamOffsetPosToReach = 0.0f;


        #region AUTO_FIRE_OPTION
        //
        // Auto fire:
        //
        #pragma warning disable 0414        // variable assigned but not used.
        bool mIsAutoFiring = false;
        /// <summary>
        /// Both auto-fire flags start false.
        /// </summary>
        bool mAutoFireIsUsingKeyboard = false;
        bool mIgnoreShipFireRequest;
        #pragma warning restore 0414        // variable assigned but not used.
        // Player is dead, so we want to stop everything from updating and drawing (except particles :)

        #endregion




        #region G": AUDIO_STRING:


        public const string AUDIO_STRING__VO_Orbitron                      = "VO_Orbitron";
        /// <summary>
        /// Cue names are kept as string constants. A typo in a value is not caught at build time,
        /// only when the name is looked up at run time.
        /// </summary>
        public const string AUDIO_STRING__SND_TheRing_Explosion            = "SND_TheRing_Explosion";
        public const string AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained    = "SND_PlayerShip_ForwardThrustSustained";
        public const string AUDIO_STRING__Orbitron_Menu                    = "Orbitron_Menu";
        public const string AUDIO_STRING__CountdownModeMusic               = "CountdownnModeMusic";
        public const string AUDIO_STRING__Orbitron_Guardian                = "Orbitron_Guardian";
        public const string AUDIO_STRING__SND_GenericEnemy_Explosion01     = "SND_GenericEnemy_Explosion01";
        public const string AUDIO_STRING__SND_GenericEnemy_Explosion02     = "SND_GenericEnemy_Explosion02";
        public const string AUDIO_STRING__SND_GenericEnemy_Explosion03     = "SND_GenericEnemy_Explosion03";
        public const string AUDIO_STRING__Orbitron_Ship_Select             = "Orbitron_Ship_Select";
        public const string AUDIO_STRING__SND_ShipSelectScreen_ShipBayAmb  = "SND_ShipSelectScreen_ShipBayAmb";
        public const string AUDIO_STRING__SND_PlayerShip_180WhipTurn       = "SND_PlayerShip_180WhipTurn";
        public const string AUDIO_STRING__SND_PowerCells_Pickup            = "SND_PowerCells_Pickup";
        public const string AUDIO_STRING__Orbitron_Countdown               = "Orbitron_Countdown";
        public const string AUDIO_STRING__SND_Fighter_Thust                = "SND_Fighter_Thust";
        public const string AUDIO_STRING__SND_ProtonPowerShot_Amb          = "SND_ProtonPowerShot_Amb";
        public const string AUDIO_STRING__SND_Driller_Firing               = "SND_Driller_Firing";
        public const string AUDIO_STRING__SND_Carrier_Explosion            = "SND_Carrier_Explosion";
        public const string AUDIO_STRING__SND_Carrier_Damage               = "SND_Carrier_Damage";
        public const string AUDIO_STRING__SND_Atom_ExplosionSplit          = "SND_Atom_ExplosionSplit";
        public const string AUDIO_STRING__SND_Sword_Explosion              = "SND_Sword_Explosion";
        public const string AUDIO_STRING__SND_Sword_Absorbtion             = "SND_Sword_Absorbtion";
        public const string AUDIO_STRING__VO_Wave_NextWave                 = "VO_Wave_NextWave";
        public const string AUDIO_STRING__SND_Driller_WarpIn               = "SND_Driller_WarpIn";
        public const string AUDIO_STRING__SND_Driller_SpinUp               = "SND_Driller_SpinUp";
        public const string AUDIO_STRING__SND_Driller_Explosion            = "SND_Driller_Explosion";
        public const string AUDIO_STRING__SND_Driller_Damage               = "SND_Driller_Damage";
        public const string AUDIO_STRING__SND_Scanner_Firing               = "SND_Scanner_Firing";
        public const string AUDIO_STRING__SND_Scout_Activation             = "SND_Scout_Activation";
        public const string AUDIO_STRING__SND_PowerCells_SelfDestruct      = "SND_PowerCells_SelfDestruct";
        public const string AUDIO_STRING__SND_ProtonPowerShot_Firing       = "SND_ProtonPowerShot_Firing";
        public const string AUDIO_STRING__SND_TheRing_SectorPortDestroyed  = "SND_TheRing_SectorPortDestroyed";
        public const string AUDIO_STRING__EmptyClip                        = "EmptyClip";
		public const string AUDIO_STRING__SND_Boostgate_Travel             = "SND_Boostgate_Travel";
        public const string AUDIO_STRING__SND_PlayerShip_ForwardThrustRampUp       = "SND_PlayerShip_ForwardThrustRampUp";
        public const string AUDIO_STRING__SND_PlayerShip_ForwardThrustWindDown     = "SND_PlayerShip_ForwardThrustWindDown";
        public const string AUDIO_STRING__PowerUpGained                    = "PowerUpGained";
        public const string AUDIO_STRING__SND_UI_OptionSelection           = "SND_UI_OptionSelection";
        public const string AUDIO_STRING__SND_UI_OptionNavigation          = "SND_UI_OptionNavigation";
        public const string AUDIO_STRING__SND_UI_ReplayFastForward         = "SND_UI_ReplayFastForward";
        public const string AUDIO_STRING__SND_UI_ReplayFastRewind          = "SND_UI_ReplayFastRewind";
        public const string AUDIO_STRING__SND_UI_BackSelection             = "SND_UI_BackSelection";
        public const string AUDIO_STRING__SND_UI_Pause                     = "SND_UI_Pause";
        public const string AUDIO_STRING__TrialMode_CantAccess             = "TrialMode_CantAccess";
        public const string AUDIO_STRING__SND_UI_OptionsSlideIn            = "SND_UI_OptionsSlideIn";
        public const string AUDIO_STRING__VO_Y8                            = "VO_Y8";
        public const string AUDIO_STRING__VO_X8                            = "VO_X8";
		public const string AUDIO_STRING__SND_ShipSelectScreen_Camera      = "SND_ShipSelectScreen_Camera";
        public const string AUDIO_STRING__VO_Mode_Gaurdian                 = "VO_Mode_Gaurdian";
        public const string AUDIO_STRING__VO_Mode_Countdown                = "VO_Mode_Countdown";
        public const string AUDIO_STRING__VO_Mode_Extra                    = "VO_Mode_Extra";
        public const string AUDIO_STRING__SND_PlayerShip_Fire01            = "SND_PlayerShip_Fire01";
        public const string AUDIO_STRING__SND_PlayerShip_Fire02            = "SND_PlayerShip_Fire02";
        public const string AUDIO_STRING__SND_TheRing_SectorPortAmb        = "SND_TheRing_SectorPortAmb";
        /// <summary>
        /// Holds only the prefix "VO_", unlike the full names around it.
        /// </summary>
        public const string AUDIO_STRING__VO_                              = "VO_";
        public const string AUDIO_STRING__VO_GameOver_A03                  = "VO_GameOver_A03";
        public const string AUDIO_STRING__SND_GenericEnemy_WarpIn          = "SND_GenericEnemy_WarpIn";
        public const string AUDIO_STRING__SND_PlayerShip_Destroyed         = "SND_PlayerShip_Destroyed";
        public const string AUDIO_STRING__SND_MultiplierReset              = "SND_MultiplierReset";
        /// <summary>
        /// The constant's name and its value differ here: the value is "VO_Mode_Extra_Unlocked".
        /// Code gets the value, not the name.
        /// </summary>
        public const string AUDIO_STRING__SND_ExtraModeUnlocked     = "VO_Mode_Extra_Unlocked";
        public const string AUDIO_STRING__MilestoneAchieved         = "MilestoneAchieved";


        #endregion
        ///////////////////////////////////////////////////////////////
        ////////////////////////


        /////////////////////////////////////////////////////////
        //
        // Game/Settings strings:
        //
        private const string ORBITRON_TITLE                 = "Orbitron Revolution";
        /// <summary>
        /// Root folder name for loaded content, private to this class.
        /// </summary>
        private const string CONTENT_ROOT_DIRECTORY         = "Content";
        public const string ORBITRON_SERVER_NAME            = "OrbitronServer";
        /// <summary>
        /// File name for user preferences, an XML file name.
        /// </summary>
        private const string USER_PREFERENCES_FILE          = "UserPreferences.xml";

        /// <summary>
        /// Each on-screen string contains \n, so it renders on two lines.
        /// </summary>
        public const string GAMEPLAY_STRING__HOLD_RT_FOR_TURBO_BOOST     = "HOLD RT FOR\nTURBO BOOST";
        public const string GAMEPLAY_STRING__HOLD_SHIFT_FOR_TURBO_BOOST  = "HOLD SHIFT FOR\nTURBO BOOST";
        public const string GAMEPLAY_STRING__SECTOR_UNDER_ATTACK         = "SECTOR\nUNDER ATTACK";

        /// <summary>
        /// Both registry pairs use the same key path and differ only in value name, VideoIdx versus
        /// Debug Info. The doubled backslashes in the path are C# escapes for single separators.
        /// </summary>
        private const string REGISTRY_key_path              = "Software\\ExampleStudio\\OrbitronRevolution";
        private const string REGISTRY_key_value             = "VideoIdx";
        private const string REGISTRY_DEBUG_key_path        = "Software\\ExampleStudio\\OrbitronRevolution";
        private const string REGISTRY_DEBUG_key_value       = "Debug Info";

        /// <summary>
        /// Public count for ring strings.
        /// </summary>
        public const int MAX_RING_STRINGS = 12;




        /// <summary>
        /// Starts false, so a new instance begins with the player alive.
        /// </summary>
        public bool mPlayerIsDead = false;

        /// <summary>
        /// Amount added to the ship point light while the player is dead; reads 0.0f until
        /// assigned.
        /// </summary>
        float mShipPointLightIncreaseWhenPlayerDead;


        /////////////////////////////////////////////////////////
        //
        // Load all assets for main menu:
        //
        //
        bool mGlobalAssetsLoaded       = false;
        /// <summary>
        /// Both asset flags start false, so no asset set is marked loaded on a new instance.
        /// </summary>
        bool mInGameAssetsLoaded       = false;


		/// <summary>
		/// Both lockouts start false, so neither direction is locked out initially.
		/// </summary>
		bool mShipControlLeftLockout = false;
		bool mShipControlRightLockout = false;
 


        /////////////////////////////////////////////////////////
        //
        // Score/High-score info:
        //
        //
        int     mPoints = 0;
        /// <summary>
        /// Score state: points and active enemy count start at 0, and the camera skew and
        /// multiplier high-water mark hold their defaults until set.
        /// </summary>
        int     mNumActiveEnemies = 0;
        float   mGuardianMode_GameOverCameraSkew;
        int     mMultiplier_HighWaterMark;




        /////////////////////////////////////////////////////////////////////////////
		// XNA Garbage
		//
		public Microsoft.Xna.Framework.GraphicsDeviceManager	mGraphics;
		/// <summary>
		/// Public graphics device manager and sprite batch, reachable from other classes.
		/// </summary>
		public Microsoft.Xna.Framework.Graphics.SpriteBatch						mcSpriteBatch;

#pragma warning disable 0108       // hides inherited member.
		public AudioManager												mcAudioManager;
#pragma warning restore 0108       // hides inherited member.

		/// <summary>
		/// Holding both the current and the previous keyboard and gamepad states lets a new press
		/// be told apart from a key or button still held.
		/// </summary>
		KeyboardState										mcCurrentKeyboardState;
		KeyboardState										mcPreviousKeyboardState;

		GamePadState										mcCurrentButtonState;
		GamePadState										mcPreviousButtonState;
        /// <summary>
        /// Remembers whether the left stick sat inside LEFT_STICK_DEAD_ZONE, 0.1, so a move out of
        /// it can be told apart from a stick that stays outside.
        /// </summary>
        bool                                                mcLeftStickWasInDeadZone;

        


		// Used to prevent unlocking Survival mode right when the player beats the game
		public int mUsersLocalScore_COUNTDOWN; 
        public int mUsersLocalScore_GUARDIAN;
		public int mUsersLocalScore_SURVIVAL; 

		/// <summary>
		/// mPlayerIndex has no initializer, so it holds PlayerIndex.One, the enum's zero value,
		/// until assigned.
		/// </summary>
		bool mGameIsPausedBecauseOfControllerDisconnect;
		PlayerIndex mPlayerIndex;




        /////////////////////////////////////////////////////////////////////////////
		// Entities
		//
		AudioCameraObject												mAudioCameraObject;
		/// <summary>
		/// The main scene entities and lights, each held as a single reference that reads null
		/// until created.
		/// </summary>
		RingWorld														mRingWorld;
		SpaceShip											mSpaceShip;

		SynapseGaming.LightingSystem.Lights.PointLight					mShipPointLight;
		SynapseGaming.LightingSystem.Lights.ILight						mSunGameplayLight;

		/// <summary>
		/// The entity lists read null until created. The MAX_ constants give the matching caps by
		/// type.
		/// </summary>
		List<Boostgate>										mBoostgates;
		List<Recon>											mRecons;
		List<Fighter>										mFighters;
		List<Scanner>										mScanners;
		List<Carrier>										mCarriers;
		List<Scout>											mScouts;
		List<PowerCell>										mPowerCells;
		List<Multiplier>										mMultiplierModels;
		List<Sword>											mSwords;
		List<Atom>											mAtoms;
		List<Quark>											mQuarks;


        // Video Mode Manager:
        VideoModeManager mVideoModeManager;

        /// <summary>
        /// The replay, save/load, wave, spawn, game mode and achievement managers are public, while
        /// the driller, video mode and fade managers are private.
        /// </summary>
        DrillerManager          mDrillerManager;
        public ReplaySystem     mReplaySystem;

        public SaveLoadManager              mSaveLoadManager;

        FadeToBlackSystem                   mFadeToBlackSystem;

        public WaveManager                  mWaveManager;

        public SpawnManager                 mSpawnManager;

        public GameModeManager              mGameModeManager;

        public AchievementManager           mAchievementManager;



		//
		// HUD
		//
        HUD					mHUD;


		//
		// Menus:
		//
        MainMenu			mMainMenu;
        /// <summary>
        /// Menu and splash screen objects, one field per screen.
        /// </summary>
        ShipSelectMenu		mShipSelectMenu;
        Credits				mCredits;
		DebugMenu			mDebugMenu;
        PauseMenu			mPauseMenu;
        SplashScreen        mSplashScreen;


        //
        // Nag screen when trial ends
        //
        NagScreen          mNagScreen;
        /// <summary>
        /// The tamper flag starts false. mSaveRequired has no initializer and so also reads false
        /// until set.
        /// </summary>
        bool mSaveRequired;
        bool mFileHasBeenTamperedWith = false;

        /// <summary>
        /// Public flag, false until set.
        /// </summary>
        public bool mAchievementsNeedToBeSaved;



        /////////////////////////////////////////////////////////////////////////////
		//
		// Lens Flare List:
		//
		public List<LensFlareComponent>				mLensFlares;







        /////////////////////////////////////////////////////////
		//
		// Fonts:
		//
		//
        public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_12;
        /// <summary>
        /// Public fonts, one per size named in the field, from 12 to 45.
        /// </summary>
        public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_14;
        public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_20;
        public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_24;
        public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_32;
		public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_36;
		public   Microsoft.Xna.Framework.Graphics.SpriteFont      mcFont_45;








        // This decouples our save/load from XNA's wacky load process: 
        public bool mInitialLoadingOfGameOptionsRequired = false;




        //
        // The following guys help us draw some debug lines on-screen!
        //
        //

        Microsoft.Xna.Framework.Graphics.VertexPositionColor[] mDebugLineVertices = new Microsoft.Xna.Framework.Graphics.VertexPositionColor[2];


        /// <summary>
        /// The two-element vertex array holds exactly one segment's endpoints. These fields hold
        /// its vertex format, the effect to draw it and a white texture.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.VertexDeclaration mcAxisVertexDeclaration;
        Microsoft.Xna.Framework.Graphics.BasicEffect        mDebugLineEffect;
        Microsoft.Xna.Framework.Graphics.Texture2D mDEBUG_WhiteLineTexture;



        /// <summary>
        /// Public and false by default, so keyboard entry is not assumed.
        /// </summary>
        public bool mUserIsEnteringGameWithKeyboard = false;


		// Flag that determines if we're running 60 fps:
        private bool mIsRunningSlowly = false;
		/// <summary>
		/// The running-slowly and forced frame-rate-counter flags both start false.
		/// </summary>
		private bool mForceFrameRateCounterOn = false;
		private bool gUSE_EVDETIXS_STUFF = false;



		//
		// Letter Boxing Related Stuff:
		//
		public bool mLETTERBOXING_LetterboxingRequired = false;

		private Matrix mLETTERBOX_Transform; // Transformation we'll apply for rendering and input (mouse)

		/// <summary>
		/// Starts false, so the slow-running settings count as not yet applied.
		/// </summary>
		bool mSunburnSettingsSetForRunningSlowly = false;

        /// <summary>
        /// Static, so a single SKEY value is shared by all instances of the class.
        /// </summary>
        static SKEY StartupStickyKeys;
        #region Windows API code


        /// <summary>
        /// Two overloads of the same user32 entry point, differing only in the structure passed by
        /// ref: SKEY here and FILTERKEY below.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SystemParametersInfo(uint action, uint param, ref SKEY vparam, uint init);

        [DllImport("user32.dll")]
        static extern bool SystemParametersInfo(uint action, uint param, ref FILTERKEY vparam, uint init);

        /// <summary>
        /// 58 and 59 are the get and set actions for the sticky-keys setting in
        /// SystemParametersInfo.
        /// </summary>
        const uint SPI_GETSTICKYKEYS = 58;

        const uint SPI_SETSTICKYKEYS = 59;

        /// <summary>
        /// The SKF values are single bits, 0x1, 0x4 and 0x8, so they can be combined with OR: all
        /// three together give 0xD.
        /// </summary>
        const uint SKF_STICKYKEYSON = 0x00000001;

        const uint SKF_CONFIRMHOTKEY = 0x00000008;

        const uint SKF_HOTKEYACTIVE = 0x00000004;

        #endregion


		/// <summary>
		/// Ship-select sky rotation, starting at 0.0f.
		/// </summary>
		float mShipSelectSkyRotation = 0.0f;

		// Toggle between FOV cameras for testing

		public bool gBOOSTGATE_CAMERA_2 = false;

        /// <summary>
        /// Reads false until set.
        /// </summary>
        bool mPlayed_ORBITRON_VO;


        /// <summary>
        /// Starts false, so a new instance is not suspended.
        /// </summary>
        bool mGameSuspended = false;

    } // END class OrbitronGame

} // END namespace
