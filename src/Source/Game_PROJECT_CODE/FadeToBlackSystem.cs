using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

 //===============================================
 // * FadeToBlackSystem
 // *
 // * Class managing the fade to black effect of the game
 //===============================================
namespace Orbitron
{
    /// <summary>
    /// Runs one fade at a time, driven by mFadeToBlackTransparency (0 to 255). A fade to black
    /// climbs to 255, runs the transition chosen by its return code, then turns itself into a fade
    /// from black that falls back to 0.
    /// </summary>
    public class FadeToBlackSystem
    {
        const float FADE_TO_BLACK_MIN_TRANSPARENCY = 0f;
        const float FADE_TO_BLACK_MAX_TRANSPARENCY = 255f;

        /// <summary>
        /// Alpha units per second. At the default 200 a full fade takes 255 / 200, about 1.3
        /// seconds. DoFadeToBlack replaces it with the caller's speed.
        /// </summary>
        float mFadeToBlackSpeed = 200f;
        /// <summary>
        /// -1 means no transition is pending. Codes 0 to 11 select a case in FadeToBlackComplete,
        /// and any other value runs nothing.
        /// </summary>
        int mFadeToBlackReturnFunction = -1;

        OrbitronGame orbitron_game;
        private Texture2D mFadeToBlackTexture = null;
        private Texture2D mFadeToWhiteTexture = null;
        private Texture2D mFadeTextureToUse = null;
        private float mFadeToBlackTransparency = 0f;
        private bool mFadeToBlack = false;
        private bool mFadeFromBlack = false;
        public Texture2D mGameOverHUD = null;
        /// <summary>
        /// Becomes true when a fade to black finishes. It is cleared only by a fade-from-black step
        /// that lowers the transparency, or by Init.
        /// </summary>
        private bool mIsFullyBlack = false;

        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        // * Initialize - FadeToBlackSystem Class
        // *
        // * Initializes any variables or textures
        // *
        public void Initialize(OrbitronGame orbitron_game)
        {
            //Set the game reference
            this.OrbitronGame = orbitron_game;
            Init();
        } //end Initialize

        // * Init - FadeToBlackSystem Class
        // *
        // * Initializes any variables
        // *
        public void Init()
        {
            mFadeToBlackTransparency = 0f;
            mFadeToBlack = false;
            mFadeFromBlack = false;
            mIsFullyBlack = false;
            mFadeToBlackReturnFunction = -1;
        } //end Init

        // * Update - FadeToBlackSystem Class
        // *
        // * Called to update the fade to black system of the game
        // *
        public void Update(GameTime game_time)
        {
            if (!mFadeToBlack && !mFadeFromBlack)
            {
                return;
            }

            float fadeSpeed = mFadeToBlackSpeed;
            if (mFadeToBlack)
            {
                // Completion runs on the update after the transparency reaches 255, so the fully
                // opaque shade is drawn at least once before the transition runs.
                if (mFadeToBlackTransparency >= FADE_TO_BLACK_MAX_TRANSPARENCY)
                {
                    FadeToBlackComplete(game_time);
                    return;
                }

                // Clamps so the transparency never passes 255. For example, at 250 with a 0.05 s
                // frame at speed 200 the step is 10, so the value is set to 255. This branch does
                // not return, and the next Update sees 255 and completes.
                if ((mFadeToBlackTransparency + ((float)game_time.ElapsedGameTime.TotalSeconds * fadeSpeed)) > FADE_TO_BLACK_MAX_TRANSPARENCY)
                {
                    mFadeToBlackTransparency = FADE_TO_BLACK_MAX_TRANSPARENCY;
                }
                else
                {
                    mFadeToBlackTransparency += (((float)game_time.ElapsedGameTime.TotalSeconds * fadeSpeed));
                    return;
                }
            }
            else if (mFadeFromBlack)
            {

                // At this point mFadeFromBlack is true, so the toggle below always switches it off
                // once the shade reaches 0.
                if ((mFadeToBlackTransparency - ((float)game_time.ElapsedGameTime.TotalSeconds * fadeSpeed)) < FADE_TO_BLACK_MIN_TRANSPARENCY)
                {
                    mFadeToBlackTransparency = FADE_TO_BLACK_MIN_TRANSPARENCY;
                    mFadeFromBlack = !mFadeFromBlack;
                    
                }
                else
                {
                    mIsFullyBlack = false;
                    mFadeToBlackTransparency -= (((float)game_time.ElapsedGameTime.TotalSeconds * fadeSpeed));
                    return;
                }
            }
        } //end Update

