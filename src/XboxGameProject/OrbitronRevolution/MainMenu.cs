/*
 * Runs a front-end menu as a state machine on mState: a timed press-start screen, the full option
 * list, and submenus for game modes, audio, video resolution, scoreboards, milestones and a
 * loading screen. Each frame, Update routes input to the current state's handler or child screen,
 * and DrawText draws the matching screen plus button hints. Choosing an option starts a two-stage
 * slide that both paths share: draw methods move the heading up until mVertSlideComplete is set,
 * then Update slides the content in from the left. Initialize must come before LoadContent, since
 * it creates the child screens, and DrawFullMenu counts the visible lines that full-menu input
 * uses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
#region MainMenu

    /// <summary>
    /// Owns the menu's shared cursor, slide and fade state and four child screens (scoreboards,
    /// game modes, audio options, loading screen). It forwards Initialize, LoadContent,
    /// UnloadContent and VideoResolutionChanged to all four children.
    /// </summary>
    class MainMenu : IAudioEmitter
    {
        /// <summary>
        /// Menu states that Update and DrawText switch on. MENU_FULL_MENU has no case of its own in
        /// either switch, so it falls to the default branch, which handles and draws the full list.
        /// So does any value not listed.
        /// </summary>
        public enum Actions
        {
            MENU_PRESS_START,
            MENU_FULL_MENU,
            MENU_SUBMENU_GAMEMODES,
            MENU_SUBMENU_AUDIO_OPTIONS,
            MENU_SUBMENU_VIDEO_OPTIONS,
            MENU_SUBMENU_SCOREBOARDS,
            MENU_SUBMENU_MILESTONES,
            MENU_SUBMENU_LOADINGSCREEN,

            /// <summary>
            /// Sentinel equal to the number of states before it; it is not a screen, and if
            /// assigned it would fall to the full-menu default branch.
            /// </summary>
            Count
        }

        /// <summary>
        /// Row order of the full menu. Each value is an index into mMainMenuStrings and also the
        /// value of mCurrentLineSelected that selects that row, so this order must match the string
        /// order in Initialize.
        /// </summary>
        public enum DisplayedMenuOptions
        {
            MENU_SUBMENU_START_GAME,
            MENU_SUBMENU_AUDIO_OPTIONS,
            MENU_SUBMENU_VIDEO_OPTIONS,
            MENU_SUBMENU_HIGHSCORES,
            MENU_SUBMENU_MILESTONES,
            MENU_SUBMENU_CREDITS,
            MENU_SUBMENU_EXIT,
            /// <summary>
            /// Index 7, the only entry ever blanked, and it comes last. Since DrawFullMenu skips
            /// blank strings without leaving a gap, rows stay aligned with indices only while every
            /// blanked entry sits after every shown one.
            /// </summary>
            MENU_SUBMENU_BUY_GAME,

            Count
        }

        /// <summary>
        /// Capacity of mMainMenuStrings; Initialize fills eight entries and leaves indices 8 and 9
        /// null, which DrawFullMenu skips.
        /// </summary>
        private const int MAX_MAIN_MENU_LINES = 10;

        /// <summary>
        /// Alpha range for the pulsing selector bar, in byte units;
        /// UpdateDrawFESelectorTransparency bounces mFESelectorTransparency between these two
        /// values.
        /// </summary>
        private const float MIN_TRANSPARENCY = 120.0f;
        private const float MAX_TRANSPARENCY = 255.0f;

        private const float LOGO_MIN_TRANSPARENCY = 0.0f;
        private const float LOGO_MAX_TRANSPARENCY = 255.0f;
        /// <summary>
        /// The PRESS START prompt pulses between alpha 70 and 255, so once shown it never fully
        /// disappears; the logo only fades in from 0 to 255 and then holds.
        /// </summary>
        private const float PRESS_START_MIN_TRANSPARENCY = 70.0f;
        private const float PRESS_START_MAX_TRANSPARENCY = 255.0f;

        /// <summary>
        /// Seconds of game time before the logo appears, then seconds more before the prompt
        /// appears. The second timer starts only once the logo is shown, so the prompt appears a
        /// little after 6 seconds in total.
        /// </summary>
        private const int MIN_TIME_BEFORE_SHOWING_LOGO_ON_PRESS_START_SCREEN = 3;
        private const int MIN_TIME_BEFORE_SHOWING_INSTRUCTIONS_ON_PRESS_START_SCREEN = 3;

        /// <summary>
        /// HORIZ_SLIDE_SPEED goes through GetFrameBasedTimer for the content slide.
        /// VERT_SLIDE_SPEED is added to mVertSlideToTargetPosition directly on each submenu draw
        /// call, and doubled for scoreboards.
        /// </summary>
        private const int HORIZ_SLIDE_SPEED = 50;
        private const int VERT_SLIDE_SPEED = 4;

        // Variables
        #region Vars

        OrbitronGame                orbitron_game;
        /// <summary>
        /// Emitter position and orientation, exposed through the properties below; Velocity can be
        /// set only from this class or a subclass.
        /// </summary>
        Vector3                     position;
        Vector3                     forward;
        Vector3                     up;
        Vector3                     velocity;

        /// <summary>
        /// Current menu screen, read by Update, DrawText and DrawASelectHUD to choose input
        /// handling, drawing and hint dimming.
        /// </summary>
        public Actions              mState;
        /// <summary>
        /// Full-menu labels indexed by DisplayedMenuOptions. An empty string hides a row, and the
        /// submenu draw methods reuse these labels as their headings.
        /// </summary>
        private string[]            mMainMenuStrings;
        /// <summary>
        /// Cursor shared by every screen. In the full menu it is the row, and in the video submenu
        /// it is the resolution index. Entering most other submenus sets it to 0; scoreboards entry
        /// leaves it unchanged.
        /// </summary>
        private int                 mCurrentLineSelected;
        /// <summary>
        /// Number of non-empty rows counted during the last DrawFullMenu call, used as the
        /// down-navigation limit. It is 0 until the full menu has been drawn once, so down presses
        /// before then do nothing.
        /// </summary>
        private int                 mTotalNumLines_FullMenu;

        private Texture2D           mOrbitronLogo;
        private Texture2D           mOrbitronLogo_Glow;
        private Texture2D           mFirebaseLogo;

        private Texture2D           mASelectHUD_Texture;
        private Texture2D           mEnterSelectHUD_Texture;
        private Texture2D           mBBackHUD_Texture;
        private Texture2D           mEscBackHUD_Texture;
        private Texture2D           mUDNavigateHUD_Texture;

        private Texture2D           mController1_Texture;
        private Texture2D           mController2_Texture;
        private Texture2D           mController3_Texture;
        private Texture2D           mController4_Texture;

        private Texture2D           mFE_Selector;
        /// <summary>
        /// Selector alpha and its signed rate. The sign flips at each bound, so the rate field
        /// itself records whether the bar is fading up or down.
        /// </summary>
        private float               mFESelectorTransparency  = 0.0f;
        private float               mTRANSPARENCY_SPEED      = 3.0f;

        private Color               mColor_NotSelected = Color.DarkGray;
        private Color               mColor_Selected    = Color.White;
        private float               mLogoTransparency                       = 0.0f;
        /// <summary>
        /// Prompt alpha, set to PRESS_START_MIN_TRANSPARENCY when the prompt first appears and then
        /// pulsed by ProcessInput_PressStart using the signed PRESS_START_TRANSPARENCY_SPEED.
        /// </summary>
        private float               mPressStartTransparency;
        private float               LOGO_TRANSPARENCY_SPEED                 = 4.0f;
        private float               PRESS_START_TRANSPARENCY_SPEED          = 8.0f;
        private TimeSpan            mPressStartScreen_ShowLogoTimer         = TimeSpan.Zero;
        private TimeSpan            mPressStartScreen_ShowInstructionsTimer = TimeSpan.Zero;
        private bool                mShowLogoOnPressStartScreen             = false;
        private bool                mShowInstructionsOnPressStartScreen     = false;

        /// <summary>
        /// X position of the sliding submenu content. Entering a submenu puts it off-screen left,
        /// at -570 (or -610 or -900 for video). It rises to a clamp of 45 once the vertical slide
        /// has finished.
        /// </summary>
        int                         mHorizSlideToTargetPosition             = 0;
        /// <summary>
        /// How far the chosen heading has moved up from its row position. Its final value is
        /// lineToDisplayIdx * VERT_LINE_LEN, which places the heading on VERT_TEXT_START_POS.
        /// </summary>
        float                       mVertSlideToTargetPosition              = 0;
        /// <summary>
        /// Set by the submenu draw methods when the heading reaches the top row. It gates both the
        /// horizontal slide in Update and the drawing of most submenu content.
        /// </summary>
        bool                        mVertSlideComplete                      = false;

        private bool                mFirstTimeIn                            = true;

        ScoreboardsPC               mScoreboards                            = null;
        GameModes                   mGameModes                              = null;
        AudioOptions                mAudioOptions                           = null;
        LoadingScreen               mLoadingScreen                          = null;
        
        /// <summary>
        /// Index of the BUY GAME row. It is -1 until Initialize sets it, so ResetToPressStartScreen
        /// and Update must not run before Initialize.
        /// </summary>
        private int                 mBuyGameMenuOptionIndex                 = -1;

        private Texture2D           mSubMenu_VideoOptions_Texture;
        /// <summary>
        /// Height of the visible window of the video resolution list. It is -1 until
        /// SetVarsBasedOnResolution sets it to 17, or to 15 with hi-def text assets.
        /// </summary>
        private int                 MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME  = -1;
        /// <summary>
        /// Index of the first resolution drawn in the video list window, moved so that
        /// mCurrentLineSelected stays within top to top + MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME -
        /// 1.
        /// </summary>
        private int                 mCurrentTopMostVideoIdxDisplayed        = 0;

        /// <summary>
        /// Pixels the selector bar is drawn left of and above the text it highlights; recomputed by
        /// SetVarsBasedOnResolution.
        /// </summary>
        private int                 FE_SELECTOR_X_OFFSET                    = 45;
        private int                 FE_SELECTOR_Y_OFFSET                    = 3;
        private int                 VERT_LINE_LEN                           = 30;
        /// <summary>
        /// Y of the first full-menu row and the resting Y of every submenu heading; VERT_LINE_LEN
        /// is the spacing between rows.
        /// </summary>
        private int                 VERT_TEXT_START_POS                     = 90;

        #endregion
        // Properties
        #region Properties
        public OrbitronGame OrbitronGame
        {
            set { orbitron_game = value; }
            get { return orbitron_game; }
        }
        public Vector3 Position
        {
            set { position = value; }
            get { return position; }
        }
        public Vector3 Forward
        {
            set { forward = value; }
            get { return forward; }
        }
        public Vector3 Up
        {
            set { up = value; }
            get { return up; }
        }
        public Vector3 Velocity
        {
            protected set { velocity = value; }
            get { return velocity; }
        }
        #endregion

       // Methods
       // Mandatory Methods: Initialize, LoadContent, UnloadContent, Update
        #region Initialization

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public void Initialize(OrbitronGame orbitron_game)
        {
            // Stored first because SetVarsBasedOnResolution and the trial-mode check below both
            // call through it.
            this.OrbitronGame = orbitron_game;

            SetVarsBasedOnResolution();

            // Cleared here; DrawFullMenu recounts it on every full-menu draw.
            mTotalNumLines_FullMenu = 0;

            mMainMenuStrings = new string[MAX_MAIN_MENU_LINES]; 

            int idx = 0;
            mMainMenuStrings[idx] = "START GAME";                   idx++;
            mMainMenuStrings[idx] = "AUDIO OPTIONS";                idx++;
            mMainMenuStrings[idx] = "VIDEO OPTIONS";                idx++;
            mMainMenuStrings[idx] = "HIGHSCORES";                   idx++;
            mMainMenuStrings[idx] = "MILESTONES";                   idx++;
            mMainMenuStrings[idx] = "CREDITS";                      idx++;
            mMainMenuStrings[idx] = "EXIT";                         idx++;
            mMainMenuStrings[idx] = "BUY GAME";                     idx++;

            // Kept in a field because Update, ResetToPressStartScreen and the buy handler rewrite
            // this entry later.
            mBuyGameMenuOptionIndex = (int)DisplayedMenuOptions.MENU_SUBMENU_BUY_GAME;

            // Outside trial mode the entry is emptied, so DrawFullMenu neither draws nor counts
            // it, giving 7 rows instead of 8.
            if (this.OrbitronGame.IsTrialMode() == false)
            {
                mMainMenuStrings[mBuyGameMenuOptionIndex] = "";
            }

            // Starts the press-start reveal from scratch. Reset does not touch these timers or
            // flags, so only Initialize restarts the delayed logo and prompt.
            mLogoTransparency = LOGO_MIN_TRANSPARENCY;
            mPressStartTransparency = PRESS_START_MIN_TRANSPARENCY;
            mPressStartScreen_ShowLogoTimer = TimeSpan.Zero;
            mShowLogoOnPressStartScreen     = false;
            mPressStartScreen_ShowInstructionsTimer = TimeSpan.Zero;
            mShowInstructionsOnPressStartScreen = false;

            // Each child screen is created and initialized here. LoadContent, UnloadContent and
            // VideoResolutionChanged call into all four, so they require Initialize to have run.
            mScoreboards = new ScoreboardsPC();
            mScoreboards.Initialize(this.OrbitronGame);

            mGameModes = new GameModes();
            mGameModes.Initialize(this.OrbitronGame);

            mAudioOptions = new AudioOptions();
            mAudioOptions.Initialize(this.OrbitronGame);

            mLoadingScreen = new LoadingScreen();
            mLoadingScreen.Initialize(this.OrbitronGame);

            // Ends in the press-start state, which also restores the BUY GAME label; in the full
            // version, Update blanks it again on its first active frame.
            ResetToPressStartScreen();
        }

        /// <summary>
        /// Derives layout values from the current resolution. Called from Initialize and from
        /// VideoResolutionChanged, it must run before SetTopMostVideoIdxToDisplay, which reads
        /// MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME.
        /// </summary>
        private void SetVarsBasedOnResolution()
        {
            FE_SELECTOR_X_OFFSET   							= 45;
			int FE_SELECTOR_X_OFFSET_ADJUSTED               = (int)(this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(FE_SELECTOR_X_OFFSET));
			// Adding the difference leaves the field equal to the scaled value: with 45 scaled to
			// 60, the result is 45 + (60 - 45) = 60.
			FE_SELECTOR_X_OFFSET 							+= (FE_SELECTOR_X_OFFSET_ADJUSTED - FE_SELECTOR_X_OFFSET);

            FE_SELECTOR_Y_OFFSET                            = 3;
            MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME          = 17;
            VERT_LINE_LEN                                   = 30;
            // With hi-def text, the selector offset grows from 3 to 5 and lines go from 30 to 44
            // pixels, so fewer resolution rows fit: 15 instead of 17.
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                FE_SELECTOR_Y_OFFSET                        = 5;
                VERT_LINE_LEN                               = 44;
                MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME      = 15;
            }

            VERT_TEXT_START_POS                             = 90;
			// The literal 90 is reassigned first and then replaced by its scaled value, so
			// repeated calls start from the same base and do not compound the scaling.
			VERT_TEXT_START_POS                             = (int)(this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(VERT_TEXT_START_POS));
        }

        /// <summary>
        /// Returns to the press-start screen. It clears cursor and slide state through Reset, sets
        /// the state, restores the BUY GAME label and applies the menu sleep duration.
        /// </summary>
        public void ResetToPressStartScreen()
        {
            Reset();
            mState = Actions.MENU_PRESS_START;
            mMainMenuStrings[mBuyGameMenuOptionIndex] = "BUY GAME";

            this.OrbitronGame.SetSleepDurationTime_ForMenus();
        }
        public bool IsMenuOnPressStartScreen()
        {
            return (mState == Actions.MENU_PRESS_START);
        }

        /// <summary>
        /// Returns to the full list with the cursor on START GAME. Every exit from the game modes,
        /// audio, video, scoreboards and milestones submenus goes through here. It also calls the
        /// game's resets for visible distance and user music and effects volume, and disables the
        /// ring sector explosion effect.
        /// </summary>
        public void ResetToFullMenu()
        {
            Reset();
            mState = Actions.MENU_FULL_MENU;
            this.OrbitronGame.ResetVisibleDistance();
            this.OrbitronGame.ResetUserPreferences_MusicVolume();
            this.OrbitronGame.ResetUserPreferences_EffectsVolume();
            this.OrbitronGame.Disable_RingSectorExplosion_Effect();
            this.OrbitronGame.SetSleepDurationTime_ForMenus();
        }
        /// <summary>
        /// Shared by both reset paths. It puts the cursor back to 0 and clears slide state, so the
        /// next submenu entry slides from the start. It also disables ring motion blur, resets
        /// camera FOV and flushes keyboard and controller state.
        /// </summary>
        private void Reset()
        {
            this.OrbitronGame.DisableMotionBlurOnRing();
            mCurrentLineSelected = 0;
            mHorizSlideToTargetPosition                 = 0;
            mVertSlideToTargetPosition                  = 0;
            mVertSlideComplete                          = false;
            this.OrbitronGame.ResetCameraFOV();
            this.OrbitronGame.FlushKeyboardAndController();
        }

        /// <summary>
        /// Loads this class's textures, then each child's content. The resolution-dependent loaders
        /// are the same ones VideoResolutionChanged reruns; the four controller textures are loaded
        /// only here.
        /// </summary>
        public void LoadContent()
        {
            LoadOrbitronLogoBasedOnResolution();
            LoadFirebaseLogoBasedOnResolution();
            LoadFESelectorBasedOnResolution();
            LoadVideoOptionsBasedOnResolution();
            LoadButtonIconsBasedOnResolution();

            mController1_Texture = this.OrbitronGame.Content.Load<Texture2D>("Textures/MainMenu/Controller1HUD");
            mController2_Texture = this.OrbitronGame.Content.Load<Texture2D>("Textures/MainMenu/Controller2HUD");
            mController3_Texture = this.OrbitronGame.Content.Load<Texture2D>("Textures/MainMenu/Controller3HUD");
            mController4_Texture = this.OrbitronGame.Content.Load<Texture2D>("Textures/MainMenu/Controller4HUD");

            mScoreboards.LoadContent();

            mGameModes.LoadContent();

            mAudioOptions.LoadContent();

            mLoadingScreen.LoadContent();
        }

        private void LoadOrbitronLogoBasedOnResolution()
        {
            this.OrbitronGame.JustLoadObjectProperly(ref mOrbitronLogo,              "Textures/MainMenu/OrbitronLogo");
            this.OrbitronGame.JustLoadObjectProperly(ref mOrbitronLogo_Glow,         "Textures/MainMenu/OrbitronLogoGlow");
        }

        private void LoadFirebaseLogoBasedOnResolution()
        {
            this.OrbitronGame.JustLoadObjectProperly(ref mFirebaseLogo,              "Textures/MainMenu/FireBaseHUD");
        }

        /// <summary>
        /// Picks the selector bar texture. Clearing the field first means that if the load throws,
        /// the field is left null rather than holding the previous texture.
        /// </summary>
        private void LoadFESelectorBasedOnResolution()
        {
            if (mFE_Selector != null)
            {
                mFE_Selector = null;
            }

            string  asset_name;
            asset_name = "Textures/MainMenu/FESelector";
            // Hi-def text assets use the _HD variant of the selector texture.
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                asset_name += "_HD";
            }
            mFE_Selector = this.OrbitronGame.Content.Load<Texture2D>(asset_name);
        }

        private void LoadVideoOptionsBasedOnResolution()
        {
            this.OrbitronGame.JustLoadObjectProperly(ref mSubMenu_VideoOptions_Texture,          "Textures/MainMenu/Options/Options_Video");
        }

        private void LoadButtonIconsBasedOnResolution()
        {
            this.OrbitronGame.JustLoadObjectProperly(ref mASelectHUD_Texture,        "Textures/MainMenu/ASelectHUD");
            this.OrbitronGame.JustLoadObjectProperly(ref mEnterSelectHUD_Texture,    "Textures/MainMenu/EnterSelectHUD");
            this.OrbitronGame.JustLoadObjectProperly(ref mBBackHUD_Texture,          "Textures/MainMenu/BBackHUD");
            this.OrbitronGame.JustLoadObjectProperly(ref mEscBackHUD_Texture,        "Textures/MainMenu/EscBackHUD");
            this.OrbitronGame.JustLoadObjectProperly(ref mUDNavigateHUD_Texture,     "Textures/MainMenu/UDNavigateHUD");
        }
        /// <summary>
        /// Called when the display mode changes. It reloads the resolution-dependent textures, lets
        /// each child do the same, recomputes layout values and moves the video list window so the
        /// current resolution is visible.
        /// </summary>
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            LoadOrbitronLogoBasedOnResolution();
            LoadFirebaseLogoBasedOnResolution();
            LoadFESelectorBasedOnResolution();
            LoadVideoOptionsBasedOnResolution();
            LoadButtonIconsBasedOnResolution();

            mScoreboards.VideoResolutionChanged();
            mGameModes.VideoResolutionChanged();
            mAudioOptions.VideoResolutionChanged();
            mLoadingScreen.VideoResolutionChanged();

            // Layout values are recomputed before the window top because
            // SetTopMostVideoIdxToDisplay uses the new row count, which drops from 17 to 15 with
            // hi-def text.
            SetVarsBasedOnResolution();

            SetTopMostVideoIdxToDisplay();
        }

        /// <summary>
        /// Disposes and nulls each texture this class loaded, including the controller textures,
        /// and unloads the four child screens. The null checks let it run after a partial load.
        /// </summary>
        public void UnloadContent()
        {
            if (mOrbitronLogo != null)
            {
                mOrbitronLogo.Dispose();
                mOrbitronLogo = null;
            }
            if (mOrbitronLogo_Glow != null)
            {
                mOrbitronLogo_Glow.Dispose();
                mOrbitronLogo_Glow = null;
            }
            if (mFirebaseLogo != null)
            {
                mFirebaseLogo.Dispose();
                mFirebaseLogo = null;
            }
            
            if (mASelectHUD_Texture != null)
            {
                mASelectHUD_Texture.Dispose();
                mASelectHUD_Texture = null;
            }
            if (mEnterSelectHUD_Texture != null)
            {
                mEnterSelectHUD_Texture.Dispose();
                mEnterSelectHUD_Texture = null;
            }
            if (mBBackHUD_Texture != null)
            {
                mBBackHUD_Texture.Dispose();
                mBBackHUD_Texture = null;
            }
            if (mEscBackHUD_Texture != null)
            {
                mEscBackHUD_Texture.Dispose();
                mEscBackHUD_Texture = null;
            }
            if (mUDNavigateHUD_Texture != null)
            {
                mUDNavigateHUD_Texture.Dispose();
                mUDNavigateHUD_Texture = null;
            }

            if (mController1_Texture != null)
            {
                mController1_Texture.Dispose();
                mController1_Texture = null;
            }
            if (mController2_Texture != null)
            {
                mController2_Texture.Dispose();
                mController2_Texture = null;
            }
            if (mController3_Texture != null)
            {
                mController3_Texture.Dispose();
                mController3_Texture = null;
            }
            if (mController4_Texture != null)
            {
                mController4_Texture.Dispose();
                mController4_Texture = null;
            }

            if (mFE_Selector != null)
            {
                mFE_Selector.Dispose();
                mFE_Selector = null;
            }

            mScoreboards.UnloadContent();
            mGameModes.UnloadContent();
            mAudioOptions.UnloadContent();
            mLoadingScreen.UnloadContent();


            if (mSubMenu_VideoOptions_Texture != null)
            {
                mSubMenu_VideoOptions_Texture.Dispose();
                mSubMenu_VideoOptions_Texture = null;
            }
        }

        /// <summary>
        /// Per-frame entry point. It dispatches input on mState, then advances the horizontal
        /// content slide and the selector pulse. The dispatch and both animations are skipped while
        /// the window is inactive.
        /// </summary>
        public void Update(GameTime game_time)
        {
            if (mFirstTimeIn == true)
            {
                mFirstTimeIn = false;
            }

            if (this.OrbitronGame.IsActive == false)
            {
                // only take input when window is visible--ALT-TAB outta game then come back in, and ring will stop
                return;
            }

            // If I call IsTrialMode too soon, the GamerProfile is not yet initialized properly, resulting in all users 
            // appearing to be in Trial Mode on XBOX. So only call this to see if Trial Mode is active when I'm ready
            if (this.OrbitronGame.IsTrialMode() == false)
            {
                // Blanked on every active frame, so a label restored by ResetToPressStartScreen or
                // replaced by the buy handler disappears again once trial mode ends.
                mMainMenuStrings[mBuyGameMenuOptionIndex] = "";
            }

            // Child screens return false from Update or ProcessInput when they are finished. The
            // menu then resets to the full list, except for the loading screen, which hands off to
            // ship select.
            switch (mState)
            {
                case Actions.MENU_PRESS_START:
                {
                    ProcessInput_PressStart(game_time);
                    break;
                }

                case Actions.MENU_SUBMENU_GAMEMODES:
                {
                    bool stillActive = mGameModes.Update(game_time);
                    if (stillActive == false)
                    {
                        ResetToFullMenu();
                    }
                    break;
                }

                case Actions.MENU_SUBMENU_LOADINGSCREEN:
                {
                    // The loading screen animates first and then reads input. A false result
                    // starts the ship-select transition while mState stays on the loading screen.
                    mLoadingScreen.Update(game_time);
                    bool stillActive = mLoadingScreen.ProcessInput(game_time);
                    if (stillActive == false)
                    {
	                    this.OrbitronGame.TransitionFromMainMenuToShipSelect(game_time);
                    }
                    break;
                }

                case Actions.MENU_SUBMENU_AUDIO_OPTIONS:
                {
                    bool stillActive = mAudioOptions.Update(game_time);
                    if (stillActive == false)
                    {
                        ResetToFullMenu();
                    }
                    break;
                }

                case Actions.MENU_SUBMENU_VIDEO_OPTIONS:
                {
                    ProcessInput_SubMenu_VideoOptions(game_time);
                    break;
                }

                case Actions.MENU_SUBMENU_SCOREBOARDS:
                {
                    bool stillActive = mScoreboards.Update(game_time);
                    if (stillActive == false)
                    {
                        ResetToFullMenu();
                    }
                    break;
                }

                case Actions.MENU_SUBMENU_MILESTONES:
                {
                    // Milestones splits the work: the achievement manager updates its own state,
                    // and ProcessInput_SubMenu_Milestones handles Back and forwards other input to
                    // it.
                    this.OrbitronGame.mAchievementManager.Update(game_time);
                    ProcessInput_SubMenu_Milestones(game_time);
                    break;
                }

                default:
                {
                    // Handles MENU_FULL_MENU and any state without its own case.
                    ProcessInput_FullMenu(game_time);
                    break;
                }
            }

            // Slide for Milestones, Audio Options, Video Options, Scoreboards text
            if (mHorizSlideToTargetPosition < 45.0f && mVertSlideComplete == true)
            {
                // Content moves right by a frame-based step of speed 50, truncated to whole pixels
                // and clamped at 45, but only after the heading has finished its vertical slide.
                // For example, steps of 50 from -570 reach 30 on the twelfth step and clamp to 45
                // on the thirteenth.
                mHorizSlideToTargetPosition += (int)(this.OrbitronGame.GetFrameBasedTimer(game_time, HORIZ_SLIDE_SPEED));
                if (mHorizSlideToTargetPosition > 45.0f)
                {
                    mHorizSlideToTargetPosition = 45;
                }
            }

            UpdateDrawFESelectorTransparency(game_time);
        }

        /// <summary>
        /// Pulses the selector alpha between 120 and 255. The rate is added each frame; on crossing
        /// a bound, the value is clamped and the rate's sign is flipped.
        /// </summary>
        public void UpdateDrawFESelectorTransparency(GameTime game_time)
        {
            mFESelectorTransparency += this.OrbitronGame.GetFrameBasedTimer(game_time, mTRANSPARENCY_SPEED);
            if (mFESelectorTransparency > MAX_TRANSPARENCY)
            {
                mFESelectorTransparency = MAX_TRANSPARENCY;
                // Example: at 254 with a step of 3, the value reaches 257, is clamped to 255 and
                // the rate becomes -3, so the following frames fade down toward 120.
                mTRANSPARENCY_SPEED = -mTRANSPARENCY_SPEED;
            }
            else if (mFESelectorTransparency < MIN_TRANSPARENCY)
            {
                mFESelectorTransparency = MIN_TRANSPARENCY;
                mTRANSPARENCY_SPEED = -mTRANSPARENCY_SPEED;
            }
        }

        #endregion
        // Functions
        #region Functions

        public void GameStart(GameTime game_time)
        {
            // Puts the menu on the full list with the cursor on the first row. Unlike
            // ResetToFullMenu, it leaves slide state, camera and audio settings alone.
            mState = Actions.MENU_FULL_MENU;
            mCurrentLineSelected = 0;
        }

        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        /// <summary>
        /// Same as GameStart, and also sets mFirstTimeIn again.
        /// </summary>
        public void GameEnd()
        {
            mState = Actions.MENU_FULL_MENU;
            mCurrentLineSelected = 0;
            mFirstTimeIn = true;
        }

        public ScoreboardsPC GetScoreboards()
        {
            return mScoreboards;
        }


        // call repeatedly while ProcessInput is in this function
        // -- need to use GameTime object to ensure it works not matter what game frame speed
        private void ProcessInput_FullMenu(GameTime game_time)
        {
            if (this.OrbitronGame.IsFadingToBlack() || this.OrbitronGame.IsDebugMenu_FreeCam())
            {
                return;
            }

            // Pad state of the player chosen on the press-start screen, used for the stick checks
            // below.
            GamePadState gamePadState = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

            // Back signs the player out and returns to press start through the game object, unless
            // the fade-to-black system is active. This check sits outside the else-if chain below,
            // so a navigation or select press in the same frame is still processed.
            if (this.OrbitronGame.KeyWasJustPressed(Keys.Escape) || this.OrbitronGame.ButtonWasJustPressed(Buttons.Back))
            {
	            if (this.OrbitronGame.IsFadeToBlackSystemActive())
	            {
	            	return;
	            }
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_ForwardThrustWindDown", this.OrbitronGame.GetAudioCameraObject());
                this.OrbitronGame.SignPlayerOut();
                this.OrbitronGame.ResetToPressStartScreen();
            }

            if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Down) ||
                this.OrbitronGame.KeyWasJustPressed(Keys.S) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown) ||
                this.OrbitronGame.LeftStickWasJustPushedDown(gamePadState)
            )
            {
                // Bounded by the row count from the last DrawFullMenu: with 7 visible rows, the
                // cursor stops at index 6.
                if (mCurrentLineSelected < (mTotalNumLines_FullMenu - 1))
                {
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                    mCurrentLineSelected += 1;

                }
            }
            else if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Up) ||
                this.OrbitronGame.KeyWasJustPressed(Keys.W) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp) ||
                this.OrbitronGame.LeftStickWasJustPushedUp(gamePadState)
            )
            {
                if (mCurrentLineSelected > 0)
                {
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                    mCurrentLineSelected -= 1;
                }
            }
            else if 
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Enter) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.A)
            )
            {
                // Selection is ignored while sign-in is required or the VO_Orbitron cue is
                // playing; both checks return before the selection sound plays.
                if (this.OrbitronGame.IsSignInRequired())
                {
                    return;
                }

                // make sure to let the victory voiceover play all the way through--wait for the sound to finish
                if (this.OrbitronGame.mcAudioManager.IsPlaying("VO_Orbitron"))
                {
                    return;
                }

                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionSelection", this.OrbitronGame.GetAudioCameraObject());
                // Each branch compares the cursor with a DisplayedMenuOptions value, which is also
                // that row's index in mMainMenuStrings.
                if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_START_GAME)      // MENU_STARTGAME
                {
                    // Records whether Enter made the choice. DrawASelectHUD and DrawBBackHUD use
                    // this flag to pick keyboard or pad hint textures.
                    if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter))
                    {
                        this.OrbitronGame.mUserIsEnteringGameWithKeyboard = true;
                    }
                    else
                    {
                        this.OrbitronGame.mUserIsEnteringGameWithKeyboard = false;
                    }

                    // Entering a submenu puts the content off-screen at -570 and clears the
                    // vertical slide. The heading rises first, and the content then slides in.
                    mState = Actions.MENU_SUBMENU_GAMEMODES;
                    mGameModes.Reset();
                    mCurrentLineSelected = 0;
                    mHorizSlideToTargetPosition     = (int)(-570);
                    mVertSlideToTargetPosition      = 0.0f;
                    mVertSlideComplete              = false;
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionsSlideIn", this.OrbitronGame.GetAudioCameraObject());
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_AUDIO_OPTIONS)      // MENU_AUDIOOPTIONS
                {
                    mState = Actions.MENU_SUBMENU_AUDIO_OPTIONS;
                    mAudioOptions.Reset();
                    mCurrentLineSelected = 0;
                    mHorizSlideToTargetPosition     = (int)(-570);
                    mVertSlideToTargetPosition      = 0.0f;
                    mVertSlideComplete              = false;
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionsSlideIn", this.OrbitronGame.GetAudioCameraObject());
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_VIDEO_OPTIONS)      // MENU_VIDEOOPTIONS
                {
                    mState = Actions.MENU_SUBMENU_VIDEO_OPTIONS;
                    mCurrentLineSelected = 0;
					// Video content starts further left than the other submenus: -610, or -900
					// with hi-def assets.
					mHorizSlideToTargetPosition     = -610;
					if (this.OrbitronGame.ShouldUseHiDefAssets())
					{
						mHorizSlideToTargetPosition = -900;
					}
                    mVertSlideToTargetPosition      = 0.0f;
                    mVertSlideComplete              = false;
                    // The window top is set from the active resolution before the cursor is placed
                    // on it, so that row is visible on the first draw.
                    SetTopMostVideoIdxToDisplay();
                    mCurrentLineSelected = this.OrbitronGame.GetCurrentVideoResolutionIdx();
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionsSlideIn", this.OrbitronGame.GetAudioCameraObject());
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_HIGHSCORES)      // MENU_SCOREBOARDS
                {
                    // Scoreboards entry leaves mCurrentLineSelected unchanged and resets the
                    // scoreboards child after the slide-in cue.
                    mState = Actions.MENU_SUBMENU_SCOREBOARDS;
                    mHorizSlideToTargetPosition     = (int)(-570);
                    mVertSlideToTargetPosition      = 0.0f;
                    mVertSlideComplete              = false;
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionsSlideIn", this.OrbitronGame.GetAudioCameraObject());
                    mScoreboards.Reset();
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_MILESTONES)      // MENU_MILESTONES
                {
                    mState = Actions.MENU_SUBMENU_MILESTONES;
                    mCurrentLineSelected         = 0;
                    mHorizSlideToTargetPosition  = (int)(-570);
                    mVertSlideToTargetPosition   = 0.0f;
                    mVertSlideComplete           = false;
                    // The achievement manager is reset before the milestones screen is shown.
                    this.OrbitronGame.mAchievementManager.Reset();
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionsSlideIn", this.OrbitronGame.GetAudioCameraObject());
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_CREDITS)      // MENU_CREDITS
                {
                        this.OrbitronGame.TransitionFromMainMenuToCredits(game_time);
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_EXIT)      // EXIT GAME
                {
                    this.OrbitronGame.AskIfUserWantsToQuit();
                }
                else if (mCurrentLineSelected == (int)DisplayedMenuOptions.MENU_SUBMENU_BUY_GAME && this.OrbitronGame.IsTrialMode()) // BUY GAME
                {
                    // Did user just buy the game? If so, we need to reset so the Buy Game option goes away
                    if (this.OrbitronGame.CanUserBuyGame())
                    {
                        // Reached only in trial mode. If the game can be bought, the cursor
                        // returns to row 0, the bought flag is set and the sync manager starts.
                        // Otherwise the rejection cue plays (unless it is already playing), the
                        // label becomes SIGN INTO LIVE and the method returns before the sync
                        // start.
                        mCurrentLineSelected                    = 0;
                        this.OrbitronGame.mSimulateGameHasBeenBoughtOnPC = true;
                    }
                    else
                    {
                        if (this.OrbitronGame.mcAudioManager.IsPlaying("TrialMode_CantAccess") == false)
                        {
                            this.OrbitronGame.mcAudioManager.Play3DCue("TrialMode_CantAccess", this.OrbitronGame.GetAudioCameraObject());
                        }

                        mMainMenuStrings[mBuyGameMenuOptionIndex] = "SIGN INTO LIVE";
                        return;
                    }

                    this.OrbitronGame.InitiateSyncManagerToStart();
                }
            }
        }

        /// <summary>
        /// Chooses the first row of the video list window. The top is 0 if the current resolution
        /// fits in the first window; otherwise the top leaves it second from the bottom.
        /// </summary>
        private void SetTopMostVideoIdxToDisplay()
        {
            mCurrentTopMostVideoIdxDisplayed = 0;
            int AllowedIdx = MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME;
            int CurrentIdx = this.OrbitronGame.GetCurrentVideoResolutionIdx();

            if (CurrentIdx >= AllowedIdx)
            {
                int NumResolutions = this.OrbitronGame.GetNumVideoResolutionsSupported();
                // Example: current index 20 with 17 rows gives 20 - 17 + 2 = 5, so rows 5 to 21
                // are shown and row 20 is second from the bottom.
                mCurrentTopMostVideoIdxDisplayed = CurrentIdx - MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME + 2;
            }
        }

        // call repeatedly while ProcessInput is in this function
        // -- need to use GameTime object to ensure it works not matter what game frame speed
        private void ProcessInput_SubMenu_Milestones(GameTime game_time)
        {
            // Back plays a sound and returns to the full menu; on any other frame, the pad state
            // is forwarded to the achievement manager's menu input.
            if (this.OrbitronGame.IsFadingToBlack() || this.OrbitronGame.IsDebugMenu_FreeCam())
            {
                return;
            }

            GamePadState gamePadState = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

            if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Escape) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.Back)
            )
            {
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());
                ResetToFullMenu();
            }
            else
            {
                this.OrbitronGame.mAchievementManager.ProcessInputFromMenu(gamePadState); 
            }
        }

        // call repeatedly while ProcessInput is in this function
        // -- need to use GameTime object to ensure it works not matter what game frame speed
        private void ProcessInput_SubMenu_VideoOptions(GameTime game_time)
        {
            // Moves the cursor through the supported resolutions, scrolls the window and queues a
            // change on select; F2 toggles fullscreen.
            if (this.OrbitronGame.IsFadingToBlack() || this.OrbitronGame.IsDebugMenu_FreeCam())
            {
                return;
            }

            GamePadState gamePadState = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

            if (this.OrbitronGame.KeyWasJustPressed(Keys.Escape) || this.OrbitronGame.ButtonWasJustPressed(Buttons.Back))
            {
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());
                // Options are saved before leaving, so the resolution chosen here persists.
                this.OrbitronGame.SaveGameOptions();
                ResetToFullMenu();
            }
            else if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Down) ||
                this.OrbitronGame.KeyWasJustPressed(Keys.S) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown) ||
                this.OrbitronGame.LeftStickWasJustPushedDown(gamePadState)
            )
            {
                // The cursor stops at the last supported resolution.
                if (mCurrentLineSelected < (this.OrbitronGame.GetNumVideoResolutionsSupported() - 1))
                {
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                    mCurrentLineSelected += 1;
                    // Scrolls down when the cursor moves past the window. With top 0 and 17 rows,
                    // moving the cursor from 16 to 17 gives 17 - 0 >= 17, so the top becomes 1.
                    if ((mCurrentLineSelected - mCurrentTopMostVideoIdxDisplayed) >= MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME)
                    {
                        mCurrentTopMostVideoIdxDisplayed += 1;
                    }
                }
            }
            else if (this.OrbitronGame.KeyWasJustPressed(Keys.F2))
            {
                this.OrbitronGame.ToggleFullScreen();
            }
            else if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Up) ||
                this.OrbitronGame.KeyWasJustPressed(Keys.W) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp) ||
                this.OrbitronGame.LeftStickWasJustPushedUp(gamePadState)
            )
            {
                if (mCurrentLineSelected > 0)
                {
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                    mCurrentLineSelected -= 1;
                    // Scrolls up when the cursor moves above the window top.
                    if (mCurrentLineSelected < mCurrentTopMostVideoIdxDisplayed)
                    {
                        mCurrentTopMostVideoIdxDisplayed -= 1;
                    }
                }
            }
            else if
            (
                this.OrbitronGame.KeyWasJustPressed(Keys.Enter) ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.A)
            )
            {
                // Selecting the active resolution does nothing. Otherwise the index is queued in
                // ChangeVideoSettingsNextFrame, and any value other than -1 there makes
                // DrawSubMenu_VideoOptions show Resizing....
                if (mCurrentLineSelected != this.OrbitronGame.GetCurrentVideoResolutionIdx())
                {
                    this.OrbitronGame.ChangeVideoSettingsNextFrame = mCurrentLineSelected;
                }
            }
        }

        // call repeatedly while ProcessInput is in this function
        // -- need to use GameTime object to ensure it works not matter what game frame speed
        private void ProcessInput_PressStart(GameTime game_time)
        {
            // Runs the press-start screen: advances the reveal timers and fades, then checks pads
            // One to Four and the Enter key to move to the full menu.
            if (this.OrbitronGame.IsFadingToBlack() || this.OrbitronGame.IsDebugMenu_FreeCam())
            {
                return;
            }

            if (mShowLogoOnPressStartScreen == false)
            {
                // Counts ElapsedGameTime. Because the comparison is strict, the logo appears on
                // the first frame past 3 seconds.
                mPressStartScreen_ShowLogoTimer += game_time.ElapsedGameTime;
                if (mPressStartScreen_ShowLogoTimer > TimeSpan.FromSeconds(MIN_TIME_BEFORE_SHOWING_LOGO_ON_PRESS_START_SCREEN))
                {
                    mShowLogoOnPressStartScreen = true;
                    mLogoTransparency = LOGO_MIN_TRANSPARENCY;
                }

            }
            else   // OK to show logo, now check for instructions
            {
                if (mShowInstructionsOnPressStartScreen == false)
                {
                    mPressStartScreen_ShowInstructionsTimer += game_time.ElapsedGameTime;
                    if (mPressStartScreen_ShowInstructionsTimer > TimeSpan.FromSeconds(MIN_TIME_BEFORE_SHOWING_INSTRUCTIONS_ON_PRESS_START_SCREEN))
                    {
                        mShowInstructionsOnPressStartScreen = true;
                        mPressStartTransparency = PRESS_START_MIN_TRANSPARENCY;
                    }
                }
            }

            // The logo only fades in, clamped at 255; DrawFullMenu also forces it to full.
            if (mShowLogoOnPressStartScreen == true)
            {
                mLogoTransparency += this.OrbitronGame.GetFrameBasedTimer(game_time, LOGO_TRANSPARENCY_SPEED);
                if (mLogoTransparency > LOGO_MAX_TRANSPARENCY)
                {
                    mLogoTransparency = LOGO_MAX_TRANSPARENCY;
                }
            }
            if (mShowInstructionsOnPressStartScreen == true)
            {
                // The prompt bounces between 70 and 255 by flipping the sign of
                // PRESS_START_TRANSPARENCY_SPEED at each bound, the same scheme the selector pulse
                // uses.
                float tempTransparency = this.OrbitronGame.GetFrameBasedTimer(game_time, PRESS_START_TRANSPARENCY_SPEED);
                mPressStartTransparency += tempTransparency;
                if (mPressStartTransparency > PRESS_START_MAX_TRANSPARENCY)
                {
                    mPressStartTransparency = PRESS_START_MAX_TRANSPARENCY;
                    PRESS_START_TRANSPARENCY_SPEED = -PRESS_START_TRANSPARENCY_SPEED;
                }
                else if (mPressStartTransparency < PRESS_START_MIN_TRANSPARENCY)
                {
                    mPressStartTransparency = PRESS_START_MIN_TRANSPARENCY;
                    PRESS_START_TRANSPARENCY_SPEED = -PRESS_START_TRANSPARENCY_SPEED;
                }
            }

            // Explicitly check for controllers 1 thru 4 to see if the presee Start button
            // Note: The first controller found becomes the controller used for menu selection
            for (PlayerIndex loop_idx = PlayerIndex.One; loop_idx <= PlayerIndex.Four; loop_idx++)
            {
                // Start is tested as held, not just pressed. The first pad in index order with
                // Start down becomes the menu pad through PressStartActivated, and the loop stops.
                GamePadState gamePadState = GamePad.GetState(loop_idx);
                if (gamePadState.Buttons.Start == ButtonState.Pressed)
                {
                    this.OrbitronGame.PressStartActivated(loop_idx);
                    mState = Actions.MENU_FULL_MENU;
                    this.OrbitronGame.mUserIsEnteringGameWithKeyboard = false;
                    break;
                }
            }

            // Checked after the pad loop. If a pad's Start and Enter register in the same frame,
            // PressStartActivated runs twice and the result is player One with the keyboard flag
            // set. Input is read even before the prompt appears.
            if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter))
            {
                this.OrbitronGame.PressStartActivated(PlayerIndex.One);
                mState = Actions.MENU_FULL_MENU;
                this.OrbitronGame.mUserIsEnteringGameWithKeyboard = true;
            }
        }
        #endregion
        #region DrawText

        // Draw2D overlay of sprite
        // --- uses graphics device from DrawText interface ---
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Draws the screen for mState; as in Update, the full menu is the default branch.
            switch (mState)
            {
                case Actions.MENU_PRESS_START:
                {
                    DrawSubMenu_PressStart(graphics, sprite_batch, this.OrbitronGame.mcFont_24);
                    break;
                }

                case Actions.MENU_SUBMENU_GAMEMODES:
                {
                    DrawSubMenu_GameModes(graphics, sprite_batch);
                    break;
                }

                case Actions.MENU_SUBMENU_LOADINGSCREEN:
                {
                    mLoadingScreen.DrawText(graphics, sprite_batch);
                    break;
                }

                case Actions.MENU_SUBMENU_AUDIO_OPTIONS:
                {
                    DrawSubMenu_AudioOptions(graphics, sprite_batch);
                    break;
                }

                case Actions.MENU_SUBMENU_VIDEO_OPTIONS:
                {
                    DrawSubMenu_VideoOptions(graphics, sprite_batch);
                    break;
                }

                case Actions.MENU_SUBMENU_SCOREBOARDS:
                {
                    DrawSubMenu_Scoreboards(graphics, sprite_batch);
                    break;
                }

                case Actions.MENU_SUBMENU_MILESTONES:
                {
                    DrawSubMenu_Milestones(graphics, sprite_batch);
                    break;
                }

                default:
                {
                    DrawFullMenu(graphics, sprite_batch);
                    break;
                }
            }

            // Button hints are drawn on every screen except press start and the loading screen.
            if (mState != Actions.MENU_PRESS_START && mState != Actions.MENU_SUBMENU_LOADINGSCREEN)
            {
                DrawASelectHUD(sprite_batch);
                DrawBBackHUD(sprite_batch);
                DrawUDNavigateHUD(sprite_batch);
            }
        }

        /// <summary>
        /// Draws the logo and the pulsing prompt only after their timers in ProcessInput_PressStart
        /// have released them.
        /// </summary>
        private void DrawSubMenu_PressStart(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            if (mShowLogoOnPressStartScreen == true)
            {
                DrawOrbitronLogo(sprite_batch);
            }

            if (mShowInstructionsOnPressStartScreen == true)
            {
                Color   text_color = Color.White;
                // Alpha comes from the pulsing value cast to a byte; the 70 to 255 range keeps the
                // cast in bounds.
                text_color.A = (byte)mPressStartTransparency;
                string  pressStart = "PRESS START";

                GamePadState gamePadState = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());
                pressStart = "PRESS START";
                // The prompt text depends on whether the menu pad is connected: PRESS ENTER
                // without it, PRESS START or ENTER with it.
                if (gamePadState.IsConnected == false)
                {
                    pressStart = "PRESS ENTER";
                }
                else
                {
                    pressStart = "PRESS START or ENTER";
                }

                // X is scaled for resolution while Y stays at 90.
                float  textXPos = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
                float  textYPos = (float)(90);

                sprite_batch.DrawString(font, pressStart, new Vector2(textXPos, textYPos), text_color);
            }
        }

        /// <summary>
        /// Draws each non-empty label in row order, puts the selector behind the cursor row and
        /// recounts the visible rows for input.
        /// </summary>
        private void DrawFullMenu(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            float   textXPos            = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            float   vertTextStartPos    = VERT_TEXT_START_POS;
            int     vertLineLen         = VERT_LINE_LEN;
            SpriteFont font = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = (SpriteFont)this.OrbitronGame.mcFont_32;
            }

            mTotalNumLines_FullMenu = 0;

            for (int loop_idx = 0; loop_idx < MAX_MAIN_MENU_LINES; loop_idx++)
            {
                // Null and empty entries are skipped without advancing Y, so hidden rows leave no
                // gap; the cursor is still compared with the array index.
                if (mMainMenuStrings[loop_idx] != null && mMainMenuStrings[loop_idx] != "")
                {
                    Color   text_color = mColor_NotSelected;
                    if (mCurrentLineSelected == loop_idx)
                    {
                        text_color = mColor_Selected;
                        DrawFESelector(sprite_batch, textXPos, vertTextStartPos);
                    }

                    sprite_batch.DrawString(font, mMainMenuStrings[loop_idx], new Vector2(textXPos, vertTextStartPos), text_color);

                    mTotalNumLines_FullMenu += 1;

                    // Example: with a start of 90 and a line length of 30, rows land at 90, 120,
                    // 150 and so on.
                    vertTextStartPos += vertLineLen;
                }
            }


            // Forces the logo to full opacity on this screen; the stored value stays at 255
            // afterward.
            mLogoTransparency = LOGO_MAX_TRANSPARENCY;
            DrawOrbitronLogo(sprite_batch);
            DrawCompanyLogo(sprite_batch);
        }
        /// <summary>
        /// Draws the glow texture, then the logo over it, at a fixed 60, 290, with Y scaled only
        /// above 720 lines. Both sizes go through the high-res texture scaling helpers.
        /// </summary>
        private void DrawOrbitronLogo(SpriteBatch sprite_batch)
        {
            float logoXPos              = 60;
            float logoYPos              = 290;
            // While the pause menu is active, the logo is drawn at alpha 128 for this call only.
            // The saved value is restored afterward, so fade-in progress is kept.
            float temp_logo_transparency = mLogoTransparency;

            if (this.OrbitronGame.IsPauseMenuActive())
            {
                mLogoTransparency = 128.0f;
            }
            Color logo_draw_color = Color.White;
            logo_draw_color.A = (byte)mLogoTransparency;
            mLogoTransparency = temp_logo_transparency;

            if (this.OrbitronGame.gScreenSize_Height > 720)
            {
                logoYPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(logoYPos);
            }

            int logoHeight      = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mOrbitronLogo_Glow.Height);
            int logoWidth       = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mOrbitronLogo_Glow.Width);

            // The device blend state is switched to additive for the glow and then put back, so
            // later draws see the previous state.
            BlendState temp     = this.OrbitronGame.mGraphics.GraphicsDevice.BlendState;
            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = BlendState.Additive;
            sprite_batch.Draw(mOrbitronLogo_Glow, new Rectangle((int)logoXPos, (int)logoYPos, logoWidth, logoHeight), null, logo_draw_color);
            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = temp;

            logoHeight      = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mOrbitronLogo.Height);
            logoWidth       = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mOrbitronLogo.Width);

            sprite_batch.Draw(mOrbitronLogo, new Rectangle((int)logoXPos, (int)logoYPos, logoWidth, logoHeight), null, logo_draw_color);
        }

        /// <summary>
        /// Shows the START GAME heading on the top row and, once the vertical slide is done, the
        /// game mode content at the current horizontal slide.
        /// </summary>
        private void DrawSubMenu_GameModes(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            SpriteFont font = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = (SpriteFont)this.OrbitronGame.mcFont_32;
            }

            if (mVertSlideComplete == true)
            {
                // Content is drawn at the current horizontal slide, which starts off-screen and
                // moves in on later Update calls.
                mGameModes.DrawText(sprite_batch, font, mHorizSlideToTargetPosition);
            }


            int     lineToDisplayIdx = 0;

            // Slide vertically to the line we want to start on
            float   vertTextStartPos = VERT_TEXT_START_POS + lineToDisplayIdx * VERT_LINE_LEN;
	        // With lineToDisplayIdx 0, the heading already sits on VERT_TEXT_START_POS. The test
	        // fails, and the else branch completes the slide on the first draw.
	        if (mVertSlideComplete == false && ((vertTextStartPos - mVertSlideToTargetPosition) > VERT_TEXT_START_POS))
	        {
		        mVertSlideToTargetPosition += VERT_SLIDE_SPEED;
		        if ((vertTextStartPos - mVertSlideToTargetPosition) < VERT_TEXT_START_POS)
		        {
			        mVertSlideToTargetPosition = lineToDisplayIdx * VERT_LINE_LEN;
			        mVertSlideComplete = true;
		        }
	        }
	        else
	        {
		        mVertSlideComplete = true;
	        }

            float textXPos = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            float textYPos = vertTextStartPos - mVertSlideToTargetPosition;
            DrawFESelector(sprite_batch, textXPos, textYPos);

            Color text_color = mColor_Selected;
            sprite_batch.DrawString(font, mMainMenuStrings[(int)DisplayedMenuOptions.MENU_SUBMENU_START_GAME], new Vector2(textXPos, textYPos), text_color);

            DrawCompanyLogo(sprite_batch);
        }

        public void Show_PressAToContinueTexture(SpriteBatch sprite_batch)
        {
            mLoadingScreen.Show_PressAToContinueTexture(sprite_batch);
        }

        public void UpdateLoadingScreenTransparency(GameTime game_time)
        {
            mLoadingScreen.UpdateTransparency(game_time);
        }

        /// <summary>
        /// Same pattern as game modes, but the heading comes from row 1 and has to slide up one
        /// line.
        /// </summary>
        private void DrawSubMenu_AudioOptions(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            SpriteFont  font        = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = (SpriteFont)this.OrbitronGame.mcFont_32;
            }
            float       textXPos    = mHorizSlideToTargetPosition;
            float       textYPos    = (float)(this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(140));

            if (mVertSlideComplete == true)
            {
                mAudioOptions.DrawText(sprite_batch, font, mHorizSlideToTargetPosition);
            }


            // Slide vertically to the line we want to start on
            int     lineToDisplayIdx    = 1;
            // Example: with a start of 90 and a line of 30, the heading starts at 120 and the
            // target grows by 4 each draw. At target 32 the gap is 88 < 90, so the target snaps to
            // 30 and the heading rests at 120 - 30 = 90.
            float   vertTextStartPos    = VERT_TEXT_START_POS + 1 * VERT_LINE_LEN;
	        if (mVertSlideComplete == false && (vertTextStartPos - mVertSlideToTargetPosition) > VERT_TEXT_START_POS)
	        {
		        mVertSlideToTargetPosition += VERT_SLIDE_SPEED;
		        if ((vertTextStartPos - mVertSlideToTargetPosition) < VERT_TEXT_START_POS)
		        {
			        mVertSlideToTargetPosition = lineToDisplayIdx * VERT_LINE_LEN;
			        mVertSlideComplete = true;
		        }
	        }
	        else
	        {
		        mVertSlideComplete = true;
	        }

            textXPos = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            textYPos = vertTextStartPos - mVertSlideToTargetPosition;
            DrawFESelector(sprite_batch, textXPos, textYPos);

            Color text_color = mColor_Selected;
            sprite_batch.DrawString(font, mMainMenuStrings[1], new Vector2(textXPos, textYPos), text_color);

            DrawCompanyLogo(sprite_batch);
        }

        /// <summary>
        /// Draws the video panel at the sliding X, then the resolution rows once the heading has
        /// arrived, then the VIDEO OPTIONS heading, then either a Resizing... notice or the key
        /// instructions.
        /// </summary>
        private void DrawSubMenu_VideoOptions(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            SpriteFont  font                    = (SpriteFont)this.OrbitronGame.mcFont_12;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                    font = (SpriteFont)this.OrbitronGame.mcFont_24;
            }
            int         textXPos                = mHorizSlideToTargetPosition;
            int         textYPos                = (int)(this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(140));
            int         numVideoResolutions     = this.OrbitronGame.GetNumVideoResolutionsSupported();

            // The panel's scaled size also lays out the rows, columns and footer, as fractions of
            // that size.
            int sub_manu_video_options_texture_height   = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mSubMenu_VideoOptions_Texture.Height);
            int sub_manu_video_options_texture_width	= this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mSubMenu_VideoOptions_Texture.Width);

            sprite_batch.Draw((Texture2D)mSubMenu_VideoOptions_Texture, new Rectangle(textXPos, textYPos, sub_manu_video_options_texture_width, sub_manu_video_options_texture_height), null, Color.White);

            int     rect_video_height   = sub_manu_video_options_texture_height;
            int     rect_video_tempY    = textYPos;

            if (mVertSlideComplete == true)
            {
                textYPos += 85;
                textXPos += 46;

                int text_line_incr = 20;
                if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
                {
                    textYPos += 40;
                    textXPos += 20;
                    text_line_incr = 30;
                }

                // Rows start 18% of the way down the panel: for a panel 500 pixels high at Y 140,
                // that is 140 + 90 = 230.
                textYPos = (int)(rect_video_tempY + rect_video_height * 0.18f);

                // Draws up to MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME rows from the window top,
                // stopping early at the end of the supported list.
                for (int loop_idx = mCurrentTopMostVideoIdxDisplayed; loop_idx < (mCurrentTopMostVideoIdxDisplayed + MAX_VIDEO_MODES_TO_DISPLAY_AT_ONE_TIME); loop_idx++)
                {
                    // make sure not traversing past the number of valid video modes
                    if (loop_idx >= numVideoResolutions)
                    {
                        break;
                    }

                    Microsoft.Xna.Framework.Graphics.DisplayMode display_mode = this.OrbitronGame.GetVideoResolutionAtIdx(loop_idx);
                    Color text_color = Color.White;
                    // The cursor row is yellow and takes precedence over the active resolution's
                    // green.
                    if (loop_idx == mCurrentLineSelected)
                    {
                        text_color = Color.Yellow;
                    }
                    else if (loop_idx == this.OrbitronGame.GetCurrentVideoResolutionIdx())
                    {
                        text_color = Color.Green;
                    }

                    // Width and height, as in 1280 X 720.
                    sprite_batch.DrawString(font, display_mode.Width.ToString() + " X " + display_mode.Height.ToString(), new Vector2(textXPos, textYPos), text_color);

                    string  bit_depth = "";
                    // Only Bgr565 modes get a (16 bit) tag; every other format leaves that column
                    // empty.
                    if (display_mode.Format == Microsoft.Xna.Framework.Graphics.SurfaceFormat.Bgr565)
                    {
                        bit_depth = " (16 bit)";
                    }
                    // The bit-depth column sits 25% of the panel width from the row X (35% with
                    // hi-def assets); the aspect column sits at 67%.
                    int tempXPos = (int)(sub_manu_video_options_texture_width * 0.25f);
                    if (this.OrbitronGame.ShouldUseHiDefAssets())
                    {
                        tempXPos = (int)(sub_manu_video_options_texture_width * 0.35f);
                    }
                    sprite_batch.DrawString(font, bit_depth, new Vector2(textXPos + tempXPos, textYPos), text_color);

                    tempXPos = (int)(sub_manu_video_options_texture_width * 0.67f);
                    string aspect_ratio  = ConvertAspectRatio(display_mode.AspectRatio);
                    sprite_batch.DrawString(font, aspect_ratio, new Vector2(textXPos + tempXPos, textYPos), text_color);

                    textYPos += text_line_incr;
                }

            }

            // Slide vertically to the line we want to start on
            int     lineToDisplayIdx    = 1;
            float   vertTextStartPos    = VERT_TEXT_START_POS + lineToDisplayIdx * VERT_LINE_LEN;
	        if (mVertSlideComplete == false && ((vertTextStartPos - mVertSlideToTargetPosition) > VERT_TEXT_START_POS))
            {
		        mVertSlideToTargetPosition += VERT_SLIDE_SPEED;
		        if ((vertTextStartPos - mVertSlideToTargetPosition) < VERT_TEXT_START_POS)
		        {
			        mVertSlideToTargetPosition = lineToDisplayIdx * VERT_LINE_LEN;
			        mVertSlideComplete = true;
		        }
	        }
	        else
	        {
		        mVertSlideComplete = true;
	        }

            // The heading uses the larger menu font, while the rows use the smaller font chosen at
            // the top.
            font = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = (SpriteFont)this.OrbitronGame.mcFont_32;
            }
            textXPos = (int)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            textYPos = (int)(vertTextStartPos - mVertSlideToTargetPosition);
            DrawFESelector(sprite_batch, textXPos, textYPos);

            Color text_color1 = mColor_Selected;
            sprite_batch.DrawString(font, mMainMenuStrings[(int)(DisplayedMenuOptions.MENU_SUBMENU_VIDEO_OPTIONS)], new Vector2(textXPos, textYPos), text_color1);

            // A value of -1 means no change is queued. Otherwise Resizing... is drawn near the
            // panel bottom, at 92% of its height, in place of the instructions.
            if (this.OrbitronGame.ChangeVideoSettingsNextFrame != -1)
            {
                textXPos = (int)mHorizSlideToTargetPosition + 40;
                textYPos = (int)(rect_video_tempY + rect_video_height * 0.92f);

                sprite_batch.DrawString(this.OrbitronGame.mcFont_14, "Resizing...", new Vector2(textXPos, textYPos), Color.Red);
            }
            else
            {
                SpriteFont temp = this.OrbitronGame.mcFont_14;
                textXPos = (int)mHorizSlideToTargetPosition + 22;
                textYPos = (int)(rect_video_tempY + rect_video_height * 1.02f);

                Vector2 temp2 = new Vector2(textXPos, textYPos);
                string instructions = "F2 TOGGLES FULLSCREEN  |  F3 TOGGLES SHADOWS";
                // From 768 lines up, the instructions split over two lines, placed just below the
                // panel at 102% of its height.
                if (this.OrbitronGame.gScreenSize_Height >= 768)
                {
                    instructions = "F2 TOGGLES FULLSCREEN\nF3 TOGGLES SHADOWS";
                }
                sprite_batch.DrawString(temp, instructions, temp2, Color.White);
            }

            DrawCompanyLogo(sprite_batch);
        }

        /// <summary>
        /// The scoreboards heading comes from row 2 and slides at twice the usual vertical speed.
        /// </summary>
        private void DrawSubMenu_Scoreboards(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            if (mVertSlideComplete == true)
            {
                // The scoreboards child gets the graphics device manager as well as the slide
                // position.
                mScoreboards.DrawText(graphics, sprite_batch, mHorizSlideToTargetPosition);
            }

            // animate scoreboards vertically to desired resting place
            int lineToDisplayIdx = 2;
            float vertTextStartPos = VERT_TEXT_START_POS + lineToDisplayIdx * VERT_LINE_LEN;
            if (mVertSlideComplete == false && (vertTextStartPos - mVertSlideToTargetPosition) > VERT_TEXT_START_POS)
            {
                // Example: with a start of 90 and a line of 30, the heading starts at 150 and the
                // target grows by 8 per draw. At 64 the gap is 86 < 90, so the target snaps to 60
                // and the heading rests at 90.
                mVertSlideToTargetPosition += VERT_SLIDE_SPEED * 2;
                if ((vertTextStartPos - mVertSlideToTargetPosition) < VERT_TEXT_START_POS)
                {
                    mVertSlideToTargetPosition = lineToDisplayIdx * VERT_LINE_LEN;
                    mVertSlideComplete = true;
                }
            }
            else
            {
                mVertSlideComplete = true;
            }

            float textXPos = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            float textYPos = (vertTextStartPos - mVertSlideToTargetPosition);
            SpriteFont temp = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                temp = (SpriteFont)this.OrbitronGame.mcFont_32;
            }
            DrawFESelector(sprite_batch, textXPos, textYPos);
            sprite_batch.DrawString(temp, mMainMenuStrings[(int)DisplayedMenuOptions.MENU_SUBMENU_HIGHSCORES], new Vector2(textXPos, textYPos), mColor_Selected);

            DrawCompanyLogo(sprite_batch);
        }

        /// <summary>
        /// Draws the MILESTONES heading while the achievement manager draws the content. Unlike the
        /// other submenus, the content draw is not gated on the vertical slide.
        /// </summary>
        private void DrawSubMenu_Milestones(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // slide the text over if the selection is active (ie, the menu has finished sliding in)
            if (mHorizSlideToTargetPosition < 45.0f && mVertSlideComplete == true)
            {
                // This draw path also advances the slide, by a fixed 50 per call with no
                // frame-time scaling, in addition to the step Update applies.
                mHorizSlideToTargetPosition += (int)(HORIZ_SLIDE_SPEED);
                if (mHorizSlideToTargetPosition > 45.0f)
                {
                    mHorizSlideToTargetPosition = 45;
                }
            }

            float textXPos          = mHorizSlideToTargetPosition;
            float textYPos          = (float)(this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(140));

            // Slide vertically to the line we want to start on
            int     lineToDisplayIdx = 1;
            float vertTextStartPos = VERT_TEXT_START_POS + lineToDisplayIdx * VERT_LINE_LEN;
            if (mVertSlideComplete == false && (vertTextStartPos - mVertSlideToTargetPosition) > VERT_TEXT_START_POS)
            {
                mVertSlideToTargetPosition += VERT_SLIDE_SPEED;
                if ((vertTextStartPos - mVertSlideToTargetPosition) < VERT_TEXT_START_POS)
                {
                    mVertSlideToTargetPosition = lineToDisplayIdx * VERT_LINE_LEN;
                    mVertSlideComplete = true;
                }
            }
            else
            {
                mVertSlideComplete = true;
            }

            SpriteFont font = (SpriteFont)this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = (SpriteFont)this.OrbitronGame.mcFont_32;
            }

            textXPos = (float)(this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(90));
            textYPos = vertTextStartPos - mVertSlideToTargetPosition;
            DrawFESelector(sprite_batch, textXPos, textYPos);

            Color text_color = mColor_Selected;
            // Index 4 is DisplayedMenuOptions.MENU_SUBMENU_MILESTONES, the MILESTONES label.
            int menu_idx = 4;
            sprite_batch.DrawString(font, mMainMenuStrings[menu_idx], new Vector2(textXPos, textYPos), text_color);

            DrawCompanyLogo(sprite_batch);
            this.OrbitronGame.mAchievementManager.DrawText(graphics, sprite_batch);
        }

        /// <summary>
        /// Draws the selector bar left of and above a text position, unscaled, at the pulsing
        /// alpha. Text at 90, 90 with offsets 45 and 3 puts the bar at 45, 87.
        /// </summary>
        public void DrawFESelector(SpriteBatch sprite_batch, float x_pos, float y_pos)
        {
            Color   draw_color = Color.White;
            draw_color.A       = (byte)mFESelectorTransparency;

            int texture_width = mFE_Selector.Width;

            sprite_batch.Draw(mFE_Selector, new Vector2(x_pos - FE_SELECTOR_X_OFFSET, y_pos - FE_SELECTOR_Y_OFFSET), new Rectangle(0, 0, texture_width, mFE_Selector.Height), draw_color, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);

        }

        /// <summary>
        /// Select hint at the bottom left, 74 pixels above the screen bottom. The Enter or A
        /// texture is chosen by the keyboard flag.
        /// </summary>
        public void DrawASelectHUD(SpriteBatch sprite_batch)
        {
            float textXPos = 65;
            float textYPos = this.OrbitronGame.gScreenSize_Height - 74;

            Color   text_color = Color.White;
            bool drawTransp = false;
            // Dimmed to alpha 96 in the milestones, audio, video and scoreboards submenus, or
            // while the game is in its credits state.
            if (mState == Actions.MENU_SUBMENU_MILESTONES || mState == Actions.MENU_SUBMENU_AUDIO_OPTIONS || mState == Actions.MENU_SUBMENU_VIDEO_OPTIONS
                || mState == Actions.MENU_SUBMENU_SCOREBOARDS || this.OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_CREDITS)
            {
                drawTransp = true;
            }
            if (mState == Actions.MENU_SUBMENU_SCOREBOARDS)
            {
                drawTransp = true;
            }

            if (drawTransp == true)
            {
                text_color.A = 96;
            }

            Texture2D drawTexture = mASelectHUD_Texture;
            if (this.OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                drawTexture = mEnterSelectHUD_Texture;
            }
            int ascOptionsTextureHeight = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(drawTexture.Height);
            int ascOptionsTextureWidth  = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(drawTexture.Width);
            sprite_batch.Draw(drawTexture, new Rectangle((int)textXPos, (int)textYPos, ascOptionsTextureWidth, ascOptionsTextureHeight), null, text_color);
        }


        /// <summary>
        /// Back hint at scaled X 206 on the same baseline. The Esc or B texture is chosen by the
        /// keyboard flag.
        /// </summary>
        public void DrawBBackHUD(SpriteBatch sprite_batch)
        {
            float textXPos = this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(206);
            float textYPos = this.OrbitronGame.gScreenSize_Height - 74;

            Texture2D drawTexture = mBBackHUD_Texture;
            if (this.OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                drawTexture = mEscBackHUD_Texture;
            }
            int bscBackButtonTextureHeight  = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(drawTexture.Height);
            int bscBackButtonTextureWidth   = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(drawTexture.Width);
            sprite_batch.Draw(drawTexture, new Rectangle((int)textXPos, (int)textYPos, bscBackButtonTextureWidth, bscBackButtonTextureHeight), null, Color.White);
        }

        /// <summary>
        /// Up/down hint at scaled X 336 on the same baseline, using one texture for both input
        /// types.
        /// </summary>
        public void DrawUDNavigateHUD(SpriteBatch sprite_batch)
        {
            float textXPos = this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(336);
            float textYPos = this.OrbitronGame.gScreenSize_Height - 74;

            int udNavigateHUDHeight = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mUDNavigateHUD_Texture.Height);
            int udNavigateHUDWidth  = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mUDNavigateHUD_Texture.Width);
            sprite_batch.Draw(mUDNavigateHUD_Texture, new Rectangle((int)textXPos, (int)textYPos, udNavigateHUDWidth, udNavigateHUDHeight), null, Color.White);
        }

        public void IncrementCurrentLoadingScreenTipsToDisplay()
        {
            mLoadingScreen.IncrementCurrentLoadingScreenTipsToDisplay();
        }

        /// <summary>
        /// The logo position starts at 1088, 600. Each axis is scaled only when the screen is wider
        /// than 1280 or taller than 720.
        /// </summary>
        private void DrawCompanyLogo(SpriteBatch sprite_batch)
        {
            float logoXPos = 1088;
            float logoYPos = 600;
            if (this.OrbitronGame.gScreenSize_Width > 1280)
            {
                logoXPos = this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(logoXPos);
            }
            if (this.OrbitronGame.gScreenSize_Height > 720)
            {
                logoYPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(logoYPos);
            }

            int logoHeight = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mFirebaseLogo.Height);
            int logoWidth = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mFirebaseLogo.Width);
            sprite_batch.Draw(mFirebaseLogo, new Rectangle((int)logoXPos, (int)logoYPos, logoWidth, logoHeight), null, Color.White);

        }

        /// <summary>
        /// Maps a display mode's width/height ratio to a label. Exact matches cover 1.25, 1.5,
        /// 1.5625 and 1.6. Ranges cover 4:3 (1.3 to below 1.4), 5:3 (above 1.6, below 1.7) and 16:9
        /// (1.7 and up). For example, 1280x768 gives 1.667, labeled 5:3, and 1920x1080 gives 1.778,
        /// labeled 16:9.
        /// </summary>
        string ConvertAspectRatio(float aspect_ratio)
        {
            if (aspect_ratio == 1.25f)
            {
                return "5:4";
            }
            else if (aspect_ratio >= 1.3f && aspect_ratio < 1.4f)
            {
                return "4:3";
            }
            else if (aspect_ratio == 1.5f)
            {
                return "3:2";
            }
            else if (aspect_ratio == 1.5625f)
            {
                return "25:16";
            }
            else if (aspect_ratio == 1.6f)
            {
                return "16:10";
            }
            else if (aspect_ratio > 1.6f && aspect_ratio < 1.7f)
            {
                return "5:3";
            }
            else if (aspect_ratio >= 1.7f)
            {
                return "16:9";
            }

            // Any other ratio, such as 1.2, falls back to the number as text.
            return aspect_ratio.ToString();
        }

        /// <summary>
        /// Returns false before Initialize has created the scoreboards; otherwise asks the
        /// scoreboards about the given game mode index.
        /// </summary>
        public bool IsUserInScoreboard(int listIndex_gameMode)
        {
            if (mScoreboards == null)
            {
                return false;
            }
            return mScoreboards.IsUserInScoreboard(listIndex_gameMode);
        }

        #endregion

    }

#endregion
}
