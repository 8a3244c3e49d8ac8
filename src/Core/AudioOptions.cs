/*
 * Runs the audio options screen, where the player switches between a music panel and a
 * sound-effects panel and raises or lowers the selected volume in steps of 0.10 on a 0 to 1 scale.
 * The two real panels and a third incoming panel share mRollingItems. A navigation press gives
 * each panel a scroll state, and UpdateScrolling then moves and fades the panels every frame. When
 * the incoming panel lands, the selection flips and every panel is snapped back to a rest slot.
 * Update advances scrolling before reading input, and it saves the options when the player backs
 * out. Initialize must run first and LoadContent must run before drawing, while
 * VideoResolutionChanged reloads the textures and recomputes the slot positions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
    /// <summary>
    /// The AudioOptions is the screen for the player to select the audio levels of
    /// two categories (Music and Sound Effects)
    /// </summary>
    public class AudioOptions : IAudioEmitter
    {
        /// <summary>
        /// Set by Initialize. Every other method reaches the game through it, so Initialize has to
        /// run before LoadContent, Update or any draw call.
        /// </summary>
        OrbitronGame orbitron_game;
        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        // These properties satisfy the IAudioEmitter interface
        Vector3 position;
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        Vector3 forward;
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        Vector3 up;
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        Vector3 velocity;
        /// <summary>
        /// The setter is protected, so outside code can read Velocity but only this class or a
        /// subclass can change it.
        /// </summary>
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }
        
        /// <summary>
        /// Passed to GetFrameBasedTimer to get each frame's vertical step for the rolling panels.
        /// Reset picks the HIGHDEF value of 40 when ShouldUseHiDefAssets is true, otherwise 25.
        /// </summary>
        const int SCROLL_SPEED_DISTANCE_NORMAL       = 25;
        const int SCROLL_SPEED_DISTANCE_HIGHDEF      = 40;
        int mScrollSpeedDistance                     = SCROLL_SPEED_DISTANCE_NORMAL;
        /// <summary>
        /// Passed through the same GetFrameBasedTimer call to get each frame's alpha step. The
        /// fades clamp alpha to MIN and MAX below, which matches the 0 to 255 range of the byte the
        /// draw methods cast it to.
        /// </summary>
        const float SCROLL_SPEED_TRANSPARENCY        = 35f;

        const float MAX_SCROLL_TRANSPARENCY          = 255f;
        const float MIN_SCROLL_TRANSPARENCY          = 0f;

        /// <summary>
        /// One volume step on the 0 to 1 scale, so ten steps cover the full range. It also bounds
        /// the random jitter added to the selected item's waveform bar.
        /// </summary>
        const float VOLUME_INCREMENTS                = 0.10f;

        /// <summary>
        /// Auto-repeat period in milliseconds for a held left or right. ProcessInput adds each
        /// frame's elapsed time and allows one step only when the total passes 90 ms, then clears
        /// it. At 60 frames a second (about 16.7 ms each), five frames give 83.5 ms and six give
        /// 100.2 ms, so a step comes every sixth frame, roughly ten a second.
        /// </summary>
        const float AUDIO_CHANGES_AUTO_REPEAT_TIMER  = 90f;
        TimeSpan    mAudioChangesTimer               = TimeSpan.Zero;


        /// <summary>
        /// Slot positions in screen pixels, computed by SetVarsBasedOnResolution; despite their
        /// constant-style names they are mutable. Reset and the scroll handlers snap panels to
        /// these values, so they must be set before Reset runs.
        /// </summary>
        float TEXTURE_HEIGHT;
        float TEXTURE_POSITION_Y_TOP_TEXTURE;
        float TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
        float TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
        float TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;

        // Music
        Texture2D mSubMenu_Options_MusicTop_Unselected;
        Texture2D mSubMenu_Options_MusicTop_Selected;
        Texture2D mSubMenu_Options_MusicBottom;

        // Sound Effects
        Texture2D mSubMenu_Options_EffectsTop_Unselected;
        Texture2D mSubMenu_Options_EffectsTop_Selected;
        Texture2D mSubMenu_Options_EffectsBottom;

        // WaveForm
        Texture2D mSubMenu_Options_WaveForm;

        // LR Hud
        Texture2D mSubMenu_Options_LRModifyHUD;


        /// <summary>
        /// The items that we have to roll between
        /// </summary>
        enum eRollingItems
        {
            /// <summary>
            /// Indexes into mRollingItems. Only ITEM_1_MUSIC and ITEM_2_SOUND_EFFECTS are ever
            /// selected, because GetNextScrollItem wraps at NUM_ROLLING_ITEMS-1, which is 2.
            /// </summary>
            ITEM_1_MUSIC = 0,
            ITEM_2_SOUND_EFFECTS,

            /// <summary>
            /// A third panel with no content of its own. It slides in from above or below during a
            /// scroll, and DrawOffscreenTexture decides whether it shows the music or the effects
            /// artwork.
            /// </summary>
            ITEM_3_OFFSCREEN_SLOT,

            /// <summary>
            /// Equals 3 and sizes mRollingItems.
            /// </summary>
            NUM_ROLLING_ITEMS
        }

        /// <summary>
        /// The states of the rolling items
        /// </summary>
        public enum eRollingItemsStates
        {
            /// <summary>
            /// Reset gives every panel AT_REST, and so does the end of a scroll for the two real
            /// panels; at that point the third panel gets OFF_SCREEN instead.
            /// </summary>
            ROLLING_STATE__AT_REST = 0,

            /// <summary>
            /// UP states move a panel towards smaller Y, up the screen, and are started by Down or
            /// S. DOWN states move it towards larger Y and are started by Up or W. A panel moves in
            /// UpdateScrolling only while it holds one of these six states.
            /// </summary>
            ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN,
            ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT,
            ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT,

            ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN,
            ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT,
            ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT, 

            ROLLING_STATE__OFF_SCREEN,

            NUM_ROLLING_STATES
        }

        /// <summary>
        /// Info about this rolling item
        /// </summary>
        public struct tRollingItemInfo
        {
            /// <summary>
            /// mY_Position is the top edge shared by all of the panel's textures. mTransparency is
            /// an alpha from 0 to 255 that the draw methods cast to a byte.
            /// </summary>
            public eRollingItemsStates mState;
            public float mY_Position;
            public float mTransparency;

        };

        /// <summary>
        /// Entries 0 and 1 hold the music and effects panels, and entry 2 holds the incoming panel
        /// during a scroll. tRollingItemInfo is a struct, so every write here goes through
        /// mRollingItems[index] instead of a local copy.
        /// </summary>
        tRollingItemInfo[] mRollingItems = new tRollingItemInfo[ (int)eRollingItems.NUM_ROLLING_ITEMS ];

        /// <summary>
        /// The item in the top slot, which left or right input acts on. It changes only inside the
        /// scroll handlers, when a scroll finishes.
        /// </summary>
        private eRollingItems mCurrentItemSelected;
        /// <summary>
        /// True from a navigation press until the incoming panel lands. While it is true, panels
        /// move, further navigation presses are dropped, the third panel is drawn and no title
        /// shows its selected texture. Volume input still works and applies to the item recorded as
        /// selected.
        /// </summary>
        private bool mIsScrolling;

        public void Initialize( OrbitronGame orbitron_game )
        {
            this.OrbitronGame = orbitron_game;
            
            // Must come before Reset, which copies the positions computed here. On the first call
            // mCurrentItemSelected still holds its default, ITEM_1_MUSIC, so music is placed on
            // top and effects below.
            SetVarsBasedOnResolution();
            Reset();
        }

        private void SetVarsBasedOnResolution()
        {
            // Both scaled values are truncated to whole pixels. The derived positions are one
            // panel height apart: with a scaled height of 240 and a top of 140, the slots are -100
            // above the screen, 140 on top, 380 below it and 620 under the bottom slot.
            TEXTURE_HEIGHT                              = (int)this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution( 240f );
            TEXTURE_POSITION_Y_TOP_TEXTURE              = (int)this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution( 140f );

            TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN    = TEXTURE_POSITION_Y_TOP_TEXTURE - TEXTURE_HEIGHT;
            TEXTURE_POSITION_Y_BOTTOM_TEXTURE           = TEXTURE_POSITION_Y_TOP_TEXTURE + TEXTURE_HEIGHT;
            TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN = TEXTURE_POSITION_Y_BOTTOM_TEXTURE + TEXTURE_HEIGHT;

            // SET DEFAULT VALUES
            mRollingItems[ (int)mCurrentItemSelected ].mY_Position                   = TEXTURE_POSITION_Y_TOP_TEXTURE;

            // Together with the line above, this puts the selected panel in the top slot, its
            // partner in the bottom slot and the third panel under the bottom slot. States and
            // transparency are left alone, so after a resolution change the chosen item stays on
            // top.
            int next_item = GetNextScrollItem();
            mRollingItems[ next_item ].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
            mRollingItems[ (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
        }

        /// <summary>
        /// Must run before DrawText, because every draw method reads Width and Height from these
        /// textures.
        /// </summary>
        public void LoadContent()
        {
            LoadAudioOptionsBasedOnResolution();
        }

        /// <summary>
        /// Method that sets the texture paths based on the resolution.
        /// It will also be called whenever the user changes the resolution.
        /// </summary>
        private void LoadAudioOptionsBasedOnResolution()
        {
            // Each field is passed by ref so JustLoadObjectProperly can store the loaded texture
            // in it. These eight fields are the same ones UnloadContent disposes.
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_MusicTop_Unselected,   "Textures/MainMenu/Options/MusicTop_Unselected");
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_MusicTop_Selected,     "Textures/MainMenu/Options/MusicTop_Selected");
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_MusicBottom,           "Textures/MainMenu/Options/MusicBottom");

            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_EffectsTop_Unselected, "Textures/MainMenu/Options/EffectsTop_Unselected");
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_EffectsTop_Selected,   "Textures/MainMenu/Options/EffectsTop_Selected");
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_EffectsBottom,         "Textures/MainMenu/Options/EffectsBottom");
           
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_WaveForm,              "Textures/MainMenu/Options/WaveForm");
            this.OrbitronGame.JustLoadObjectProperly( ref mSubMenu_Options_LRModifyHUD,           "Textures/MainMenu/Options/LRModifyHUD");
        }

        /// <summary>
        /// If the resolution changes, we need to reload the textures (high res textures if in
        /// 1080p).
        /// </summary>
        public void VideoResolutionChanged()
        {
            // Reloads the textures and then recomputes the slots for the new screen size. The
            // selection, the panel states and mScrollSpeedDistance are kept, since only Reset sets
            // the scroll speed.
            LoadAudioOptionsBasedOnResolution();
            SetVarsBasedOnResolution();
        }

        /// <summary>
        /// Disposes each texture and clears its field, and the null checks let a second call skip
        /// Dispose. LoadContent or VideoResolutionChanged must run again before the next draw,
        /// because the draw methods read these textures with no null checks.
        /// </summary>
        public void UnloadContent()
        {
            // Music
            if( mSubMenu_Options_MusicTop_Unselected != null ) { mSubMenu_Options_MusicTop_Unselected.Dispose(); mSubMenu_Options_MusicTop_Unselected = null; }
            if( mSubMenu_Options_MusicTop_Selected != null ) { mSubMenu_Options_MusicTop_Selected.Dispose(); mSubMenu_Options_MusicTop_Selected = null; }
            if( mSubMenu_Options_MusicBottom != null ) { mSubMenu_Options_MusicBottom.Dispose(); mSubMenu_Options_MusicBottom = null; }

            // Sound Effects
            if( mSubMenu_Options_EffectsTop_Unselected != null ) { mSubMenu_Options_EffectsTop_Unselected.Dispose(); mSubMenu_Options_EffectsTop_Unselected = null; }
            if( mSubMenu_Options_EffectsTop_Selected != null ) { mSubMenu_Options_EffectsTop_Selected.Dispose(); mSubMenu_Options_EffectsTop_Selected = null; }
            if( mSubMenu_Options_EffectsBottom != null ) { mSubMenu_Options_EffectsBottom.Dispose(); mSubMenu_Options_EffectsBottom = null; }

            // WaveForm
            if( mSubMenu_Options_WaveForm != null ) { mSubMenu_Options_WaveForm.Dispose(); mSubMenu_Options_WaveForm = null; }

            // LR Hud
            if( mSubMenu_Options_LRModifyHUD != null ) { mSubMenu_Options_LRModifyHUD.Dispose(); mSubMenu_Options_LRModifyHUD = null; }
        }

        public void Reset()
        {
            this.OrbitronGame.SetGameMode_GUARDIAN();

            // Every reset starts with music selected and no scroll running.
            mCurrentItemSelected = eRollingItems.ITEM_1_MUSIC;
            mIsScrolling = false;

            // The scroll speed is chosen only here, so a change in ShouldUseHiDefAssets takes
            // effect at the next Reset.
            mScrollSpeedDistance = SCROLL_SPEED_DISTANCE_NORMAL;
            if( this.OrbitronGame.ShouldUseHiDefAssets() == true )
            {
                mScrollSpeedDistance = SCROLL_SPEED_DISTANCE_HIGHDEF;
            }

            mRollingItems[ 0 ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
            mRollingItems[ 0 ].mY_Position    = TEXTURE_POSITION_Y_TOP_TEXTURE;
            mRollingItems[ 0 ].mTransparency  = MAX_SCROLL_TRANSPARENCY;
                              
            mRollingItems[ 1 ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
            mRollingItems[ 1 ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
            mRollingItems[ 1 ].mTransparency  = MAX_SCROLL_TRANSPARENCY;
                              
            // The third panel rests with alpha 0, and DrawOffscreenTexture skips it while nothing
            // scrolls. ProcessInput sets its Y when a scroll starts, so the position given here is
            // never seen.
            mRollingItems[ 2 ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
            mRollingItems[ 2 ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
            mRollingItems[ 2 ].mTransparency  = MIN_SCROLL_TRANSPARENCY;

            // After a reset, a held left or right waits a full 90 ms before its first step.
            mAudioChangesTimer = TimeSpan.Zero;
        }

        /// <summary>
        /// Updates the audio options screen
        /// </summary>
        /// <param name="game_time"></param>
        /// <returns>true to stay on this screen, false when the player backs out</returns>
        public bool Update( GameTime game_time )
        {
            // Scrolling is advanced first, so a scroll that ends this frame already lets a
            // navigation press start the next one in the same frame.
            UpdateScrolling( game_time );
            bool continue_bool = ProcessInput( game_time );
            
            return continue_bool;
        }

        private void UpdateScrolling( GameTime game_time )
        {
            // Only one direction has panels in moving states at a time. The UP handler runs first
            // and, if it ends the scroll, the DOWN handler is skipped. During a DOWN scroll the UP
            // loop matches no state and leaves mIsScrolling true, so the DOWN handler runs next.
            if(mIsScrolling == true) HandleItemsScrolling_UP( game_time );
            if(mIsScrolling == true) HandleItemsScrolling_DOWN( game_time );
        }

        /// <summary>
        /// Runs the scroll started by Down or S. The selected panel rises from the top slot towards
        /// the position above the screen and fades out, its partner rises from the bottom slot to
        /// the top slot, and the third panel rises from below into the bottom slot and fades in.
        /// All three travel one TEXTURE_HEIGHT at the same step, so the partner reaching the top
        /// marks the end.
        /// </summary>
        private void HandleItemsScrolling_UP( GameTime game_time )
        {
            // Both steps are computed once per frame and applied to every moving panel, which
            // keeps the panels in line.
            float fPixelsToScrollTop          = this.OrbitronGame.GetFrameBasedTimer( game_time, mScrollSpeedDistance ); 
            float fPixelsToScrollTransparency = this.OrbitronGame.GetFrameBasedTimer( game_time, SCROLL_SPEED_TRANSPARENCY ); 

            int i = 0;
            for( i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++ )
            {
                if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN )
                {
                    mRollingItems[ i ].mY_Position   -= fPixelsToScrollTop;
                    mRollingItems[ i ].mTransparency -= fPixelsToScrollTransparency;
                    if( mRollingItems[ i ].mTransparency < MIN_SCROLL_TRANSPARENCY )
                    {
                        mRollingItems[ i ].mTransparency = MIN_SCROLL_TRANSPARENCY;
                    }
                }
                else if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT )
                {
                    mRollingItems[ i ].mY_Position -= fPixelsToScrollTop;

                    // The break leaves i at this panel's index, which the block below uses as the
                    // new selection. Panels later in the array miss their last step that frame,
                    // but all of them are snapped to their slots below.
                    if( mRollingItems[ i ].mY_Position <= TEXTURE_POSITION_Y_TOP_TEXTURE )
                    {
                        // SET DEFAULT VALUES
                        mRollingItems[ i ].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;

                        mIsScrolling = false;
                        break;
                    }
                }
                else if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT )
                {
                    mRollingItems[ i ].mY_Position -= fPixelsToScrollTop;

                    mRollingItems[ i ].mTransparency += fPixelsToScrollTransparency;
                    if( mRollingItems[ i ].mTransparency > MAX_SCROLL_TRANSPARENCY )
                    {
                        mRollingItems[ i ].mTransparency = MAX_SCROLL_TRANSPARENCY;
                    }

                    // Clamped so this panel waits in the bottom slot while the partner finishes;
                    // the end of the scroll is never signalled here.
                    if( mRollingItems[ i ].mY_Position <= TEXTURE_POSITION_Y_BOTTOM_TEXTURE )
                    {
                        mRollingItems[ i ].mY_Position   = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    }
                }
            }

            if( mIsScrolling == false )
            {
                // i is the partner that reached the top. For example, with music (0) selected,
                // Down moves effects (1) up, effects becomes selected, and GetNextScrollItem then
                // returns 0 for the bottom slot.
                mCurrentItemSelected = (eRollingItems)i;
                                                           
                mRollingItems[ (int)mCurrentItemSelected ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[ (int)mCurrentItemSelected ].mY_Position    = TEXTURE_POSITION_Y_TOP_TEXTURE;
                mRollingItems[ (int)mCurrentItemSelected ].mTransparency  = MAX_SCROLL_TRANSPARENCY;

                int next_item = GetNextScrollItem();

                mRollingItems[ (int)next_item ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[ (int)next_item ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                mRollingItems[ (int)next_item ].mTransparency  = MAX_SCROLL_TRANSPARENCY;
                                   
                // The real panels are restored to full alpha in their slots. The third panel,
                // which only copied their artwork, is parked unseen under the bottom slot.
                mRollingItems[ 2 ].mState         = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                mRollingItems[ 2 ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                mRollingItems[ 2 ].mTransparency  = MIN_SCROLL_TRANSPARENCY;
            }
        }

        /// <summary>
        /// Runs the scroll started by Up or W. The selected panel falls from the top slot to the
        /// bottom slot, its partner falls off the bottom of the screen and fades out, and the third
        /// panel falls from above into the top slot and fades in. The old selection reaching the
        /// bottom slot marks the end.
        /// </summary>
        private void HandleItemsScrolling_DOWN( GameTime game_time )
        {
            float fPixelsToScrollTop          = this.OrbitronGame.GetFrameBasedTimer( game_time, mScrollSpeedDistance ); 
            float fPixelsToScrollTransparency = this.OrbitronGame.GetFrameBasedTimer( game_time, SCROLL_SPEED_TRANSPARENCY ); 

            int i = 0;
            for( i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++ )
            {
                if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN )
                {
                    mRollingItems[ i ].mY_Position   += fPixelsToScrollTop;
                    mRollingItems[ i ].mTransparency -= fPixelsToScrollTransparency;
                    if( mRollingItems[ i ].mTransparency < MIN_SCROLL_TRANSPARENCY )
                    {
                        mRollingItems[ i ].mTransparency = MIN_SCROLL_TRANSPARENCY;
                    }
                }
                else if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT )
                {
                    mRollingItems[ i ].mY_Position += fPixelsToScrollTop;

                    // The break leaves i at the index of the old selection.
                    if( mRollingItems[ i ].mY_Position >= TEXTURE_POSITION_Y_BOTTOM_TEXTURE )
                    {
                        // SET DEFAULT VALUES
                        mRollingItems[ i ].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;

                        mIsScrolling = false;
                        break;
                    }
                }
                else if( mRollingItems[ i ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT )
                {
                    mRollingItems[ i ].mY_Position += fPixelsToScrollTop;

                    mRollingItems[ i ].mTransparency += fPixelsToScrollTransparency;
                    if( mRollingItems[ i ].mTransparency > MAX_SCROLL_TRANSPARENCY )
                    {
                        mRollingItems[ i ].mTransparency = MAX_SCROLL_TRANSPARENCY;
                    }

                    // Clamped at the top slot. The end is signalled by the old selection reaching
                    // the bottom instead.
                    if( mRollingItems[ i ].mY_Position >= TEXTURE_POSITION_Y_TOP_TEXTURE )
                    {
                        mRollingItems[ i ].mY_Position   = TEXTURE_POSITION_Y_TOP_TEXTURE;
                    }
                }
            }

            if( mIsScrolling == false )
            {
                // The new selection is the item after the old one, wrapped at 2 as
                // GetNextScrollItem does: old 0 gives 1, while old 1 gives 2, which wraps to 0.
                // The third panel in the top slot was showing this item, and the real panel now
                // takes its place.
                int next_item = ( i + 1 );
                if( next_item >= 2 ) next_item = 0;
  
                mCurrentItemSelected = (eRollingItems)next_item;
                
                mRollingItems[ (int)mCurrentItemSelected ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[ (int)mCurrentItemSelected ].mY_Position    = TEXTURE_POSITION_Y_TOP_TEXTURE;
                mRollingItems[ (int)mCurrentItemSelected ].mTransparency  = MAX_SCROLL_TRANSPARENCY;

                // Called after the selection changed, so it returns the old selection, which rests
                // in the bottom slot where it just landed.
                int nextNextItem = GetNextScrollItem();

                mRollingItems[ nextNextItem ].mState         = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[ nextNextItem ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                mRollingItems[ nextNextItem ].mTransparency  = MAX_SCROLL_TRANSPARENCY;

                // Parked above the top slot this time. ProcessInput sets its Y again when the next
                // scroll begins.
                mRollingItems[ 2 ].mState         = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                mRollingItems[ 2 ].mY_Position    = TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
                mRollingItems[ 2 ].mTransparency  = MIN_SCROLL_TRANSPARENCY;
            }
        }

        /// <summary>
        /// Checks for player input
        /// </summary>
        /// <param name="game_time"></param>
        private bool ProcessInput( GameTime game_time )
        {
            // Becomes true on frames where the repeat timer fires, and only then may a held left
            // or right change a volume.
            bool inputWasPerformed = false;
            {
                // The timer keeps counting on frames that return early below, so after a fade or
                // free-cam period the first held step can come at once.
                mAudioChangesTimer += game_time.ElapsedGameTime;
                if( mAudioChangesTimer > TimeSpan.FromMilliseconds( AUDIO_CHANGES_AUTO_REPEAT_TIMER ) )
                {
                    mAudioChangesTimer = TimeSpan.Zero;
                    inputWasPerformed = true;
                }
            }

            // While the game fades to black or is in the debug free camera, all input is ignored
            // and the screen stays open.
            if( this.OrbitronGame.IsFadingToBlack() == true || this.OrbitronGame.IsDebugMenu_FreeCam() == true )
            {
                return true;
            }

            GamePadState input = GamePad.GetState( OrbitronGame.GetPlayerIndex() );

            // EXIT	
            if( this.OrbitronGame.KeyWasJustPressed(Keys.Escape) 
                ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.B)
            )
            {
                // Backing out plays the back cue, saves the options with any volume changes and
                // returns false. It is checked before navigation, so it also works during a
                // scroll.
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());
                
                this.OrbitronGame.SaveGameOptions();

                return false;
            }


            // --------------------------------------------------------
			//	NAVIGATE BETWEEN ITEMS
			// --------------------------------------------------------

            if( false == mIsScrolling )
            {
                // Navigation is accepted only at rest; a press during a scroll is dropped, not
                // queued. Down or S moves the panels up the screen using the UP states.
                if( this.OrbitronGame.KeyWasJustPressed(Keys.S) 
                    ||
                    this.OrbitronGame.KeyWasJustPressed(Keys.Down)
                    ||
                    this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown)
                    ||
                    this.OrbitronGame.LeftStickWasJustPushedDown(input)
                )
                {
                    mIsScrolling = true;
                    
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation",     this.OrbitronGame.GetAudioCameraObject());
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_180WhipTurn",  this.OrbitronGame.GetAudioCameraObject());

                    int curr_item = ( int)mCurrentItemSelected;
                    mRollingItems[ curr_item ].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN;
                    
                    // The partner in the bottom slot is the panel that rises into the top slot.
                    int next_item = GetNextScrollItem();
                    mRollingItems[ next_item ].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT;

                    mRollingItems[ 2 ].mState         = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT;
                    // Starts one slot under the bottom slot, so it travels the same TEXTURE_HEIGHT
                    // as the others. Its alpha is still 0 from the last rest, and it fades in as
                    // it rises.
                    mRollingItems[ 2 ].mY_Position    = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;

                    // Returning here skips volume handling this frame, so one press never both
                    // navigates and changes a volume. Down is checked first, so it wins if Down
                    // and Up are pressed together.
                    return true;
                }
            }

            if( false == mIsScrolling )
            {
                if( this.OrbitronGame.KeyWasJustPressed(Keys.Up)
                    ||
                    this.OrbitronGame.KeyWasJustPressed(Keys.W)
                    ||
                    this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp)
                    ||
                    this.OrbitronGame.LeftStickWasJustPushedUp(input)
                    )
                {
                    mIsScrolling = true;
                   
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation",     this.OrbitronGame.GetAudioCameraObject());
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_180WhipTurn",  this.OrbitronGame.GetAudioCameraObject());


                    int curr_item = ( int)mCurrentItemSelected;
                    // Up or W reverses the motion. The selected panel drops to the bottom slot,
                    // its partner drops off the screen and the third panel enters from above the
                    // top slot.
                    mRollingItems[ curr_item ].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT;

                    int next_item = GetNextScrollItem();
                    mRollingItems[ next_item ].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN;

                    mRollingItems[ 2 ].mState         = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT;
                    mRollingItems[ 2 ].mY_Position    = TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;

                    return true;
                }
            }

            
            // --------------------------------------------------------
			//	DECREASE CURRENT AUDIO VOLUME
			// --------------------------------------------------------

            if( inputWasPerformed == true )
            {   
                // Uses held-state checks, unlike the just-pressed checks for navigation, so
                // holding the input repeats at the timer's pace.
                if( this.OrbitronGame.KeyIsDown(Keys.Left)
                    ||
                    this.OrbitronGame.KeyIsDown(Keys.A)
                    ||
                    this.OrbitronGame.ButtonIsDown(Buttons.DPadLeft)
                    ||
                    this.OrbitronGame.LeftStickIsPushedLeft(input)
                    )
                {
                    if( mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC )
                    {
                        float currentMusicVolume = this.OrbitronGame.GetUserPreferences_MusicVolume();

                        // The guard tests the stored value before the step, so a value of 0.05
                        // would be passed on as -0.05; any clamping happens in the setter. At
                        // exactly 0 nothing is written.
                        if( currentMusicVolume > 0.0f )
                        {
                            currentMusicVolume -= VOLUME_INCREMENTS;

                            this.OrbitronGame.SetUserPreferences_MusicVolume( currentMusicVolume );
                        }
                    }
                    else
                    {
                        float currentSoundEffectsVolume = this.OrbitronGame.GetUserPreferences_EffectsVolume();

                        if( currentSoundEffectsVolume > 0.0f )
                        {
                            currentSoundEffectsVolume -= VOLUME_INCREMENTS;

                            this.OrbitronGame.SetUserPreferences_EffectsVolume( currentSoundEffectsVolume );
                        }
                        // Played on each repeat step while effects are selected, even when the
                        // volume is already 0.
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_Fire01", this.OrbitronGame.GetAudioCameraObject());
                    }

                    // Returning here means left wins when left and right are held together.
                    return true;
                }
            }

			// --------------------------------------------------------
			//	INCREASE CURRENT AUDIO VOLUME 
			// --------------------------------------------------------

            if( inputWasPerformed == true )
            {  
                if( this.OrbitronGame.KeyIsDown(Keys.Right)
                    ||
                    this.OrbitronGame.KeyIsDown(Keys.D)
                    ||
                    this.OrbitronGame.ButtonIsDown(Buttons.DPadRight)
                    ||
                    this.OrbitronGame.LeftStickIsPushedRight(input)
                    )
                {
                    if( mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC )
                    {
                        float currentMusicVolume = this.OrbitronGame.GetUserPreferences_MusicVolume();

                        // As when lowering, the check is on the value before 0.10 is added, so
                        // 0.95 would be passed on as 1.05.
                        if( currentMusicVolume < 1.0f )
                        {
                            currentMusicVolume += VOLUME_INCREMENTS;

                            this.OrbitronGame.SetUserPreferences_MusicVolume( currentMusicVolume );
                        }
                    }
                    else
                    {
                        float currentSoundEffectsVolume = this.OrbitronGame.GetUserPreferences_EffectsVolume();

                        if( currentSoundEffectsVolume < 1.0f )
                        {
                            currentSoundEffectsVolume += VOLUME_INCREMENTS;

                            this.OrbitronGame.SetUserPreferences_EffectsVolume( currentSoundEffectsVolume );
                        }
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_Fire01", this.OrbitronGame.GetAudioCameraObject());
                    }
                }
            }


            // Reached after a volume increase and on frames with no action. Every path except
            // backing out returns true.
            return true;
        }

        /// <summary>
        /// Returns the partner of the selected item, wrapping at 2 so the third panel is never
        /// chosen: 0 gives 1, and 1 gives 2, which wraps to 0. The result depends on
        /// mCurrentItemSelected at the moment of the call.
        /// </summary>
        private int GetNextScrollItem()
        {
            int next_item = (int)mCurrentItemSelected + 1;
            if ( next_item >= (int)eRollingItems.NUM_ROLLING_ITEMS-1 ) 
            {
                next_item = 0;
            }

            return next_item;
        }


        /// <summary>
        /// Draws the top panel, the bottom panel and the third panel, then the LRModifyHUD texture.
        /// The HUD's x is scaled from 555, but its y is a fixed 74 pixels above the bottom edge at
        /// any resolution.
        /// </summary>
        public void DrawText( SpriteBatch sprite_batch, SpriteFont font, int horiz_slide_to_target_position )
        {
            DrawTopTexture( sprite_batch, horiz_slide_to_target_position );
            DrawBottomTexture( sprite_batch, horiz_slide_to_target_position );
            DrawOffscreenTexture( sprite_batch, horiz_slide_to_target_position );

            // Draw the LRBumper
            {
                float x = this.OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution( 555 );
                int h   = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( mSubMenu_Options_LRModifyHUD.Height );
                int w   = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( mSubMenu_Options_LRModifyHUD.Width );
        
                sprite_batch.Draw( mSubMenu_Options_LRModifyHUD, new Rectangle((int)x, this.OrbitronGame.gScreenSize_Height - 74, w, h ), null, Color.White );
            }
        }


        /// <summary>
        /// Draws the selected item at its own panel's position. During a scroll that panel is
        /// moving: it leaves the top slot after Down, or falls to the bottom slot after Up.
        /// </summary>
        public void DrawTopTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            int curr_item = (int)mCurrentItemSelected;

            if( curr_item == (int)eRollingItems.ITEM_1_MUSIC )
            {
                DrawMusicTextures( sprite_batch, horiz_slide_to_target_position, curr_item );
            }
            else
            {
                DrawSoundEffectsTextures( sprite_batch, horiz_slide_to_target_position, curr_item );
            }
        }

        /// <summary>
        /// Draws the partner at its panel's position. During a scroll that panel rises into the top
        /// slot after Down, or falls off the screen after Up.
        /// </summary>
        public void DrawBottomTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            int next_item = GetNextScrollItem();

            if( next_item == (int)eRollingItems.ITEM_1_MUSIC )
            {
                DrawMusicTextures( sprite_batch, horiz_slide_to_target_position, next_item );
            }
            else
            {
                DrawSoundEffectsTextures( sprite_batch, horiz_slide_to_target_position, next_item );
            }
        }

        /// <summary>
        /// Draws the third panel only during a scroll, with the artwork of the item it will stand
        /// for when it lands. In a Down scroll it enters the bottom slot, where the old selection
        /// will rest, so it copies the selected item. In an Up scroll it enters the top slot, where
        /// the other item will rest, so it shows that one.
        /// </summary>
        public void DrawOffscreenTexture( SpriteBatch sprite_batch, int horiz_slide_to_target_position )
        {
            if( mIsScrolling == false )
                return;

            if( mIsScrolling == false && mRollingItems[ (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT ].mState == eRollingItemsStates.ROLLING_STATE__AT_REST )
                return;


            if( mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC &&  
                mRollingItems[ (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT )
            {
                DrawMusicTextures( sprite_batch, horiz_slide_to_target_position, (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT );
            }
            else if( mCurrentItemSelected == eRollingItems.ITEM_2_SOUND_EFFECTS &&  
                mRollingItems[ (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT )
            {
                DrawSoundEffectsTextures( sprite_batch, horiz_slide_to_target_position, (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT );
            }
            else if( mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC &&  
                     mRollingItems[ (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT ].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT )
            {
                // Music is selected and an Up scroll is running, so the panel entering the top
                // slot shows effects.
                DrawSoundEffectsTextures( sprite_batch, horiz_slide_to_target_position, (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT );
            }
            else
            {
                 // The remaining case during a scroll is effects selected with an Up scroll, so
                 // the incoming top panel shows music.
                 DrawMusicTextures( sprite_batch, horiz_slide_to_target_position, (int)eRollingItems.ITEM_3_OFFSCREEN_SLOT );
            }
        }

        /// <summary>
        /// Draws one panel with music artwork at the position and alpha of
        /// mRollingItems[current_item], which can be any of the three entries. It draws the backing
        /// panel, then a waveform bar sized by the music volume, then the title bar.
        /// </summary>
        public void DrawMusicTextures( SpriteBatch sprite_batch, int horiz_slide_to_target_position, int current_item )
        {
            float x = (float)horiz_slide_to_target_position;
            float y = mRollingItems[ current_item ].mY_Position;

            Color texture_color = Color.White;
            // The scroll handlers keep transparency within 0 to 255, so this byte cast does not
            // wrap.
            texture_color.A = (byte)mRollingItems[ current_item ].mTransparency;

            {
                int h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( mSubMenu_Options_MusicBottom.Height );
                int w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( mSubMenu_Options_MusicBottom.Width );

                sprite_batch.Draw( mSubMenu_Options_MusicBottom, new Rectangle((int)x, (int)y, w, h ), null, texture_color );
            }


            float volume = this.OrbitronGame.GetUserPreferences_MusicVolume();
            // Jitter applies whenever music is selected, including its copy in the third panel,
            // and a new value is drawn on every frame. A volume of 0 gets none. For example, 0.95
            // plus a random 0.08 gives 1.03, which is over 1, so it is replaced by 1 minus a fresh
            // random offset of up to one step.
            bool fake_motion = (mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC);
            if( fake_motion == true )
            {
                if( volume > 0.0f )
                {
                    volume += RNG.GetRandomFloat( 0.0f, VOLUME_INCREMENTS );
                }
                if( volume > 1.0f )
                {
                    volume = 1.0f - RNG.GetRandomFloat( 0.0f, VOLUME_INCREMENTS );
                }
            }


            // The bar's height is the texture height times the volume, and its top is pushed down
            // by the missing fraction of the scaled 130-pixel range. With that range scaled to
            // 130, a volume of 0.5 gives a half-height bar starting 65 pixels below the panel's
            // top. A volume of 1 starts at the top, and 0 gives zero height.
            float rect_h   = mSubMenu_Options_WaveForm.Height;
            rect_h *= ( volume / 1.0f );
            float rect_w   = mSubMenu_Options_WaveForm.Width;

            float  pos_y_rem    = ( 1.0f - volume );
            // The jittered volume stays at or below 1, and this clamp also keeps the offset from
            // going negative.
            if( pos_y_rem < 0.0f ) pos_y_rem = 0.0f;

            float WAVEFORM_VERT_MIN         = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution( 130f );        // the max amount the wave form can go up and down
            float y_wf = y + (pos_y_rem * WAVEFORM_VERT_MIN);

            if( this.OrbitronGame.ShouldUseHiDefAssets_ForText() )
            {
                // With hi-def text assets the bar is lifted by a fixed 20 pixels, not a scaled
                // amount.
                y_wf -= 20;
            }

            // The volume-scaled height and the width are truncated to ints before resolution
            // scaling.
            rect_h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( (int)rect_h );
            rect_w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( (int)rect_w );

            Rectangle wfrect = new Rectangle( (int)x, (int)y_wf, (int)rect_w, (int)rect_h );

            // The device blend state is saved, switched to additive for the waveform draw only,
            // and restored afterwards.
            BlendState orig_blendState = this.OrbitronGame.mGraphics.GraphicsDevice.BlendState;
            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = BlendState.Additive;

            sprite_batch.Draw( mSubMenu_Options_WaveForm, wfrect, null, texture_color, 0.0f, new Vector2(0,0), SpriteEffects.None, 0 );

            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = orig_blendState;
            

            // TITLE bar (needs to go last, because of the alpaha mods I did with wave form image)
            {
                Texture2D title_tex = mSubMenu_Options_MusicTop_Unselected;
                // The selected title is used only when music is selected and no scroll is running,
                // so every title shows as unselected while panels move.
                if( mCurrentItemSelected == eRollingItems.ITEM_1_MUSIC && mIsScrolling == false )
                {
                    title_tex = mSubMenu_Options_MusicTop_Selected;
                }

                int h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( title_tex.Height );
                int w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( title_tex.Width );

                sprite_batch.Draw( title_tex, new Rectangle((int)x, (int)y, w, h), null, texture_color );
            }
        }

        /// <summary>
        /// Uses the same layout and rules as DrawMusicTextures with the effects artwork and effects
        /// volume, so jitter applies when effects is the selected item.
        /// </summary>
        public void DrawSoundEffectsTextures( SpriteBatch sprite_batch, int horiz_slide_to_target_position, int current_item )
        {
            float x = (float)horiz_slide_to_target_position;
            float y = mRollingItems[ current_item ].mY_Position;

            Color texture_color = Color.White;
            texture_color.A = (byte)mRollingItems[ current_item ].mTransparency;

            {
                // The sizes are kept as floats here and truncated when the rectangle is built.
                float h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( mSubMenu_Options_EffectsBottom.Height );
                float w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( mSubMenu_Options_EffectsBottom.Width );

                sprite_batch.Draw( mSubMenu_Options_EffectsBottom, new Rectangle((int)x, (int)y, (int)w, (int)h ), null, texture_color );
            }


            float volume = this.OrbitronGame.GetUserPreferences_EffectsVolume();
            bool fake_motion = ( mCurrentItemSelected == eRollingItems.ITEM_2_SOUND_EFFECTS );
            if( fake_motion == true )
            {
                if( volume > 0.0f )
                {
                    volume += RNG.GetRandomFloat( 0.0f, VOLUME_INCREMENTS );
                }
                if( volume > 1.0f )
                {
                    volume = 1.0f - RNG.GetRandomFloat( 0.0f, VOLUME_INCREMENTS );
                }
            }


            float rect_h   = mSubMenu_Options_WaveForm.Height;
            rect_h *= ( volume / 1.0f );
            float rect_w   = mSubMenu_Options_WaveForm.Width; 

            float  pos_y_rem    = ( 1.0f - volume ); 
            if( pos_y_rem < 0.0f ) pos_y_rem = 0.0f;

            float WAVEFORM_VERT_MIN         = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution( 130f );        // the max amount the wave form can go up and down
            // The bar's top falls by the missing fraction of the scaled range, as in the music
            // panel. A volume of 0.3 with the range scaled to 130 puts it 91 pixels below the
            // panel's top.
            float y_wf = y + (pos_y_rem * WAVEFORM_VERT_MIN);

            if( this.OrbitronGame.ShouldUseHiDefAssets_ForText() )
            {
                y_wf -= 20;
            }

            rect_h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( (int)rect_h ); 
            rect_w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( (int)rect_w );

            Rectangle wfrect = new Rectangle( (int)x, (int)y_wf, (int)rect_w, (int)rect_h );

            wfrect = new Rectangle( (int)x, (int)y_wf, (int)rect_w, (int)rect_h );

            BlendState orig_blendState = this.OrbitronGame.mGraphics.GraphicsDevice.BlendState;
            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = BlendState.Additive;
           
            sprite_batch.Draw( mSubMenu_Options_WaveForm, wfrect, null, texture_color, 0.0f, new Vector2(0,0), SpriteEffects.None, 0 );
            
            this.OrbitronGame.mGraphics.GraphicsDevice.BlendState = orig_blendState;


            // TITLE bar (needs to go last, because of the alpaha mods I did with wave form image)
            Texture2D title_tex = mSubMenu_Options_EffectsTop_Unselected;
            // The selected title is used only when effects is selected and no scroll is running.
            if( mCurrentItemSelected == eRollingItems.ITEM_2_SOUND_EFFECTS && mIsScrolling == false )
            {
                title_tex = mSubMenu_Options_EffectsTop_Selected;
            }

            {
                float h = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures( title_tex.Height );
                float w = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures( title_tex.Width );

                sprite_batch.Draw( title_tex, new Rectangle((int)x, (int)y, (int)w, (int)h), null, texture_color );
            }
        }
    }
}