        // * SetFadeToBlackTextureToUse - FadeToBlackSystem Class
        // *
        // * Sets the texture to use during fade to black
        // *
        public void SetFadeToBlackTextureToUse_Black()
        {
            mFadeTextureToUse = mFadeToBlackTexture;
        } //end SetFadeToBlackTextureToUse_Black
        public void SetFadeToBlackTextureToUse_White()
        {
            mFadeTextureToUse = mFadeToWhiteTexture;
        } //end SetFadeToBlackTextureToUse_White

        // * FadeToBlackComplete - FadeToBlackSystem Class
        // *
        // * Runs the requested transition once the screen is fully faded
        // *
        private void FadeToBlackComplete(GameTime game_time)
        {
            // Set before the transition runs, so the transition code already sees IsFullyBlack as
            // true.
            mIsFullyBlack = true;
            if (mFadeToBlackReturnFunction != -1)
            {
                switch (mFadeToBlackReturnFunction)
                {
                    case 0:
                        OrbitronGame.PlayerRespawns(game_time);
                        break;

                    case 1:
                        OrbitronGame.TransitionFromSplashScreenToMainMenu(game_time);
                        break;

                    case 2:
                        OrbitronGame.TransitionFromMainMenuToLoadingScreen(game_time);
                        break;

                    case 3:
                        OrbitronGame.TransitionFromMainMenuToShipSelect(game_time);
                        break;

                    case 4:
                        OrbitronGame.TransitionFromShipSelectToMainMenu();
                        break;

                    case 5:
                        OrbitronGame.TransitionFromMainMenuToCredits(game_time);
                        break;

                    case 6:
                        OrbitronGame.TransitionFromCreditsToMainMenu();
                        break;

                    case 7:
                        OrbitronGame.TransitionFromMainMenuToGame(game_time);
                        break;

                    case 8:
                        // The nag screen is toggled with false before the game leaves for the main
                        // menu.
                        bool repeat_the_nag_screen = false;
                        OrbitronGame.ToggleNagScreen(repeat_the_nag_screen);
                        OrbitronGame.TransitionFromGameToMainMenu(game_time);
                        break;

                    case 9:
                        OrbitronGame.RestartGame_FromPauseMenu(game_time);
                        break;

                    case 10:
                        HandleShuttingDownBeforeExiting();
                        break;

                    case 11:
                        OrbitronGame.mReplaySystem.RestartReplayFromBeginning();
                        break;
                } // end switch statement
            }
            // These toggles assume the transition left the flags as they were (to-black on,
            // from-black off), which reverses the fade into a fade from black starting at 255. A
            // transition that starts a new fade here would have its flags inverted and its return
            // code cleared.
            mFadeToBlack = !mFadeToBlack;
            mFadeToBlackReturnFunction = -1;
            mFadeFromBlack = !mFadeFromBlack;
        } //end FadeToBlackComplete

        // * HandleShuttingDownBeforeExiting - FadeToBlackSystem Class
        // *
        // * Makes the game exit
        // *
        private void HandleShuttingDownBeforeExiting()
        {
            OrbitronGame.EXIT_GAME();
        } //end HandleShuttingDownBeforeExiting

        // * LoadContent - FadeToBlackSystem Class
        // *
        // * Loads any content that this object entity will need
        // *
        public void LoadContent()
        {
            mFadeToBlackTexture = OrbitronGame.Content.Load<Texture2D>("Textures/FadeToBlack");
            mFadeToWhiteTexture = OrbitronGame.Content.Load<Texture2D>("Textures/FadeToWhite");
            // Black is the default until one of the SetFadeToBlackTextureToUse methods picks a
            // texture.
            mFadeTextureToUse = mFadeToBlackTexture;
            mGameOverHUD = OrbitronGame.Content.Load<Texture2D>("Textures/HUD/GameOverHUD");
        } //end LoadContent

        // * UnloadContent - FadeToBlackSystem Class
        // *
        // * Forces this entity to unload its content
        // *
        public void UnloadContent()
        {
            if (mFadeToBlackTexture != null) { mFadeToBlackTexture.Dispose(); mFadeToBlackTexture = null; }
            if (mFadeToWhiteTexture != null) { mFadeToWhiteTexture.Dispose(); mFadeToWhiteTexture = null; }
            if (mFadeTextureToUse != null) { mFadeTextureToUse.Dispose(); mFadeTextureToUse = null; }
            if (mGameOverHUD != null) { mGameOverHUD.Dispose(); mGameOverHUD = null; }
        } //end UnloadContent

        // * GameStart - FadeToBlackSystem Class
        // *
        // * Called when the game is starting
        // *
        public void GameStart(GameTime game_time)
        {
            //Do nothing?
        } //end GameStart

