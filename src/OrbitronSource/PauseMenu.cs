/*
 * Runs the pause screen and its yes/no confirmation box, which sits on top of the pause list and
 * takes priority over it. Enable picks the list text for the current mode. Toggle opens or closes
 * the pause list, pausing or resuming audio and stopwatches, and when opening it saves any pending
 * score. EnableDialogBox records which action a YES answer will perform. Update and DrawText route
 * to the dialog when it is open and to the pause list otherwise, and each draw recounts the
 * visible lines that input wrap-around relies on. Choosing RESTART or EXIT opens the dialog, whose
 * answer restarts the game, exits to the main menu, quits, or returns to the list.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;

namespace Orbitron
{
    /// <summary>
    /// The IAudioEmitter members are plain stored vectors; Velocity can only be set from within
    /// this class or a subclass.
    /// </summary>
    class PauseMenu:IAudioEmitter
    {
        // INTERFACE FOR IAUDIOEMITTER  ========================================================

        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }

        private OrbitronGame orbitron_game;

        private Vector3 position;
        private Vector3 forward;
        private Vector3 up;
        private Vector3 velocity; // Used to calculate doppler effect

        // END INTERFACE FOR IAUDIOEMITTER  ====================================================


        // CONSTANTS -----------------------------------------      
        private const int MAX_PAUSE_MENU_LINES = 3;
        private const int MAX_DIALOG_BOX_LINES = 2;

        /// <summary>
        /// Values for mDialogBoxOptionRequest, each selecting what a YES answer does in
        /// ProcessInput_DialogBox; NONE is the value before any dialog has been opened.
        /// </summary>
        private const int DIALOG_BOX_OPTION__NONE = 0;
        private const int DIALOG_BOX_OPTION__RESTART = 1;
        private const int DIALOG_BOX_OPTION__EXIT_TO_MAIN_MENU = 2;
        private const int DIALOG_BOX_OPTION__EXIT_GAME = 3;

        private const int SHIP_SELECT_LINE_TO_OMIT = 1;

        /// <summary>
        /// The two flags are independent: the dialog can be open with the pause list still enabled
        /// beneath it, and while that holds, input and drawing go only to the dialog.
        /// </summary>
        bool mPauseMenuEnabled;
        bool mDialogBoxEnabled;

        string[] mPauseMenuStrings;
        /// <summary>
        /// Selection indices are reset to 0 whenever a list is opened, so the pause list starts on
        /// RESUME and the dialog starts on NO.
        /// </summary>
        int mCurrentPauseMenuLineSelected;
        /// <summary>
        /// Line counts come from the latest draw and drive wrap-around in the input handlers; both
        /// are 0 before the first draw.
        /// </summary>
        int mTotalNumLinesForPauseMenu;

        string[] mDialogBoxStrings;
        int mCurrentDialogBoxLineSelected;
        int mTotalNumLinesForDialogBox;
        /// <summary>
        /// Records which confirmation the dialog is answering; the value is kept after the dialog
        /// closes until the next EnableDialogBox.
        /// </summary>
        int mDialogBoxOptionRequest;

        Texture2D mPauseMenuBackground;
        Texture2D mDialogBoxBackground;

        /// <summary>
        /// Fills both string arrays with empty strings. An empty string ends the draw loop, so
        /// nothing is listed until Enable or EnableDialogBox sets real text.
        /// </summary>
        public void Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;
            mPauseMenuEnabled = false;

            mCurrentPauseMenuLineSelected = 0;
            mTotalNumLinesForPauseMenu = 0;
            mPauseMenuStrings = new string[MAX_PAUSE_MENU_LINES];
            for (int i = 0; i < MAX_PAUSE_MENU_LINES; i++)
            {
                mPauseMenuStrings[i] = "";
            }

            mDialogBoxEnabled = false;

            mCurrentDialogBoxLineSelected = 0;
            mTotalNumLinesForDialogBox = 0;
            mDialogBoxOptionRequest = DIALOG_BOX_OPTION__NONE;
            mDialogBoxStrings = new string[MAX_DIALOG_BOX_LINES];
            for (int i = 0; i < MAX_DIALOG_BOX_LINES; i++)
            {
                mDialogBoxStrings[i] = "";
            }
        }

        public void LoadContent()
        {
            LoadTexturesBasedOnResolution();
        }

        /// <summary>
        /// Loads both background textures through the game's loader; this also runs again whenever
        /// the resolution changes.
        /// </summary>
        public void LoadTexturesBasedOnResolution()
        {
            OrbitronGame.JustLoadObjectProperly(ref mPauseMenuBackground, "Textures/PauseHUD");
            OrbitronGame.JustLoadObjectProperly(ref mDialogBoxBackground, "Textures/DialogBoxHUD");
        }

        /// <summary>
        /// The argument is not consulted; both textures are simply reloaded.
        /// </summary>
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            LoadTexturesBasedOnResolution();
        }

        /// <summary>
        /// Each texture is disposed and then set to null, so a second call skips whatever has
        /// already been released.
        /// </summary>
        public void UnloadContent()
        {
            if (mPauseMenuBackground != null)
            {
                mPauseMenuBackground.Dispose();
                mPauseMenuBackground = null;
            }
            if (mDialogBoxBackground != null)
            {
                mDialogBoxBackground.Dispose();
                mDialogBoxBackground = null;
            }
        }

        /// <summary>
        /// The dialog is checked first, so while it is open the pause list ignores input even
        /// though it is still enabled.
        /// </summary>
        public void Update(GameTime game_time)
        {
            if (mDialogBoxEnabled)
            {
                UpdateDialogBox(game_time);
            }
            else if (mPauseMenuEnabled)
            {
                UpdatePauseMenu(game_time);
            }
        }

        public void GameStart(GameTime game_time)
        {
        }

        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        public void GameEnd()
        {
        }

        private void UpdatePauseMenu(GameTime game_time)
        {
            if (mPauseMenuEnabled)
            {
                ProcessInput_PauseMenu(game_time);
            }
        }

        private void UpdateDialogBox(GameTime game_time)
        {
            if (mDialogBoxEnabled)
            {
                ProcessInput_DialogBox(game_time);
            }
        }

        /// <summary>
        /// Only sets the list up; unlike Toggle, it does not pause audio or stopwatches. In ship
        /// select or credits the list is RESUME and EXIT, and the empty third slot stops drawing
        /// there, giving two lines. In other modes the list is RESUME, RESTART and EXIT.
        /// </summary>
        public void Enable()
        {
            mPauseMenuEnabled = true;
            mCurrentPauseMenuLineSelected = 0;

            if (OrbitronGame.IsShipSelectMode() || OrbitronGame.IsCreditsMode())
            {
                mPauseMenuStrings[0] = "RESUME";
                mPauseMenuStrings[1] = "EXIT";
                mPauseMenuStrings[2] = "";
            }
            else
            {
                mPauseMenuStrings[0] = "RESUME";
                mPauseMenuStrings[1] = "RESTART";
                mPauseMenuStrings[2] = "EXIT";
            }
        }

        /// <summary>
        /// Always offers NO at index 0 and YES at index 1, with NO preselected; the pause list
        /// stays enabled underneath.
        /// </summary>
        public void EnableDialogBox(int request_type)
        {
            mDialogBoxOptionRequest = request_type;

            mDialogBoxEnabled = true;
            mCurrentDialogBoxLineSelected = 0;

            mDialogBoxStrings[0] = "NO";
            mDialogBoxStrings[1] = "YES";
        }

        public void Disable()
        {
            mPauseMenuEnabled = false;
        }

        public void DisableDialogBox()
        {
            mDialogBoxEnabled = false;
        }

        /// <summary>
        /// Opens the pause list through Enable rather than Toggle when needed, so audio and
        /// stopwatches are not paused on this path, then asks the player to confirm exiting the
        /// game. Answering NO then calls Toggle, which closes the pause list again.
        /// </summary>
        public void AskIfUserWantsToQuit()
        {
            if (false == mPauseMenuEnabled)
                Enable();
            EnableDialogBox(DIALOG_BOX_OPTION__EXIT_GAME);
        }

        /// <summary>
        /// Closing plays the back cue before disabling. Opening goes through Enable so the list
        /// text matches the current mode.
        /// </summary>
        public void Toggle()
        {
            if (false == mPauseMenuEnabled)
            {
                Enable();
            }
            else
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", OrbitronGame.GetAudioCameraObject());
                Disable();
            }
            // On opening, audio and both stopwatches are paused before the pause cue plays, and
            // the selection returns to RESUME.
            if (mPauseMenuEnabled) // just toggled on...
            {
                OrbitronGame.mcAudioManager.StopAllNonAmbientAudio();
                OrbitronGame.mcAudioManager.PauseAllAudio();

                OrbitronGame.mGameModeManager.StopWatch_Pause();
                OrbitronGame.MultiplierStopWatch_Pause();

                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_Pause", OrbitronGame.GetAudioCameraObject());

                mCurrentPauseMenuLineSelected = 0;

                // saving at this point now to prevent people weaseling their way out of top 10 by 
                // not finishing a game properly. Only save scores if we're in an actual game
                if (OrbitronGame.IsGameOver() &&
                    (OrbitronGame.DoesGameNeedToSaveScores() 
                        || OrbitronGame.mSaveLoadManager.mSaveScoresDuringFadeToBlack))
                {
                    // Both markers that triggered this save are cleared afterwards, so reopening
                    // the menu does not save the same score again.
                    bool is_auto_save = false;
                    OrbitronGame.SaveScore(is_auto_save);// saving scores here
                    OrbitronGame.SetGameNeedsToSaveScores(false);
                    OrbitronGame.mSaveLoadManager.mSaveScoresDuringFadeToBlack = false;
                }
   
            } // END if (mPauseMenuEnabled) // just toggled on...
            else // just toggled back off
            {
                // Audio resumes in every case except a countdown-mode replay that is active, not
                // recording and paused. For example, an active, paused, non-recording replay in a
                // non-countdown mode still resumes audio.
                if (!OrbitronGame.IsCountdownGameMode() || 
                    !OrbitronGame.mReplaySystem.IsActive() || 
                    OrbitronGame.IsReplaySystemRecording() || 
                    !OrbitronGame.IsReplaySystemPaused())
                {
                    OrbitronGame.mcAudioManager.ResumeAllAudio();
                }
                // Stopwatches stay paused once the game is over.
                if (!OrbitronGame.IsGameOver())
                {
                    OrbitronGame.mGameModeManager.StopWatch_Resume();
                    OrbitronGame.MultiplierStopWatch_Resume();
                }
            }
        }

        public bool IsEnabled()
        {
            return mPauseMenuEnabled;
        }

        /// <summary>
        /// Uses the same priority as Update: each call draws only one of the two panels, the dialog
        /// when it is open.
        /// </summary>
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            if (mDialogBoxEnabled)
            {
                DrawDialogBoxInfo(graphics, sprite_batch);
            }
            else if (mPauseMenuEnabled)
            {
                DrawPauseMenuInfo(graphics, sprite_batch);
            }
        }

        public void DrawPauseMenuInfo(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // trying to draw the texture at full ALPHA seems to throw
            // errors in Windows; seems to be a bug with the XNA (that
            // will not be fixed due to Microsoft discontinuing support 
            // for the Windows platform); full alpha this is an easy fix
            // (just use 255 for that value instead and the issue goes 
            // away), HOWEVER, sprite_batch needs
            // SpriteSortMode.Deferred as the value, but we need
            // SpriteSortMode.BackToFront for 3D drawing - so we need
            // to draw this after 3D drawing but use another
            // call to sprite_batch.Begin()/End() to properly draw 
            // this over the 3D
            float alpha = 255.0f;
            Color colorRect = new Color((int)255, (int)255, (int)255, (int)(byte)alpha);

            // draw background black rectangle, centered horizontally, 
            int maxWidth = mPauseMenuBackground.Width;

            // Centres using the texture's unscaled width, while the drawn rectangle uses the
            // resolution-scaled width and height.
            float horizOffset = OrbitronGame.SCREEN_WIDTH_CENTER - maxWidth / 2;

            float top_y = 282f;
            // The top position of 282 is scaled for the current resolution; the dialog uses the
            // same top.
            float yOffset = OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(top_y);

            int height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mPauseMenuBackground.Height);
            int scaled_width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mPauseMenuBackground.Width);

            sprite_batch.Draw(mPauseMenuBackground, new Rectangle((int)horizOffset, (int)yOffset, scaled_width, height), null, colorRect);




            Color baseColor = Color.Gray;
            Color focusColor = Color.White;
            int gap = 42;

            // Text starts 13 pixels in from the panel's left edge and a quarter of the scaled
            // panel height down, with 42 pixels between lines.
            horizOffset += 13;
            yOffset += height * 0.25f;

            // Recounted on every draw so ProcessInput_PauseMenu wraps over the lines actually
            // shown: 2 in ship select or credits, 3 otherwise.
            mTotalNumLinesForPauseMenu = 0;

            // mcFont_24 replaces mcFont_20 when the game reports that hi-def text assets should be
            // used.
            SpriteFont fontToUse = OrbitronGame.mcFont_20;
            if (OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                fontToUse = OrbitronGame.mcFont_24;
            }

            for (int i = 0; i < MAX_PAUSE_MENU_LINES; i++)
            {
                if (mPauseMenuStrings[i] != null)
                {
                    // An empty string marks the end of the list, so later slots are neither drawn
                    // nor counted.
                    if (mPauseMenuStrings[i] == "")
                        break;

                    // Unselected lines are gray at half alpha (128); the selected line is drawn in
                    // opaque white.
                    Color colorToUse = baseColor;
                    colorToUse.A = 128;
                    if (mCurrentPauseMenuLineSelected == i)
                    {
                        colorToUse.A = 255;
                        colorToUse = focusColor;
                    }
                    // While the dialog is open, these lines are forced to the opaque alpha value
                    // of 255.
                    if (mDialogBoxEnabled)
                    {
                        colorToUse.A = (byte)alpha;
                    }

                    // A black copy offset by one pixel gives a drop shadow beneath the text.
                    sprite_batch.DrawString(fontToUse, mPauseMenuStrings[i], new Vector2(horizOffset + 1, yOffset + 1), Color.Black);
                    sprite_batch.DrawString(fontToUse, mPauseMenuStrings[i], new Vector2(horizOffset, yOffset), colorToUse);

                    mTotalNumLinesForPauseMenu++;
                    yOffset += gap;
                }
            } // END for (int i = 0; i < MAX_PAUSE_MENU_LINES; i++)

        }

        public void DrawDialogBoxInfo(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            Color colorRect = new Color((int)255, (int)255, (int)255, (int)(byte)255);

            // draw background black rectangle, centered horizontally, 
            int maxWidth = mPauseMenuBackground.Width;

            // Uses the pause background's width, so the dialog's left edge lines up with where the
            // pause panel is drawn.
            float horizOffset = OrbitronGame.SCREEN_WIDTH_CENTER - maxWidth / 2;

            float top_y = 282f;
            float yOffset = OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(top_y);

            int height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mDialogBoxBackground.Height);
            int scaled_width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mDialogBoxBackground.Width);

            sprite_batch.Draw(mDialogBoxBackground, new Rectangle((int)horizOffset, (int)yOffset, scaled_width, height), null, colorRect);



            Color baseColor = Color.Gray;
            Color focusColor = Color.White;
            int gap = 42;

            horizOffset += 13;
            // Text starts 35% of the scaled panel height down, lower than the pause list's 25%.
            yOffset += height * 0.35f;

            mTotalNumLinesForDialogBox = 0;

            SpriteFont fontToUse = OrbitronGame.mcFont_20;
            if (OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                fontToUse = OrbitronGame.mcFont_24;
            }

            for (int i = 0; i < MAX_DIALOG_BOX_LINES; i++)
            {
                if (mDialogBoxStrings[i] != null)
                {
                    if (mDialogBoxStrings[i] == "")
                        break;

                    // Same scheme as the pause list: gray at half alpha, with the selected line in
                    // white.
                    Color colorToUse = baseColor;
                    colorToUse.A = 128;
                    if (mCurrentDialogBoxLineSelected == i)
                    {
                        colorToUse.A = 255;
                        colorToUse = focusColor;
                    }

                    sprite_batch.DrawString(fontToUse, mDialogBoxStrings[i], new Vector2(horizOffset + 1, yOffset + 1), Color.Black);
                    sprite_batch.DrawString(fontToUse, mDialogBoxStrings[i], new Vector2(horizOffset, yOffset), colorToUse);

                    // With NO and YES set, this count becomes 2.
                    mTotalNumLinesForDialogBox++;
                    yOffset += gap;
                }
            } // END for (int i = 0; i < MAX_DIALOG_BOX_LINES; i++)


        }

        /// <summary>
        /// Input is ignored during a fade to black. Up and down also wait until the game clears
        /// mcWaitForLeftStickDeadZone, but confirm is not gated by it.
        /// </summary>
        private void ProcessInput_PauseMenu(GameTime game_time)
        {
            if (OrbitronGame.IsFadingToBlack())
                return;

            GamePadState padstate = GamePad.GetState(OrbitronGame.GetPlayerIndex());


            if (
                false == OrbitronGame.mcWaitForLeftStickDeadZone &&
                 (OrbitronGame.KeyWasJustPressed(Keys.Down)
                 || OrbitronGame.KeyWasJustPressed(Keys.S)
                 || OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown)
                 || OrbitronGame.LeftStickWasJustPushedDown(padstate)))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());

                // Wraps around: with 3 lines, moving down from EXIT (2) goes back to RESUME (0).
                if (mCurrentPauseMenuLineSelected < mTotalNumLinesForPauseMenu - 1)
                {
                    mCurrentPauseMenuLineSelected++;
                }
                else
                {
                    mCurrentPauseMenuLineSelected = 0;
                }
            } // END if (
            else if (
                false == OrbitronGame.mcWaitForLeftStickDeadZone &&
                 (OrbitronGame.KeyWasJustPressed(Keys.Up)
                 || OrbitronGame.KeyWasJustPressed(Keys.W)
                 || OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp)
                 || OrbitronGame.LeftStickWasJustPushedUp(padstate)))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());

                if (mCurrentPauseMenuLineSelected > 0)
                {
                    mCurrentPauseMenuLineSelected--;
                }
                else
                {
                    // Up from RESUME wraps to the last line: index 2 with three lines, or 1 in
                    // ship select or credits.
                    mCurrentPauseMenuLineSelected = mTotalNumLinesForPauseMenu - 1;
                }

            } // END else if (
            else if (
                OrbitronGame.KeyWasJustPressed(Keys.Enter)
                || OrbitronGame.ButtonWasJustPressed(Buttons.A))
            {
                // Input is flushed before the choice is acted on.
                OrbitronGame.FlushKeyboardAndController();

                // What index 1 means depends on the mode and matches the text set by Enable: EXIT
                // here, RESTART in other modes.
                if (OrbitronGame.IsShipSelectMode() || OrbitronGame.IsCreditsMode())
                {
                    if (0 == mCurrentPauseMenuLineSelected)
                    {
                        Toggle();
                    }
                    else if (1 == mCurrentPauseMenuLineSelected)
                    {
                        // This case is when the user is at the ship select menu, but decides to
                        // quit, which means exit back to main menu.

                        OrbitronGame.mcAudioManager.StopAllAudio();

                        // Leaves ship select for the main menu, then Toggle closes the list.
                        OrbitronGame.TransitionFromShipSelectToMainMenu();
                        Toggle();
                    }

                } // END if (OrbitronGame.IsShipSelectMode() || OrbitronGame.IsCreditsMode())
                else
                {
                    if (0 == mCurrentPauseMenuLineSelected)
                    {
                        Toggle();
                    }
                    else if (1 == mCurrentPauseMenuLineSelected)
                    {
                        OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", OrbitronGame.GetAudioCameraObject());
                        // RESTART and EXIT take no action yet; they open the dialog and wait for a
                        // YES.
                        EnableDialogBox(DIALOG_BOX_OPTION__RESTART);
                    }
                    else if (2 == mCurrentPauseMenuLineSelected)
                    {
                        OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", OrbitronGame.GetAudioCameraObject());
                        EnableDialogBox(DIALOG_BOX_OPTION__EXIT_TO_MAIN_MENU);
                    }

                }// END else from if (OrbitronGame.IsShipSelectMode() || OrbitronGame.IsCreditsMode())
            } // END else if (
        }

        /// <summary>
        /// Applies the same navigation rules as the pause list to the dialog's two lines.
        /// </summary>
        private void ProcessInput_DialogBox(GameTime game_time)
        {
            if (OrbitronGame.IsFadingToBlack())
                return;

            GamePadState padstate = GamePad.GetState(OrbitronGame.GetPlayerIndex());

            if (
                false == OrbitronGame.mcWaitForLeftStickDeadZone &&
                 (OrbitronGame.KeyWasJustPressed(Keys.Down)
                 || OrbitronGame.KeyWasJustPressed(Keys.S)
                 || OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown)
                 || OrbitronGame.LeftStickWasJustPushedDown(padstate)))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());

                if (mCurrentDialogBoxLineSelected < mTotalNumLinesForDialogBox - 1)
                {
                    mCurrentDialogBoxLineSelected++;
                }
                else
                {
                    mCurrentDialogBoxLineSelected = 0;
                }
            }
            else if (
                false == OrbitronGame.mcWaitForLeftStickDeadZone &&
                 (OrbitronGame.KeyWasJustPressed(Keys.Up)
                 || OrbitronGame.KeyWasJustPressed(Keys.W)
                 || OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp)
                 || OrbitronGame.LeftStickWasJustPushedUp(padstate)))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());

                if (mCurrentDialogBoxLineSelected > 0)
                {
                    mCurrentDialogBoxLineSelected--;
                }
                else
                {
                    mCurrentDialogBoxLineSelected = mTotalNumLinesForDialogBox - 1;
                }
            }
            else if (
                OrbitronGame.KeyWasJustPressed(Keys.Enter)
                || OrbitronGame.ButtonWasJustPressed(Buttons.A))
            {
                // The dialog closes on any confirm before the answer is handled. After NO to
                // RESTART or to exiting to the main menu, the pause list therefore takes input
                // again on the next Update.
                mDialogBoxEnabled = false;

                OrbitronGame.FlushKeyboardAndController();

                if (0 == mCurrentDialogBoxLineSelected)
                {
                    // "NO" selection
                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection", OrbitronGame.GetAudioCameraObject());
                    if (DIALOG_BOX_OPTION__EXIT_GAME == mDialogBoxOptionRequest)
                    {
                        // hitting "No" got them out of the pause dialog box, so toggle the
                        // pause menu as well to return them back to normal pausing
                        Toggle();
                    }

                }
                else if (1 == mCurrentDialogBoxLineSelected)
                {
                    // "YES" selection

                    if (DIALOG_BOX_OPTION__RESTART == mDialogBoxOptionRequest)
                    {
                        // causes an instant hard-reset right now
                        OrbitronGame.RestartGame_FromPauseMenu(game_time);

                        // Toggle then closes the pause list, resuming audio and timers under its
                        // rules.
                        Toggle();  // Disable pause menu
                    }
                    else if (DIALOG_BOX_OPTION__EXIT_TO_MAIN_MENU == mDialogBoxOptionRequest)
                    {
                        OrbitronGame.mcAudioManager.StopAllAudio();

                        // Sets the game's exit-to-main-menu flag rather than switching screens
                        // here; achievements marked as pending are saved first.
                        OrbitronGame.mbIsExitingToMainMenu = true;

                        if (OrbitronGame.mAchievementsNeedToBeSaved)
                        {
                            OrbitronGame.SaveAchievements();
                            OrbitronGame.mAchievementsNeedToBeSaved = false;
                        }

                        Toggle();  // Disable pause menu

                    } // END else if (DIALOG_BOX_OPTION__EXIT_TO_MAIN_MENU == mDialogBoxOptionRequest)
                    else if (DIALOG_BOX_OPTION__EXIT_GAME == mDialogBoxOptionRequest)
                    {
                        // saving here for game exit from pause menu
                        bool is_auto_save = false;
                        // The score is saved and the pending flag cleared before exiting; Toggle
                        // then closes the menu, and EXIT_GAME is called last.
                        OrbitronGame.SaveScore(is_auto_save);
                        OrbitronGame.SetGameNeedsToSaveScores(false);

                        Toggle();  // Disable pause menu
                        OrbitronGame.EXIT_GAME();
                    }

                }
            }
        }
    }
}
