/*
 * Tracks ten unlockable milestones: their unlock flags, names and icons, saving and loading them
 * through a stream, and showing them as a two-row grid in the main menu and as a pulsing banner
 * during play. Game code reports events such as deaths, shots, kills, waves, boosts, power pickups
 * and multiplier peaks through public handlers, and Update polls the two timer-based milestones
 * each frame. Every unlock goes through HandleAchievementUnlocked, which sets the flag, starts the
 * in-game banner and raises the save flag on the shared OrbitronGame. Initialize must run first,
 * because nearly every method reaches the game through the OrbitronGame property. LoadContent must
 * run before drawing, because both draw paths read the textures it loads.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
    // ************************************************
    //               ACHIEVEMENT MANAGER 
    // ************************************************
    public class AchievementManager
    {
        # region Enums and Structs
        /// <summary>
        /// One entry per milestone, stored in mAchievementInfo at the index equal to its
        /// eAchievementType value. It holds the saved unlock flag and save key, the display text,
        /// and the two icons drawn for the locked state (EmptyTexture) and the unlocked state
        /// (WonTexture).
        /// </summary>
        public struct tAchievementInfo
        {
            public eAchievementType mAchievementType;
            /// <summary>
            /// Set to true by HandleAchievementUnlocked or by a matching line in LoadAchievements.
            /// Cleared by ResetAllAchievements or by a failed load.
            /// </summary>
            public bool             mAchievementState;
            /// <summary>
            /// Written to the save stream in place of the flag when the entry is unlocked. A loaded
            /// line unlocks the entry only if it equals this key exactly.
            /// </summary>
            public eAchievementKeys mAchievementSaveKey;
            /// <summary>
            /// Shown as the title in the menu and as the name line of the in-game banner.
            /// </summary>
            public string           mAchievementHeaderText;
            public string           mAchievementFullText;
            public Texture2D        EmptyTexture;
            public Texture2D        WonTexture;
        };

        /// <summary>
        /// Values 0 to 9 double as array indices, and MAX_ACHIEVEMENTS (10) sizes the array and
        /// bounds every loop over it. The menu grid draws the entries as two rows of five, so index
        /// 7, used as a literal in the menu drawing, is ACE_PILOT.
        /// </summary>
        public enum eAchievementType
        { // where the achievement names are indices into the array and are used for Aheivement Rendering purposes. 
            ACHIEVEMENT_TYPE__POWER_HUNGRY = 0,
            ACHIEVEMENT_TYPE__ESCAPE_THE_RING,
            ACHIEVEMENT_TYPE__SURVIVALIST,
            ACHIEVEMENT_TYPE__GUARDIAN,
            ACHIEVEMENT_TYPE__TURN_AND_BURN,
            ACHIEVEMENT_TYPE__WAVE_HELLO,
            ACHIEVEMENT_TYPE__ROBOT_COLLECTOR,
            ACHIEVEMENT_TYPE__ACE_PILOT,
            ACHIEVEMENT_TYPE__TO_THE_LIMIT,
            ACHIEVEMENT_TYPE__GET_ON_BOARD,
            MAX_ACHIEVEMENTS
        };

        /// <summary>
        /// How many seconds the in-game banner stays up after an unlock. UpdateTextTransparency
        /// counts this down.
        /// </summary>
        private const int MAX_SECONDS_TO_DISPLAY_ACHIEVEMENT = 4;
        /// <summary>
        /// Alpha bounds on the 0 to 255 scale that the banner pulses between. The value is cast to
        /// a byte for Color.A when drawing.
        /// </summary>
        private const float MIN_TRANSPARENCY = 75f;
        private const float MAX_TRANSPARENCY = 255f;
        /// <summary>
        /// An unlocked entry saves its key as the line's integer and a locked one saves 0. The keys
        /// must therefore be nonzero and distinct for the equality test in LoadAchievements to tell
        /// the entries apart.
        /// </summary>
        public enum eAchievementKeys
        { // All very high digits. Must be more than once digit to differentiate them from the other save/load options. 
            ACHIEVEMENT_KEY__POWER_HUNGRY = 84,
            ACHIEVEMENT_KEY__ESCAPE_THE_RING = 97,
            ACHIEVEMENT_KEY__SURVIVALIST = 104,
            ACHIEVEMENT_KEY__GUARDIAN = 115,
            ACHIEVEMENT_KEY__TURN_AND_BURN = 116,
            ACHIEVEMENT_KEY__WAVE_HELLO = 126,
            ACHIEVEMENT_KEY__ROBOT_COLLECTOR = 136,
            ACHIEVEMENT_KEY__ACE_PILOT = 199,
            ACHIEVEMENT_KEY__TO_THE_LIMIT = 206,
            ACHIEVEMENT_KEY__GET_ON_BOARD = 222,
            MAX_ACHIEVEMENT_KEYS = 223
        };
        #endregion

        #region Member Variables
        /// <summary>
        /// Fixed heading drawn above the unlocked milestone's name in the in-game banner.
        /// </summary>
        private const string ACHIEVEMENT_HEADING   = "MILESTONE UNLOCKED!";
        private const int ACHIEVEMENT_DETAIL_CONDITIONS__NUM_DRILLERS_KILLED_REQUIRED = 30; // If you change this, make sure to update the string.
        private const int ACHIEVEMENT_DETAIL_CONDITIONS__NUM_MINUTES_ALIVE_REQUIRED = 3; // If you change this, make sure to update the string.
        private const int ACHIEVEMENT_DETAIL_CONDITIONS__NUM_WAVES_REQUIRED = 12; // If you change this, make sure to update the string.
        /// <summary>
        /// Compared against the kill count that builds up across games and is saved with the flags.
        /// Also shown as the denominator of the menu's progress text.
        /// </summary>
        private const int ACHIEVEMENT_DETAIL_CONDITIONS__NUM_ENEMIES_KILLED_REQUIRED = 10000; // Ace Pilot - 10,000.

        /// <summary>
        /// Rate passed to OrbitronGame.GetFrameBasedTimer when sliding the menu grid in from the
        /// left. Both resolutions use 50.
        /// </summary>
        private const int HORIZ_SLIDE_SPEED_LOW_RES = 50;
        private const int HORIZ_SLIDE_SPEED_HIGH_RES = 50;
        
        /// <summary>
        /// Indexed by eAchievementType and sized by MAX_ACHIEVEMENTS, so loops up to that count
        /// stay in bounds.
        /// </summary>
        private tAchievementInfo[] mAchievementInfo = new tAchievementInfo[(int)eAchievementType.MAX_ACHIEVEMENTS];
        private OrbitronGame orbitron_game;
        /// <summary>
        /// Selects which entry's WonTexture the in-game banner shows. It is set on each unlock that
        /// happens outside the main menu.
        /// </summary>
        private eAchievementType mAchievementJustUnlocked;

        // In-game HUD
        private string   mAchievementStringToDisplay = "";
        /// <summary>
        /// Time left on the banner. The banner is visible while mAchievementStringToDisplay is
        /// non-empty, and UpdateTextTransparency clears that string once this timer reaches zero.
        /// </summary>
        private TimeSpan mAchievementDisplayedTimer = TimeSpan.Zero;
        /// <summary>
        /// Current banner alpha. It starts at 0, but the first update that lands below
        /// MIN_TRANSPARENCY snaps it to 75 and reverses the step. After that it bounces between 75
        /// and 255.
        /// </summary>
        private float    mInGameAchievementHUDTransparency = 0;
        /// <summary>
        /// Signed alpha step rate. UpdateTextTransparency negates it each time the alpha hits
        /// either bound, which produces the pulse.
        /// </summary>
        private float    mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED = 10f;

        // Achievements Menu System
        private Texture2D mAchievementSelectedTexture = null;
        /// <summary>
        /// Frames drawn over each icon in the menu grid: the selected frame for the cursor cell,
        /// the unselected frame elsewhere. The selected frame is also the backdrop of the in-game
        /// banner icon.
        /// </summary>
        private Texture2D mAchievementUnselectedTexture = null;
        /// <summary>
        /// Chosen by Reset according to whether hi-def assets are used.
        /// </summary>
        private int mHorizSlideToTargetSpeed = HORIZ_SLIDE_SPEED_LOW_RES;

        // Counters
        private bool mPlayerHasDiedAtLeastOnce;
        /// <summary>
        /// Cleared by Init at each game start and set by ShipFireRequested. Robot Collector
        /// requires it to still be false.
        /// </summary>
        private bool mPlayerHasFiredAtLeastOnce;
        /// <summary>
        /// Lifetime kill count toward Ace Pilot. Unlike the per-game flags, Init does not clear it;
        /// only ResetAllAchievements zeroes it. It is saved and loaded together with the unlock
        /// flags.
        /// </summary>
        private int mNumEnemiesPlayerHasKilled_ACCUMULATED;
        /// <summary>
        /// Cursor cell in the menu grid, 0 to 9. Row one holds 0 to 4 and row two holds 5 to 9.
        /// </summary>
        private int mCurrentAchievementInMenus;
        /// <summary>
        /// Current x of the grid's left edge. Reset sets it negative so the grid starts off screen,
        /// and Update moves it right until it reaches the menu's target x.
        /// </summary>
        private int mHorizSlideToTargetPosition;
        #endregion

        #region Property Get / Get
        /// <summary>
        /// Set by Initialize. It must be non-null before Reset, Update, drawing, saving or any
        /// event handler runs.
        /// </summary>
        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The game reference is stored first because Init calls Reset, which reads it. The method
        /// then fills the table with locked entries and clears the per-game counters. Calling it
        /// again re-locks every milestone and zeroes the lifetime kill count.
        /// </summary>
        public void Initialize( OrbitronGame orbitron_game )
        {
            OrbitronGame = orbitron_game;
            // Must come before Init. Init's Reset can unlock Get On Board, and running
            // ResetAllAchievements afterward would overwrite that flag back to false.
            ResetAllAchievements(); // Initialize the Achievement Manager
            Init();
        }

        /// <summary>
        /// Clears per-game state and is shared by Initialize and GameStart. It leaves the unlock
        /// flags and the lifetime kill count untouched.
        /// </summary>
        private void Init()
        {
            mPlayerHasDiedAtLeastOnce = false;
            mPlayerHasFiredAtLeastOnce = false;
            // Only a default. The banner reads this field only while a banner string is set.
            mAchievementJustUnlocked = eAchievementType.ACHIEVEMENT_TYPE__POWER_HUNGRY;
            
            mAchievementStringToDisplay = "";
            mAchievementDisplayedTimer = TimeSpan.Zero;
            mCurrentAchievementInMenus = 0;
            Reset(); // this loads the horizontal position that slides.
        }

        /// <summary>
        /// Selects the first grid cell, restarts the slide-in from off screen, and lets Get On
        /// Board unlock from the scores known at this point. It runs on every Init, and therefore
        /// at each game start.
        /// </summary>
        public void Reset()
        {
            mCurrentAchievementInMenus = 0;
            CheckForAChievementCondition_GET_ON_BOARD(); // for the on-board leaderboard achievement.

            // A negative start puts the grid off the left edge so Update can slide it in. The
            // hi-def branch below uses a larger offset.
            mHorizSlideToTargetPosition = -640;
            mHorizSlideToTargetSpeed = HORIZ_SLIDE_SPEED_LOW_RES;

            if (OrbitronGame.ShouldUseHiDefAssets() == true)
            {
                mHorizSlideToTargetPosition = -800;
                mHorizSlideToTargetSpeed = HORIZ_SLIDE_SPEED_HIGH_RES;
            }
        }

        /// <summary>
        /// Only delegates; the same loading also runs on resolution changes.
        /// </summary>
        public void LoadContent()
        {
            LoadTexturesBasedOnResolution();
        }

        public void LoadTexturesBasedOnResolution()
        { // This is called at startup and when swapping between low and high res textures.
            OrbitronGame.JustLoadObjectProperly(ref mAchievementSelectedTexture, "Textures/MainMenu/Milestones/Selected");
            OrbitronGame.JustLoadObjectProperly(ref mAchievementUnselectedTexture, "Textures/MainMenu/Milestones/UnSelected");

            // Loading is positional: i advances in eAchievementType order. Each Empty/Won pair
            // must stay in enum order, or icons end up on the wrong milestones.
            int i = 0;
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyPowerCell" );  // PowerHungry
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonPowerCell" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyBoostGate" ); // EscapeTheRing
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture,   "Textures/MainMenu/Milestones/WonBoostGate" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyScanner" ); // Survivalist
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonScanner" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyDriller" ); // Guardian
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonDriller" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyAtom" ); // TurnAndBurn
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonAtom" ); i++; 

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyCarrier" ); // WaveHello
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonCarrier" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyRecon" ); // Robot Collector
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonRecon" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyPilot" ); // Ace Pilot
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonPilot" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/Empty100X" ); // To The Limit
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/Won100X" ); i++;

            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].EmptyTexture, "Textures/MainMenu/Milestones/EmptyDrone" ); // GetOnBoard
            // Last entry, so i is not advanced past the array.
            OrbitronGame.JustLoadObjectProperly( ref mAchievementInfo[i].WonTexture, "Textures/MainMenu/Milestones/WonDrone" );
        }

        /// <summary>
        /// The flag is ignored. Every resolution change reloads all twenty-two textures.
        /// </summary>
        public void VideoResolutionChanged( bool is_swapping_hi_low_res_textures )
        {
            // Load Graphics Based On Resolution
            LoadTexturesBasedOnResolution();
        }

        /// <summary>
        /// Disposes each texture and nulls it, so the null checks make a second call, or a call
        /// before LoadContent, harmless. Drawing must not run again until textures are reloaded,
        /// because both draw paths read them without null checks.
        /// </summary>
        public void UnloadContent()
        { // Unload Texture
            if( mAchievementSelectedTexture != null )
            {
                mAchievementSelectedTexture.Dispose();
                mAchievementSelectedTexture = null;
            }
            if( mAchievementUnselectedTexture != null )
            {
                mAchievementUnselectedTexture.Dispose();
                mAchievementUnselectedTexture = null;
            }

            for( int i = 0; i < (int)eAchievementType.MAX_ACHIEVEMENTS; i++ )
            {
                if( mAchievementInfo[i].EmptyTexture != null )
                {
                    mAchievementInfo[i].EmptyTexture.Dispose();
                    mAchievementInfo[i].EmptyTexture = null;
                }
                if( mAchievementInfo[i].WonTexture != null )
                {
                    mAchievementInfo[i].WonTexture.Dispose();
                    mAchievementInfo[i].WonTexture = null;
                }
            }
        }

        /// <summary>
        /// In the main menu it only advances the grid's slide-in. During play it polls the two
        /// time-based milestones and animates the banner. Milestones tied to discrete events are
        /// checked in their own handlers instead.
        /// </summary>
        public void Update( GameTime game_time )
        {
            if( OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU )
            {
                // The int cast drops the fraction of each frame's step. The final x is clamped
                // just below.
                mHorizSlideToTargetPosition += (int)OrbitronGame.GetFrameBasedTimer( game_time, mHorizSlideToTargetSpeed );
                float x_final_pos = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution( 46f ); // 46 is the position for this menu
                // Stops the grid exactly at the target. For example, with a target of 46, a
                // position of 40 plus a step of 8 would give 48, which is clamped back to 46.
                if( mHorizSlideToTargetPosition >= x_final_pos )
                {
                    mHorizSlideToTargetPosition = (int)x_final_pos;
                }
            }
            else
            {
                CheckForAChievementCondition_SURVIVALIST();
                CheckForAChievementCondition_ROBOT_COLLECTOR();
                UpdateTextTransparency( game_time );
            }
        }

        /// <summary>
        /// Does nothing while no banner is active. Once the timer crosses zero, the string is
        /// cleared, which hides the banner in DrawAchievementsInGame. Alpha and step direction are
        /// left as they were for the next banner.
        /// </summary>
        private void UpdateTextTransparency( GameTime game_time )
        {
            if( mAchievementDisplayedTimer > TimeSpan.FromSeconds( 0 ) )
            {
                // At 60 frames per second, the 4-second timer lasts about 240 frames.
                mAchievementDisplayedTimer -= game_time.ElapsedGameTime;
                if( mAchievementDisplayedTimer <= TimeSpan.FromSeconds( 0 ) )
                {
                    mAchievementStringToDisplay = "";
                }
                else
                {
                    float final_speed = OrbitronGame.GetFrameBasedTimer( game_time, mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED );
                    mInGameAchievementHUDTransparency += final_speed;
                    // Clamp and reverse at each bound so the alpha bounces between 75 and 255.
                    if( mInGameAchievementHUDTransparency > MAX_TRANSPARENCY )
                    { // max
                        mInGameAchievementHUDTransparency = MAX_TRANSPARENCY;
                        mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED = -mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED;
                    }
                    else if( mInGameAchievementHUDTransparency < MIN_TRANSPARENCY )
                    { // min transparency
                        mInGameAchievementHUDTransparency = MIN_TRANSPARENCY; // Reset
                        mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED = -mIN_GAME_ACHIEVEMENT_HUD_TRANSPARENCY_SPEED;
                    }
                }
            }
        }

        /// <summary>
        /// Restores every entry to locked with its type, key and text, and zeroes the lifetime kill
        /// count. Textures are not touched. Entries are filled positionally, so the order here must
        /// match eAchievementType.
        /// </summary>
        public void ResetAllAchievements()
        {
            int i = 0; // Can't use eAchievementType.  It has to be in order.
            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__POWER_HUNGRY;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__POWER_HUNGRY;
            mAchievementInfo[i].mAchievementHeaderText = "POWER HUNGRY";
            mAchievementInfo[i].mAchievementFullText = "Fill up both Power Slots.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__ESCAPE_THE_RING;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__ESCAPE_THE_RING;
            mAchievementInfo[i].mAchievementHeaderText = "ESCAPE THE RING";
            mAchievementInfo[i].mAchievementFullText = "Use a Boostgate while the ring is exploding.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__SURVIVALIST;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__SURVIVALIST;
            mAchievementInfo[i].mAchievementHeaderText = "SURVIVALIST";
            // Built from the constant, so the shown minutes follow NUM_MINUTES_ALIVE_REQUIRED.
            mAchievementInfo[i].mAchievementFullText = "Survive " + ACHIEVEMENT_DETAIL_CONDITIONS__NUM_MINUTES_ALIVE_REQUIRED + " minutes of Extra Mode.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__GUARDIAN;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__GUARDIAN;
            mAchievementInfo[i].mAchievementHeaderText = "GUARDIAN";
            mAchievementInfo[i].mAchievementFullText = "Destroy " + ACHIEVEMENT_DETAIL_CONDITIONS__NUM_DRILLERS_KILLED_REQUIRED + " Drillers in a game of Guardian Mode.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__TURN_AND_BURN;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__TURN_AND_BURN;
            mAchievementInfo[i].mAchievementHeaderText = "TURN AND BURN";
            mAchievementInfo[i].mAchievementFullText = "Play a full game of Countdown without dying.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__WAVE_HELLO;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__WAVE_HELLO;
            mAchievementInfo[i].mAchievementHeaderText = "WAVE HELLO";
            mAchievementInfo[i].mAchievementFullText = "Get to Wave " + ACHIEVEMENT_DETAIL_CONDITIONS__NUM_WAVES_REQUIRED + " in Countdown Mode.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__ROBOT_COLLECTOR;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__ROBOT_COLLECTOR;
            mAchievementInfo[i].mAchievementHeaderText = "ROBOT COLLECTOR";
            mAchievementInfo[i].mAchievementFullText = "Don't fire a shot in Extra Mode for 60 seconds.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__ACE_PILOT;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__ACE_PILOT;
            mAchievementInfo[i].mAchievementHeaderText = "ACE PILOT";
            mAchievementInfo[i].mAchievementFullText = "Destroy 10,000 robots.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__TO_THE_LIMIT;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__TO_THE_LIMIT;
            mAchievementInfo[i].mAchievementHeaderText = "TO THE LIMIT";
            mAchievementInfo[i].mAchievementFullText = "Get 100x multiplier.";
            i++;

            mAchievementInfo[i].mAchievementType = eAchievementType.ACHIEVEMENT_TYPE__GET_ON_BOARD;
            mAchievementInfo[i].mAchievementState = false;
            mAchievementInfo[i].mAchievementSaveKey = eAchievementKeys.ACHIEVEMENT_KEY__GET_ON_BOARD;
            mAchievementInfo[i].mAchievementHeaderText = "GET ON BOARD";
            mAchievementInfo[i].mAchievementFullText = "Place a score on all three scoreboards.";
            
            mNumEnemiesPlayerHasKilled_ACCUMULATED = 0; // Reset this too.
        }
        #endregion

        #region Save and Load Achievements
        /// <summary>
        /// Writes eleven lines: one per milestone in index order (its save key if unlocked,
        /// otherwise 0), then the kill count passed through OrbitronGame.GarbleScore.
        /// LoadAchievements reads the same layout, so the order and count must match on both sides.
        /// A null writer writes nothing, and any exception during writing is caught and ignored.
        /// </summary>
        public void SaveAchievements( StreamWriter writer )
        {
            if( writer == null )
            {
                return;
            }
            try
            {
                int i;
                for( i = 0; i < (int)eAchievementType.MAX_ACHIEVEMENTS; i++ )
                {
                    // For example, an unlocked Guardian writes 115 and a locked one writes 0.
                    int k = mAchievementInfo[i].mAchievementState == true ? (int)(mAchievementInfo[i].mAchievementSaveKey) : 0;
                    writer.WriteLine( k );
                }

                int scramble_score = OrbitronGame.GarbleScore( mNumEnemiesPlayerHasKilled_ACCUMULATED );
                writer.WriteLine( scramble_score ); // Write to file
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the layout written by SaveAchievements and returns true only if all eleven lines
        /// parse. A missing line makes ReadLine return null, and int.Parse then throws, as it does
        /// on any non-number. On any failure every milestone is re-locked and false is returned;
        /// the kill count is not reset in that path.
        /// </summary>
        public bool LoadAchievements( StreamReader reader )
        {
            if( reader == null )
            {
                return false; // no file
            }

            bool return_value = false;
            try
            {
                for( int i = 0; i < (int)eAchievementType.MAX_ACHIEVEMENTS; i++ )
                {
                    int iACHIEVEMENT_STATE = int.Parse( reader.ReadLine() );
                    // A line unlocks its entry only if it equals that entry's own key. A 0,
                    // another entry's key, or any other number leaves it locked. For example, on
                    // Guardian's line, 115 unlocks it and 116 does not.
                    mAchievementInfo[i].mAchievementState = iACHIEVEMENT_STATE == (int)(mAchievementInfo[i].mAchievementSaveKey) ? true : false;
                }

                mNumEnemiesPlayerHasKilled_ACCUMULATED = int.Parse( reader.ReadLine() );
                // The stored value goes through the same GarbleScore call used when saving before
                // it becomes the count.
                mNumEnemiesPlayerHasKilled_ACCUMULATED = OrbitronGame.GarbleScore( mNumEnemiesPlayerHasKilled_ACCUMULATED );

                return_value = true;
            }
            catch
            {
                return_value = false; // That bastard file they gave us is corrupt.  Start over.
                for( int i = 0; i < (int)eAchievementType.MAX_ACHIEVEMENTS; i++ )
                {
                    mAchievementInfo[i].mAchievementState = false;
                }
            }
            return return_value;
        }
        #endregion

        #region Draw routines
        // ************************************************
        //           DRAW ACHIEVEMENT TEXT
        // ************************************************ 
        public void DrawText( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
        {
            // The main menu draws the full grid with details for the cursor cell. Any other state
            // draws only the unlock banner, which returns immediately when no banner is active.
            if( OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU )
            {
                DrawAchievementsInMenus( graphics, sprite_batch );
            }
            else
            {
                DrawAchievementsInGame( graphics, sprite_batch );
            }
        }

        /// <summary>
        /// Draws the selected milestone's heading, description and status centered under a two-row,
        /// five-column icon grid, then the grid itself. Each text line except the status lines is
        /// drawn twice, black one pixel left and down, then white, to form a shadow.
        /// </summary>
        private void DrawAchievementsInMenus( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
        { // Achievements Menu
            Vector2 score_position = Vector2.Zero;
            SpriteFont sf = OrbitronGame.mcFont_24;

            // Keeps the index valid for the array lookups below. The input handling already wraps,
            // so this only matters if the value was set out of range elsewhere.
            if( mCurrentAchievementInMenus >= (int)eAchievementType.MAX_ACHIEVEMENTS )
            {
                mCurrentAchievementInMenus = 0; // Reset
            }

            // Grid spacing is taken from entry 0's empty icon, so all icons are laid out as if
            // they share its size.
            float width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( mAchievementInfo[0].EmptyTexture.Width );
            float height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( mAchievementInfo[0].EmptyTexture.Height ); ;

            float buffer = 4f; // This lets the textures be written next to each other with a 4 pixel space between them.
            float image_position_x = width + buffer;  // the icons have their own width and an extra buffer.
            float image_position_y = height + buffer;

            float texture_start_x = mHorizSlideToTargetPosition;
            float texture_start_y = OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution( 175f );
            // For example, an icon width of 100 gives a cell of 104, and 104 × 5 / 2 = 260 pixels
            // past the grid's left edge, the horizontal middle of a five-cell row.
            float xCenter = texture_start_x + image_position_x * 5.0f / 2.0f; // Represents the center of the first column and where the text starts.

            // Heading Text
            string str = mAchievementInfo[mCurrentAchievementInMenus].mAchievementHeaderText;
            // Two icon heights put the text below both grid rows.
            float heading_y_value = texture_start_y + height + height + 45f;
            score_position.Y = heading_y_value;
            score_position.X = xCenter;
            Vector2 measure = sf.MeasureString( str );
            // Subtracting half the measured size centers the string on (xCenter, heading_y_value).
            score_position -= measure / 2f;
            score_position.X -= 1;
            score_position.Y += 1;
            sprite_batch.DrawString( sf, str, score_position, Color.Black );
            score_position.X += 1; // This is a shadow, back up the increments to paint text behind it.
            score_position.Y -= 1;
            sprite_batch.DrawString( sf, str, score_position, Color.White );

            // Full Text
            str = mAchievementInfo[mCurrentAchievementInMenus].mAchievementFullText;
            score_position.X = xCenter;
            // Offsets from the heading's drawn top-left. The subtraction below then centers the
            // description on that point using the new font's measure.
            score_position.Y += 43f;
            sf = OrbitronGame.mcFont_14;

            // Uses the text-specific hi-def check, unlike the status lines below, which use
            // ShouldUseHiDefAssets. Hi-def text uses the 20 font and moves 10 pixels further down.
            if( OrbitronGame.ShouldUseHiDefAssets_ForText() )
            {
                sf = OrbitronGame.mcFont_20; score_position.Y += 10;
            }

            measure = sf.MeasureString( str );
            score_position -= measure / 2f;
            score_position.X -= 1;
            score_position.Y += 1;
            sprite_batch.DrawString( sf, str, score_position, Color.Black );
            score_position.X += 1; // This is a shadow, back up the increments to paint text behind it.
            score_position.Y -= 1;
            sprite_batch.DrawString( sf, str, score_position, Color.White );

            // Progress is shown only while Ace Pilot is locked, for example "(4321 / 10000)". The
            // block below shows DONE! only when unlocked, so at most one of the two is drawn.
            if( ( mCurrentAchievementInMenus == 7 ) &&      // 7 is the index for the achievement that addresses the number of robots killed.
                ( mAchievementInfo[mCurrentAchievementInMenus].mAchievementState == false ) )
            { // Write accumulated number of robots killed over the number required.

                score_position.X = xCenter;
                score_position.Y += 32;
                sf = OrbitronGame.mcFont_12;

                if( OrbitronGame.ShouldUseHiDefAssets() )
                {
                    sf = OrbitronGame.mcFont_20; score_position.Y += 15;
                }

                str = "(" + mNumEnemiesPlayerHasKilled_ACCUMULATED + " / " + ACHIEVEMENT_DETAIL_CONDITIONS__NUM_ENEMIES_KILLED_REQUIRED + ")";
                measure = sf.MeasureString( str );
                score_position -= measure / 2f;
                sprite_batch.DrawString( sf, str, score_position, Color.White );
            }

            // Each unlocked entry shows DONE! below its description.
            if( mAchievementInfo[mCurrentAchievementInMenus].mAchievementState == true )
            {
                score_position.X = xCenter;
                score_position.Y += 32;
                sf = OrbitronGame.mcFont_12;

                if( OrbitronGame.ShouldUseHiDefAssets() )
                {
                    sf = OrbitronGame.mcFont_20; score_position.Y += 15;
                }

                str = "DONE!";
                measure = sf.MeasureString( str );
                score_position -= measure / 2f;
                sprite_batch.DrawString( sf, str, score_position, Color.White );
            }

            score_position.X = texture_start_x;
            score_position.Y = texture_start_y;

            // Saved so that the additive blend used for the selected frame can be put back after
            // each cell.
            BlendState bs = OrbitronGame.mGraphics.GraphicsDevice.BlendState;
            for( int i = 0; i < (int)eAchievementType.MAX_ACHIEVEMENTS; i++ )
            {
                Texture2D draw_texture = null;
                // The icon reflects the unlock state. The frame drawn over it reflects whether the
                // cursor is on this cell.
                if( mAchievementInfo[i].mAchievementState == true )
                {
                    draw_texture = mAchievementInfo[i].WonTexture;
                }
                else
                {
                    draw_texture = mAchievementInfo[i].EmptyTexture;
                }

                int height_to_use = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( draw_texture.Height );
                int width_to_use = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( draw_texture.Width );

                sprite_batch.Draw( draw_texture, new Rectangle( (int)score_position.X,
                                                                (int)score_position.Y,
                                                                width_to_use, height_to_use ), null, Color.White );

                Color color = Color.White;
                if( mCurrentAchievementInMenus == i )
                {
                    draw_texture = mAchievementSelectedTexture;

                    // this selector operates weird.  It has a black box around it, but we want color.  We could just make a new texture that's round
                    // but we figured we could as well use this as an excuse to use a blend state for it.
                    OrbitronGame.mGraphics.GraphicsDevice.BlendState = BlendState.Additive;
                }
                else
                {
                    draw_texture = mAchievementUnselectedTexture;
                }
                sprite_batch.Draw( draw_texture, new Rectangle( (int)score_position.X,
                                                                (int)score_position.Y,
                                                                width_to_use, height_to_use ), null, Color.White );

                // With 10 entries this is true at i == 4, the last cell of row one. x then returns
                // to the grid's left edge and y moves down one cell; every other cell steps x one
                // cell right.
                if( i == (int)eAchievementType.MAX_ACHIEVEMENTS / 2 - 1 )
                { // We have 2 Rows and 5 Columns.
                    score_position.X = texture_start_x;
                    score_position.Y += image_position_y;
                }
                else
                {
                    score_position.X += image_position_x; // 4 is the buffer
                }

                // Restored on every pass, so only the selected cell's frame is drawn with the
                // additive state.
                OrbitronGame.mGraphics.GraphicsDevice.BlendState = bs;
            }
        }

        /// <summary>
        /// Draws nothing unless a banner string is set. Otherwise it draws the fixed heading
        /// centered near the top, the milestone icon at half scale to the heading's left, and the
        /// milestone name below, all at the pulsing alpha.
        /// </summary>
        private void DrawAchievementsInGame( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
        {
            if( mAchievementStringToDisplay == "" )
            {
                return;
            }

            Vector2 score_position = Vector2.Zero;
            SpriteFont sf = OrbitronGame.mcFont_20;
            Color color = Color.White;    
            // Only the alpha is changed. The float is truncated to a byte, and the clamping in
            // UpdateTextTransparency keeps it between 75 and 255 once the pulse is running.
            color.A = (byte)mInGameAchievementHUDTransparency;

            score_position.Y = 130f;
            if( OrbitronGame.ShouldUseHiDefAssets() )
            {
                score_position.Y = 175f;
            }
            score_position.X = OrbitronGame.SCREEN_WIDTH_CENTER;
            string str = ACHIEVEMENT_HEADING;
            Vector2 measure = sf.MeasureString( str );
            score_position -= measure / 2f;
            sprite_batch.DrawString( sf, str, score_position, color );

            // Starts from the heading's top-left corner and moves further left on hi-def so the
            // icon sits beside the heading.
            Vector2 icon_position = score_position;
            icon_position.X -= 70;
            if( OrbitronGame.ShouldUseHiDefAssets() )
            {
                icon_position.X -= 40;
            }
            float img_scale = 0.5f;
            int origin_height = ( mAchievementSelectedTexture.Height / 2 );
            int origin_width = ( mAchievementSelectedTexture.Width / 2 );
            // The frame is drawn first and the won icon over it at the same spot and scale. The
            // origin (0,0) makes icon_position the top-left corner.
            sprite_batch.Draw( mAchievementSelectedTexture, icon_position, null, color, 0.0f, new Vector2( 0, 0 ), img_scale, SpriteEffects.None, 0.0f );
            Texture2D won_texture = mAchievementInfo[(int)mAchievementJustUnlocked].WonTexture;
            sprite_batch.Draw( won_texture, icon_position, null, color, 0.0f, new Vector2( 0, 0 ), img_scale, SpriteEffects.None, 0.0f );

            score_position.X = OrbitronGame.SCREEN_WIDTH_CENTER;
            score_position.Y += 40.0f;
            sf = OrbitronGame.mcFont_14;

            if( OrbitronGame.ShouldUseHiDefAssets() )
            {
                sf = OrbitronGame.mcFont_20; score_position.Y += 10;
            }
            str = mAchievementStringToDisplay;
            measure = sf.MeasureString( str );
            // Centered horizontally on the screen, 40 pixels (50 on hi-def) below the heading's
            // top.
            score_position -= measure / 2.0f;
            sprite_batch.DrawString( sf, str, score_position, color );
        }
        #endregion

        #region Menu System - Navigating through menus or heading back
        /// <summary>
        /// Moves the grid cursor only in the main menu, handling at most one direction per call and
        /// playing the navigation cue for each move. Up and down jump five cells to the other row
        /// and keep the column. Left and right step one cell and wrap across the whole list, so
        /// right from 4 lands on 5 and left from 0 lands on 9.
        /// </summary>
        public void ProcessInputFromMenu( GamePadState gamepad )
        {
            if( OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_MAIN_MENU )
            {
                return;
            }
            if( OrbitronGame.KeyWasJustPressed( Keys.Down ) ||
                OrbitronGame.KeyWasJustPressed( Keys.S ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadDown ) ||
                OrbitronGame.LeftStickWasJustPushedDown( gamepad ) )
            {
                OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );
                // For example, 2 becomes 7 and 7 becomes 2. With only two rows, up and down have
                // the same effect.
                if( mCurrentAchievementInMenus < 5 )
                {
                    mCurrentAchievementInMenus += 5;
                }
                else
                {
                    mCurrentAchievementInMenus -= 5;
                }
            }
            else if( OrbitronGame.KeyWasJustPressed( Keys.Up ) ||
                OrbitronGame.KeyWasJustPressed( Keys.W ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadUp ) ||
                OrbitronGame.LeftStickWasJustPushedUp( gamepad ) )
            {
                OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );

                if( mCurrentAchievementInMenus > 4 )
                {
                    mCurrentAchievementInMenus -= 5;
                }
                else
                {
                    mCurrentAchievementInMenus += 5;
                }
            }
            else if( OrbitronGame.KeyWasJustPressed( Keys.Left ) ||
                OrbitronGame.KeyWasJustPressed( Keys.A ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadLeft ) ||
                OrbitronGame.LeftStickWasJustPushedLeft( gamepad ) )
            {
                OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );
                mCurrentAchievementInMenus--;
                if( mCurrentAchievementInMenus < 0 )
                {
                    // Wraps from the first cell to the last, index 9.
                    mCurrentAchievementInMenus = (int)eAchievementType.MAX_ACHIEVEMENTS - 1;
                }
            }
            else if( OrbitronGame.KeyWasJustPressed( Keys.Right ) ||
                OrbitronGame.KeyWasJustPressed( Keys.D ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadRight ) ||
                OrbitronGame.LeftStickWasJustPushedRight( gamepad ) )
            {
                OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );
                mCurrentAchievementInMenus++;
                if( mCurrentAchievementInMenus >= (int)eAchievementType.MAX_ACHIEVEMENTS )
                {
                    mCurrentAchievementInMenus = 0;
                }
            }
        }
        #endregion

        #region Achievement Event Handlers

        /// <summary>
        /// Recorded for Turn And Burn. Init clears it at each GameStart.
        /// </summary>
        public void PlayerDies()
        {
            mPlayerHasDiedAtLeastOnce = true;
        }

        /// <summary>
        /// Any shot request rules out Robot Collector for the rest of the current game.
        /// </summary>
        public void ShipFireRequested()
        {
            mPlayerHasFiredAtLeastOnce = true;
        }

        private void HandleGameOver()
        {
        }

        /// <summary>
        /// Clears per-game flags and restarts the menu slide through Init. Unlock flags and the
        /// lifetime kill count carry over between games.
        /// </summary>
        public void GameStart( GameTime game_time )
        {
            Init();
        }

        /// <summary>
        /// Turn And Burn unlocks at game over only in Countdown mode, and only if PlayerDies was
        /// not called since the last GameStart.
        /// </summary>
        public void HandleGameOver_SettingUpForReplay( GameTime game_time )
        {
            if( ( mAchievementInfo[(int)eAchievementType.ACHIEVEMENT_TYPE__TURN_AND_BURN].mAchievementState == false ) &&
                ( OrbitronGame.IsCountdownGameMode() == true ) &&
                ( mPlayerHasDiedAtLeastOnce == false ) )
            {
                HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__TURN_AND_BURN );
            }
        }

        public void GameEnd()
        {
        }

        /// <summary>
        /// Power Hungry unlocks when both players' banked cells together equal the sum of their
        /// maxima. For example, maxima of 5 and 5 need 10 cells banked. It is checked only when
        /// this is called, so callers must call it after the bank changes.
        /// </summary>
        public void IncrementPowerCellsPickedUp()
        {
            if( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__POWER_HUNGRY)].mAchievementState == false )
            {
                int world_power_cells_banked = OrbitronGame.GetPowerCellsBanked( 0 ) + OrbitronGame.GetPowerCellsBanked( 1 ); // each players power added up
                if( world_power_cells_banked == OrbitronGame.GetMaxPowerAttainable( 0 ) + OrbitronGame.GetMaxPowerAttainable( 1 ) )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__POWER_HUNGRY );
                }
            }
        }

        /// <summary>
        /// Escape The Ring unlocks when a boost starts in Guardian mode while the game reports game
        /// over.
        /// </summary>
        public void StartBoost()
        {
            if( ( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__ESCAPE_THE_RING)].mAchievementState == false ) &&
                ( OrbitronGame.IsGuardianMode() == true ) &&
                ( OrbitronGame.IsGameOver() == true ) )
            {
                HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__ESCAPE_THE_RING );
            }
        }

        /// <summary>
        /// Uses exact equality with 30, so this must be called after each driller kill in order for
        /// the count to be seen at exactly 30.
        /// </summary>
        public void IncrementNumberOfDrillsKilled()
        {
            if( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__GUARDIAN)].mAchievementState == false )
            {
                if( ( OrbitronGame.IsGuardianMode() == true ) &&
                    ( OrbitronGame.GetNumberOfDrillsKilled() == ACHIEVEMENT_DETAIL_CONDITIONS__NUM_DRILLERS_KILLED_REQUIRED ) )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__GUARDIAN );
                }
            }
        }

        /// <summary>
        /// Counts kills only while Ace Pilot is locked, so the count stops rising once it reaches
        /// 10,000. Each counted kill below the threshold raises the save flag. The unlocking kill
        /// raises it through HandleAchievementUnlocked.
        /// </summary>
        public void IncrementNumberOfEnemiesKilled()
        {
            if( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__ACE_PILOT)].mAchievementState == false )
            {
                mNumEnemiesPlayerHasKilled_ACCUMULATED++;
                if( mNumEnemiesPlayerHasKilled_ACCUMULATED >= ACHIEVEMENT_DETAIL_CONDITIONS__NUM_ENEMIES_KILLED_REQUIRED )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__ACE_PILOT );
                }
                else
                {
                    OrbitronGame.mAchievementsNeedToBeSaved = true;
                }
            }
        }

        /// <summary>
        /// Checked when each wave starts, and unlocks only at wave exactly 12 in Countdown mode.
        /// </summary>
        public void WaveStart()
        {
            if( ( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__WAVE_HELLO)].mAchievementState == false ) &&
                ( OrbitronGame.IsCountdownGameMode() == true ) &&
                ( OrbitronGame.GetWave() == ACHIEVEMENT_DETAIL_CONDITIONS__NUM_WAVES_REQUIRED ) )
            {
                HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__WAVE_HELLO );
            }
        }

        /// <summary>
        /// Unlocks only when the high-water mark is exactly 100 at the time this is called.
        /// </summary>
        public void NewMultiplierHighWaterMark()
        {
            if( ( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__TO_THE_LIMIT)].mAchievementState == false ) &&
                ( OrbitronGame.GetMultiplier_HighWaterMark() == 100 ) )
            {
                HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__TO_THE_LIMIT );
            }
        }

        /// <summary>
        /// Polled from Update during play. TimeSpan.Minutes is the minutes component, so a timer of
        /// 3:05 gives 3, which meets the requirement of 3.
        /// </summary>
        public void CheckForAChievementCondition_SURVIVALIST()
        {
            if( ( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__SURVIVALIST)].mAchievementState == false ) &&
                ( OrbitronGame.IsSurvivalMode() == true ) )
            {
                int minutes = OrbitronGame.GetGameModeTimer().Minutes;
                if( minutes >= ACHIEVEMENT_DETAIL_CONDITIONS__NUM_MINUTES_ALIVE_REQUIRED )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__SURVIVALIST );
                }
            }
        }

        /// <summary>
        /// Polled from Update during play. It needs the timer to read exactly 1 minute 0 seconds.
        /// Because Seconds counts whole seconds, that holds for every frame from 60.0 s to just
        /// under 61 s. Once unlocked, the state check stops further calls.
        /// </summary>
        public void CheckForAChievementCondition_ROBOT_COLLECTOR()
        {
            if( ( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__ROBOT_COLLECTOR)].mAchievementState == false ) &&
                ( OrbitronGame.IsSurvivalMode() == true ) &&
                ( mPlayerHasFiredAtLeastOnce == false ) )
            {
                int minutes, seconds;
                TimeSpan game_mode_time = OrbitronGame.GetGameModeTimer();
                minutes = game_mode_time.Minutes;
                seconds = OrbitronGame.GetGameModeTimer().Seconds;

                if( ( minutes == 1 ) && ( seconds == 0 ) )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__ROBOT_COLLECTOR );
                }
            }
        }

        /// <summary>
        /// Unlocks when all three local scores are positive, or when the user appears in
        /// scoreboards 0, 1 and 2. Reset calls it, so it runs at initialization and at each game
        /// start.
        /// </summary>
        public void CheckForAChievementCondition_GET_ON_BOARD()
        {
            if( mAchievementInfo[(int)(eAchievementType.ACHIEVEMENT_TYPE__GET_ON_BOARD)].mAchievementState == false )
            {
                // Covers the case when the user just plays and gets on all three leaderboards.
                bool getting_on_all_boards = false;
                if( ( OrbitronGame.mUsersLocalScore_COUNTDOWN > 0 ) &&
                    ( OrbitronGame.mUsersLocalScore_GUARDIAN > 0 ) &&
                    ( OrbitronGame.mUsersLocalScore_SURVIVAL > 0 ) )
                {
                    getting_on_all_boards = true;
                }
                else if( OrbitronGame.IsUserInScoreboard( 0 ) && OrbitronGame.IsUserInScoreboard( 1 ) && OrbitronGame.IsUserInScoreboard( 2 ) )
                {
                    getting_on_all_boards = true;
                }
                if( getting_on_all_boards == true )
                {
                    HandleAchievementUnlocked( eAchievementType.ACHIEVEMENT_TYPE__GET_ON_BOARD );
                }
            }
        }

        /// <summary>
        /// The single path for every unlock. The flag and the save request are always set. The
        /// sound and banner happen only outside the main menu. Callers check the state first,
        /// because a repeat call would restart the banner.
        /// </summary>
        private void HandleAchievementUnlocked( eAchievementType achievement )
        {
            mAchievementInfo[(int)(achievement)].mAchievementState = true;
            if( OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_MAIN_MENU )
            { // This plays during a game.  Otherwise, during menu mode, the user will see
                // the sparkly new graphic next to the achievement text.
                OrbitronGame.mcAudioManager.Play3DCue( "MilestoneAchieved", OrbitronGame.GetAudioCameraObject() );
                mAchievementJustUnlocked = achievement;
                mAchievementStringToDisplay = mAchievementInfo[(int)(achievement)].mAchievementHeaderText;
                // The banner shows for 4 seconds, with its alpha pulsing during that time.
                mAchievementDisplayedTimer = TimeSpan.FromSeconds( MAX_SECONDS_TO_DISPLAY_ACHIEVEMENT );
            }
            OrbitronGame.mAchievementsNeedToBeSaved = true;
        }
        #endregion
    }
}