        // * GameOver - FadeToBlackSystem Class
        // *
        // * Called when the game is over for the user to see
        // *
        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            //Do nothing?
        } //end HandleGameOver_SettingUpForReplay

        // * GameEnd - FadeToBlackSystem Class
        // *
        // * Called when the player presses an exit support type button to exit the current game state
        // *
        public void GameEnd()
        {
        } //end GameEnd

        // * IsActive - FadeToBlackSystem Class
        // *
        // * Returns true if this entity is active, false otherwise
        // *
        public bool IsActive()
        {
            if (mFadeToBlack || mFadeFromBlack)
            {
                return true;
            }
            return false;
        } //end IsActive

        // * IsFadingToBlack - FadeToBlackSystem Class
        // *
        // * Returns true if this entity is fading to black, false otherwise
        // *
        public bool IsFadingToBlack()
        {
            return mFadeToBlack;
        } //end IsFadingToBlack

        // * IsFadingFromBlack - FadeToBlackSystem Class
        // *
        // * Returns true if this entity is fading from black, false otherwise
        // *
        public bool IsFadingFromBlack()
        {
            return mFadeFromBlack;
        } //end IsFadingFromBlack

        // * DrawText - FadeToBlackSystem Class
        // *
        // * Draws the text for this entity
        // *
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            // While idle, or before a texture is loaded, only the game-over HUD is drawn.
            if (!IsActive() || mFadeTextureToUse == null)
            {
                DisplayGameOverTexture(graphics, sprite_batch, font);
                return; //can skip this entity as its not active
            }

            float top_left_corner_x = 0;
            float top_left_corner_y = 0;

            //draw the back shade
            Color backShade_color = new Color(255, 255, 255, (int)(byte)mFadeToBlackTransparency);
            sprite_batch.Draw(mFadeTextureToUse,
                new Vector2(top_left_corner_x, top_left_corner_y), null, backShade_color, 0.0f, new Vector2(0, 0),
                4.0f, SpriteEffects.None, 0f);

            // Drawn after the shade so the game-over HUD stays on top of it.
            DisplayGameOverTexture(graphics, sprite_batch, font);
        } //end DrawText

        // * DisplayGameOverTexture - FadeToBlackSystem Class
        // *
        // * Displays the game over texture if needed
        // *
        public void DisplayGameOverTexture(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            // mGameOverHUD must be loaded by LoadContent before a game over is drawn.
            if (OrbitronGame.IsGameOver() && OrbitronGame.ShouldDisplayGameOverTexture())
            {
                int texture_width = mGameOverHUD.Width;
                // Centres the HUD horizontally. A 512-wide texture starts 256 left of centre.
                // Integer division means a 301-wide texture starts 150 left.
                float top_left_corner_x = OrbitronGame.SCREEN_WIDTH_CENTER - (texture_width / 2);
                float top_left_corner_y = OrbitronGame.GetGameOverTexture_VerticalPos();

                //Draw the game over texture on screen
                sprite_batch.Draw(mGameOverHUD,
                    new Vector2(top_left_corner_x, top_left_corner_y), null, Color.White, 0.0f, new Vector2(0, 0),
                    1f, SpriteEffects.None, 0f);
            }
        } //end DisplayGameOverTexture

        // * DoFadeToBlack - FadeToBlackSystem Class
        // *
        // * Starts the Fade to black effect for an interstate switch
        // *
        public void DoFadeToBlack(float speed, int fade_to_black_return_function)
        {
            // Always restarts from fully transparent, even if a fade from black was part way
            // through.
            mFadeToBlack = true;
            mFadeFromBlack = false;
            mFadeToBlackReturnFunction = fade_to_black_return_function;
            mFadeToBlackTransparency = 0f;
            // Alpha units per second. For example, 510 gives a half-second fade.
            mFadeToBlackSpeed = speed;
        } //end DoFadeToBlack

        // * DoFadeFromBlack - FadeToBlackSystem Class
        // *
        // * Starts the Fade from black effect for an interstate switch
        // *
        public void DoFadeFromBlack()
        {
            // Jumps straight to fully opaque and runs no transition. The pending return code is
            // left unchanged.
            mFadeToBlackTransparency = FADE_TO_BLACK_MAX_TRANSPARENCY;
            mFadeToBlack = false;
            mFadeFromBlack = true;
        } //end DoFadeFromBlack

        // * IsFullyBlack - FadeToBlackSystem Class
        // *
        // * Returns true if fade to black is complete and the screen is fully black
        // *
        public bool IsFullyBlack()
        {
            return mIsFullyBlack;
        } //end IsFullyBlack
    } //end FadeToBlackSystem
} //end Orbitron Namespace
