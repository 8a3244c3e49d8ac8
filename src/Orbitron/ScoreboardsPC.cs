/*
 * Runs the PC high-score screen, which has two views: a three-panel carousel with one panel per
 * game mode, and a paged full-size list for one mode once that panel is opened. Initialize
 * computes the resolution-scaled slot positions before Reset places the three panels in them, and
 * LoadContent then loads each panel's selected and unselected textures. Each frame, Update
 * advances any running carousel animation and then reads input, returning false only when the
 * player backs out of the carousel view. DrawText renders the panels, the score rows laid over
 * each panel and the optional online status text. Score data lives in mScores, which callers
 * create, load, save or clear; paging and drawing reach it through a list index (0 Countdown, 1
 * Guardian, 2 Survival) that is ordered differently from the carousel items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Orbitron
{
    /// <summary>
    /// Holds the carousel animation state, the open sub-screen and filter, the current page and the
    /// score container. The IAudioEmitter members only store the vectors assigned to them.
    /// </summary>
    public class ScoreboardsPC : IAudioEmitter
    {
        /// <summary>
        /// Value 0 is the carousel view and values 1 to 3 are the opened per-mode lists. Reset
        /// derives the number of score lists as Count minus 1, which is 3, so adding a member here
        /// changes how many lists CreateScores allocates.
        /// </summary>
        public enum Actions
        {
            MENU_MAIN_SCOREBOARDS = 0,
            MENU_SUBMENU_COUNTDOWN_SCOREBOARDS = 1,  		//Countdown
            MENU_SUBMENU_GUARDIAN_SCOREBOARDS = 2,  		//13 Guardian
            MENU_SUBMENU_SURVIVAL_SCOREBOARDS = 3,  		//Survival
            Count
        };

        /// <summary>
        /// ChangeFilter toggles between the first two values only. When SCOREBOARD_FILTER_FRIENDS
        /// is set, GetTotalNumPagesWithData counts zero stored entries and DrawScoreboards leaves
        /// its page unfilled.
        /// </summary>
        public enum FilterActions
        {
            SCOREBOARD_FILTER_EVERYONE = 0,
            SCOREBOARD_FILTER_FIND_ME = 1,
            SCOREBOARD_FILTER_FRIENDS = 2,
            Count
        };

        /// <summary>
        /// Entries kept per mode list, handed to the container by CreateScores. Because 5 is below
        /// the 14-row page size, a mode's stored entries fit on one page with room left for the
        /// player's own unlisted row.
        /// </summary>
        const int	MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE	= 5;
        const int	MAX_SCORE_ENTRIES_IN_MINI_VIEW				= 5 ;
        /// <summary>
        /// Page size of the opened list, and the divisor used when counting pages in
        /// GetTotalNumPagesWithData.
        /// </summary>
        const int	MAX_SCORE_ENTRIES_IN_LARGE_VIEW				= 14;
        /// <summary>
        /// Lower and upper bounds for the blinking alpha of the online system message in
        /// DisplayOnlineSystemMessage.
        /// </summary>
        const float	MIN_TRANSPARENCY							= 75.0f;
        const float	MAX_TRANSPARENCY							= 255.0f;
        /// <summary>
        /// Base scroll speeds passed to GetFrameBasedTimer every animation frame; Reset picks the
        /// hi-def value when ShouldUseHiDefAssets returns true.
        /// </summary>
        const int	SCROLL_SPEED_DISTANCE_NORMAL				= 25;
        const int	SCROLL_SPEED_DISTANCE_HIGHDEF				= 40;
        /// <summary>
        /// Base fade speed for panels, also passed through GetFrameBasedTimer, so fading and moving
        /// advance in the same frames.
        /// </summary>
        const float	SCROLL_SPEED_TRANSPARENCY					= 35.0f;
        /// <summary>
        /// Alpha of a fully shown panel and of a hidden one. The byte casts in the draw methods
        /// rely on the clamps in the scroll handlers keeping transparency within 0 to 255.
        /// </summary>
        const float	MAX_SCROLL_TRANSPARENCY						= 255.0f;
        const float	MIN_SCROLL_TRANSPARENCY						= 0.0f;
        //------------------------------------------------------------------------------

        private OrbitronGame orbitron_game;

        // IAudioEmitter implementation.
        private Vector3 position;
        public OrbitronGame OrbitronGame	{ get{ return orbitron_game; }	set{ orbitron_game = value; } }
        public Vector3 Position				{ get { return position; }			set { position = value; } }

        private Vector3 forward, up, velocity;

        /// <summary>
        /// Stays -1 until Reset sets it to 3. CreateScores and the debug fill loop read it, so
        /// Reset must run before either of them.
        /// </summary>
        private int MAX_SCOREBOARD_LISTS			= -1;
        private int mTotalNumLines_SubMenu_Scoreboards = -1;

        // Main Scoreboards (i.e. not in any of the 'sub'scoreboards)
        //            .5%
        //  Title     L     UIBar     R      99.5%
        private enum eRollingItems
        {
            /// <summary>
            /// Carousel order is Guardian, Countdown, Survival, while score list indices are
            /// Countdown 0, Guardian 1, Survival 2. DrawText and DrawScoreboards translate between
            /// the two orders.
            /// </summary>
            ITEM_1_GUARDIAN		= 0,
            ITEM_2_COUNTDOWN	= 1,
            ITEM_3_SURVIAL		= 2,
            NUM_ROLLING_ITEMS
        };
        /// <summary>
        /// Six animation states move a panel toward a slot or off the screen. AT_REST and
        /// OFF_SCREEN are the settled states that each animation ends with.
        /// </summary>
        public enum eRollingItemsStates
        {
            ROLLING_STATE__AT_REST						= 0,
            ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN	= 1,
            ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT		= 2,
            ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT	= 3,
            ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN	= 4,
            ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT= 5,
            ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT	= 6,
            ROLLING_STATE__OFF_SCREEN					= 7,
            NUM_ROLLING_STATES
        };

        /// <summary>
        /// Describes one carousel panel: its two textures, its animation state, the current top
        /// edge in screen pixels and its alpha from 0 to 255. It is a struct held in an array, so
        /// code changes it through mRollingItems[i].field, which writes the array element itself
        /// rather than a copy.
        /// </summary>
        public struct tRollingItemInfo
        {
            public Texture2D		mItemTexture_Selected;
            public Texture2D		mItemTexture_Unselected;
            public eRollingItemsStates	mState;
            public float			mY_Position;
            public float			mTransparency;
            public bool				mModeIsLocked;
        };

        /// <summary>
        /// Selects which input handler ProcessInput dispatches to each frame.
        /// </summary>
        private Actions mState;
        private FilterActions mFilterState;
        /// <summary>
        /// Indexed by eRollingItems, so index 0 is the panel that Enter opens as the Guardian list.
        /// </summary>
        private tRollingItemInfo[] mRollingItems = new tRollingItemInfo[(int)eRollingItems.NUM_ROLLING_ITEMS];
        /// <summary>
        /// Shared score container. Most methods here call it without a null check; only
        /// DrawScoreboards, IsUserInScoreboard and the back-out save path test for null.
        /// </summary>
        public TopScoreListContainerPC mScores;
        private int mScrollSpeedDistance = SCROLL_SPEED_DISTANCE_NORMAL;						// How fast the menus scroll up & down
 
        /// <summary>
        /// Vertical pixels between score rows: 22, or 32 when hi-def text assets are used.
        /// </summary>
        private int		LINE_INTERVALS;
        private int		MAX_VIEWABLE_PAGES;														// Number of viewable pages
        /// <summary>
        /// Zero-based page shown by every board. It is set by paging, by the Find Me filter and by
        /// opening or closing a list.
        /// </summary>
        private int		mCurrentScoreboardPage;													//
        private int		mTopScoreboardTextureYPos;												// So things match up when the mini scorebards are in/out
        private TopScoreEntryPC[] mFriendsList = new TopScoreEntryPC[MAX_SCORE_ENTRIES_IN_LARGE_VIEW];
        private bool	mAlreadyFilledInFriendsList;
        /// <summary>
        /// Alpha of the blinking online message. Reset returns it to 0, but its step below keeps
        /// whatever sign it last had.
        /// </summary>
        private float	mOnlineInfoTransparency;
        private float	mONLINE_INFO_TRANSPARENCY_SPEED = 10.0f;
        /// <summary>
        /// Set by Reset from the signed-in name; it gates the detailed online panel drawn while a
        /// modifier key or trigger is held.
        /// </summary>
        private bool	mIsPlayerAllowedToSeeDetailedOnlineInfo;

        /// <summary>
        /// Cached by DrawTopTexture on every draw and read by DrawScoreboards for the columns and
        /// row start of all three boards.
        /// </summary>
        private float mTexturePositionX;
        private int mTextureWidth;
        private int mTextureHeight;
        //--------------------------------------------
        private eRollingItems	mCurrentItemSelected;
        /// <summary>
        /// True from a navigation press until the panel moving into the top slot arrives. While it
        /// is true, all carousel input, Enter included, is ignored.
        /// </summary>
        private bool			mIsScrolling = false;
        /// <summary>
        /// Slot heights computed by SetVarsBasedOnResolution; they are zero until that method runs.
        /// </summary>
        private float	TEXTURE_HEIGHT;
        private float	TEXTURE_POSITION_Y_TOP_TEXTURE;
        private float	TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
        private float	TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
        private float	TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
        //--------------------------------------------

        public Vector3 Forward			{ get{ return forward; }	set{ forward = value; } }
        public Vector3 Up				{ get{ return up; }			set{ up = value; } }
        public Vector3 Velocity			{ get{ return velocity; }	protected set{ velocity = value; } }

        //==============================================================================
        public void Initialize( OrbitronGame orbitron_game )
        {
            // The slot positions must be computed before Reset, because Reset copies them into the
            // three panels; in the other order every panel would start at y 0.
            this.OrbitronGame = orbitron_game;

            // This is a ceiling from zero: 5/14 is about 0.36, which is more than 0, so the value
            // becomes 1. A single test like this can never produce more than 1.
            MAX_VIEWABLE_PAGES = 0;
            if ((float)MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE / (float)MAX_SCORE_ENTRIES_IN_LARGE_VIEW > (float)MAX_VIEWABLE_PAGES)	MAX_VIEWABLE_PAGES++;

            //--------------------------------------------
            SetVarsBasedOnResolution();
            //--------------------------------------------

            Reset();
        }
        //------------------------------------------------------------------------------
        private void SetVarsBasedOnResolution()
        {
            // Slots are stacked one texture height apart: offscreen-top = top - height, bottom =
            // top + height, bottom-offscreen = bottom + height. If the scaling returned its input
            // unchanged, height 240 and top 140 would give -100, 140, 380 and 620. The int casts
            // drop fractions before the sums.
            TEXTURE_HEIGHT							= (int)OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(240.0f);
            TEXTURE_POSITION_Y_TOP_TEXTURE			= (int)OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(140.0f);
            TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN= (int)TEXTURE_POSITION_Y_TOP_TEXTURE - TEXTURE_HEIGHT;
            TEXTURE_POSITION_Y_BOTTOM_TEXTURE		= (int)TEXTURE_POSITION_Y_TOP_TEXTURE + TEXTURE_HEIGHT;
            TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN = TEXTURE_POSITION_Y_BOTTOM_TEXTURE + TEXTURE_HEIGHT;

            // Re-seats the three panels at their rest positions around the current selection, so a
            // resolution change keeps the layout. Their states and alpha are left unchanged.
            mRollingItems[(int)mCurrentItemSelected].mY_Position	= TEXTURE_POSITION_Y_TOP_TEXTURE;

            int nextItem											= GetNextScrollItem();
            mRollingItems[nextItem].mY_Position						= TEXTURE_POSITION_Y_BOTTOM_TEXTURE;

            nextItem												= GetNextScrollItem_Offscreen();
            mRollingItems[nextItem].mY_Position						= TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;

            // Row spacing for score text, matched to the font size DrawText picks through the same
            // hi-def text check.
            LINE_INTERVALS = 22;
            if( OrbitronGame.ShouldUseHiDefAssets_ForText() )
            {
                LINE_INTERVALS = 32;
            }
        }
        //------------------------------------------------------------------------------
        public void LoadContent()
        {
            LoadScoreboardsBasedOnResolution();
        }
        //------------------------------------------------------------------------------
        private void LoadScoreboardsBasedOnResolution()
        {
            // Each load writes through ref straight into the struct stored in the array, so the
            // panel's texture fields are filled in place.
            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[0].mItemTexture_Selected,	"Textures/MainMenu/Scoreboards/PC/Selected_GRSBMiniHUDPC" );
            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[0].mItemTexture_Unselected,	"Textures/MainMenu/Scoreboards/PC/Unselected_GRSBMiniHUDPC" );

            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[1].mItemTexture_Selected,	"Textures/MainMenu/Scoreboards/PC/Selected_CDSBMiniHUDPC" );
            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[1].mItemTexture_Unselected,	"Textures/MainMenu/Scoreboards/PC/Unselected_CDSBMiniHUDPC" );

            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[2].mItemTexture_Selected,	"Textures/MainMenu/Scoreboards/PC/Selected_EXSBMiniHUDPC" );
            OrbitronGame.JustLoadObjectProperly( ref mRollingItems[2].mItemTexture_Unselected,	"Textures/MainMenu/Scoreboards/PC/Unselected_EXSBMiniHUDPC" );
        }
        //------------------------------------------------------------------------------
        public void VideoResolutionChanged()
        {
            // Reloads the panel textures and then recomputes the slot positions; the position step
            // does not read the textures.
            LoadScoreboardsBasedOnResolution();
            SetVarsBasedOnResolution();
        }
        //------------------------------------------------------------------------------
        public void UnloadContent()
        {
            // Must unload the following resolution specific HUD!
            for( int item = 0; item < (int)eRollingItems.NUM_ROLLING_ITEMS; item++ )
            {
                // Only the selected texture is disposed here. The reference is nulled so that a
                // repeated unload skips it.
                if( mRollingItems[item].mItemTexture_Selected != null )
                {
                    mRollingItems[item].mItemTexture_Selected.Dispose();
                    mRollingItems[item].mItemTexture_Selected	= null;
                }
            }
        }
        //==============================================================================
        public void Reset()
        {
            // Returns to the carousel view with the Everyone filter. The current page is not reset
            // here; opening a list sets it to 0.
            mState          = Actions.MENU_MAIN_SCOREBOARDS;
            mFilterState    = FilterActions.SCOREBOARD_FILTER_EVERYONE;

            // Count is 4, so this gives 3 lists, one per opened sub-screen.
            MAX_SCOREBOARD_LISTS = (int)(Actions.Count - 1);
            mTotalNumLines_SubMenu_Scoreboards = MAX_SCOREBOARD_LISTS;

            mTopScoreboardTextureYPos       = 0;
            mAlreadyFilledInFriendsList     = false;
            mOnlineInfoTransparency         = 0.0f;

            // Only show Detailed Info To following users...
            string gamerTag = OrbitronGame.GetSignedInGamerTag();
            // Only four fixed signed-in names enable the detailed online panel; any other name
            // leaves it hidden.
            if( (gamerTag == "ServerAccount01") || (gamerTag == "TesterAccount01") || (gamerTag == "TesterAccount02") || (gamerTag == "StudioAccount01") )
            {
                mIsPlayerAllowedToSeeDetailedOnlineInfo = true;
            }
            else
            {
                mIsPlayerAllowedToSeeDetailedOnlineInfo = false;
            }

            // If there's already some local scores then need to display them
            if( OrbitronGame.GetScores() != null )
            {
                // verify that new host doesn't mean new score list
                OrbitronGame.EnsureScoreboardAndLocalScoresAreInSync();
            }
            //--------------------------------------------
            mCurrentItemSelected        = eRollingItems.ITEM_1_GUARDIAN;
            // Clears any half-finished animation. The panel positions and states set below match
            // the selection chosen on the line above.
            mIsScrolling                = false;
            mScrollSpeedDistance        = SCROLL_SPEED_DISTANCE_NORMAL;
            // The hi-def scroll distance is picked through ShouldUseHiDefAssets, while row spacing
            // uses the separate text check.
            if( OrbitronGame.ShouldUseHiDefAssets() )
            {
                mScrollSpeedDistance    = SCROLL_SPEED_DISTANCE_HIGHDEF;
            }

            // Starting layout: the Guardian panel at the top, Countdown below it, and Survival
            // parked fully transparent below the screen. This matches GetNextScrollItem (1) and
            // GetNextScrollItem_Offscreen (2) for selection 0.
            mRollingItems[0].mState                 = eRollingItemsStates.ROLLING_STATE__AT_REST;
            mRollingItems[0].mY_Position            = TEXTURE_POSITION_Y_TOP_TEXTURE;
            mRollingItems[0].mTransparency          = MAX_SCROLL_TRANSPARENCY;
            mRollingItems[0].mModeIsLocked          = false;

            mRollingItems[1].mState                 = eRollingItemsStates.ROLLING_STATE__AT_REST;
            mRollingItems[1].mY_Position            = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
            mRollingItems[1].mTransparency          = MAX_SCROLL_TRANSPARENCY;
            mRollingItems[1].mModeIsLocked          = false;

            mRollingItems[2].mState                 = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
            mRollingItems[2].mY_Position            = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
            mRollingItems[2].mTransparency          = 0;
            // Only the Survival panel takes a lock flag, set to the inverse of the game's
            // survival-unlocked flag.
            mRollingItems[2].mModeIsLocked          = !OrbitronGame.gSURVIVAL_MODE_UNLOCKED;
            //--------------------------------------------
        }
        //==============================================================================
        public bool Update( GameTime game_time )
        {
            // Animation runs before input, so a press in the frame an animation finishes already
            // sees mIsScrolling as false.
            UpdateScrolling( game_time );
            bool keepGameMenu_Open = ProcessInput( game_time );

            return keepGameMenu_Open;
        }
        //------------------------------------------------------------------------------
        private void UpdateScrolling( GameTime game_time )
        {
            // Both directions are checked each frame, but only one set of scroll states is active
            // at a time. If the up pass ends the animation, the second check is skipped because
            // mIsScrolling is already false.
            if( mIsScrolling )
            {
                HandleItemsScrolling_UP( game_time );
            }

            if( mIsScrolling )
            {
                HandleItemsScrolling_DOWN( game_time );
            }
        }
        //------------------------------------------------------------------------------
        private void HandleItemsScrolling_UP( GameTime game_time )
        {
            //--------------------------------------------
            float scroll_distance_velocity = OrbitronGame.GetFrameBasedTimer( game_time, mScrollSpeedDistance );
            // Moves every panel in an up-scroll state by the same per-frame distance. The old
            // selection rises and fades out, the next item rises into the top slot, and the item
            // below rises into the bottom slot while fading in.
            float scroll_transparency_velocity = OrbitronGame.GetFrameBasedTimer( game_time, SCROLL_SPEED_TRANSPARENCY );

            // Declared outside the loop so the index of the panel that reached the top survives
            // the break.
            int i = 0;
            for( i=0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++ )
            {
                if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN )
                {
                    mRollingItems[i].mY_Position			-= scroll_distance_velocity;

                    mRollingItems[i].mTransparency			-= scroll_transparency_velocity;
                    // Alpha is clamped at 0 so the byte cast in drawing cannot wrap; the leaving
                    // panel's position is not clamped and is reset once the animation ends.
                    if( mRollingItems[i].mTransparency < 0 )	mRollingItems[i].mTransparency = 0;
                }
                else if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT )
                {
                    mRollingItems[i].mY_Position			-= scroll_distance_velocity;
                    // The panel heading for the top slot ends the animation when it arrives.
                    // Panels later in the array skip this frame's step, which does no harm because
                    // the re-seat below sets every position outright.
                    if( mRollingItems[i].mY_Position <= TEXTURE_POSITION_Y_TOP_TEXTURE )
                    {
                        mRollingItems[i].mY_Position		= TEXTURE_POSITION_Y_TOP_TEXTURE;
                        mIsScrolling						= false;
                        break;
                    }
                }
                else if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT )
                {
                    mRollingItems[i].mY_Position			-= scroll_distance_velocity;

                    mRollingItems[i].mTransparency			+= scroll_transparency_velocity;
                    if( mRollingItems[i].mTransparency > MAX_SCROLL_TRANSPARENCY )	mRollingItems[i].mTransparency = MAX_SCROLL_TRANSPARENCY;

                    // Reaching the bottom slot only stops that panel; it does not end the
                    // animation.
                    if( mRollingItems[i].mY_Position <= TEXTURE_POSITION_Y_BOTTOM_TEXTURE )
                    {
                        mRollingItems[i].mY_Position		= TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    }
                }
            }

            // Runs only in the frame the animation ends. If no panel arrived, the loop finishes
            // with i equal to 3, but mIsScrolling is still true, so that value is never used.
            if( mIsScrolling == false )
            {
                // Example: from selection 0, a down press sends item 1 to the top, so i is 1. Item
                // 2 then settles in the bottom slot, and item 0, (1 + 2) - 3, is parked below the
                // screen with alpha 0.
                mCurrentItemSelected						= (eRollingItems)i;

                mRollingItems[(int)mCurrentItemSelected].mState			= eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[(int)mCurrentItemSelected].mY_Position	= TEXTURE_POSITION_Y_TOP_TEXTURE;
                mRollingItems[(int)mCurrentItemSelected].mTransparency	= MAX_SCROLL_TRANSPARENCY;

                int nextScrollItem										= GetNextScrollItem();
                mRollingItems[nextScrollItem].mState					= eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[nextScrollItem].mY_Position				= TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                mRollingItems[nextScrollItem].mTransparency				= MAX_SCROLL_TRANSPARENCY;

                int nextScrollItem_Offscreen							= GetNextScrollItem_Offscreen();
                mRollingItems[nextScrollItem_Offscreen].mState			= eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                mRollingItems[nextScrollItem_Offscreen].mY_Position		= TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                mRollingItems[nextScrollItem_Offscreen].mTransparency	= 0;
            }
        }
        //------------------------------------------------------------------------------
        private void HandleItemsScrolling_DOWN( GameTime game_time )
        {
            //--------------------------------------------
            float scroll_distance_velocity		= OrbitronGame.GetFrameBasedTimer( game_time, mScrollSpeedDistance );
            // Mirror of the up pass. The old selection drops into the bottom slot, the panel that
            // was there drops off the screen and fades, and the item before the selection falls
            // from above into the top slot while fading in.
            float scroll_transparency_velocity	= OrbitronGame.GetFrameBasedTimer( game_time, SCROLL_SPEED_TRANSPARENCY );

            int i = 0;
            for( i=0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++ )
            {
                if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN )
                {
                    mRollingItems[i].mY_Position			+= scroll_distance_velocity;

                    mRollingItems[i].mTransparency			-= scroll_transparency_velocity;
                    if( mRollingItems[i].mTransparency < 0 )	mRollingItems[i].mTransparency = 0;
                }
                else if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT )
                {
                    mRollingItems[i].mY_Position			+= scroll_distance_velocity;
                    if( mRollingItems[i].mY_Position >= TEXTURE_POSITION_Y_BOTTOM_TEXTURE )
                    {
                        mRollingItems[i].mY_Position		= TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    }
                }
                else if( mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT )
                {
                    mRollingItems[i].mY_Position			+= scroll_distance_velocity;

                    mRollingItems[i].mTransparency			+= scroll_transparency_velocity;
                    if( mRollingItems[i].mTransparency > MAX_SCROLL_TRANSPARENCY )	mRollingItems[i].mTransparency = MAX_SCROLL_TRANSPARENCY;

                    // Arrival at the top slot ends the animation, and the break keeps that panel's
                    // index in i.
                    if( mRollingItems[i].mY_Position >= TEXTURE_POSITION_Y_TOP_TEXTURE )
                    {
                        mRollingItems[i].mY_Position		= TEXTURE_POSITION_Y_TOP_TEXTURE;
                        mIsScrolling						= false;
                        break;
                    }
                }
            }

            // The panel that just left is parked above the screen, at index current-1 wrapped.
            // With three items this is the same panel GetNextScrollItem_Offscreen would return,
            // but it is placed at the upper parking height instead of the lower one. Example: from
            // selection 0, an up press brings item 2 to the top, item 0 settles at the bottom and
            // item 1 is parked above.
            if( mIsScrolling == false )
            {
                mCurrentItemSelected						= (eRollingItems)i;

                mRollingItems[(int)mCurrentItemSelected].mState			= eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[(int)mCurrentItemSelected].mY_Position	= TEXTURE_POSITION_Y_TOP_TEXTURE;
                mRollingItems[(int)mCurrentItemSelected].mTransparency	= MAX_SCROLL_TRANSPARENCY;

                int nextScrollItem										= GetNextScrollItem();
                mRollingItems[nextScrollItem].mState					= eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[nextScrollItem].mY_Position				= TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                mRollingItems[nextScrollItem].mTransparency				= MAX_SCROLL_TRANSPARENCY;

                int nextScrollItem_Offscreen							= GetPreviousScrollItem_Offscreen();
                mRollingItems[nextScrollItem_Offscreen].mState			= eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                mRollingItems[nextScrollItem_Offscreen].mY_Position		= TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
                mRollingItems[nextScrollItem_Offscreen].mTransparency	= 0;
            }
        }
        //------------------------------------------------------------------------------
        private int GetNextScrollItem()
        {
            // Wraps from the last item to the first, so 2 becomes 0.
            int nextScrollItem = (int)mCurrentItemSelected + 1;
            if( nextScrollItem >= (int)eRollingItems.NUM_ROLLING_ITEMS )	nextScrollItem = 0;
            return nextScrollItem;
        }
        //------------------------------------------------------------------------------
        private int GetNextScrollItem_Offscreen()
        {
            // Wraps by subtracting 3 once, which ties it to exactly three items: 0 gives 2, 1
            // gives 0, 2 gives 1.
            int nextScrollItem_Offscreen = (int)mCurrentItemSelected + 2;
            if( nextScrollItem_Offscreen >= (int)eRollingItems.NUM_ROLLING_ITEMS )	nextScrollItem_Offscreen -= 3;
            return nextScrollItem_Offscreen;
        }
        //------------------------------------------------------------------------------
        private int GetPreviousScrollItem_Offscreen()
        {
            // Wraps below zero to the last item, so 0 gives 2. With three items it returns the
            // same index as GetNextScrollItem_Offscreen.
            int nextScrollItem_Offscreen = (int)mCurrentItemSelected - 1;
            if( nextScrollItem_Offscreen < 0 )	nextScrollItem_Offscreen = (int)eRollingItems.NUM_ROLLING_ITEMS-1;
            return nextScrollItem_Offscreen;
        }
        //------------------------------------------------------------------------------
        public void CreateScores()
        { 
            if( mScores != null )	mScores = null;
            // Replaces any existing container with an empty one of MAX_SCOREBOARD_LISTS lists, 3
            // after Reset, holding 5 entries each.
            mScores = new TopScoreListContainerPC( MAX_SCOREBOARD_LISTS, MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE );
        }
        //------------------------------------------------------------------------------
        public void CreateScores( System.IO.BinaryReader reader )
        {
            // The container reads its own contents from the stream; the list count and sizes come
            // from that data rather than from this class's constants.
            mScores = new TopScoreListContainerPC( reader );
        }
        //------------------------------------------------------------------------------
        public void ClearScores()
        {
            // After this call, paging, saving and adding scores call into a null container. Only
            // drawing and IsUserInScoreboard check for null.
            mScores = null;
        }
        //------------------------------------------------------------------------------
        public void SaveScores( System.IO.BinaryWriter writer )
        {
            // Writes through the container, then recomputes the Find Me page in case the saved
            // data changed where the player now sits.
            mScores.save( writer );
            RefreshLists();		// Did something chage, update everything if needed
        }
        //------------------------------------------------------------------------------
        public TopScoreListContainerPC GetScores()
        {
            return mScores;
        }
        //------------------------------------------------------------------------------
        public void AddScoreToList()
        {
            // The game supplies both the list index and the points; the entry is labelled with the
            // signed-in name and placed by the container's addEntry.
            int listIndex_gameMode						= OrbitronGame.GetListIndexBasedOnGameMode();
            TopScoreEntryPC newEntry					= new TopScoreEntryPC( OrbitronGame.GetSignedInGamerTag(), OrbitronGame.GetPoints() );
            mScores.addEntry( listIndex_gameMode, newEntry );
        }
        //------------------------------------------------------------------------------
        public void DEBUG_PopulateRandomScoreEntries()
        {
            // Fills each of the 3 lists with 5 entries named Player0 to Player4 with random
            // scores, then saves through the game.
            for( int listIndex_gameMode = 0; listIndex_gameMode < MAX_SCOREBOARD_LISTS; listIndex_gameMode++ )
            {
                for( int i = 0; i < MAX_SCOREBOARD_ENTRIES_COUNT_PER_GAME_MODE; i++ )
                {
                    int score					= RNG.GetRandomInt( 5000, 700000 );
                    string gamertag				= "Player" + i;
                    TopScoreEntryPC newEntry	= new TopScoreEntryPC( gamertag, score );
                    mScores.addEntry( listIndex_gameMode, newEntry );
                }
            }
            OrbitronGame.SaveScore( true );
        }
        //------------------------------------------------------------------------------
        public void DEBUG_AddOneScoreEntryToCountdown()
        {
            // List 0 is the Countdown list; the name is a random number written as text.
            int listIndex_gameMode		= 0;
            int temp					= RNG.GetRandomInt( 123, 456);
            string gamertag				= temp.ToString();
            int score					= RNG.GetRandomInt( 1000, 2000 );
            TopScoreEntryPC newEntry	= new TopScoreEntryPC( gamertag, score );
            mScores.addEntry( listIndex_gameMode, newEntry );
        }
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        public void DEBUG_ShowGameInvite()
        {
        }
        //------------------------------------------------------------------------------
        private void DEBUG_RemoveTopEntry()
        {
            // Removes the top entry from each of the three lists, then saves the result through
            // the game.
            mScores.removeTopEntry(0);
            mScores.removeTopEntry(1);
            mScores.removeTopEntry(2);
            OrbitronGame.SaveScore( true );
        }

        //------------------------------------------------------------------------------
        private int GetTotalNumPagesWithData( int listIndex_gameMode )
        {
            // The starting value is replaced in both branches below. Under the Friends filter no
            // stored entries are counted.
            int numEntries = MAX_VIEWABLE_PAGES;
            if( mFilterState != FilterActions.SCOREBOARD_FILTER_FRIENDS )
            {
                numEntries = mScores.getFullListSize( listIndex_gameMode );
            }
            else
            {
                numEntries = 0;
            }

            // A player missing from the list but holding a positive local score is shown in an
            // extra row, so that row counts toward the page total.
            if( IsUserInScoreboard(listIndex_gameMode) == false )
            {
                int current_users_score = 0;
                // Uses the list index order: 0 Countdown, 1 Guardian, anything else Survival.
                if( listIndex_gameMode == 0 )      current_users_score = OrbitronGame.mUsersLocalScore_COUNTDOWN;
                else if( listIndex_gameMode == 1 ) current_users_score = OrbitronGame.mUsersLocalScore_GUARDIAN;
                else                               current_users_score = OrbitronGame.mUsersLocalScore_SURVIVAL;

                if( current_users_score > 0 )
                {
                    numEntries++;						// Add a slot for the current users score... (if they are in one )
                }
            }
            //------------------------------------------
            int totalNumPages = numEntries/MAX_SCORE_ENTRIES_IN_LARGE_VIEW;			// Calculate how many pages we have

            float temp1 = (float)numEntries/(float)MAX_SCORE_ENTRIES_IN_LARGE_VIEW;
            if( temp1 > totalNumPages )	totalNumPages = totalNumPages + 1;

            return totalNumPages;
        }
        //------------------------------------------------------------------------------
        private void ShowNextPage( int listIndex_gameMode )
        {
            // Wraps past the last page back to 0. With a single page the index stays at 0, but the
            // navigation sound still plays.
            mCurrentScoreboardPage++;

            if( mCurrentScoreboardPage > GetTotalNumPagesWithData( listIndex_gameMode)-1 )
            {
                mCurrentScoreboardPage = 0;
            }

            OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation",  OrbitronGame.GetAudioCameraObject() );
        }
        //------------------------------------------------------------------------------
        private void ShowPreviousPage( int listIndex_gameMode )
        {
            // Stepping back from page 0 wraps to the last page that holds data.
            mCurrentScoreboardPage--;
            if( mCurrentScoreboardPage < 0 )
            {
                mCurrentScoreboardPage = GetTotalNumPagesWithData( listIndex_gameMode )-1;
            }

            OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation",  OrbitronGame.GetAudioCameraObject() );
        }
        //------------------------------------------------------------------------------
        private void ChangeFilter( int listIndex_gameMode )
        {
            // Everyone <-> Find Me (no friends list on PC); Find Me goes to the player's page
            OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionSelection", OrbitronGame.GetAudioCameraObject() );
            mCurrentScoreboardPage	= 0;
            if( mFilterState == FilterActions.SCOREBOARD_FILTER_EVERYONE )
            {
                mFilterState	= FilterActions.SCOREBOARD_FILTER_FIND_ME;
                // Overwrites the page 0 set above with the page that holds the player's entry.
                UpdateFilteredList_FINDME( listIndex_gameMode );
            }
            else
            {
                mFilterState	= FilterActions.SCOREBOARD_FILTER_EVERYONE;
            }
        }
        //------------------------------------------------------------------------------
        private void ExitLargeScoreboards()
        {
            // Resets the page and filter so the next opened board starts at page 0 of Everyone.
            OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_BackSelection", OrbitronGame.GetAudioCameraObject() );

            mState			= Actions.MENU_MAIN_SCOREBOARDS;
            mCurrentScoreboardPage	= 0;
            mFilterState	= FilterActions.SCOREBOARD_FILTER_EVERYONE;
        }
        //------------------------------------------------------------------------------
        private void RefreshLists()
        {
            // Should update the filtered scores if user is currently viewing
            int listUpdateIndex = -1;

            // Only an opened list under Find Me is recomputed; the carousel view and the Everyone
            // filter leave the page as it is.
            if( mState == Actions.MENU_SUBMENU_COUNTDOWN_SCOREBOARDS &&
                mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME )
            {
                listUpdateIndex = 0;
            }
            else if( mState == Actions.MENU_SUBMENU_GUARDIAN_SCOREBOARDS	&&
                     mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME )
            {
                listUpdateIndex = 1;
            }
            else if( mState == Actions.MENU_SUBMENU_SURVIVAL_SCOREBOARDS	&&
                     mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME )
            {
                listUpdateIndex = 2;
            }

            if( listUpdateIndex != -1 )
            {
                UpdateFilteredList_FINDME( listUpdateIndex );
            }
        }
        //------------------------------------------------------------------------------
        private void UpdateFilteredList_FINDME( int listIndex_gameMode )
        {

            // The filled array is local and dropped when the method returns. Only the returned
            // page index is kept, because DrawScoreboards refills its own page on every draw.
            TopScoreEntryPC[] filteredList		= new TopScoreEntryPC[MAX_SCORE_ENTRIES_IN_LARGE_VIEW];
            mCurrentScoreboardPage				= mScores.fillPageThatContainsGamertagFromFullList( listIndex_gameMode, filteredList, OrbitronGame.GetSignedInGamerTag() );

            // If this player is not in the scoreboard, then default to the end
            if( IsUserInScoreboard( listIndex_gameMode ) == false )
            {
                // Example: 5 stored entries plus the player's unlisted positive score make 1 page,
                // so the page becomes 0, where that extra row is drawn.
                mCurrentScoreboardPage = GetTotalNumPagesWithData( listIndex_gameMode )-1;
            }
        }
        //------------------------------------------------------------------------------
        public bool ProcessInput( GameTime game_time )
        {
            // During a fade, input is ignored and the menu is kept open.
            if( OrbitronGame.IsFadingToBlack() )
            {
                return true;
            }

            bool keepGameMenu_Open = true;

            // Only the carousel handler can report that the menu should close; the opened-list
            // handlers always leave it open.
            switch( mState )
            {
                case Actions.MENU_SUBMENU_COUNTDOWN_SCOREBOARDS:
                {
                    ProcessInput_CountdownScoreboards( game_time );
                    break;
                }case Actions.MENU_SUBMENU_GUARDIAN_SCOREBOARDS:
                {
                    ProcessInput_GuardianScoreboards( game_time );
                    break;
                }case Actions.MENU_SUBMENU_SURVIVAL_SCOREBOARDS:
                {
                    ProcessInput_SurvivalScoreboards( game_time );
                    break;
                }
                default:
                {
                    keepGameMenu_Open = ProcessInput_MainScoreboards( game_time );
                    break;
                }
            }

            return keepGameMenu_Open;
        }
        //------------------------------------------------------------------------------
        private bool ProcessInput_MainScoreboards( GameTime game_time )
        {
            // With the debug free camera on, carousel input is skipped and the menu stays open.
            if( OrbitronGame.IsDebugMenu_FreeCam() ) return true;

            // Gamepad state is read for the left-stick tests, which compare pushes through the
            // game's helpers.
            GamePadState gpState		= GamePad.GetState( OrbitronGame.GetPlayerIndex() );

            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Escape) || OrbitronGame.ButtonWasJustPressed( Buttons.B ) )
            {
                // Backing out saves the scores first, but only when a container exists, and clears
                // the game's pending-save flag.
                OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_BackSelection",  OrbitronGame.GetAudioCameraObject() );
                if( mScores != null )
                {
                    OrbitronGame.Do_GarbageCollection();
                    OrbitronGame.SaveScore( true );
                    OrbitronGame.SetGameNeedsToSaveScores( false );
                }

                // False tells Update's caller to close this menu.
                return false;
            }
            //////////////////////////////////////////////////////////////////////////
            if( mIsScrolling == false )
            {
                // Down keys roll the carousel upward: the current panel leaves through the top,
                // the next takes the top slot, and the one after enters the bottom slot.
                if( OrbitronGame.KeyWasJustPressed( Keys.S ) || OrbitronGame.KeyWasJustPressed( Keys.Down ) ||
                    OrbitronGame.ButtonWasJustPressed( Buttons.DPadDown ) ||
                    OrbitronGame.LeftStickWasJustPushedDown( gpState ) )
                {
                    mIsScrolling			= true;
                    OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );
                    OrbitronGame.mcAudioManager.Play3DCue( "SND_PlayerShip_180WhipTurn", OrbitronGame.GetAudioCameraObject() );
                    //--------------------------------------
                    int currentScrollItem						= (int)mCurrentItemSelected;
                    mRollingItems[currentScrollItem].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN;

                    int nextScrollItem							= GetNextScrollItem();
                    mRollingItems[nextScrollItem].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT;

                    int nextScrollItem_Offscreen				= GetNextScrollItem_Offscreen();
                    mRollingItems[nextScrollItem_Offscreen].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT;
                    // The incoming panel is moved below the screen first, because after an up
                    // press it may still be parked above it.
                    mRollingItems[nextScrollItem_Offscreen].mY_Position	= TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                }
                else if( OrbitronGame.KeyWasJustPressed( Keys.W ) || OrbitronGame.KeyWasJustPressed( Keys.Up ) ||
                         OrbitronGame.ButtonWasJustPressed( Buttons.DPadUp ) ||
                         OrbitronGame.LeftStickWasJustPushedUp( gpState ) )
                {
                    mIsScrolling			= true;
                    OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject() );
                    OrbitronGame.mcAudioManager.Play3DCue( "SND_PlayerShip_180WhipTurn", OrbitronGame.GetAudioCameraObject() );
                    //--------------------------------------
                    int currentScrollItem						= (int)mCurrentItemSelected;
                    mRollingItems[currentScrollItem].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT;

                    int nextScrollItem							= GetNextScrollItem();
                    mRollingItems[nextScrollItem].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN;

                    int nextScrollItem_Offscreen				= GetPreviousScrollItem_Offscreen();
                    mRollingItems[nextScrollItem_Offscreen].mState		= eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT;
                    // Mirror of the down case: the entering panel starts above the screen so it
                    // can fall into the top slot.
                    mRollingItems[nextScrollItem_Offscreen].mY_Position	= TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
                }
                else if( OrbitronGame.KeyWasJustPressed( Keys.Enter ) || OrbitronGame.ButtonWasJustPressed( Buttons.A ) )
                {
                    // Open the selected board's list (14 a page)
                    OrbitronGame.mcAudioManager.Play3DCue( "SND_UI_OptionSelection", OrbitronGame.GetAudioCameraObject() );
                    // Opening a board always starts at page 0. The carousel item is mapped to its
                    // sub-screen; any item other than the first two opens Survival.
                    mCurrentScoreboardPage	= 0;
                    if( mCurrentItemSelected == eRollingItems.ITEM_1_GUARDIAN )			mState = Actions.MENU_SUBMENU_GUARDIAN_SCOREBOARDS;
                    else if( mCurrentItemSelected == eRollingItems.ITEM_2_COUNTDOWN )	mState = Actions.MENU_SUBMENU_COUNTDOWN_SCOREBOARDS;
                    else																mState = Actions.MENU_SUBMENU_SURVIVAL_SCOREBOARDS;
                }
            }

            return true;
        }
        //------------------------------------------------------------------------------
        private void ProcessInput_CountdownScoreboards( GameTime game_time )
        {
            if( OrbitronGame.IsDebugMenu_FreeCam() ) return;

            // Each branch below returns, so one action is taken per frame, with Escape checked
            // before paging and paging before the filter toggle. Enter or X toggles the filter; A
            // is not read here.
            int listIndex_gameMode			= 0;		// 0 Countdown
            GamePadState gpState			= GamePad.GetState( OrbitronGame.GetPlayerIndex() );

            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Escape) || OrbitronGame.ButtonWasJustPressed( Buttons.B ) )
            {
                ExitLargeScoreboards();
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.S ) || OrbitronGame.KeyWasJustPressed( Keys.Down ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadDown ) ||
                OrbitronGame.LeftStickWasJustPushedDown( gpState ) )
            {
                ShowNextPage( listIndex_gameMode );
                return;
            }
            if( OrbitronGame.KeyWasJustPressed( Keys.W ) || OrbitronGame.KeyWasJustPressed( Keys.Up ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadUp ) ||
                OrbitronGame.LeftStickWasJustPushedUp( gpState ) )
            {
                ShowPreviousPage( listIndex_gameMode );
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Enter ) || OrbitronGame.ButtonWasJustPressed( Buttons.X ) )
            {
                ChangeFilter( listIndex_gameMode );
                return;
            }
        }
        //------------------------------------------------------------------------------
        private void ProcessInput_GuardianScoreboards( GameTime game_time )
        {
            if( OrbitronGame.IsDebugMenu_FreeCam() ) return;

            // Same handling as the Countdown list, applied to list 1.
            int listIndex_gameMode			= 1;		// 1 Guardian Classic
            GamePadState gpState			= GamePad.GetState( OrbitronGame.GetPlayerIndex() );

            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Escape) || OrbitronGame.ButtonWasJustPressed( Buttons.B ) )
            {
                ExitLargeScoreboards();
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.S ) || OrbitronGame.KeyWasJustPressed( Keys.Down ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadDown ) ||
                OrbitronGame.LeftStickWasJustPushedDown( gpState ) )
            {
                ShowNextPage( listIndex_gameMode );
                return;
            }
            if( OrbitronGame.KeyWasJustPressed( Keys.W ) || OrbitronGame.KeyWasJustPressed( Keys.Up ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadUp ) ||
                OrbitronGame.LeftStickWasJustPushedUp( gpState ) )
            {
                ShowPreviousPage( listIndex_gameMode );
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Enter ) || OrbitronGame.ButtonWasJustPressed( Buttons.X ) )
            {
                ChangeFilter( listIndex_gameMode );
                return;
            }
        }
        //------------------------------------------------------------------------------
        private void ProcessInput_SurvivalScoreboards( GameTime game_time )
        {
            if( OrbitronGame.IsDebugMenu_FreeCam() ) return;

            // Same handling as the Countdown list, applied to list 2.
            int listIndex_gameMode							= 2;		// 2 Survival
            GamePadState gpState							= GamePad.GetState( OrbitronGame.GetPlayerIndex() );

            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Escape) || OrbitronGame.ButtonWasJustPressed( Buttons.B ) )
            {
                ExitLargeScoreboards();
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.S ) || OrbitronGame.KeyWasJustPressed( Keys.Down ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadDown ) ||
                OrbitronGame.LeftStickWasJustPushedDown( gpState ) )
            {
                ShowNextPage( listIndex_gameMode );
                return;
            }
            if( OrbitronGame.KeyWasJustPressed( Keys.W ) || OrbitronGame.KeyWasJustPressed( Keys.Up ) ||
                OrbitronGame.ButtonWasJustPressed( Buttons.DPadUp ) ||
                OrbitronGame.LeftStickWasJustPushedUp( gpState ) )
            {
                ShowPreviousPage( listIndex_gameMode );
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            if( OrbitronGame.KeyWasJustPressed( Keys.Enter ) || OrbitronGame.ButtonWasJustPressed( Buttons.X ) )
            {
                ChangeFilter( listIndex_gameMode );
                return;
            }
        }
        //==============================================================================
        // Rendering
        //------------------------------------------------------------------------------
        public void DrawText( GraphicsDeviceManager graphics, SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            // Font size follows the same hi-def text check that picks LINE_INTERVALS, so row
            // spacing fits the glyphs.
            SpriteFont font = OrbitronGame.mcFont_14;
            if( OrbitronGame.ShouldUseHiDefAssets_ForText() )
            {
                font = OrbitronGame.mcFont_24;
            }
            int currentScrollItem					= 0;

            // DrawTopTexture must run first: it caches the top panel's x, width and height, which
            // DrawScoreboards uses for the columns and row start of every board.
            DrawTopTexture( sprite_batch, horiz_slide_to_target_position );
            DrawBottomTexture( sprite_batch, horiz_slide_to_target_position );
            DrawOffscreenTexture( sprite_batch, horiz_slide_to_target_position );

            // Maps the carousel item to a list index: item 0 (Guardian) gives list 1, item 1
            // (Countdown) gives list 0, item 2 (Survival) gives list 2.
            if( (int)mCurrentItemSelected == 0 )
            {
                currentScrollItem = 1; // Guardian Classic
            }
            else if( mCurrentItemSelected == eRollingItems.ITEM_2_COUNTDOWN )
            {
                currentScrollItem = 0; // Countdown
            }else{
                currentScrollItem = 2; // Survival
            }

            DrawScoreboards( graphics, sprite_batch, font, currentScrollItem, horiz_slide_to_target_position );

            // The same swap applied to the item in the bottom slot: carousel indices 0 and 1
            // exchange, and 2 stays 2.
            currentScrollItem						= GetNextScrollItem();
            if( currentScrollItem == 1 )
            {
                currentScrollItem = 0; // Guardian Classic
            }
            else if( currentScrollItem == 0 )
            {
                currentScrollItem = 1; // Countdown
            }
            else
            {
                currentScrollItem = 2; // Survival
            }
            DrawScoreboards( graphics, sprite_batch, font, currentScrollItem, horiz_slide_to_target_position );
//--------------------------------------------------------------------------------
            currentScrollItem						= GetNextScrollItem_Offscreen();
            // The parked panel's rows are drawn even at rest. Their alpha comes from that panel,
            // which is 0 while parked, so they do not show.
            if( currentScrollItem == 1 )
            {
                currentScrollItem = 0; // Guardian Classic
            }
            else if( currentScrollItem == 0 )
            {
                currentScrollItem = 1; // Countdown
            }
            else
            {
                currentScrollItem = 2; // Survival
            }
            DrawScoreboards( graphics, sprite_batch, font, currentScrollItem, horiz_slide_to_target_position );
//--------------------------------------------------------------------------------
            DisplaySignedInInfo_InMenus( graphics, sprite_batch );
            DisplayOnlineSystemMessage( graphics, sprite_batch );
        }
        //------------------------------------------------------------------------------
        public void DrawTopTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            int currentScrollItem		= (int)mCurrentItemSelected;
            // At rest the top panel uses its selected art; while scrolling it switches to the
            // unselected art, since it is leaving the top slot.
            Texture2D textureToDraw		= mRollingItems[currentScrollItem].mItemTexture_Selected;
            if( mIsScrolling )
            {
                textureToDraw = mRollingItems[currentScrollItem].mItemTexture_Unselected;
            }

            float x_pos		= (float)horiz_slide_to_target_position;
            float y_pos		= mRollingItems[currentScrollItem].mY_Position;

            // Texture size is scaled to the current resolution; the same scaling is applied to the
            // other two panels.
            int height		= OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(textureToDraw.Height);
            int width		= OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(textureToDraw.Width);

            // These cached values feed DrawScoreboards for all three boards in this frame.
            mTexturePositionX	= x_pos;
            mTextureWidth		= width;
            mTextureHeight		= height;

            Color color			= Color.White;
            // Transparency is kept between 0 and 255 by the scroll handlers and Reset, so the byte
            // cast holds the value unchanged.
            color.A = (byte)mRollingItems[currentScrollItem].mTransparency;

            sprite_batch.Draw( textureToDraw, new Rectangle((int)x_pos, (int)y_pos, width, height), color );
        }
        //------------------------------------------------------------------------------
        public void DrawBottomTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            int currentScrollItem	= GetNextScrollItem();
            // The bottom panel always uses its unselected art.
            Texture2D textureToDraw = mRollingItems[currentScrollItem].mItemTexture_Unselected;

            float x_pos				= (float)horiz_slide_to_target_position;
            float y_pos				= mRollingItems[currentScrollItem].mY_Position;

            int height				= OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(textureToDraw.Height);
            int width				= OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(textureToDraw.Width);

            Color color				= Color.White;
            color.A					= (byte)mRollingItems[currentScrollItem].mTransparency;

            sprite_batch.Draw( textureToDraw, new Rectangle((int)x_pos, (int)y_pos, width, height), color );
        }
        //------------------------------------------------------------------------------
        public void DrawOffscreenTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            // The third panel is drawn only during an animation; at rest it is parked off the
            // screen with alpha 0.
            if( mIsScrolling == false ) return;

            int currentScrollItem	= GetNextScrollItem_Offscreen();
            Texture2D textureToDraw = mRollingItems[currentScrollItem].mItemTexture_Unselected;

            float x_pos				= (float)horiz_slide_to_target_position;
            float y_pos				= mRollingItems[currentScrollItem].mY_Position;

            int height				= OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(textureToDraw.Height);
            int width				= OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(textureToDraw.Width);

            Color color				= Color.White;
            color.A					= (byte)mRollingItems[currentScrollItem].mTransparency;

            sprite_batch.Draw( textureToDraw, new Rectangle((int)x_pos, (int)y_pos, width, height), color );
        }
        //------------------------------------------------------------------------------
        public void DrawScoreboards( GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font, int listIndex_gameMode, int horiz_slide_to_target_position )
        {
            // Without a score container no rows are drawn for this board.
            if( mScores != null )
            {
                int numElements							= MAX_SCORE_ENTRIES_IN_LARGE_VIEW;
                // Five rows in the carousel view, or the full 14-row page in an opened list.
                if( mState == Actions.MENU_MAIN_SCOREBOARDS )
                {
                    numElements							= MAX_SCORE_ENTRIES_IN_MINI_VIEW;
                }
                int score								= 0;
                string gamertag							= "";
                string currentUsersName					= OrbitronGame.GetSignedInGamerTag();
                TopScoreEntryPC[] filteredList			= new TopScoreEntryPC[numElements];
                Vector2 textPosition					= new Vector2();
                string text								= "";
                Vector2 textSize						= new Vector2();
                //---------------------
                int mListStartPos_Y						= (int)OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(225);
                // Used only by the player's own extra row further down. It shrinks as the slide
                // value grows.
                int mListStartPos_X						= 45 - horiz_slide_to_target_position;

                // Display Scoreboard
                int currentPage							= mCurrentScoreboardPage;

                // Important: Using a wrapping index
                int scrollingIndex						= 0;
                // Reverses DrawText's mapping from list index back to carousel index, so each
                // board's rows follow their own panel's height and alpha.
                if( listIndex_gameMode == 1 ) // GUARDIAN
                {
                    scrollingIndex = 0;
                }
                else if( listIndex_gameMode == 0 ) // COUNTDOWN
                {
                    scrollingIndex = 1;
                }
                else // SURVIVAL
                {
                    scrollingIndex = 2;
                }

                if( OrbitronGame.ShouldUseHiDefAssets() )
                {
                    // Rows start 35% of the cached panel height below the panel's top. Example: a
                    // panel at y 140 with a cached height of 200 starts its rows at 210.
                    mListStartPos_Y = (int)(mRollingItems[scrollingIndex].mY_Position + (mTextureHeight * 0.35f));
                }
                else
                {
                    mListStartPos_Y = (int)(mRollingItems[scrollingIndex].mY_Position + (mTextureHeight * 0.35f));
                }

                currentPage						= mCurrentScoreboardPage;
                // Under the Friends filter the array stays all null, so no rows are drawn.
                if( mFilterState != FilterActions.SCOREBOARD_FILTER_FRIENDS )
                {
                    mScores.fillPageFromFullList( listIndex_gameMode, currentPage, filteredList );
                    mAlreadyFilledInFriendsList	= false;
                }

                // Columns sit at 93%, 55% and 7.5% of the top panel's cached width, measured from
                // its x. Example: x 0 and width 400 give score 372, rank 220 and name 30. All
                // boards share these columns.
                int mListStartPos_X2 = (int)(mTexturePositionX + (mTextureWidth * 0.55f));
                int mListStartPos_X3 = (int)(mTexturePositionX + (mTextureWidth * 0.93f));
                int mListStartPos_X1 = (int)(mTexturePositionX + (mTextureWidth * 0.075f));

                Color color = Color.White;
                int i = 0;
                for(int e=0; e<numElements; e++ )
                {
                    // Null entries are skipped without advancing the row height, so the drawn rows
                    // have no gaps.
                    if( filteredList[e] != null )
                    {
                        score				= filteredList[e].Score;
                        gamertag			= filteredList[e].Gamertag;
                        //------------------------------------------
                        color				= Color.White;
                        // The player's own row is highlighted only under Find Me.
                        if( gamertag == OrbitronGame.GetSignedInGamerTag() && mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME )
                        {
                            color = Color.Yellow;
                        }
                        color.A = (byte)mRollingItems[scrollingIndex].mTransparency;

                        // Gamertag
                        textPosition = new Vector2( mListStartPos_X1, mListStartPos_Y );
                        sprite_batch.DrawString( font, gamertag, textPosition, color );

                        // Rank
                        textPosition				= new Vector2( mListStartPos_X2, mListStartPos_Y );
                        text						= filteredList[e].RankAtLastPageFill.ToString();
                        textSize					= font.MeasureString( text );
                        // Subtracting the measured size right-aligns the text at the column. Y is
                        // restored afterwards because the subtraction also moved it up by the text
                        // height.
                        textPosition				-= textSize;
                        textPosition.Y = mListStartPos_Y;
                        sprite_batch.DrawString( font, text, textPosition, color );

                        // Score
                        textPosition				= new Vector2( mListStartPos_X3, mListStartPos_Y );
                        text						= score.ToString();
                        textSize					= font.MeasureString( text );
                        textPosition				-= textSize;
                        textPosition.Y = mListStartPos_Y;
                        sprite_batch.DrawString( font, text, textPosition, color );

                        mListStartPos_Y += LINE_INTERVALS;
                        // Records the last filled index; it stays 0 when nothing was filled.
                        i = e;
                    }
                }

                // Show this persons score at the bottom...
                if( i+1 < numElements )
                {
                    // The extra row needs a free slot after the last filled index. With 3 entries
                    // in the 5-row view, i is 2 and 3 < 5 allows it; with 5 entries i is 4 and it
                    // is skipped. It is shown only when the player's name is absent from the list
                    // and the local score is positive.
                    if( IsUserInScoreboard( listIndex_gameMode ) == false )
                    {
                        if( listIndex_gameMode == 0 )		score = OrbitronGame.mUsersLocalScore_COUNTDOWN;
                        else if( listIndex_gameMode == 1 )	score = OrbitronGame.mUsersLocalScore_GUARDIAN;
                        else								score = OrbitronGame.mUsersLocalScore_SURVIVAL;

                        if( score > 0 )
                        {
                            color						= Color.White;
                            if( mFilterState == FilterActions.SCOREBOARD_FILTER_FIND_ME )
                            {
                                color = Color.Yellow;
                            }
                            color.A = (byte)mRollingItems[scrollingIndex].mTransparency;
                            // X is 91 - (45 - slide), which is 46 plus the slide; the name is
                            // drawn 10 pixels above the current row.
                            sprite_batch.DrawString( font, OrbitronGame.GetSignedInGamerTag(), new Vector2( (91-mListStartPos_X), (mListStartPos_Y-10)), color );
                            mListStartPos_Y				+= LINE_INTERVALS;

                            // The rank and score are placed one row lower, with X shifted by
                            // mListStartPos_X. Y is not restored after the size is subtracted, so
                            // these values sit one text height above mListStartPos_Y - 1.
                            textPosition				= new Vector2( mListStartPos_X2-mListStartPos_X, mListStartPos_Y-1 );
                            text						= "N/A";
                            textSize					= font.MeasureString( text );
                            textPosition				-= textSize;
                            sprite_batch.DrawString( font, text, textPosition, color );

                            textPosition				= new Vector2( mListStartPos_X3-mListStartPos_X, mListStartPos_Y-1 );
                            text						= score.ToString();
                            textSize					= font.MeasureString( text );
                            textPosition				-= textSize;
                            sprite_batch.DrawString( font, text, textPosition, color );
                        }
                    }
                }

            }
        }
        //----------------------------------------------------------------------
        private void DisplaySignedInInfo_InMenus( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
        {
            // Three conditions gate this panel: the Reset flag, the video-capture debug setting,
            // and holding LeftShift or pressing the right trigger past half way.
            if( mIsPlayerAllowedToSeeDetailedOnlineInfo == false )	return;

            if( OrbitronGame.IsDebugMenu_SetupForVideoCapture() == false )
            {
                GamePadState gpState = GamePad.GetState( OrbitronGame.GetPlayerIndex() );
                if( OrbitronGame.KeyIsDown( Keys.LeftShift ) || gpState.Triggers.Right > 0.5f )
                {
                    // Build is already shown now...
                    string versionAndBuild = "";

                    int x_pos		= 660;
                    // Lines are stacked 20 pixels apart, starting at x 660 and 300 pixels above
                    // the bottom of the screen.
                    int y_pos		= OrbitronGame.gScreenSize_Height-300;

                    // Version
                    versionAndBuild = "Server Version: " + 1 + "." + 0;
                    // The concatenation produces the text "Server Version: 1.0".
                    Vector2 textPosition = new Vector2( x_pos, y_pos );
                    y_pos+=20;
                    Color color = Color.White;
                    DrawTextWithShadow( sprite_batch, versionAndBuild, textPosition, color );

                    // Sync Manager
                    {
                        string disabled = (OrbitronGame.IsSyncManagerEnabled()) ? "Enabled" : "Disabled";
                        versionAndBuild = "Sync Manager: " + disabled;
                        textPosition	= new Vector2( x_pos, y_pos );
                        y_pos+=20;
                        DrawTextWithShadow( sprite_batch, versionAndBuild, textPosition, color );

                        string server	= OrbitronGame.GetServerName();
                        versionAndBuild = "Connected To: " + server;
                        textPosition	= new Vector2( x_pos, y_pos );
                        y_pos+=20;
                        // When the game reports a tampered file, the connection line is drawn in
                        // red; the detailed message below uses its own color.
                        if( OrbitronGame.ENCRYPTION_HasFileBeenTamperedWith() )
                        {
                            color		= Color.Red;
                        }
                        DrawTextWithShadow( sprite_batch, versionAndBuild, textPosition, color );
                    }
                    // The detailed message continues below the three lines already drawn.
                    DisplayOnlineSystemMessage_Detailed( graphics, sprite_batch, x_pos, y_pos );
                }
            }
        }
        //----------------------------------------------------------------------
        private void DisplayOnlineSystemMessage( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
        {
            // Nothing is drawn, and the blink does not advance, while the sync manager is
            // disabled.
            if( OrbitronGame.IsSyncManagerEnabled() == false )	return;

            string systemMessage = OrbitronGame.GetOnlineSystemMessage();
            if( systemMessage != "" && systemMessage[0] == '\n' )
            {
                systemMessage.Insert(0,"");
            }

            // Do Aplha-Blinking
            mOnlineInfoTransparency+=mONLINE_INFO_TRANSPARENCY_SPEED;
            // The step is applied once per draw call and is not scaled by time. Starting from
            // Reset's 0 with a +10 step, the first call clamps to 75 and reverses; the next gives
            // 65, clamps to 75 and reverses again. Alpha then climbs by 10 to 255, reverses at 265
            // and falls back toward 75.
            if( mOnlineInfoTransparency > MAX_TRANSPARENCY )
            {
                mOnlineInfoTransparency = MAX_TRANSPARENCY;
                mONLINE_INFO_TRANSPARENCY_SPEED = -mONLINE_INFO_TRANSPARENCY_SPEED;
            }
            else if( mOnlineInfoTransparency < MIN_TRANSPARENCY )
            {
                mOnlineInfoTransparency = MIN_TRANSPARENCY;
                mONLINE_INFO_TRANSPARENCY_SPEED = -mONLINE_INFO_TRANSPARENCY_SPEED;
            }
            Color color = Color.White;
            color.A = (byte)mOnlineInfoTransparency;
            // The message is drawn at x 400, 105 pixels above the bottom of the screen.
            Vector2 textPosition = new Vector2( 400, OrbitronGame.gScreenSize_Height-105 );
            DrawTextWithShadow( sprite_batch, systemMessage, textPosition, color );
        }
        //----------------------------------------------------------------------
        private void DisplayOnlineSystemMessage_Detailed( GraphicsDeviceManager graphics, SpriteBatch sprite_batch, int x_pos, int y_pos )
        {
            if( OrbitronGame.IsSyncManagerEnabled() == false )	return;

            string systemMessage = OrbitronGame.GetOnlineSystemMessage_Detailed();
            // An empty detailed message skips both this line and the bytes-per-second line.
            if( systemMessage == "" ) return;

            if( systemMessage != "" && systemMessage[0] == '\n' )
            {
                systemMessage.Insert(0,"");
            }

            // Draw
            Color color				= Color.White;
            Vector2 textPosition	= new Vector2( x_pos, y_pos );
            DrawTextWithShadow( sprite_batch, systemMessage, textPosition, color );

            // Draw BPS Sent
            textPosition.Y += 20;
            // The byte rate is drawn 20 pixels below the detailed message.
            systemMessage = "BytesPerSecondSent: " + OrbitronGame.GetBytesPerSecondSent().ToString();
            DrawTextWithShadow( sprite_batch, systemMessage, textPosition, color );
        }
        //----------------------------------------------------------------------
        /// <summary>
        /// Add this method to each class that renders text
        /// With this method, there is no need to keep re-drawing the old text background sprite.
        /// </summary>
        /// <param name="sprite_batch"></param>
        /// <param name="text"></param>
        /// <param name="text_pos"></param>
        /// <param name="text_color"></param>
        private void DrawTextWithShadow( SpriteBatch sprite_batch, String text, Vector2 text_pos, Color text_color )
        {
            // A black copy is drawn one pixel left and one pixel down, then the colored text at
            // the original spot. Both always use mcFont_12, whatever font the caller drew with.
            text_pos.X -= 1;
            text_pos.Y += 1;
            sprite_batch.DrawString( OrbitronGame.mcFont_12, text, text_pos, Color.Black );
            text_pos.X += 1;
            text_pos.Y -= 1;
            sprite_batch.DrawString( OrbitronGame.mcFont_12, text, text_pos, text_color );
        }
        //------------------------------------------------------------------------------
        public bool IsUserInScoreboard( int listIndex_gameMode )
        {
            // Only list indices 0 to 2 are valid; anything else, or a missing container, counts as
            // not listed.
            if( listIndex_gameMode < 0 || listIndex_gameMode > 2 )	return false;
            if( mScores == null )									return false;

            // Matches the signed-in name against the entries of that list; this result decides the
            // extra row and the page count.
            return mScores.containsEntryForGamertag( listIndex_gameMode, OrbitronGame.GetSignedInGamerTag() );
        }

    }
}
