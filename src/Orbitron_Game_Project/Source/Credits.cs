#region Using Statements
//-----------------------------------------------------------------------------
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;
//-----------------------------------------------------------------------------
#endregion

#region Additional Namespaces
//-----------------------------------------------------------------------------
using SynapseGaming.LightingSystem.Core;
//-----------------------------------------------------------------------------
#endregion

namespace Orbitron
{
    ///////////////////////////////////////////////////////////////////////////
    // Credits
    // - displays the credits
    ///////////////////////////////////////////////////////////////////////////
    class Credits : IAudioEmitter
    {
        ///////////////////////////////////////////////////////////////////////
        // enums
        public enum Actions
        {
            MENU_FULL_MENU,
            Count
        }

        ///////////////////////////////////////////////////////////////////////
        // constants
        private const float VERT_TEXT_START_POS = 90.0f;
        /// <summary>
        /// Built once per instance from the game's major and minor version constants; with major 1
        /// and minor 2 it reads "v1.2". DisplayVersionInfo draws it in the corner.
        /// </summary>
        string mVersionNumberAsString = "v" + OrbitronGame.ORBITRON_MAJOR_VERSION + "." + OrbitronGame.ORBITRON_MINOR_VERSION;

        ///////////////////////////////////////////////////////////////////////
        // member variables
        OrbitronGame orbitron_game;

        Vector3 position;   // position of the Audio Emitter
        Vector3 forward;    // direction that the Audio Emitter is facing (must be normalized)
        Vector3 up;         // orientation of the Audio Emitter (must be normalized)
        Vector3 velocity;   // velocity of the Audio Emitter

        /// <summary>
        /// The only state the switch statements in Update and DrawText act on; Reset, GameStart and
        /// GameEnd all put it back to MENU_FULL_MENU.
        /// </summary>
        Actions mState = Actions.MENU_FULL_MENU;

        /// <summary>
        /// Cleared on the first Update after construction and set again by GameEnd, so it marks the
        /// first frame after the screen is re-entered.
        /// </summary>
        bool mFirstTimeIn = true;

        // cutscene
        Vector3 mRedShipAtRestPosition = new Vector3(303.72f, 29.82f, 304.58f);
        /// <summary>
        /// Fixed values that the free camera reads through GetCameraPosition and GetViewRotation;
        /// nothing in this class changes them.
        /// </summary>
        Vector3 mRedShipCameraTarget = new Vector3(1.81f, 0.04f, 0.0f);

        // textures
        Texture2D mCredits_Page1;

