using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

using System.Diagnostics;
using System.Threading;             // Needed for multi-threading (Background Thread)
using System.IO;                    // Needed to detect if Accessibility is enabled
using System.Windows.Forms;         // Needed to detect if Accessibility is enabled

namespace Orbitron
{
    // Orbitron Game
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {

        // ----------------------------------------------
        // Variable Initialization
        // ----------------------------------------------

        // These Are To Remember To Save The User's Survival Mode Unlocked Status
        // We Can't Store The User's Survival Mode Unlocked Status In The 
        // UserGameSettings Struct Because Of The <gSAVE_UNIQUE_TO_XBOX360_PROFILE>
        // Setting that determines if we record achievements to a profile or to another location
        // So We Have To Store The  Survival Mode Unlocked Status In A Separate Container
        public int gSURVIVAL_MODE_UNLOCKED_SAVE_KEY = 42;
        public bool mSimulateGameHasBeenBoughtOnPC = true;

        // All Of The Player's User Preferences
        public tUserPreferences mUserPreferences = new tUserPreferences();

        // We Use This To See How Long the User Has Played Since They Started Playing Trial Mode
        internal System.Diagnostics.Stopwatch mTrialModeTimer = new Stopwatch();


        // Various Camera Variables
        public float CAMERA_FOV__DEFAULT = 45f;
        public float CAMERA_FOV__BOOSTGATE = 35f;
        public float CAMERA_FOV__SHIP_TURBO = 40f;
        public float CAMERA_FOV__SHIP_DEATH = 25f;
        public float CAMERA_FOV__SHIP_SELECT = 50f;
        public float mCAMERA_TO_RING_DISTANCE_OFFSET = 700f;

        // Used To Keep the Ring In A Certain Position
        public Vector3 RING_POSITION = Vector3.Zero;

        // Used To Move The Ring Only Right
        public Vector3 RING_ROTATION_RIGHT = Vector3.Right;

        // Used To Contain And Update All Of Our Particle Systems
        public DPSF.ParticleSystemManager mcParticleSystemManager = new DPSF.ParticleSystemManager();

        // If To Clear The Screen With The Selected Background Color Every Frame
        // We Should Always Do It Unless We Want Long Streaks On The Screen
        // DEBUG: This Should Always Be True
        private bool mbClearScreenEveryFrame = true;

        // Background game color
        public Color msBACKGROUND_COLOR = Color.Black;


        // Rotation of the view
        public Vector3 mViewPosition = new Vector3(86.5f, 11.5f, 57f);
        public Vector3 mViewRotation = new Vector3(-2.2f, 0.16f, 0f);

        // Rotation of the world
        public Matrix msViewMatrix = Matrix.Identity;
        private Matrix msProjectionMatrix = Matrix.Identity;

        public Matrix msWorldMatrix = Matrix.Identity;
        /// <summary>
        /// Identity until LoadGlobalAssets places the skybox behind the camera.
        /// </summary>
        private Matrix mSkyBoxWorld = Matrix.Identity;


        // Variable Used To Help See More Or Less Of The Ring On The Screen
        // To Help With Gameplay By Adding More Detail To Attacks Coming From Behind The Ring
        public float mCamToRingPosOffset = -0.11f;

        // --------------------------------------------
        // Variable Used To Turn Off The Camera Skew Down When A Ring Has Been Destroyed
        // There Is An Issue With The Lightning Around The Ring In The Skewed Down Angle
        // The LaserHazard Lightning Was Drawing At The Wrong Angle
        // It Only Happens In Special Cases Where The Last Enemy Has Been Destroyed And
        // It's Rendering The Ship And Camera Falls To The Death Sector
        // It Causes A Slight Jitter
        private bool bEnableCameraSkewDownRing = true;

        // If the ship is coming out of boost state too fast the camera sometimes gets stuck needing to be frame locked
        private float MIN_TIME_BEFORE_SHIP_FIRE_REQUEST_GRANTED = 30;
        private float MIN_TIME_BEFORE_SHIP_AUTO_FIRE_REQUEST_GRANTED = 200f;
        private TimeSpan mShipFireRequestTimer = TimeSpan.FromMilliseconds(0);

        // We Need To Make Sure The User Doesn't Get To Press Anything When They're Dying
        public TimeSpan mPlayerDeathTimer = TimeSpan.FromSeconds(0);

        // For Killing Cheat
        private bool mFirstTimeIn = true;

        // Multiplier timer variable 
        private int mMultiplier = 1;
        public TimeSpan mMultiplier_ReverseKillCountTimer = TimeSpan.FromSeconds(0);
        Stopwatch mMultiplier_Stopwatch = new Stopwatch();

        // If We Have Voice Over Going, We Don't Want To Play Other Voice Over On Top Of It
        private String mVoiceOverAudioNotToBeTrumped = "";

        // We Need To Keep Track Of Collision Detection Index With Ship Projectile
        public int mShipProjectile_CollisionIndex = -1;

        // To Allow A Keyboard Or Button Press Every Interval Of A Second
        TimeSpan mcKeyboardInputTimeSpan = new TimeSpan();
        TimeSpan mcButtonInputTimeSpan = new TimeSpan();

        // Used To Wait For The Analog Stick To Reach Deadzone Before Continuing
        public bool mcWaitForLeftStickDeadZone = true;

        // We Need to Cache the total number of multiplier model sthat we can pass to the DrawUsingLightingSystem pass
        private int[] mMultiplierModelsArray = new int[11];


        // ----------------------------------------------
        // Change Video Settings Variables
        // ----------------------------------------------

        // Used To Set The Video Settings Next Frame
        public int ChangeVideoSettingsNextFrame = -1;





        // ----------------------------------------------
        // (Sunburn) Letter Boxing Variables
        // ----------------------------------------------
        
        // Debug Texture - Used To Show Where Our 2D Rendering is
        Vector2 mDEBUG_WhiteLineTexture_Pos = Vector2.Zero;
        Color mDEBUG_WhiteLineTexture_Color = Color.White;

        // Letterboxing Variables
        float mLETTERBOXING_AspectRatio = 16.0f / 9.0f;








        // ------------------------------------------------
        // Background Thread Code - Used For Background Asset Loading
        // ------------------------------------------------
        object BackgroundThreadLoadingDataLock = new Object();      // Thread Sync Lock using System.Threading;
        int BACKGROUND_THREAD_SLEEP_TIMER = 60;                     // 60 second background thread sleep (More Than 4k Sprites Available To Load)
        TimeSpan mBackgroundThread_AnimationTimer = TimeSpan.Zero;

        // How far in front of the camera we'll be showing our laser bolts
        float IN_FRONT_DISTANCE = 25.0f;

        // ------------------------------------------------
        // Debug Console Printing Variable
        // ------------------------------------------------
        int gConsolePrint_XPos = 30;
        int gConsolePrint_YPos = 200;
        string gConsolePrint_String = "";
        


        // ----------------------------------------------
        // Initialize all variables for the game
        // ----------------------------------------------
        public OrbitronGame()
        {
            // Set The Window Title
            Window.Title = ORBITRON_TITLE;

            // Set Up The Graphics
            mGraphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = CONTENT_ROOT_DIRECTORY;

            // Force Initial Screen Resolution
            gScreenSize_Width = 1280;       // 16:9 Aspect Ratio
            gScreenSize_Height = 720;       // 16:9 Aspect Ratio

            // Computer Screen Center
            SCREEN_WIDTH_CENTER = (int)(gScreenSize_Width / 2);
            // With the forced 1280x720 these come out as 640 and 360.
            SCREEN_HEIGHT_CENTER = (int)(gScreenSize_Height / 2);

            // Get Best Video Resolution And Set Video Manager Settings
            mVideoModeManager = new VideoModeManager();
            bool VideoModeManagerSuccessful = mVideoModeManager.Initialize(this);
            // Returning here skips everything below in the constructor, so mSceneInterface,
            // mDebugMenu, mSplashScreen and mPreferences stay unassigned.
            if (!VideoModeManagerSuccessful)
            {
                Exit();
                return;
            }

            // Ignore Change Video Resolution Next Frame Request Here
            // We Initialize The Window With The Right Width And Height
            ChangeVideoSettingsNextFrame = -1;

            // Grab The Registry Video Settings
            REGISTRY_GetVideoModeSettings();
            REGISTRY_DEBUG_SetSetting("REGISTRY_GetVideoModeSettings");

            // Cache Our Variables Based On Our Screen Resolution
            CacheVarsBasedOnVideoResolution();


            // Setup GraphicsDeviceManager
            mGraphics.PreferredBackBufferWidth = gScreenSize_Width;
            // The back buffer size is set after the registry read and the resolution cache, so it
            // picks up whatever size those steps left in gScreenSize_Width and gScreenSize_Height.
            mGraphics.PreferredBackBufferHeight = gScreenSize_Height;
            // Initialize checks IsFullScreen to decide whether to turn off the accessibility
            // shortcut keys.
            mGraphics.IsFullScreen = true;
            // This handler caps the multisample count that PreferMultiSampling below asks for.
            mGraphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PrepareDeviceSettings);
            mGraphics.PreferMultiSampling = true;

            // This Locks The FPS To A Certain Framerate
            LockFrameRate();
            REGISTRY_DEBUG_SetSetting("LockFrameRate");

            // Setup The Depth Format For The Game Window
            mGraphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;


            // Initialize SUNBURN SplashScreenGameComponent
            mSplashScreenGameComponent = new SplashScreenGameComponent(this, mGraphics);
            Components.Add(mSplashScreenGameComponent);
            REGISTRY_DEBUG_SetSetting("Added Splash Screen Component");

            // --------------------------------------------
            // Initialize SUNBURN LightingSystem Code
            // Guide: http://www.synapsegaming.com/support__lighting_getting_started_c_
            // Documentation (Helpful): http://www.synapsegaming.com/__support/sunburn_docs/
            // --------------------------------------------

            // Setup Sunburn Components
            REGISTRY_DEBUG_SetSetting("Creating mLightingSystemManager...");
            mLightingSystemManager = new LightingSystemManager(Services, Content);
            REGISTRY_DEBUG_SetSetting("Created mLightingSystemManager");
            mSceneState = new SceneState();
            mSceneInterface = new SceneInterface(mGraphics);             //this holds all the lighting manager's of sunburn
            mFrameBuffers = new FrameBuffers(mGraphics, DetailPreference.Medium, DetailPreference.Medium);
            REGISTRY_DEBUG_SetSetting("Added Frame Buffers");

            // Create Basic Managers To Handle Common Renderable Types
            mSceneInterface.CreateDefaultManagers(false);
            REGISTRY_DEBUG_SetSetting("CreateDefaultManagers");
            // Hands mFrameBuffers to the scene's resource manager, which then owns them.
            mSceneInterface.ResourceManager.AssignOwnership(mFrameBuffers);

            // ---------------------------
            // Setup My Own Debug Interface
            // ---------------------------
            mDebugMenu = new DebugMenu();
            // Initialized here; Initialize turns it off and LoadGlobalAssets loads its content.
            mDebugMenu.Initialize(this);

            // ---------------------------
            // Setup SplashScreen
            // ---------------------------
            mSplashScreen = new SplashScreen();
            // Its content is loaded in LoadContent, which checks it for null first.
            mSplashScreen.Initialize(this);


            // ---------------------------
            // Save Required For Achievements And Unlocked Vehicles
            // ---------------------------
            mSaveRequired = false;
            mFileHasBeenTamperedWith = false;
            mAchievementsNeedToBeSaved = false;


            // Set Renderer to Not Clear Back Buffer When Drawing. Our Skybox is
            // Is a complete sphere so clearing this out before we draw isn't necessary
            if (mSceneInterface.RenderManager is BaseRenderManager)
            {
                (mSceneInterface.RenderManager as BaseRenderManager).ClearBackBufferEnabled = false;
            }



            // Load preferences or default them
            mPreferences = new LightingSystemPreferences();
            // When the file exists, its values are loaded but not applied here; LoadContent
            // applies them. The default path applies them at once.
            if (File.Exists(USER_PREFERENCES_FILE))
            {
                mPreferences.LoadFromFile(USER_PREFERENCES_FILE);
            }
            else
            {
                SetDefaultSunburnPreferences();
            }

            // Compute initial matrices
            GameTime game_time = new GameTime();

            if(gUSE_EVDETIXS_STUFF)
            {
                mLightingSystemManager.DetectOverSizedFrameBuffers = false;
            }

            // A new GameTime has zero elapsed time, so the view matrix gets a value before the
            // first Update.
            msViewMatrix = GetViewMatrix(game_time);

            // End Constructor - OrbitronGame():
        }









