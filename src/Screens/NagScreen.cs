/*
 * Puts up the trial's buy-the-game screen over the game and ends the game when the trial timer
 * runs out. Toggle flips whether the screen is open and records whether it was opened as the end
 * of the trial. IsEnabled also reports it open once the trial time left drops to the game's
 * warning threshold. Each Update blinks the prompt, exits once no time is left, and on a confirm
 * or back press either exits (at the end of the trial) or asks the game to close the screen.
 * DrawText reads the same trial timer, through GetTrialTimeLeft, to show the time left and to
 * choose between the continue and ending wording.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
    ///////////////////////////////////////////////////////////////////////////
    // NagScreen
    // - the trial's "buy the game" screen: shown in trial mode between games
    //   and closed by the player; it comes up by itself when the trial time
    //   is nearly over and ends the game when it runs out
    ///////////////////////////////////////////////////////////////////////////
    class NagScreen
    {
        ///////////////////////////////////////////////////////////////////////
        // constants
        private const float PROMPT_MIN_TRANSPARENCY   = 70.0f;
        /// <summary>
        /// The prompt's alpha bounces between 70 and 255, like the loading screen's blinking
        /// prompt.
        /// </summary>
        private const float PROMPT_MAX_TRANSPARENCY   = 255.0f;
        private const float PROMPT_TRANSPARENCY_SPEED = 8.0f;
        /// <summary>
        /// The alpha given to the background texture's tint, within the 0 to 255 range of a colour
        /// channel.
        /// </summary>
        private const int   BACKGROUND_TRANSPARENCY   = 200;

        private static readonly string[] BUY_THE_GAME_STRINGS =
        {
            "BUY THE FULL GAME TO PLAY WITHOUT A TIME LIMIT,",
            "UNLOCK THE COUNTDOWN AND EXTRA MODES AND THE BLUE SHIP,",
            "AND KEEP YOUR MILESTONES.",
        };

        ///////////////////////////////////////////////////////////////////////
        // member variables
        OrbitronGame orbitron_game;

        /// <summary>
        /// Only what Toggle sets; IsEnabled combines it with the trial timer.
        /// </summary>
        bool mIsEnabled;
        /// <summary>
        /// Set on every Toggle from its argument, so the last call decides whether the screen
        /// offers continue or exit.
        /// </summary>
        bool mIsEndOfTrialMode;

        float mPromptTransparency = PROMPT_MIN_TRANSPARENCY;
        float mPromptTransparencySpeed = PROMPT_TRANSPARENCY_SPEED;

        // textures
        Texture2D mBackground;

        SpriteFont mTitleFont;
        SpriteFont mTextFont;
        float mTextStartYPos;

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

            mIsEnabled = false;
            // The screen starts closed; before the warning threshold it opens only through Toggle.
            mIsEndOfTrialMode = false;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void LoadContent()
        {
            // Loaded through the game's content manager, so UnloadContent only lets go of it.
            mBackground = this.OrbitronGame.Content.Load<Texture2D>("Textures/FadeToBlack");

            SetVarsBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            // Only the fonts and the text's start position change with resolution; the background
            // is stretched to the screen size each time it is drawn.
            SetVarsBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void SetVarsBasedOnResolution()
        {
            // The smaller fonts are the default, and hi-def text moves both up one size: the title
            // from 24 to 32 and the body from 20 to 24.
            mTitleFont = this.OrbitronGame.mcFont_24;
            mTextFont = this.OrbitronGame.mcFont_20;
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                mTitleFont = this.OrbitronGame.mcFont_32;
                mTextFont = this.OrbitronGame.mcFont_24;
            }

            mTextStartYPos = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(200);
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the background is the fade system's texture, owned by the content
        //   manager: let go of, not disposed
        public void UnloadContent()
        {
            mBackground = null;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Toggle(bool is_end_of_trial_mode)
        {
            // Flips rather than sets, so two calls in a row bring the screen back to how it was.
            mIsEnabled = !mIsEnabled;
            mIsEndOfTrialMode = is_end_of_trial_mode;

            // Each opening or closing restarts the prompt's blink from its dimmest value.
            mPromptTransparency = PROMPT_MIN_TRANSPARENCY;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - also up, whatever the toggle, once the trial is nearly over
        public bool IsEnabled()
        {
            // Once the trial is nearly over, this stays true even after Toggle closes the screen,
            // so the game keeps showing it.
            return (mIsEnabled || IsTrialRunningOut());
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private TimeSpan GetTrialTimeLeft()
        {
            // The full trial length minus the timer's elapsed time; it turns negative once the
            // time is used up, so callers compare it against zero.
            return TimeSpan.FromMinutes(OrbitronGame.TRIAL_TIME_MINUTES) - this.OrbitronGame.mTrialModeTimer.Elapsed;
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private bool IsTrialRunningOut()
        {
            // Outside trial mode this is always false, whatever the timer reads.
            return (this.OrbitronGame.IsTrialMode() &&
                    GetTrialTimeLeft() <= TimeSpan.FromSeconds(OrbitronGame.NUM_SECONDS_BEFORE_TRIAL_ENDS_TO_BRING_UP_NAG_SCREEN));
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private bool IsEndOfTrial()
        {
            // Decides whether confirming exits the game and whether the text says the trial is
            // ending.
            return (mIsEndOfTrialMode || IsTrialRunningOut());
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Update(GameTime game_time)
        {
            UpdatePromptTransparency(game_time);

            // the trial time has run out: the game ends (EXIT_GAME's fade would
            // not run while the nag screen holds the game)
            if (this.OrbitronGame.IsTrialMode() && GetTrialTimeLeft() <= TimeSpan.Zero)
            {
                // Checked before input every frame, so the game closes on time even with the
                // screen open and no key pressed.
                this.OrbitronGame.Exit();
                // Skips the input check on the frame that asks the game to exit.
                return;
            }

            // Any of the five confirm or back keys and buttons closes the screen, not only the two
            // the prompt names.
            if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter)    ||
                this.OrbitronGame.KeyWasJustPressed(Keys.Escape)   ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.A)  ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.B)  ||
                this.OrbitronGame.ButtonWasJustPressed(Buttons.Start))
            {
                this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", this.OrbitronGame.GetAudioCameraObject());

                if (IsEndOfTrial())
                {
                    // At the end of the trial, closing the screen means leaving the game.
                    this.OrbitronGame.Exit();
                }
                else
                {
                    // Closing goes through the game's ToggleNagScreen rather than this class's
                    // Toggle.
                    this.OrbitronGame.ToggleNagScreen(false);
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void UpdatePromptTransparency(GameTime game_time)
        {
            // Same bounce as the loading screen: if a step adds 8 at 250, the value reaches 258,
            // is clamped to 255 and the speed turns to -8.
            mPromptTransparency += this.OrbitronGame.GetFrameBasedTimer(game_time, mPromptTransparencySpeed);
            if (mPromptTransparency > PROMPT_MAX_TRANSPARENCY)
            {
                mPromptTransparency = PROMPT_MAX_TRANSPARENCY;
                mPromptTransparencySpeed = -PROMPT_TRANSPARENCY_SPEED;
            }
            else if (mPromptTransparency < PROMPT_MIN_TRANSPARENCY)
            {
                mPromptTransparency = PROMPT_MIN_TRANSPARENCY;
                mPromptTransparencySpeed = PROMPT_TRANSPARENCY_SPEED;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // darken what is behind
            if (mBackground != null)
            {
                // The background is skipped before LoadContent and after UnloadContent, but the
                // text is still drawn.
                Color background_color = Color.White;
                background_color.A = (byte)BACKGROUND_TRANSPARENCY;
                // Stretched to the full screen size, so it covers the whole game view at any
                // resolution.
                sprite_batch.Draw(mBackground,
                                  new Rectangle(0, 0, this.OrbitronGame.gScreenSize_Width, this.OrbitronGame.gScreenSize_Height),
                                  null,
                                  background_color);
            }

            TimeSpan time_left = GetTrialTimeLeft();
            // Clamped so the countdown shows 0:00 instead of a negative time during the last frame
            // before exit.
            if (time_left < TimeSpan.Zero)
            {
                time_left = TimeSpan.Zero;
            }
            // Whole minutes, then seconds padded to two digits: 95 seconds reads "1:35" and 5
            // seconds reads "0:05".
            string time_left_string = (int)time_left.TotalMinutes + ":" + time_left.Seconds.ToString("00");

            string title = "THANK YOU FOR PLAYING THE ORBITRON: REVOLUTION TRIAL";
            string time_line = "TRIAL TIME LEFT: " + time_left_string;
            string prompt = "CONTINUE";
            // The end-of-trial wording replaces all three strings together, so the title, time
            // line and prompt always agree.
            if (IsEndOfTrial())
            {
                title = "THE ORBITRON: REVOLUTION TRIAL IS ENDING";
                time_line = "THE GAME ENDS IN " + time_left_string;
                prompt = "EXIT";
            }
            GamePadState gamepad_state = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());
            // The prompt names the A button only while the player's gamepad is connected; Enter is
            // always named.
            if (gamepad_state.IsConnected)
            {
                prompt = "PRESS A OR ENTER TO " + prompt;
            }
            else
            {
                prompt = "PRESS ENTER TO " + prompt;
            }

            float y_pos = mTextStartYPos;
            DrawCentredString(sprite_batch, mTitleFont, title, y_pos, Color.White);
            // Lays the text out downward from the start position. With title spacing 40, text
            // spacing 30 and a start of 200, the title sits at 200, the three lines at 280, 310
            // and 340, the time at 400 and the prompt at 490.
            y_pos += mTitleFont.LineSpacing * 2;

            for (int i = 0; i < BUY_THE_GAME_STRINGS.Length; i++)
            {
                DrawCentredString(sprite_batch, mTextFont, BUY_THE_GAME_STRINGS[i], y_pos, Color.LightGray);
                y_pos += mTextFont.LineSpacing;
            }
            y_pos += mTextFont.LineSpacing;

            DrawCentredString(sprite_batch, mTextFont, time_line, y_pos, Color.Yellow);
            y_pos += mTextFont.LineSpacing * 3;

            Color prompt_color = Color.White;
            prompt_color.A = (byte)mPromptTransparency;
            // The prompt uses the larger title font and the blinking alpha, which sets it apart
            // from the fixed-colour lines above.
            DrawCentredString(sprite_batch, mTitleFont, prompt, y_pos, prompt_color);
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void DrawCentredString(SpriteBatch sprite_batch, SpriteFont font, string text, float y_pos, Color color)
        {
            Vector2 text_size = font.MeasureString(text);
            // Centred on the screen's middle and truncated to whole pixels, like the loading
            // screen's text but without its shadow.
            Vector2 text_position = new Vector2((int)(this.OrbitronGame.SCREEN_WIDTH_CENTER - text_size.X / 2), (int)y_pos);

            sprite_batch.DrawString(font, text, text_position, color);
        }
    }
}
