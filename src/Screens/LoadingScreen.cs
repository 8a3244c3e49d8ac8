/*
 * Shows a loading tip, loads the in-game assets and then waits for the player to go on, stepping
 * through three states. DrawText sets mHasBeenDrawn, and the next Update sees it, calls
 * LoadInGameAssets once and moves to the press A state. ProcessInput then moves to the continue
 * state on Enter or A. Update waits there until the game's fade system stops, then Reset returns
 * to showing a tip. The fonts and y positions must be set by LoadContent or VideoResolutionChanged
 * before DrawText runs. Reset leaves the tip index alone, so only
 * IncrementCurrentLoadingScreenTipsToDisplay changes which tip shows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
    ///////////////////////////////////////////////////////////////////////////
    // LoadingScreen
    // - the main menu's screen after a game mode is chosen: loads the in-game
    //   assets while a tip is shown, then waits for A / Enter to go on to the
    //   ship select
    ///////////////////////////////////////////////////////////////////////////
    class LoadingScreen
    {
        ///////////////////////////////////////////////////////////////////////
        // enums
        public enum Actions
        {
            LOADING_SHOW_TIP,
            LOADING_PRESS_A_TO_CONTINUE,
            LOADING_CONTINUE,
            Count
        }

        ///////////////////////////////////////////////////////////////////////
        // constants
        private const float PRESS_A_MIN_TRANSPARENCY = 70.0f;
        /// <summary>
        /// The prompt's alpha bounces between 70 and 255, so it never fades out completely.
        /// </summary>
        private const float PRESS_A_MAX_TRANSPARENCY = 255.0f;
        private const float PRESS_A_TRANSPARENCY_SPEED = 8.0f;

        /// <summary>
        /// Indexed by mCurrentLoadingScreenTip, which wraps modulo this array's length, so tips can
        /// be added or removed without other changes.
        /// </summary>
        private static readonly string[] LOADING_SCREEN_TIPS =
        {
            "TIP: FLY THROUGH A BOOSTGATE TO WARP AROUND THE RING.",
            "TIP: HOLD SHIFT (RT ON THE GAMEPAD) FOR A TURBO BOOST.",
            "TIP: PICK UP POWER CELLS TO KEEP YOUR SHIP POWERED.",
            "TIP: KEEP KILLING ENEMIES TO KEEP YOUR MULTIPLIER UP.",
            "TIP: CARRIERS AND SCANNERS DROP MORE POWER CELLS.",
            "TIP: IN GUARDIAN MODE, STOP THE DRILLERS BEFORE THEY DESTROY A SECTOR.",
        };

        ///////////////////////////////////////////////////////////////////////
        // member variables
        OrbitronGame orbitron_game;

        /// <summary>
        /// Drives Update, ProcessInput and DrawText, which each act only on the states they handle.
        /// </summary>
        Actions mState;
        /// <summary>
        /// Set by DrawText and cleared by Reset; it holds the asset load back until a frame with
        /// the tip has been drawn.
        /// </summary>
        bool mHasBeenDrawn;
        int mCurrentLoadingScreenTip;

        float mPressATransparency = PRESS_A_MIN_TRANSPARENCY;
        /// <summary>
        /// Holds its sign between calls: positive while the prompt brightens, negative while it
        /// dims.
        /// </summary>
        float mPressATransparencySpeed = PRESS_A_TRANSPARENCY_SPEED;

        SpriteFont mTipFont;
        SpriteFont mPromptFont;
        /// <summary>
        /// Screen y positions, worked out once per resolution rather than every frame.
        /// </summary>
        float mTipYPos;
        float mPromptYPos;

        ///////////////////////////////////////////////////////////////////////
        // properties
        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;
            mCurrentLoadingScreenTip = 0;

            // Starts each run in the tip state with nothing drawn yet, so the first Update waits
            // for a draw before loading.
            Reset();
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void Reset()
        {
            mState = Actions.LOADING_SHOW_TIP;
            mHasBeenDrawn = false;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - nothing of its own to load: the text uses the game's fonts
        public void LoadContent()
        {
            SetVarsBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void VideoResolutionChanged()
        {
            SetVarsBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void SetVarsBasedOnResolution()
        {
            // The smaller fonts are the default, and hi-def text moves each font up one size: the
            // tip from 20 to 24 and the prompt from 24 to 32.
            mTipFont = this.OrbitronGame.mcFont_20;
            mPromptFont = this.OrbitronGame.mcFont_24;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                mTipFont = this.OrbitronGame.mcFont_24;
                mPromptFont = this.OrbitronGame.mcFont_32;
            }

            // 540 and 600 go through the game's resolution scaling, which keeps the prompt below
            // the tip at every resolution.
            mTipYPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(540);
            mPromptYPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(600);
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void UnloadContent()
        {
            // The fonts belong to the game, so they are only dropped here; DrawText must not run
            // again until SetVarsBasedOnResolution has set them.
            mTipFont = null;
            mPromptFont = null;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Update(GameTime game_time)
        {
            switch (mState)
            {
                case Actions.LOADING_SHOW_TIP:
                    // load once the tip is on screen: the screen stays as it
                    // is while the loading holds the game up
                    if (mHasBeenDrawn == true)
                    {
                        this.OrbitronGame.LoadInGameAssets(game_time);

                        // The state changes after the load has returned, so the load runs once per
                        // pass through this screen.
                        mState = Actions.LOADING_PRESS_A_TO_CONTINUE;
                        // Starts the blink from its dimmest value each time the prompt first
                        // appears.
                        mPressATransparency = PRESS_A_MIN_TRANSPARENCY;
                    }
                    break;

                case Actions.LOADING_PRESS_A_TO_CONTINUE:
                    UpdateTransparency(game_time);
                    break;

                case Actions.LOADING_CONTINUE:
                    // the fade to the ship select is over and the screen is
                    // shown again for a new game
                    if (this.OrbitronGame.IsFadeToBlackSystemActive() == false)
                    {
                        Reset();
                    }
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - false once, when the player goes on to the ship select; true
        //   again while the fade to it runs (asking again would restart it)
        public bool ProcessInput(GameTime game_time)
        {
            // Outside the press A state, keys do nothing and the caller is told to carry on as
            // usual.
            if (mState != Actions.LOADING_PRESS_A_TO_CONTINUE)
            {
                return true;
            }

            // Ignores presses while a fade runs or the debug free camera is active.
            if (this.OrbitronGame.IsFadeToBlackSystemActive() || this.OrbitronGame.IsDebugMenu_FreeCam())
            {
                return true;
            }

            if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter) || this.OrbitronGame.ButtonWasJustPressed(Buttons.A))
            {
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionSelection", this.OrbitronGame.GetAudioCameraObject());
                // Leaving the press A state here is what makes later calls return true, so the
                // caller sees false once per press.
                mState = Actions.LOADING_CONTINUE;
                return false;
            }

            return true;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - blinks the press A / Enter prompt (also used at the end of a game)
        public void UpdateTransparency(GameTime game_time)
        {
            // Adds a step taken from the game's frame-based timer for the current speed; if a step
            // adds 8 at 250, the value reaches 258, is clamped to 255 and the speed turns to -8.
            mPressATransparency += this.OrbitronGame.GetFrameBasedTimer(game_time, mPressATransparencySpeed);
            if (mPressATransparency > PRESS_A_MAX_TRANSPARENCY)
            {
                mPressATransparency = PRESS_A_MAX_TRANSPARENCY;
                mPressATransparencySpeed = -PRESS_A_TRANSPARENCY_SPEED;
            }
            else if (mPressATransparency < PRESS_A_MIN_TRANSPARENCY)
            {
                mPressATransparency = PRESS_A_MIN_TRANSPARENCY;
                mPressATransparencySpeed = PRESS_A_TRANSPARENCY_SPEED;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the next game's loading screen shows the next tip
        public void IncrementCurrentLoadingScreenTipsToDisplay()
        {
            // Wraps around: with six tips, index 5 becomes (5 + 1) % 6 = 0.
            mCurrentLoadingScreenTip = (mCurrentLoadingScreenTip + 1) % LOADING_SCREEN_TIPS.Length;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Marks the tip as on screen; Update uses this to start loading on the frame after the
            // first draw.
            mHasBeenDrawn = true;

            // The tip is drawn in every state, including the continue state while the fade runs.
            DrawCentredString(sprite_batch, mTipFont, LOADING_SCREEN_TIPS[mCurrentLoadingScreenTip], mTipYPos, Color.White);

            if (mState == Actions.LOADING_SHOW_TIP)
            {
                DrawCentredString(sprite_batch, mPromptFont, "LOADING...", mPromptYPos, Color.DarkGray);
            }
            else if (mState == Actions.LOADING_PRESS_A_TO_CONTINUE)
            {
                Show_PressAToContinueTexture(sprite_batch);
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the blinking prompt, naming Enter when the player uses the keyboard
        public void Show_PressAToContinueTexture(SpriteBatch sprite_batch)
        {
            string prompt = "PRESS A TO CONTINUE";
            if (this.OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                prompt = "PRESS ENTER TO CONTINUE";
            }

            Color prompt_color = Color.White;
            // The transparency stays between 70 and 255, so the cast to byte never overflows.
            prompt_color.A = (byte)mPressATransparency;

            DrawCentredString(sprite_batch, mPromptFont, prompt, mPromptYPos, prompt_color);
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void DrawCentredString(SpriteBatch sprite_batch, SpriteFont font, string text, float y_pos, Color color)
        {
            Vector2 text_size = font.MeasureString(text);
            // Centred on the screen's middle and truncated to whole pixels; with a centre of 640
            // and a width of 301, x is 640 - 150.5 = 489.5, which becomes 489.
            Vector2 text_position = new Vector2((int)(this.OrbitronGame.SCREEN_WIDTH_CENTER - text_size.X / 2), (int)y_pos);

            Color shadow_color = Color.Black;
            // The shadow takes the text's alpha, so it blinks along with the prompt.
            shadow_color.A = color.A;

            // The black copy is drawn first, one pixel right and down, so the text itself is drawn
            // over it.
            sprite_batch.DrawString(font, text, text_position + Vector2.One, shadow_color);
            sprite_batch.DrawString(font, text, text_position, color);
        }
    }
}
