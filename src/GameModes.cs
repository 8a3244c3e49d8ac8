/*
 * Runs the game-mode submenu of the main menu as a three-slot vertical carousel. The selected mode
 * sits in the top slot, the next one in the bottom slot, and the remaining one waits off screen.
 * Initialize must run before LoadContent, Update or any draw call, because it stores the game
 * object and computes the slot positions that every other method reads. Each frame, Update first
 * advances any running scroll and then reads input, which may start a scroll, choose a mode, or
 * report a cancel by returning false. The draw methods read the same mRollingItems array, using
 * each item's Y position and transparency, and overlay a lock texture on modes that cannot be
 * chosen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using DPSF;
using DPSF.ParticleSystems;

namespace Orbitron
{
    #region GameModes (IAudioEmitter)
    
        /// <summary>
        /// Holds the carousel state for the game-mode menu and also implements IAudioEmitter, whose
        /// members are plain stored values that this class never assigns itself.
        /// </summary>
        public class GameModes : IAudioEmitter
        {
            /// <summary>
            /// Scroll distance handed to GetFrameBasedTimer each frame. Reset picks the normal
            /// value, or the high-definition one when ShouldUseHiDefAssets is true.
            /// </summary>
            private const int SCROLL_SPEED_DISTANCE_NORMAL = 25;
            private const int SCROLL_SPEED_DISTANCE_HIGHDEF = 40;
        
            /// <summary>
            /// Fade amount per GetFrameBasedTimer step, applied to the mTransparency of items
            /// leaving or entering the visible slots.
            /// </summary>
            private const float SCROLL_SPEED_TRANSPARENCY = 35.0f;

            /// <summary>
            /// Bounds for mTransparency, matching the 0 to 255 range of Color.A that the draw
            /// methods cast it into. The scroll handlers clamp to these values.
            /// </summary>
            private const float MAX_SCROLL_TRANSPARENCY = 255f;
            private const float MIN_SCROLL_TRANSPARENCY = 0f;

            /// <summary>
            /// Null until Initialize runs; most methods dereference it without a check.
            /// </summary>
            OrbitronGame orbitron_game;
            public OrbitronGame OrbitronGame            // property
            {
                get { return orbitron_game; }
                set { orbitron_game = value; }
            }

            #region IAudioEmitter Members

            /// <summary>
            /// Stored only for IAudioEmitter; nothing in this class reads or writes these vectors
            /// itself.
            /// </summary>
            Vector3 position;
            public Vector3 Position            // property
            {
              get { return position; }
              set { position = value; }
            }

            Vector3 forward;
            public Vector3 Forward            // property
            {
              get { return forward; }
              set { forward = value; }
            }
            
            Vector3 up;
            public Vector3 Up            // property
            {
              get { return up; }
              set { up = value; }
            }
            
            /// <summary>
            /// The setter is protected, so outside code can read this value but not assign it.
            /// </summary>
            Vector3 velocity;
            public Vector3 Velocity            // property
            {
              get { return velocity; }
              protected set { velocity = value; }
            }

            #endregion

            #region GameModes MainMenu Item

            /// <summary>
            /// Mode identifiers whose integer values double as indices into mRollingItems.
            /// NUM_ROLLING_ITEMS (3) sizes that array and bounds every wrap-around.
            /// </summary>
            public enum eRollingItems
            {
                ITEM_1_GUARDIAN = 0,
                ITEM_2_COUNTDOWN,
                ITEM_3_SURVIAL,

                NUM_ROLLING_ITEMS,
            }

            /// <summary>
            /// Per-item scroll state. The UP states are used when Down is pressed and the DOWN
            /// states when Up is pressed; AT_REST and OFF_SCREEN mark the two idle placements.
            /// </summary>
            public enum eRollingItemsStates
            {
                ROLLING_STATE__AT_REST = 0,
                ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN,
                ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT,
                ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT,
                ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN,
                ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT,
                ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT,
                ROLLING_STATE__OFF_SCREEN,

                NUM_ROLLING_STATES,
            }

            /// <summary>
            /// Per-item data. Because this is a struct, fields are always written through
            /// mRollingItems[i]; changing a copy held in a local would not update the array.
            /// </summary>
            public struct tRollingItemInfo
            {
                public GameModes.eRollingItems mType;

                public Texture2D mItemTexture_Selected;
                public Texture2D mItemTexture_Unselected;

                public GameModes.eRollingItemsStates mState;

                /// <summary>
                /// Screen Y of the item's top edge. It moves each frame while scrolling and is
                /// snapped to one of the slot positions when a scroll ends.
                /// </summary>
                public float mY_Position;

                /// <summary>
                /// Alpha from 0 to 255 that the draw methods place into Color.A.
                /// </summary>
                public float mTransparency;

                /// <summary>
                /// When true, selecting the mode plays a cannot-access cue instead of starting it,
                /// and DrawGameModeLocked overlays a lock texture.
                /// </summary>
                public bool mModeIsLocked;
            }

            /// <summary>
            /// One entry per mode, indexed by eRollingItems. ProcessInput assumes index 1 holds the
            /// countdown mode and index 2 the survival mode, as Initialize sets them.
            /// </summary>
            tRollingItemInfo[] mRollingItems = new tRollingItemInfo[(int)GameModes.eRollingItems.NUM_ROLLING_ITEMS];
            /// <summary>
            /// Index of the item in the top slot; it changes only when a scroll completes.
            /// </summary>
            eRollingItems mCurrentItemSelected;
        
            int mScrollSpeedDistance = GameModes.SCROLL_SPEED_DISTANCE_NORMAL;
            
            /// <summary>
            /// True from the frame a scroll key is pressed until the arriving item reaches the top
            /// slot. While set, all input is ignored and the top item draws with its unselected
            /// texture.
            /// </summary>
            bool mIsScrolling;

            #endregion

            #region  GameModes Variables

            /// <summary>
            /// Overlays drawn over a locked item: the first in trial mode, the second on the
            /// survival mode when it is locked outside trial mode.
            /// </summary>
            Texture2D mSubMenu_GameModes_ModeLocked;
            Texture2D mSubMenu_GameModes_ExtraModeLocked;
            
            /// <summary>
            /// Slot geometry in screen pixels, set by SetVarsBasedOnResolution. The slots are
            /// stacked one TEXTURE_HEIGHT apart: top offscreen, top, bottom, bottom offscreen.
            /// </summary>
            float TEXTURE_HEIGHT;
            float TEXTURE_POSITION_Y_TOP_TEXTURE;
            float TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
            float TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
            float TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;

            #endregion

            #region GameModes Init
            
              /// <summary>
              /// Stores the game object, computes slot positions, then places the items: guardian
              /// in the top slot, countdown in the bottom slot, and survival parked below the
              /// screen, fully transparent. Lock flags come from trial mode and the survival unlock
              /// flag.
              /// </summary>
              public void Initialize(OrbitronGame orbitron_game)
              {
                  OrbitronGame = orbitron_game;
              
                  // Must run before the items are placed below, because those assignments read the
                  // slot positions it computes.
                  SetVarsBasedOnResolution();

                mCurrentItemSelected = eRollingItems.ITEM_1_GUARDIAN;

                mRollingItems[0].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[0].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                mRollingItems[0].mTransparency = MAX_SCROLL_TRANSPARENCY;
                mRollingItems[0].mModeIsLocked = false;
                mRollingItems[0].mType = eRollingItems.ITEM_1_GUARDIAN;
                
                mRollingItems[1].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                mRollingItems[1].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                mRollingItems[1].mTransparency = MAX_SCROLL_TRANSPARENCY;
                // Countdown is locked only in trial mode.
                mRollingItems[1].mModeIsLocked = this.OrbitronGame.IsTrialMode();
                mRollingItems[1].mType = eRollingItems.ITEM_2_COUNTDOWN;

                // Parked below the screen at zero alpha, which is where the first Down scroll
                // expects the incoming item to start.
                mRollingItems[2].mState = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                mRollingItems[2].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                mRollingItems[2].mTransparency = MIN_SCROLL_TRANSPARENCY;
                // Survival is locked unless it is unlocked and the game is not a trial; for
                // example, an unlocked survival mode in trial mode still gives true.
                mRollingItems[2].mModeIsLocked = (this.OrbitronGame.gSURVIVAL_MODE_UNLOCKED == false || this.OrbitronGame.IsTrialMode());
                mRollingItems[2].mType = eRollingItems.ITEM_3_SURVIAL;

                // Reset searches the items by mType, so it must come after the types are assigned
                // above. It also applies the default mode and the scroll speed.
                Reset();
            }
            
              /// <summary>
              /// Derives the four slot positions from a scaled height and top offset, then moves
              /// the current, next and two-ahead items onto their resting slots without touching
              /// their states or transparency. If the scaling calls returned 240 and 140, the slots
              /// would sit at -100, 140, 380 and 620.
              /// </summary>
              void SetVarsBasedOnResolution()
              {
                // The (int) casts drop fractions, so every slot lies on a whole pixel even though
                // the fields are floats.
                TEXTURE_HEIGHT = (int)this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(240);
                TEXTURE_POSITION_Y_TOP_TEXTURE = (int)this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(140);
                TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN = TEXTURE_POSITION_Y_TOP_TEXTURE - TEXTURE_HEIGHT;
                TEXTURE_POSITION_Y_BOTTOM_TEXTURE = TEXTURE_POSITION_Y_TOP_TEXTURE + TEXTURE_HEIGHT;
                TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN = TEXTURE_POSITION_Y_BOTTOM_TEXTURE + TEXTURE_HEIGHT;
                
                mRollingItems[(int)mCurrentItemSelected].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                
                int next_scoll_item;
                
                next_scoll_item = GetNextScrollItem();
                mRollingItems[next_scoll_item].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                
                next_scoll_item = GetNextScrollItem_Offscreen();
                // The two-ahead item is put below the screen here even if an Up scroll left it
                // above. DrawOffscreenTexture skips it while no scroll runs, so either position
                // stays out of view.
                mRollingItems[next_scoll_item].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
              }

            /// <summary>
            /// Loads all menu textures through the game object, so Initialize must have run first.
            /// </summary>
            public void LoadContent()
              {
                  LoadGameModesBasedOnResolution();
              }
            
              /// <summary>
              /// Loads the selected and unselected textures for each of the three items, plus the
              /// two lock overlays, each into its field by reference.
              /// </summary>
              void LoadGameModesBasedOnResolution()
              {
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[0].mItemTexture_Selected, "Textures/MainMenu/GameModes/Selected_Guardian");
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[0].mItemTexture_Unselected, "Textures/MainMenu/GameModes/Unselected_Guardian");
                
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[1].mItemTexture_Selected, "Textures/MainMenu/GameModes/Selected_Countdown");
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[1].mItemTexture_Unselected, "Textures/MainMenu/GameModes/Unselected_Countdown");
                
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[2].mItemTexture_Selected, "Textures/MainMenu/GameModes/Selected_Extra");
                OrbitronGame.JustLoadObjectProperly(ref mRollingItems[2].mItemTexture_Unselected, "Textures/MainMenu/GameModes/Unselected_Extra");
                
                OrbitronGame.JustLoadObjectProperly(ref mSubMenu_GameModes_ModeLocked, "Textures/MainMenu/GameModes/ModeLockedHUD");
                OrbitronGame.JustLoadObjectProperly(ref mSubMenu_GameModes_ExtraModeLocked, "Textures/MainMenu/GameModes/ExtraModeLockHUD");
              }
            
            #endregion

              /// <summary>
              /// Reloads the textures, then recomputes the slot positions so the resting items move
              /// to the new resolution's slots.
              /// </summary>
              public void VideoResolutionChanged()
              {
                  LoadGameModesBasedOnResolution();
                  SetVarsBasedOnResolution();
              }
            
            #region GameModes UnloadContent

              /// <summary>
              /// Disposes the selected textures and both overlays, nulling each field so a second
              /// call skips anything already released.
              /// </summary>
              public void UnloadContent()
              {
                  for (int i = 0; i < (int)GameModes.eRollingItems.NUM_ROLLING_ITEMS; i++)
                  {
                      if (mRollingItems[i].mItemTexture_Selected != null)
                      {
                          mRollingItems[i].mItemTexture_Selected.Dispose();
                          mRollingItems[i].mItemTexture_Selected = null;
                      }
                  }

                  if (mSubMenu_GameModes_ModeLocked != null)
                  {
                      mSubMenu_GameModes_ModeLocked.Dispose();
                      mSubMenu_GameModes_ModeLocked = null;
                  }

                  if (mSubMenu_GameModes_ExtraModeLocked != null)
                  {
                      mSubMenu_GameModes_ExtraModeLocked.Dispose();
                      mSubMenu_GameModes_ExtraModeLocked = null;
                  }
              }
            
            #endregion

            #region GameModesMainMenu Methods

              public void Reset()
              {
                  // Set the mode to Default in case the menu is exited.
                  OrbitronGame.SetGameMode_GUARDIAN();

                  // ---------------------------------------
                mIsScrolling = false;
                mScrollSpeedDistance = GameModes.SCROLL_SPEED_DISTANCE_NORMAL;

                // High-definition assets use the larger distance value, 40 instead of 25.
                if (this.OrbitronGame.ShouldUseHiDefAssets() == true)
                    mScrollSpeedDistance = GameModes.SCROLL_SPEED_DISTANCE_HIGHDEF;

                  int i;
                  
                  // The locks are found by mType rather than by index, so these loops do not
                  // depend on array order; each loop stops at its first match. The carousel
                  // position and mCurrentItemSelected are left as they are.
                  for (i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++)
                  {
                      if (mRollingItems[i].mType == eRollingItems.ITEM_2_COUNTDOWN)
                      {
                          mRollingItems[i].mModeIsLocked = this.OrbitronGame.IsTrialMode();
                          break;
                      }
                  }
                  
                  for (i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++)
                {
                    if (mRollingItems[i].mType == eRollingItems.ITEM_3_SURVIAL)
                    {
                        mRollingItems[i].mModeIsLocked = (this.OrbitronGame.gSURVIVAL_MODE_UNLOCKED == false || this.OrbitronGame.IsTrialMode());
                        break;
                    }
                }
              }

              /// <summary>
              /// Advances any running scroll before reading input, so a scroll that finishes this
              /// frame leaves input free to act in the same frame. Returns false only when the
              /// player cancels out of the menu.
              /// </summary>
              public bool Update(GameTime game_time)
              {
                  UpdateScrolling(game_time);

                  bool return_value = ProcessInput(game_time);

                  return (return_value);
              }
            
            #region Update Functions

              /// <summary>
              /// Both handlers are tried each frame, but each moves only items in its own
              /// direction's states, so at most one of them changes anything. If the UP handler
              /// ends the scroll, the second check skips the DOWN handler.
              /// </summary>
              private void UpdateScrolling(GameTime game_time)
              {
                  if (mIsScrolling == true)
                      HandleItemsScrolling_UP(game_time);

                  if (mIsScrolling == true)
                      HandleItemsScrolling_DOWN(game_time);
              }
            
              /// <summary>
              /// Moves the items of a Down-key scroll upward. The old top item fades out above, the
              /// old bottom item rises to the top slot, and the two-ahead item fades in while
              /// rising to the bottom slot. Arrival of the top-slot item ends the scroll and leaves
              /// i at its index.
              /// </summary>
              private void HandleItemsScrolling_UP(GameTime game_time)
              {
                // Every moving item gets the same distance, which keeps the items one
                // TEXTURE_HEIGHT apart until the clamps act.
                float distance_moved = this.OrbitronGame.GetFrameBasedTimer(game_time, mScrollSpeedDistance);
                float percentage_moved = this.OrbitronGame.GetFrameBasedTimer(game_time, GameModes.SCROLL_SPEED_TRANSPARENCY);
                
                int i;
                
                for (i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++)
                {
                    // There is no stop test here; this item keeps moving until the reset block
                    // below re-parks it.
                    if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN)
                    {
                        mRollingItems[i].mY_Position -= distance_moved;
                      
                        mRollingItems[i].mTransparency -= percentage_moved;

                        if (mRollingItems[i].mTransparency < MIN_SCROLL_TRANSPARENCY)
                            mRollingItems[i].mTransparency = MIN_SCROLL_TRANSPARENCY;
                    }
                    else if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT)
                    {
                        mRollingItems[i].mY_Position -= distance_moved;
                        
                        // Both arriving items travel one TEXTURE_HEIGHT, so they reach their slots
                        // on the same frame. The break can skip a later item's final step, and the
                        // reset block below makes up for it by snapping every item.
                        if (mRollingItems[i].mY_Position <= TEXTURE_POSITION_Y_TOP_TEXTURE)
                        {
                            mRollingItems[i].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                            mIsScrolling = false;
                            break;
                        }
                    }
                    else if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT)
                    {
                        mRollingItems[i].mY_Position -= distance_moved;
                      
                        mRollingItems[i].mTransparency += percentage_moved;
                        
                        if (mRollingItems[i].mTransparency > MAX_SCROLL_TRANSPARENCY)
                            mRollingItems[i].mTransparency = MAX_SCROLL_TRANSPARENCY;
                        
                        // This item is only clamped; it does not end the scroll.
                        if (mRollingItems[i].mY_Position <= TEXTURE_POSITION_Y_BOTTOM_TEXTURE)
                            mRollingItems[i].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    }
                }

                // Reset once done scrolling
                if (mIsScrolling == false)
                {
                    // We screll/wrap to the next item
                    mCurrentItemSelected = (eRollingItems)i;
                    
                    // Here i is the index of the item that reached the top, and it becomes the new
                    // selection. Example with item 0 selected: item 1 arrives and becomes current,
                    // item 2 rests in the bottom slot, and item 0 (1 + 2, wrapped) is parked below
                    // the screen at zero alpha, ready to rise on the next Down press.
                    mRollingItems[(int)mCurrentItemSelected].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                    mRollingItems[(int)mCurrentItemSelected].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                    mRollingItems[(int)mCurrentItemSelected].mTransparency = MAX_SCROLL_TRANSPARENCY;
                    
                    int index;
                    
                    index = GetNextScrollItem();
                    
                    mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                    mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    mRollingItems[index].mTransparency = MAX_SCROLL_TRANSPARENCY;

                    index = GetNextScrollItem_Offscreen();
                    mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                    mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                    mRollingItems[index].mTransparency = MIN_SCROLL_TRANSPARENCY;
                }
              }

              /// <summary>
              /// Mirror of the UP handler for an Up-key scroll. The old bottom item fades out
              /// downward, the old top item drops to the bottom slot at full alpha, and the item
              /// before the selection fades in from above into the top slot; that arrival ends the
              /// scroll.
              /// </summary>
              private void HandleItemsScrolling_DOWN(GameTime game_time)
              {
                float distance_moved = this.OrbitronGame.GetFrameBasedTimer(game_time, mScrollSpeedDistance);
                float percentage_moved = this.OrbitronGame.GetFrameBasedTimer(game_time, GameModes.SCROLL_SPEED_TRANSPARENCY);
                
                int i;
                
                for (i = 0; i < (int)eRollingItems.NUM_ROLLING_ITEMS; i++)
                {
                    if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN)
                    {
                        mRollingItems[i].mY_Position += distance_moved;
                      
                        mRollingItems[i].mTransparency -= percentage_moved;

                        if (mRollingItems[i].mTransparency < MIN_SCROLL_TRANSPARENCY)
                            mRollingItems[i].mTransparency = MIN_SCROLL_TRANSPARENCY;
                    }
                    else if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT)
                    {
                        mRollingItems[i].mY_Position += distance_moved;
                        
                        // This item is only clamped; the top-slot item decides when the scroll
                        // ends.
                        if (mRollingItems[i].mY_Position >= TEXTURE_POSITION_Y_BOTTOM_TEXTURE)
                        {
                            mRollingItems[i].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                        }
                    }
                    else if (mRollingItems[i].mState == eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT)
                    {
                        mRollingItems[i].mY_Position += distance_moved;
                      
                        mRollingItems[i].mTransparency += percentage_moved;
                        
                        if (mRollingItems[i].mTransparency > MAX_SCROLL_TRANSPARENCY)
                            mRollingItems[i].mTransparency = MAX_SCROLL_TRANSPARENCY;

                        if (mRollingItems[i].mY_Position >= TEXTURE_POSITION_Y_TOP_TEXTURE)
                        {
                            mRollingItems[i].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                            mIsScrolling = false;
                            break;
                        }
                    }
                }

                // Reset once done scrolling
                if (mIsScrolling == false)
                {
                    // We screll/wrap to the next item
                    mCurrentItemSelected = (eRollingItems)i;
                    
                    // Example with item 0 selected: item 2 drops in and becomes current, item 0
                    // rests in the bottom slot, and item 1 (2 - 1) is parked above the screen at
                    // zero alpha, where the next Up press expects it.
                    mRollingItems[(int)mCurrentItemSelected].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                    mRollingItems[(int)mCurrentItemSelected].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE;
                    mRollingItems[(int)mCurrentItemSelected].mTransparency = MAX_SCROLL_TRANSPARENCY;
                    
                    int index;
                    
                    index = GetNextScrollItem();
                    
                    mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__AT_REST;
                    mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE;
                    mRollingItems[index].mTransparency = MAX_SCROLL_TRANSPARENCY;

                    index = GetPreviousScrollItem_Offscreen();
                    mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__OFF_SCREEN;
                    mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
                    mRollingItems[index].mTransparency = MIN_SCROLL_TRANSPARENCY;
                }
              }
            
            #endregion
          
            #region  ProcessInput
            
              /// <summary>
              /// Checks cancel, scroll down, scroll up and select, in that order. Each block runs
              /// only while no scroll is active, so once a block starts a scroll the later ones are
              /// skipped this frame. Returns false only on cancel; every other path returns true,
              /// including a press on a locked mode.
              /// </summary>
              private bool ProcessInput(GameTime game_time)
              {
                // During a fade to black or the debug free camera, menu input is ignored and the
                // menu stays open.
                if (this.OrbitronGame.IsFadingToBlack() || this.OrbitronGame.IsDebugMenu_FreeCam())
                        return (true);
                
                // Read once and passed to the left-stick checks for both directions.
                GamePadState gp_state = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

                // ---------------------------------------------------
                  // Handle cancelling via Key or GamePad Button
                  if (mIsScrolling == false)
                  {
                      // Cancel plays the back cue and returns false so the caller can leave this
                      // menu; the scroll state is left unchanged.
                      if (this.OrbitronGame.KeyWasJustPressed(Keys.Escape) ||
                          this.OrbitronGame.ButtonWasJustPressed(Buttons.Back))
                      {
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());
                        return (false);
                    }
                  }

                // ---------------------------------------------------
                  // Handle scrolling DOWN via Key or GamePad Button
                  if (mIsScrolling == false)
                  {
                      // Down moves the carousel up, so the item after the selection rises into the
                      // top slot.
                      if (this.OrbitronGame.KeyWasJustPressed(Keys.Down) ||
                          this.OrbitronGame.KeyWasJustPressed(Keys.S) ||
                          this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown) ||
                          this.OrbitronGame.LeftStickWasJustPushedDown(gp_state))
                      {
                          mIsScrolling = true;

                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_180WhipTurn", this.OrbitronGame.GetAudioCameraObject());
                        
                          int index;
                          
                          // Top Active Texture moving UP
                          index = (int)mCurrentItemSelected;
                          
                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_OFFSCREEN;

                        // Bottom Texture moving UP
                        index = GetNextScrollItem();
                          
                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_TOP_SLOT;

                        // Offscreen Texture moving UP
                        index = GetNextScrollItem_Offscreen();

                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_UP_TO_BOTTOM_SLOT;
                        // Restarts the incoming item from below the screen, because an earlier Up
                        // scroll may have parked it above.
                        mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_BOTTOM_TEXTURE_OFFSCREEN;
                      }
                  }

                // ---------------------------------------------------
                  // Handle scrolling UP via Key or GamePad Button
                  if (mIsScrolling == false)
                  {
                      // Up moves the carousel down, bringing the item before the selection into
                      // the top slot.
                      if (this.OrbitronGame.KeyWasJustPressed(Keys.Up) ||
                          this.OrbitronGame.KeyWasJustPressed(Keys.W) ||
                          this.OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp) ||
                          this.OrbitronGame.LeftStickWasJustPushedUp(gp_state))
                      {
                          mIsScrolling = true;

                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", this.OrbitronGame.GetAudioCameraObject());
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_180WhipTurn", this.OrbitronGame.GetAudioCameraObject());

                        int index;
                          
                          // Top Active Texture moving DOWN
                          index = (int)mCurrentItemSelected;
                          
                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_BOTTOM_SLOT;

                        // Bottom Texture moving DOWN
                        index = GetNextScrollItem();
                          
                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_OFFSCREEN;

                        // Offscreen Texture moving DOWN
                        index = GetPreviousScrollItem_Offscreen();

                        mRollingItems[index].mState = eRollingItemsStates.ROLLING_STATE__SCROLLING_DOWN_TO_TOP_SLOT;
                        // Starts the incoming item above the screen, because a Down scroll or
                        // SetVarsBasedOnResolution may have left it below.
                        mRollingItems[index].mY_Position = TEXTURE_POSITION_Y_TOP_TEXTURE_OFFSCREEN;
                    }
                  }

                // ---------------------------------------------------
                  // Handle selecting via Key or GamePad Button
                  if (mIsScrolling == false)
                  {
                      // Selecting sets the game mode, plays its voice cue and switches the main
                      // menu to the loading screen. A locked mode only plays the cannot-access
                      // cue, which is skipped if already playing so repeated presses do not stack
                      // it.
                      if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter) ||
                          this.OrbitronGame.ButtonWasJustPressed(Buttons.A))
                      {
                        this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionSelection", this.OrbitronGame.GetAudioCameraObject());
                        
                          if (mCurrentItemSelected == eRollingItems.ITEM_1_GUARDIAN)
                          {
                              this.OrbitronGame.SetGameMode_GUARDIAN();
                              this.OrbitronGame.mcAudioManager.Play3DCue("VO_Mode_Gaurdian", this.OrbitronGame.GetAudioCameraObject());
                            this.OrbitronGame.SetMainMenuStateTo_LOADINGSCREEN();

                            return (true);
                          }
                          else if (mCurrentItemSelected == eRollingItems.ITEM_2_COUNTDOWN)
                          {
                            // Fixed index 1 relies on Initialize having stored the countdown entry
                            // there; index 2 below is used the same way for survival.
                            if (mRollingItems[1].mModeIsLocked == false)
                            {
                                this.OrbitronGame.SetGameMode_COUNTDOWN();
                                this.OrbitronGame.mcAudioManager.Play3DCue("VO_Mode_Countdown", this.OrbitronGame.GetAudioCameraObject());
                                this.OrbitronGame.SetMainMenuStateTo_LOADINGSCREEN();
                                
                                return (true);
                            }
                            else
                            {
                                if (!this.OrbitronGame.mcAudioManager.IsPlaying("TrialMode_CantAccess"))
                                    this.OrbitronGame.mcAudioManager.Play3DCue("TrialMode_CantAccess", this.OrbitronGame.GetAudioCameraObject());
                            }
                          }
                          else if (mCurrentItemSelected == eRollingItems.ITEM_3_SURVIAL)
                          {
                            if (mRollingItems[2].mModeIsLocked == false)
                            {
                                this.OrbitronGame.SetGameMode_SURVIVAL();
                                this.OrbitronGame.mcAudioManager.Play3DCue("VO_Mode_Extra", this.OrbitronGame.GetAudioCameraObject());
                                this.OrbitronGame.SetMainMenuStateTo_LOADINGSCREEN();
                                
                                return (true);
                            }
                            else
                            {
                                if (!this.OrbitronGame.mcAudioManager.IsPlaying("TrialMode_CantAccess"))
                                    this.OrbitronGame.mcAudioManager.Play3DCue("TrialMode_CantAccess", this.OrbitronGame.GetAudioCameraObject());
                            }
                          }
                      }
                  }

                  return (true);
              }

              /// <summary>
              /// Index after the selection, wrapping from 2 back to 0.
              /// </summary>
              private int GetNextScrollItem()
              {
                  int next = ((int)mCurrentItemSelected + 1);

                  if (next >= (int)eRollingItems.NUM_ROLLING_ITEMS)
                      next = 0;

                  return (next);
              }
              
              /// <summary>
              /// Index two after the selection. With three items, 1 gives 3 - 3 = 0 and 2 gives 4 -
              /// 3 = 1; subtracting once is enough because the selection is always below
              /// NUM_ROLLING_ITEMS.
              /// </summary>
              private int GetNextScrollItem_Offscreen()
              {
                  int next = ((int)mCurrentItemSelected + 2);
                  
                  if (next >= (int)eRollingItems.NUM_ROLLING_ITEMS)
                      next -= (int)eRollingItems.NUM_ROLLING_ITEMS;
                  
                  return (next);
              }

              /// <summary>
              /// Index before the selection, wrapping 0 to 2. With three items this is the same
              /// index as GetNextScrollItem_Offscreen, so one item serves as the entering item in
              /// both scroll directions; only its parking position differs.
              /// </summary>
              private int GetPreviousScrollItem_Offscreen()
              {
                  int next = ((int)mCurrentItemSelected - 1);
                  
                  if (next < 0)
                      next = (int)eRollingItems.NUM_ROLLING_ITEMS - 1;
                  
                  return (next);
              }
              
            #endregion
            
            #endregion

            #region GameModesMainMenu Rendering
            
              /// <summary>
              /// Draws the three carousel roles in order: the selection, the next item, then the
              /// two-ahead item while a scroll runs.
              /// </summary>
              public void DrawText(SpriteBatch sprite_batch,
                                 SpriteFont font,
                                 int horiz_slide_to_target_position)
              {
                  DrawTopTexture(sprite_batch, horiz_slide_to_target_position);
                  DrawBottomTexture(sprite_batch, horiz_slide_to_target_position);
                  DrawOffscreenTexture(sprite_batch, horiz_slide_to_target_position);
                }

              /// <summary>
              /// Draws the item indexed by mCurrentItemSelected at its live Y position, so during a
              /// scroll this is the outgoing item leaving the top slot.
              /// </summary>
              public void DrawTopTexture(SpriteBatch sprite_batch,
                                 int horiz_slide_to_target_position)
              {
                int current_item = (int)mCurrentItemSelected;
                
                Texture2D texture_to_use = mRollingItems[current_item].mItemTexture_Selected;

                // The highlighted texture appears only at rest; mid-scroll, every item uses its
                // unselected texture.
                if (mIsScrolling == true)
                    texture_to_use = mRollingItems[current_item].mItemTexture_Unselected;

                float start_X_pos = horiz_slide_to_target_position;
                float start_Y_pos = mRollingItems[current_item].mY_Position;;
                
                // Size comes from the texture's own dimensions, scaled by the game object, so the
                // rectangle follows the loaded asset.
                int height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(texture_to_use.Height);
                int width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(texture_to_use.Width);

                // Only alpha changes. The byte cast stays in range because the scroll handlers
                // clamp mTransparency to 0 to 255.
                Color color = Color.White;
                
                // Update the alpha based on the current fade value.
                color.A = (byte)(mRollingItems[current_item].mTransparency);
                
                sprite_batch.Draw (
                                   texture_to_use,
                                   new Rectangle ((int) start_X_pos, (int) start_Y_pos, width, height),
                                   null,
                                   color
                                  );
                
                // The lock overlay uses the same position and color, so it fades together with the
                // item.
                DrawGameModeLocked(sprite_batch, current_item, start_X_pos, start_Y_pos, color);
              }
            
              /// <summary>
              /// Draws the item after the selection. Mid-scroll, this item moves toward the top
              /// slot on Down, or off the bottom of the screen on Up.
              /// </summary>
              public void DrawBottomTexture(SpriteBatch sprite_batch,
                                 int horiz_slide_to_target_position)
              {
                int current_item = GetNextScrollItem();

                Texture2D texture_to_use = mRollingItems[current_item].mItemTexture_Unselected;

                float start_X_pos = horiz_slide_to_target_position;
                float start_Y_pos = mRollingItems[current_item].mY_Position;
                
                int height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(texture_to_use.Height);
                int width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(texture_to_use.Width);

                Color color = Color.White;
                
                // Update the alpha based on the current fade value.
                color.A = (byte)(mRollingItems[current_item].mTransparency);
                
                sprite_batch.Draw (
                                   texture_to_use,
                                   new Rectangle ((int) start_X_pos, (int) start_Y_pos, width, height),
                                   null,
                                   color
                                  );
                
                  DrawGameModeLocked(sprite_batch, current_item, start_X_pos, start_Y_pos, color);
              }
              
              /// <summary>
              /// Draws the two-ahead item only while a scroll runs, so the parked item stays hidden
              /// at rest. With three items this index is also the one before the selection, so the
              /// entering item is drawn in either direction.
              /// </summary>
              public void DrawOffscreenTexture(SpriteBatch sprite_batch,
                                 int horiz_slide_to_target_position)
              {
                  if (mIsScrolling == false)
                      return;

                  int current_item = GetNextScrollItem_Offscreen();

                Texture2D texture_to_use = mRollingItems[current_item].mItemTexture_Unselected;

                float start_X_pos = horiz_slide_to_target_position;
                float start_Y_pos = mRollingItems[current_item].mY_Position;;
                
                int height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(texture_to_use.Height);
                int width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(texture_to_use.Width);

                Color color = Color.White;
                
                // Update the alpha based on the current fade value.
                color.A = (byte)(mRollingItems[current_item].mTransparency);
                
                sprite_batch.Draw (
                                    texture_to_use,
                                    new Rectangle ((int) start_X_pos, (int) start_Y_pos, width, height),
                                    null,
                                    color
                                  );

                  DrawGameModeLocked(sprite_batch, current_item, start_X_pos, start_Y_pos, color);
              }
            
              public void DrawGameModeLocked(SpriteBatch sprite_batch,
                                      int current_item,
                                      float start_X_pos,
                                      float start_Y_pos,
                                      Color color)
              {
                  // Trial mode shows the general lock overlay on any locked item. Outside trial
                  // mode, only survival can be locked, and it gets its own overlay; for example,
                  // in the full game with survival not yet unlocked, item 2 gets the extra-mode
                  // overlay.
                  if (mRollingItems[current_item].mModeIsLocked == true)
                  {
                      if (this.OrbitronGame.IsTrialMode() == true)
                        ShowLockedModeTexture(sprite_batch, start_X_pos, start_Y_pos, color);
                      else if (current_item == (int)eRollingItems.ITEM_3_SURVIAL)
                        ShowExtraModeLockedTexture(sprite_batch, start_X_pos, start_Y_pos, color);
                  }
              }

            /// <summary>
            /// Draws the trial lock overlay at the item's top-left corner, sized from the overlay
            /// texture and tinted with the item's fade color.
            /// </summary>
            public void ShowLockedModeTexture(SpriteBatch sprite_batch,
                                              float start_X_pos,
                                              float start_Y_pos,
                                              Color color)
              {
                int height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mSubMenu_GameModes_ModeLocked.Height);
                int width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mSubMenu_GameModes_ModeLocked.Width);
                
                sprite_batch.Draw (
                                   mSubMenu_GameModes_ModeLocked,
                                   new Rectangle ((int) start_X_pos, (int) start_Y_pos, width, height),
                                   null,
                                   color
                                  );
            }
            
            /// <summary>
            /// Same as ShowLockedModeTexture, but with the survival lock overlay.
            /// </summary>
            public void ShowExtraModeLockedTexture(SpriteBatch sprite_batch,
                                                   float start_X_pos,
                                                   float start_Y_pos,
                                                   Color color)
              {
                int height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mSubMenu_GameModes_ExtraModeLocked.Height);
                int width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mSubMenu_GameModes_ExtraModeLocked.Width);
                
                sprite_batch.Draw (
                                   mSubMenu_GameModes_ExtraModeLocked,
                                        new Rectangle ((int) start_X_pos, (int) start_Y_pos, width, height),
                                   null,
                                   color
                                  );
            }

            #endregion
            
        }
    #endregion

}
