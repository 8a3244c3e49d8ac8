/*
 * Provides an in-game list of cheat and diagnostic actions that is opened and closed with Toggle
 * and driven by keyboard or gamepad. Initialize fills in the entry text and the default option
 * flags. Each frame, Update reads input only while the menu is enabled. DrawText draws the entries
 * and recounts them, so the wrap-around in ProcessInput uses the count from the latest draw.
 * Choosing an entry either flips one of the public option flags or calls into the game object,
 * then calls Toggle to close the menu, which during gameplay also pauses or resumes audio and the
 * game's stopwatches.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;

namespace Orbitron
{
    class DebugMenu
    {
        private OrbitronGame orbitron_game;

        /// <summary>
        /// True while the menu is open; Update, DrawText and input handling all return immediately
        /// when it is false.
        /// </summary>
        bool mEnabled;

        /// <summary>
        /// Option flags flipped by entries 0 to 4 and 13; the menu only writes them, and Initialize
        /// sets them so the in-game HUD is shown and every other option is off.
        /// </summary>
        public bool mDebugOption_ShowDebugInfo;
        public bool mDebugOption_ShowSunburnStats;
        public bool mDebugOption_ShowInGameHUD;
        public bool mDebugOption_FreeCam;
        public bool mDebugOption_ShipInvinciblity;
        public bool mDebugOption_SetupForVideoCapture;

        /// <summary>
        /// Capacity of mDebugStrings; only indices 0 to 15 are filled, and the remaining slots stay
        /// null so DrawText skips them.
        /// </summary>
        private const int MAX_DEBUG_LINES = 20;

        string[] mDebugStrings;
        /// <summary>
        /// Index of the highlighted entry, matched against the if chain in ProcessInput, so
        /// reordering the strings in Initialize means reordering those branches too.
        /// </summary>
        int mCurrentLineSelected;
        /// <summary>
        /// Number of entries counted during the last DrawText call; it stays 0 until the menu has
        /// been drawn once.
        /// </summary>
        int mTotalNumLines;

        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        /// <summary>
        /// Must run before any other member, since Toggle and ProcessInput use the game object and
        /// DrawText reads mDebugStrings.
        /// </summary>
        public void Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;
            mEnabled = false;

            mCurrentLineSelected = 0;
            mTotalNumLines = 0;

            mDebugStrings = new string[MAX_DEBUG_LINES];

            mDebugStrings[0] = "Toggle Debug Text";

            mDebugStrings[1] = "Toggle Sunburn Stats";

            mDebugStrings[2] = "Toggle In Game HUD";

            mDebugStrings[3] = "Toggle Free Cam";

            mDebugStrings[4] = "Toggle Ship Invincibility";

            mDebugStrings[5] = "Toggle Locked Frame Rate";

            mDebugStrings[6] = "Toggle Replay (can't while in Guardian Mode)";

            mDebugStrings[7] = "Restart Recording (can't while in replay)";

            mDebugStrings[8] = "Enable a PowerShot";

            mDebugStrings[9] = "Scoreboards: Delete Score File";

            mDebugStrings[10] = "Scoreboards: Populate Random Score Entries";

            mDebugStrings[11] = "Force Game Over";

            mDebugStrings[12] = "End Current Wave";

            mDebugStrings[13] = "Setup for Video Capture";

            mDebugStrings[14] = "Unlock Survival Mode";

            mDebugStrings[15] = "Reset All Achievements";

            mDebugOption_ShowDebugInfo = false;
            mDebugOption_ShowSunburnStats = false;
            mDebugOption_ShowInGameHUD = true;
            mDebugOption_FreeCam = false;
            mDebugOption_ShipInvinciblity = false;
            mDebugOption_SetupForVideoCapture = false;
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }

        public void Update(GameTime game_time)
        {
            if (false == mEnabled)
                return;

            UpdateDebugMenu(game_time);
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

        private void UpdateDebugMenu(GameTime game_time)
        {
            if (false == mEnabled)
                return;

            ProcessInput(game_time);
        }

        public void Enable()
        {
            mEnabled = true;
        }

        public void Disable()
        {
            mEnabled = false;
        }

        /// <summary>
        /// The enabled flag flips in every game state, but audio and stopwatches are only touched
        /// while the game state is GAMESTATE_GAME; outside gameplay, Toggle just shows or hides the
        /// list.
        /// </summary>
        public void Toggle()
        {
            mEnabled = !mEnabled;

            if (OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
                return;

            if (mEnabled) // just toggled on...
            {
                // Non-ambient audio is stopped before the remaining audio is paused, and both the
                // game-mode and multiplier stopwatches are paused so their time does not advance
                // while the menu is open.
                OrbitronGame.mcAudioManager.StopAllNonAmbientAudio();
                OrbitronGame.mcAudioManager.PauseAllAudio();

                OrbitronGame.mGameModeManager.StopWatch_Pause();
                OrbitronGame.MultiplierStopWatch_Pause();

            }
            else // just toggled off
            {
                // Resumes unless a paused replay is running in a mode other than Guardian or
                // Survival. For example, with a paused replay in Guardian mode the second test
                // passes and everything resumes, while a paused replay in another mode leaves
                // audio and timers paused.
                if (false == OrbitronGame.IsReplaySystemPaused()
                    || OrbitronGame.IsGuardianMode()
                    || OrbitronGame.IsSurvivalMode())
                {
                    OrbitronGame.mcAudioManager.ResumeAllAudio();

                    OrbitronGame.mGameModeManager.StopWatch_Resume();
                    OrbitronGame.MultiplierStopWatch_Resume();
                }
            }

        }

        public bool IsEnabled()
        {
            return mEnabled;
        }

        /// <summary>
        /// Draws each non-null entry 25 pixels below the last, starting at y 175 and at an x scaled
        /// from 500 for the current resolution, with the selected entry yellow and the others
        /// white.
        /// </summary>
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            if (false == mEnabled)
                return;

            Color baseColor = Color.White;
            Color focusColor = Color.Yellow;
            int gap = 25;

            float horizOffset = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(500f);
            float yOffset = 175;

            // Recounted on every draw so ProcessInput's wrap-around matches the entries actually
            // shown; with the 16 filled slots the count ends at 16.
            mTotalNumLines = 0;

            for (int i = 0; i < MAX_DEBUG_LINES; i++)
            {

                if (mDebugStrings[i] != null)
                {
                    Color colorToUse = baseColor;
                    if (mCurrentLineSelected == i)
                    {
                        colorToUse = focusColor;
                    }

                    // A black copy one pixel down and to the right acts as a drop shadow under the
                    // coloured text; the offsets are truncated to whole pixels first.
                    sprite_batch.DrawString(font, mDebugStrings[i], new Vector2((float)((int)horizOffset + 1), (float)((int)yOffset + 1)), Color.Black);
                    sprite_batch.DrawString(font, mDebugStrings[i], new Vector2((float)((int)horizOffset), (float)((int)yOffset)), colorToUse);

                    mTotalNumLines++;
                    yOffset += gap;
                }
            }
        }

        /// <summary>
        /// Only one input is handled per frame, checked in this order: close, down, up, then
        /// confirm.
        /// </summary>
        private void ProcessInput(GameTime game_time)
        {
            // Pad state for the game's current player, passed to the left-stick helpers.
            GamePadState padstate = GamePad.GetState(OrbitronGame.GetPlayerIndex());

            if (OrbitronGame.KeyWasJustPressed(Keys.Escape)
                || OrbitronGame.ButtonWasJustPressed(Buttons.RightStick))
            {
                Toggle();
            }
            else if (
                OrbitronGame.KeyWasJustPressed(Keys.Down)
                || OrbitronGame.KeyWasJustPressed(Keys.S)
                 || OrbitronGame.ButtonWasJustPressed(Buttons.DPadDown)
                 || OrbitronGame.LeftStickWasJustPushedDown(padstate))
            {
                // Down wraps at the end: with 16 lines, moving down from 15 goes back to 0.
                if (mCurrentLineSelected < mTotalNumLines - 1)
                {
                    mCurrentLineSelected++;
                }
                else
                {
                    mCurrentLineSelected = 0;
                }

            }
            else if (
                OrbitronGame.KeyWasJustPressed(Keys.Up)
                || OrbitronGame.KeyWasJustPressed(Keys.W)
                || OrbitronGame.ButtonWasJustPressed(Buttons.DPadUp)
                || OrbitronGame.LeftStickWasJustPushedUp(padstate))
            {
                // Up wraps at the top: from 0 it jumps to mTotalNumLines - 1, which is 15 with 16
                // lines.
                if (mCurrentLineSelected > 0)
                {
                    mCurrentLineSelected--;
                }
                else
                {
                    mCurrentLineSelected = mTotalNumLines - 1;
                }
            }
            else if (
                OrbitronGame.KeyWasJustPressed(Keys.Enter)
                || OrbitronGame.ButtonWasJustPressed(Buttons.A))
            {
                // Every branch ends with Toggle. Input is only read while the menu is enabled, so
                // that call closes the menu right after the chosen action and resumes audio and
                // timers under Toggle's rules.
                if (0 == mCurrentLineSelected)
                {
                    // Toggle Debug Info
                    mDebugOption_ShowDebugInfo = !mDebugOption_ShowDebugInfo;

                    Toggle();
                }
                else if (1 == mCurrentLineSelected)
                {
                    // toggle Sunburn Stats
                    mDebugOption_ShowSunburnStats = !mDebugOption_ShowSunburnStats;

                    Toggle();
                }
                else if (2 == mCurrentLineSelected)
                {
                    // toggle In Game HUD
                    mDebugOption_ShowInGameHUD = !mDebugOption_ShowInGameHUD;

                    Toggle();
                }
                else if (3 == mCurrentLineSelected)
                {
                    // toggle Free Cam
                    mDebugOption_FreeCam = !mDebugOption_FreeCam;

                    Toggle();
                }
                else if (4 == mCurrentLineSelected)
                {
                    // toggle Ship Invinciblity
                    mDebugOption_ShipInvinciblity = !mDebugOption_ShipInvinciblity;

                    Toggle();
                }
                else if (5 == mCurrentLineSelected)
                {
                    // toggle locked frame rate
                    if (OrbitronGame.IsFixedTimeStep)
                    {
                        // Flips the game's fixed-time-step state: it unlocks when fixed stepping
                        // is on and locks when it is off.
                        OrbitronGame.UnlockFrameRate();
                    }
                    else
                    {
                        OrbitronGame.LockFrameRate();
                    }

                    Toggle();
                }
                else if (6 == mCurrentLineSelected)
                {
                    // replay
                    OrbitronGame.ToggleReplay();
                    Toggle();
                }
                else if (7 == mCurrentLineSelected)
                {
                    // restart recording
                    OrbitronGame.RestartRecording();
                    Toggle();
                }
                else if (8 == mCurrentLineSelected)
                {
                    // trigger Power Shot
                    OrbitronGame.DEBUG_MaxOutPowerShot();
                    Toggle();
                }
                else if (9 == mCurrentLineSelected)
                {
                    OrbitronGame.DEBUG_DeleteScoreFile();
                    Toggle();
                }
                else if (10 == mCurrentLineSelected)
                {
                    OrbitronGame.DEBUG_PopulateRandomScoreEntries();
                    Toggle();
                }
                else if (11 == mCurrentLineSelected)
                {
                    OrbitronGame.ForceGameOver();
                    Toggle();
                }
                else if (12 == mCurrentLineSelected)
                {
                    // The named locals spell out the call: enemies are destroyed regardless of
                    // radius, with no points or power cells, but with the explosion effect.
                    bool regardless_of_radius = true;
                    float within_this_radius = 0f;
                    Vector3 from_this_point = Vector3.Zero;
                    bool add_points_and_spawn_powercells = false;
                    bool with_explosion_effect = true;
                    OrbitronGame.DestroyAllActiveEnemies(regardless_of_radius, within_this_radius, from_this_point,
                        0f, add_points_and_spawn_powercells,
                        with_explosion_effect, game_time);

                    // The wave-end message is sent only after the enemies have been cleared.
                    OrbitronGame.SendOutWaveEndMessage(game_time);

                    Toggle();
                }
                else if (13 == mCurrentLineSelected)
                {
                    mDebugOption_SetupForVideoCapture = !mDebugOption_SetupForVideoCapture;
                    Toggle();
                }
                else if (14 == mCurrentLineSelected)
                {
                    OrbitronGame.UnlockSurvivalMode();
                    Toggle();
                }
                else if (15 == mCurrentLineSelected)
                {
                    // Achievements are reset first and then saved, so the cleared state is what
                    // gets written.
                    OrbitronGame.ResetAllAchievements();
                    OrbitronGame.SaveAchievements();

                    Toggle();
                }
            }
        }
    }
}