        ///////////////////////////////////////////////////////////////////////
        // properties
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
            // The setter is protected, so outside code can only read the emitter velocity.
            protected set { velocity = value; }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Initialize(OrbitronGame orbitron_game)
        {
            // setup the game handle
            this.OrbitronGame = orbitron_game;

            // setup anything not already setup in the constructor
            Reset();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Reset()
        {
            // Input and drawing are keyed off this state, so resetting it is all it takes to
            // restart the screen.
            mState = Actions.MENU_FULL_MENU;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void LoadContent()
        {
            // Loading and reloading after a resolution change both go through the same path, so
            // the texture is always resolved the same way.
            LoadTexturesBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void LoadTexturesBasedOnResolution()
        {
            // The field is passed by ref so the helper can assign the loaded texture straight into
            // it.
            this.OrbitronGame.JustLoadObjectProperly(ref mCredits_Page1, "Textures/MainMenu/Credits/CreditsHUDA");
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            // The flag is not consulted; the same asset path is reloaded on every resolution
            // change.
            LoadTexturesBasedOnResolution();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void UnloadContent()
        {
            // LoadAsset'ed so we need to dispose of it this way
            if (mCredits_Page1 != null)
            {
                mCredits_Page1.Dispose();
                // Nulling after Dispose keeps a second UnloadContent from disposing twice.
                // DrawCreditsScreen reads this texture's size, so LoadContent must run again
                // before the next draw.
                mCredits_Page1 = null;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Update(GameTime game_time)
        {
            if (mFirstTimeIn == true)
            {
                mFirstTimeIn = false;
            }

            // While the pause menu is open, neither the selector fade nor this screen's input is
            // updated, so Start and Back presses go to the pause menu alone.
            if (this.OrbitronGame.IsPauseMenuActive() == true)
            {
                return;
            }

            switch (mState)
            {
                case Actions.MENU_FULL_MENU:
                    // The selector transparency advances before input is read, so it keeps
                    // animating even on the frame the screen is left.
                    this.OrbitronGame.UpdateDrawFESelectorTransparency(game_time);

                    ProcessInput(game_time);
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void GameStart(GameTime game_time)
        {
            mState = Actions.MENU_FULL_MENU;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - handles being exited because the game ended
        public void GameEnd()
        {
            mState = Actions.MENU_FULL_MENU;
            mFirstTimeIn = true;
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        // - process the keyboard input
        private void ProcessInput(GameTime game_time)
        {
            // During a fade to black or in debug free-cam mode, every key and button press on this
            // screen is ignored.
            if ((this.OrbitronGame.IsFadeToBlackSystemActive() == true) ||
                (this.OrbitronGame.IsDebugMenu_FreeCam() == true))
            {
                return;
            }

            GamePadState gamepad_state = GamePad.GetState(this.OrbitronGame.GetPlayerIndex());

            // Start opens the pause menu only if Escape was not pressed in the same frame; an
            // Escape press in that frame takes the back path below instead.
            if ((this.OrbitronGame.KeyWasJustPressed(Keys.Escape) == false))
            {
                if (this.OrbitronGame.ButtonWasJustPressed(Buttons.Start))
                {
                    this.OrbitronGame.TogglePauseMenu();
                }
            }

            // Escape on the keyboard or B on the pad both leave the credits. The back sound is
            // queued at the audio camera before the transition to the main menu starts.
            if ((this.OrbitronGame.KeyWasJustPressed(Keys.Escape) == true) ||
                (this.OrbitronGame.ButtonWasJustPressed(Buttons.B) == true))
            {
                    this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_BackSelection",
                                                               this.OrbitronGame.GetAudioCameraObject());
                    this.OrbitronGame.TransitionFromCreditsToMainMenu();
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Drawing uses the same single state as Update, so the credits page and the version
            // text are drawn together.
            switch (mState)
            {
                case Actions.MENU_FULL_MENU:
                    DrawCreditsScreen(graphics, sprite_batch);
                    DisplayVersionInfo(graphics, sprite_batch);
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void DrawCreditsScreen(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Hi-def text mode swaps the 24-point font for the 32-point one; the text position
            // stays the same.
            SpriteFont selected_font = this.OrbitronGame.mcFont_24;

            // if using hi-res mode draw the selector double-sized
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText() == true)
            {
                selected_font = this.OrbitronGame.mcFont_32;
            }

            float screen_pos_x = VERT_TEXT_START_POS;
            // Only the vertical position is scaled for the resolution. The x of 90 is used in raw
            // pixels, and the selector and the "CREDITS" title share this point.
            float screen_pos_y = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(VERT_TEXT_START_POS);
            this.OrbitronGame.MainMenu_DrawFESelector(sprite_batch, screen_pos_x, screen_pos_y);

            sprite_batch.DrawString(selected_font, "CREDITS",
                                    new Vector2(screen_pos_x, screen_pos_y),
                                    Color.White);

            screen_pos_x = 45;
            // The credits page sits at a fixed 45 pixels from the left and at a scaled offset of
            // 130 from the top, below the title.
            screen_pos_y = this.OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(130);
            int texture_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mCredits_Page1.Height);
            // The texture's own width and height are scaled for the resolution. The destination
            // rectangle then stretches the whole texture (null source rectangle) to that size.
            int texture_width = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mCredits_Page1.Width);

            sprite_batch.Draw(mCredits_Page1,
                              new Rectangle((int)screen_pos_x,
                                            (int)screen_pos_y,
                                            texture_width,
                                            texture_height),
                              null,
                              Color.White);

            // The select and back button prompts are drawn by the game itself, on top of the
            // credits page.
            this.OrbitronGame.DrawSelectButtonHUD(sprite_batch);
            this.OrbitronGame.DrawBackButtonHUD(sprite_batch);

            if (this.OrbitronGame.IsShowDebugInfo() == true)
            {
                // In debug mode the current camera position and rotation are printed in yellow at
                // fixed pixel positions that are not scaled for the resolution.
                sprite_batch.DrawString(this.OrbitronGame.mcFont_14, "Cam Pos: " + this.OrbitronGame.mViewPosition, new Vector2(430, 30), Color.Yellow);
                sprite_batch.DrawString(this.OrbitronGame.mcFont_14, "Cam Rot: " + this.OrbitronGame.mViewRotation, new Vector2(430, 50), Color.Yellow);
            }
        }

        #region the following are bypassing game mode stuff and returning what's required for the Free Cam - so it can transition properly
        ///////////////////////////////////////////////////////////////////////
        // public
        // - used for free camera
        public Vector3 GetCameraPosition()
        {
            // Returns the fixed camera position above, so the free camera has a position to start
            // from while this screen is active.
            return mRedShipAtRestPosition;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - used for free camera
        public Vector3 GetViewRotation()
        {
            // Despite the method name, this returns the fixed target vector above, which the free
            // camera takes as its view rotation.
            return mRedShipCameraTarget;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////
        // private
        // - display the version number
        private void DisplayVersionInfo(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // The version text is placed 74 pixels in from the right and bottom edges. On a
            // 1280x720 screen it is drawn at (1206, 646).
            float screen_pos_x = this.OrbitronGame.gScreenSize_Width - 74;
            float screen_pos_y = this.OrbitronGame.gScreenSize_Height - 74;

            sprite_batch.DrawString(this.OrbitronGame.mcFont_12, mVersionNumberAsString,
                                    new Vector2(screen_pos_x, screen_pos_y), Color.DarkGray);
        }
    }
}