        // *******************************************************************
        // FUNCTION:
        // - CacheVarsBasedOnVideoResolution
        //
        // DESCRIPTION:
        // - Should Call This Every Time The Game Switches Resolution
        // - This Is To Help With Getting Better FPS Since We're Cacheing
        //   A Lot Of Calculations Once And Just Referencing The Cache Later On
        // *******************************************************************
        public void CacheVarsBasedOnVideoResolution()
        {
            // Set Your Aspect Format Here
            mLETTERBOXING_AspectRatio = 16.0f / 9.0f;
            // The float cast keeps the division from truncating to an integer. 1280x720 (1.78),
            // 1440x900 and 1680x1050 (1.6) are drawn without letterboxing. 1024x768 (1.33),
            // 1280x1024 (1.25) and anything from 1.65 up to just under 1.7, such as 1280x768
            // (1.67), get letterboxed.
            float viewport_aspect_ratio = (float)gScreenSize_Width / gScreenSize_Height;
            if (viewport_aspect_ratio >= 1.7 ||
                (viewport_aspect_ratio >= 1.6 && viewport_aspect_ratio < 1.65))
            {
                // Don't letterbox
                mLETTERBOXING_LetterboxingRequired = false;
            }
            else
            {
                // Letterbox required
                mLETTERBOXING_LetterboxingRequired = true;
            }


            // Recalculate Our Variables
            int desiredWidth = (int)(gScreenSize_Width / mLETTERBOXING_AspectRatio + 0.5f);
            // desiredWidth is the row count of a 16:9 band at the current width, rounded to
            // nearest, and desiredTop centres that band vertically. At 1024x768: 1024 / 1.778 +
            // 0.5 gives 576 rows, and 384 - 288 gives a top of 96. At 1280x720 the band is 720
            // rows with a top of 0.
            int desiredTop = (gScreenSize_Height / 2) - desiredWidth / 2;

            // The viewport ratio over 16:9 scales the Y axis only, so the 16:9 image is squeezed
            // into that band. At 1024x768 this is 1.333 / 1.778 = 0.75, and 768 * 0.75 = 576 rows
            // starting at row 96. At 1280x720 the scale is 1 and the translation 0, so the
            // transform is the identity.
            float scaleX = viewport_aspect_ratio / mLETTERBOXING_AspectRatio;
            Vector3 scale = new Vector3(1, scaleX, 1);
            Vector3 translation = new Vector3(0, desiredTop, 0);

            // Set it here
            mLETTERBOX_Transform = Matrix.CreateScale(scale) * Matrix.CreateTranslation(translation);

            // mMotionBlur is null when the constructor calls this, because it is only created in
            // LoadContent. LoadContent calls this method again right after creating it.
            if (mMotionBlur != null)
            {
                mMotionBlur.mWidescreen_TransformMatrix = mLETTERBOX_Transform;
                mMotionBlur.mScaleForLetterboxing = mLETTERBOXING_LetterboxingRequired;
            }
        }






        /// <summary>
        /// Runs each time the GraphicsDeviceManager prepares device settings, including the first
        /// device creation, because it is attached in the constructor before the device exists.
        /// Math.Min only ever lowers the count: a request of 2 stays 2, and one of 32 becomes 4.
        /// </summary>
        void PrepareDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Let The Platform Decide What Happens To The Render Target's Data
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PlatformContents;

            // MonoGame asks for 32 samples before the device exists (XNA took the adapter's best): ask for 4
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = Math.Min(e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount, 4);
        }



        /// <summary>
        /// Applies the defaults at once and clears mSunburnSettingsSetForRunningSlowly, which
        /// SetSunburnPreferencesBasedOnRunningSlowly sets. The flag tells which of the two sets was
        /// applied last.
        /// </summary>
        private void SetDefaultSunburnPreferences()
        {
            // Set Options and Save To Disk
            mPreferences.EffectDetail = DetailPreference.Medium;
            mPreferences.PostProcessingDetail = DetailPreference.Medium;
            mPreferences.ShadowDetail = DetailPreference.Medium;
            mPreferences.ShadowQuality = 0.8f;
            mPreferences.TextureSampling = SamplingPreference.Anisotropic;
            mPreferences.MaxAnisotropy = 4;

            // Apply Settings
            mSceneInterface.ApplyPreferences(mPreferences);

            // Not Using Sunburn Settings For Running Slowly
            mSunburnSettingsSetForRunningSlowly = false;
        }

        /// <summary>
        /// Only shadow detail and quality change here; effect, post-processing and texture settings
        /// keep their current values. SetDefaultSunburnPreferences sets all of them back to Medium,
        /// including any values that came from USER_PREFERENCES_FILE.
        /// </summary>
        private void SetSunburnPreferencesBasedOnRunningSlowly()
        {
            // Set Options and Save To Disk
            mPreferences.ShadowDetail = DetailPreference.Off;
            mPreferences.ShadowQuality = 0f;

            // Apply Settings
            mSceneInterface.ApplyPreferences(mPreferences);

            // Let us know we're using the Sunburn Settings For Running Slowly
            mSunburnSettingsSetForRunningSlowly = true;
        }







        // ----------------------------------------------
        // VOID FUNCTION:
        // - Initialize
        //
        // DESCRIPTION:
        // - All Variable Initialization For Our Game
        // ----------------------------------------------
        protected override void Initialize()
        {
            // A Video Mode From The Registry Made The Device In The Constructor (ApplyChanges): XNA Applied The
            // Settings Made After That (Full Screen, Depth Format, Multisampling) When The Game Ran, MonoGame Does Not
            mGraphics.ApplyChanges();

            // Turn On Debugging Console In The Top Left Corner
            mSceneInterface.ShowConsole = true;

            // Turn On/Off Background Sound
            ResetAudioVolume();

            // Start The Timer To Detect How Long The User Has Played Orbitron On A Trial Version
            mTrialModeTimer.Start();

            // Initialize Camera FOV To Match Default When In Game
            ResetCameraFOV();

            // Init Ship Fire Request Timer
            mPlayerDeathTimer = TimeSpan.FromSeconds(0);
            mShipFireRequestTimer = TimeSpan.FromMilliseconds(0);
            
            // Reset Auto Fire Variables
            mIsAutoFiring = false;
            mAutoFireIsUsingKeyboard = false;
            
            // Ship Shoudn't Ignore Fire Requests
            mIgnoreShipFireRequest = false;

            // Ship Shouldn't Be Guardian Mode
            mGuardianModeRingExploded = false;

            // Turn Off Debug Menu
            mDebugMenu.Disable();

            // Initialize Camera Shake
            mCameraShakeInfo.Init();


            // Make Sure There's No Voice Over Going On
            mVoiceOverAudioNotToBeTrumped = "";


            // Turn Off AccessibilityShortcutKeys When Running Fullscreen
            if (mGraphics.IsFullScreen)
                ToggleAccessibilityShortcutKeys(false);



            // Used To Show The Debug Line Texture
            mDEBUG_WhiteLineTexture = null;
            // The debug texture stays null until LoadGlobalAssets loads it.
            mDEBUG_WhiteLineTexture_Pos = Vector2.Zero;
            mDEBUG_WhiteLineTexture_Color = Color.White;



            // Don't Know Yet If User Used Keyboard To Enter Game
            // This Is To Allow Steam Achievement For Keyboard Use
            mUserIsEnteringGameWithKeyboard = false;


            // Clear Graphics Buffer
            GraphicsDevice.Clear(msBACKGROUND_COLOR);

            // Reset The Game Zoom
            mGuardianMode_GameOverCameraSkew = 0;

            // Call base.Initialize()
            base.Initialize();
        }








        // ----------------------------------------------
        // VOID FUNCTION:
        // - ResetAudioVolume
        //
        // 
        // DESCRIPTION:
        // - Called When beginning a level to restore the background sound if off.
        //   Only called if the Background sound is on and the player is in game menu
        // ----------------------------------------------        
        public void ResetAudioVolume()
        {
            // Both volumes are set to 1, the same full level PreloadAudio_End restores effects to,
            // whatever the player had set before.
            mUserPreferences.mMusicVolume = 1;
            mUserPreferences.mEffectsVolume = 1;
        }



        // ----------------------------------------------
        // BOOL FUNCTION:
        // - IsSaveDeviceReady
        // ----------------------------------------------
        public bool IsSaveDeviceReady()
        {
            // mSaveLoadManager is only created in LoadGlobalAssets, so this must not be called
            // before global assets are loaded.
            return mSaveLoadManager.IsSaveDeviceReady();
        }






        // ----------------------------------------------
        // VOID FUNCTION:
        // - LoadContent
        //
        // 
        // DESCRIPTION:
        // - Load Game Content
        // ----------------------------------------------        
        protected override void LoadContent()
        {

            mEnvironment = Content.Load<SceneEnvironment>("Environment/EnvironmentPC");
            // Both distances start at the environment's visible distance.
            mVisibleDistance_Fixed = mEnvironment.VisibleDistance;
            mVisibleDistance_Variable = mEnvironment.VisibleDistance;

            

            // mSplashScreen is set in the constructor, but the constructor returns before that
            // point when the video mode manager fails.
            if (mSplashScreen != null)
            {
                mSplashScreen.LoadContent();
            }


            // First Load Spritebatch
            if (mcSpriteBatch == null)
                mcSpriteBatch = new SpriteBatch(GraphicsDevice);


            // Setup Motion Blur Particle System Here
            mMotionBlur = new MotionBlurPostProcessor(mGraphics, Content);
            mSceneInterface.PostProcessManager.AddPostProcessor(mMotionBlur);
            mMotionBlur.Enabled = false;
            // mMotionBlur exists from here on, so the CacheVarsBasedOnVideoResolution call below
            // is the one that hands it the letterbox transform and flag.
            mMotionBlurDefaultEffect = null;


            // Cache Our Video Variables
            CacheVarsBasedOnVideoResolution();


            mSceneInterface.PostProcessManager.AddPostProcessor(new HighDynamicRangePostProcessor(mGraphics));
            // Preferences loaded from USER_PREFERENCES_FILE in the constructor were not applied
            // there, so this call is where they first take effect. With the defaults, this applies
            // them a second time.
            mSceneInterface.ApplyPreferences(mPreferences);



            // ------------------------------
            // Create And Initialize All DPSF Particle Systems
            // ------------------------------
            if (mcParticleSystemManager != null)
            {
                // Create The Explosion Shockwave Particle System
                if (mcExplosionShockwaveParticleSystem == null)
                {
                    // The null checks keep a repeated LoadContent from creating a second instance
                    // or adding one to the manager twice.
                    mcExplosionShockwaveParticleSystem = new DPSF.ParticleSystems.ShockwaveParticleSystem(this);
                    // DrawOrder sets the relative order: shockwave 100, ring shockwave 110, wave
                    // bomb 111, flying sparks 112, ring sector 113, explosion and debris 120, warp
                    // in 200, ship death 206. Explosion and debris share 120, so DrawOrder alone
                    // does not order those two.
                    mcExplosionShockwaveParticleSystem.DrawOrder = 100;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcExplosionShockwaveParticleSystem);
                }

                // Create The WaveBomb Particle System
                if (mcWaveBombParticleSystem == null)
                {
                    mcWaveBombParticleSystem = new DPSF.ParticleSystems.WaveBombParticleSystem(this);
                    mcWaveBombParticleSystem.DrawOrder = 111;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcWaveBombParticleSystem);
                }

                // Create The Ring Shockwave Particle System
                if (mcRingShockwaveParticleSystem == null)
                {
                    mcRingShockwaveParticleSystem = new DPSF.ParticleSystems.RingShockwaveParticleSystem(this);
                    mcRingShockwaveParticleSystem.DrawOrder = 110;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcRingShockwaveParticleSystem);
                }

                // Create The Ring Sector Explosion Particle System
                if (mcRingSectorExplosionParticleSystem == null)
                {
                    mcRingSectorExplosionParticleSystem = new DPSF.ParticleSystems.RingSectorExplosionParticleSystem(this);
                    mcRingSectorExplosionParticleSystem.DrawOrder = 113;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcRingSectorExplosionParticleSystem);
                }

                // Create The ExplosionParticleSystem
                if (mcExplosionParticleSystem == null)
                {
                    mcExplosionParticleSystem = new DPSF.ParticleSystems.ExplosionParticleSystem(this);
                    mcExplosionParticleSystem.DrawOrder = 120;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcExplosionParticleSystem);
                }

                // Create The ExplosionDebrisParticleSystem
                if (mcExplosionDebrisParticleSystem == null)
                {
                    mcExplosionDebrisParticleSystem = new DPSF.ParticleSystems.ExplosionDebrisParticleSystem(this);
                    mcExplosionDebrisParticleSystem.DrawOrder = 120;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcExplosionDebrisParticleSystem);
                }

                // Create The FlyingSparksParticleSystem
                if (mcFlyingSparksParticleSystem == null)
                {
                    mcFlyingSparksParticleSystem = new DPSF.ParticleSystems.FlyingSparksParticleSystem(this);
                    mcFlyingSparksParticleSystem.DrawOrder = 112;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcFlyingSparksParticleSystem);
                }

                // Create The WarpInParticleSystem
                if (mcWarpInParticleSystem == null)
                {
                    mcWarpInParticleSystem = new DPSF.ParticleSystems.WarpInParticleSystem(this);
                    mcWarpInParticleSystem.DrawOrder = 200;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcWarpInParticleSystem);
                }

                // Create The ShipDeathParticleSystem
                if (mcShipDeathParticleSystem == null)
                {
                    mcShipDeathParticleSystem = new DPSF.ParticleSystems.ShipDeathParticleSystem(this);
                    mcShipDeathParticleSystem.DrawOrder = 206;

                    // Once It Has Been Configured, Add It To The ParticleSystemManger
                    mcParticleSystemManager.AddParticleSystem(mcShipDeathParticleSystem);
                }

                // ------------------------------
                // Update Our Global UpdatesPerSecond Variable
                // ------------------------------
                mcParticleSystemManager.UpdatesPerSecond = miPARTICLE_SYSTEM_UPDATES_PER_SECOND;



                // ------------------------------
                // We Want All Our Particle Systems To Match The Updates Per Second
                // ------------------------------
                mcParticleSystemManager.SetUpdatesPerSecondForAllParticleSystems(miPARTICLE_SYSTEM_UPDATES_PER_SECOND);
            }



            // --------------------------------------------
            // Optimize WorldRenderableManager Component For SceneObjects
            // --------------------------------------------
            mSceneInterface.ObjectManager.Optimize();

			// Make Sure We Initialize Our Particle System Here
			InitializeCurrentParticleSystem();

        }




        // Checks to see if we've loaded global assets into the game
        public bool AreGlobalAssetsLoaded()
        {
            return mGlobalAssetsLoaded;
        }



        // Checks to see if we've loaded in game assets into the game
        public bool AreInGameAssetsLoaded()
        {
            return mInGameAssetsLoaded;
        }







        public void LoadFonts()
        {
            // Load Fonts
            mcFont_12 = Content.Load<SpriteFont>("Fonts/font_12");
            mcFont_14 = Content.Load<SpriteFont>("Fonts/font_14");
            mcFont_20 = Content.Load<SpriteFont>("Fonts/font_20");      // Load July 29 2011
            mcFont_24 = Content.Load<SpriteFont>("Fonts/font_24");
            mcFont_32 = Content.Load<SpriteFont>("Fonts/font_32");
            mcFont_36 = Content.Load<SpriteFont>("Fonts/font_36");      // Load July 29 2011
            mcFont_45 = Content.Load<SpriteFont>("Fonts/font_45");
        }








        // ----------------------------------------------
        // VOID FUNCTION:
        // - LoadGlobalAssets
        //
        // 
        // DESCRIPTION:
        // - Prepare The Global Assets Such As:
        //    -  Audio Manager
        //    -  MainMenu
        //    -  LensFlare
        //    -  Particle Effects
        //    -  Ring World
        // ----------------------------------------------        
        public void LoadGlobalAssets(GameTime game_time)
        {
            // mGlobalAssetsLoaded is only set at the end, so a call that throws part way leaves it
            // false and the next call repeats the whole load. The background loading thread
            // started below runs while everything in this method loads, and it is stopped just
            // before the flag is set.
            if (mGlobalAssetsLoaded)
                return;


            // *************************
			// Setup Our Background Loading Thread - Start A New Thread and Load Assets
            // *************************
			SetupBackgroundLoadingThread(game_time);


            // Calc World Matrix
            msWorldMatrix = Matrix.CreateScale(0.1f);

            // Setup Audio Camera Object
            mAudioCameraObject = new AudioCameraObject();



            // --------------------------------------------
            // Create AudioManager
            // Play Menu Music Initially
            // Start Loading The Sound Cues Into The AudioManager Here
            // --------------------------------------------
            mcAudioManager = new AudioManager(this);
            if (mcAudioManager != null)
            {
                mcAudioManager.Initialize(this, game_time);
            }



            // Start The Menu Music
            mcAudioManager.Play3DCue(AUDIO_STRING__Orbitron_Menu, mAudioCameraObject);



            // Start loading the audio here so when we actually play one, it will play back without
            // a delay. Loop through and use the 3DCue with our camera instance to make it silent.
            // We are manually releasing the instances to minimize latency during game play
            PreloadAudio_Start();



            // --------------------------------------------
            // Initialize WorldCubeRing
            // --------------------------------------------
            mRingWorld = new RingWorld();
            mRingWorld.Initialize(this, mSceneInterface, "Models/scene", msWorldMatrix, 0);



            // Setup The Ring Rotation Matrix
            RING_ROTATION_MATRIX = mRingWorld.SceneObject.RenderableMeshes[0].MeshToObject;


            // Load Sunburn Lights From Content Pipeline
            Scene lights = Content.Load<Scene>("Lights/Lights");
            // Submit All Required Lighting System Components to Managers
            mSceneInterface.ObjectManager.Submit(lights);
            // The same lights scene goes to both the object manager and the light manager, so each
            // receives the parts it handles.
            mSceneInterface.LightManager.Submit(lights);


            // --------------------------------------------
            // Initialize SaveLoadManager
            // --------------------------------------------
            if (mSaveLoadManager == null)
            {
                // Created only when null, unlike GameModeManager and AchievementManager below,
                // which are always replaced by new instances.
                mSaveLoadManager = new SaveLoadManager();
                mSaveLoadManager.Initialize(this);
            }

            // ---------------------------
            // Initialize GameManager To Calc High Scores
            // ---------------------------
            mGameModeManager = new GameModeManager();
            mGameModeManager.Initialize(this);

            // ---------------------------
            // Initialize AchievementManager
            // ---------------------------
            mAchievementManager = new AchievementManager();
            mAchievementManager.Initialize(this);

            // ---------------------------
            // Initialize FadeToBlackSystem
            // ---------------------------
            if (mFadeToBlackSystem == null)
            {
                mFadeToBlackSystem = new FadeToBlackSystem();
                mFadeToBlackSystem.Initialize(this);
            }

            // ---------------------------
            // Initialize VideoModeManager
            // ---------------------------
			if (mVideoModeManager == null)
			{
				mVideoModeManager = new VideoModeManager();
				mVideoModeManager.Initialize(this);
            }
            


            // --------------------------------------------
            // Create Lense Flare
            // --------------------------------------------
            mLensFlares = new System.Collections.Generic.List<LensFlareComponent>();

            // Staticly allocate lights 
            for (int x = 0; x < 5; x++)
            {
                LensFlareComponent mSingleLensFlare = new LensFlareComponent();

                // The position in the list fixes each flare's role: 0 sun, 1 sector, 2 and 3 power
                // shot, 4 engine. Only the sun flare lightens, so changing the count or order
                // changes which flare is which.
                bool is_sun = (x == 0);
                bool is_sector = (x == 1);
                bool is_power_shot = (x == 2 || x == 3);
                bool is_engine = (x == 4);
                bool bLighten = (x == 0 ? true : false);
                mSingleLensFlare.Initialize(this, is_sun, is_sector, is_power_shot, is_engine, bLighten);
                mLensFlares.Add(mSingleLensFlare);
                // The list is new in this method, so index x is always the flare just added.
                mLensFlares[x].LoadContent(mGraphics);
            }


            // --------------------------------------------
            // Initialize MainMenu
            // --------------------------------------------
            mMainMenu = new MainMenu();
            mMainMenu.Initialize(this);

            // --------------------------------------------
            // Initialize ShipSelectMenu
            // --------------------------------------------
            mShipSelectMenu = new ShipSelectMenu();
            mShipSelectMenu.Initialize(this);

            // --------------------------------------------
            // Initialize Credits
            // --------------------------------------------
            mCredits = new Credits();
            mCredits.Initialize(this);

            // --------------------------------------------
            // Initialize PauseMenu
            // --------------------------------------------
            mPauseMenu = new PauseMenu();
            mPauseMenu.Initialize(this);
            
            // --------------------------------------------
            // Initialize NagScreen
            // --------------------------------------------
            mNagScreen = new NagScreen();
            mNagScreen.Initialize(this);


            // --------------------------------------------
            // Create SpaceShip here
            // --------------------------------------------
            mSpaceShip = new SpaceShip();
            mSpaceShip.Initialize(this, mSceneInterface, "Models/ShipRed", msWorldMatrix, SHIP_TO_RING_DISTANCE_OFFSET);
            // Must follow mSpaceShip.Initialize; the radius comes from the ship model's bounding
            // sphere.
            RADIUS_SPACESHIP = mSpaceShip.SceneObject.ObjectBoundingSphere.Radius;


            // --------------------------------------------
            // Initialize pause menu textures once because they won't change
            // --------------------------------------------
            mPauseMenu.LoadContent();
            // These LoadContent calls come after every Initialize above. mDebugMenu was
            // initialized in the constructor.
            mNagScreen.LoadContent();
            mMainMenu.LoadContent();
            mAchievementManager.LoadContent();
            mCredits.LoadContent();
            mDebugMenu.LoadContent();
            mSaveLoadManager.LoadContent();
            mFadeToBlackSystem.LoadContent();



            // Load Skybox
            mSkyBox = Content.Load<Model>("Models/skybox/skybox");

            // Move Skybox To Behind Camera
            mSkyBoxWorld = Matrix.CreateTranslation(new Vector3(0, 0, -5))
                            * Matrix.CreateRotationX(-MathHelper.PiOver2)
                            * Matrix.CreateRotationY(-2.670354f);


            // -------------------------
            // DEBUG Only - Load The White Line Texture In
            // -------------------------
            mDEBUG_WhiteLineTexture = Content.Load<Texture2D>("Textures/WhiteLine");




            // --------------------------------------------
            // Stop the background loading thread
            // ---------------
            StopBackgroundLoadingThread();




            // -------------------------
            // We Finished Loading Our Global Assets
            // -------------------------
            mGlobalAssetsLoaded = true;


            // -----------------
            // Reset Elapsed Time Here To Not Get Bad FPS Code
            // -----------------
            ResetElapsedTime();
        }







        private void PreloadAudio_Start()
        {
            // Effects volume goes to zero before any cue starts, so each cue is loaded and started
            // without being heard. PreloadAudio_End sets it back to 1.0.
            SetUserPreferences_EffectsVolume(0.00f);

            mcAudioManager.Play3DCue(AUDIO_STRING__SND_Boostgate_Travel, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_Driller_WarpIn, mAudioCameraObject);
            mcAudioManager.PlayWarpInSFX();
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_GenericEnemy_Explosion01, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_GenericEnemy_Explosion02, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_GenericEnemy_Explosion03, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustSustained, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_180WhipTurn, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustRampUp, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_ForwardThrustWindDown, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_Fire01, mAudioCameraObject);
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PlayerShip_Fire02,  mAudioCameraObject);
        }

        private void PreloadAudio_End()
        {
            // Sets full volume, whatever the level was before PreloadAudio_Start.
            SetUserPreferences_EffectsVolume(1.0f);
        }
    }
}
