/*
 * Runs the splash sequence as a small state machine: Update fades the first logo in, holds it and
 * fades it out, then does the same for the second logo. In the loading state it draws and presents
 * one loading frame itself, has the game load its global assets and asks the game to move on to
 * the main menu. DrawText draws whatever logo the current state shows, using mLogoTransparency as
 * its alpha, and adds the loading text while loading. Initialize must run before the other
 * methods, since they all go through the game reference it stores; UnloadContent drops the logos
 * and rewinds to the first logo.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    ///////////////////////////////////////////////////////////////////////////
    // SplashScreen
    // - after SunBurn's splash: shows the studio's and the game's logos,
    //   loads the global assets behind the loading animation, then hands on
    //   to the main menu
    ///////////////////////////////////////////////////////////////////////////
    class SplashScreen
    {
        ///////////////////////////////////////////////////////////////////////
        // enums
        public enum Actions
        {
            /// <summary>
            /// States run in this order, each entered only from the one above it; Update has no
            /// case for SPLASH_DONE, while DrawText still draws the second logo there.
            /// </summary>
            SPLASH_FIREBASE_LOGO,
            SPLASH_ORBITRON_LOGO,
            SPLASH_LOADING,
            SPLASH_DONE,
            Count
        }

        ///////////////////////////////////////////////////////////////////////
        // constants
        private const float LOGO_MIN_TRANSPARENCY   = 0.0f;
        /// <summary>
        /// Full opacity; DrawLogo casts the transparency straight to a byte, so UpdateLogo's
        /// clamping must keep it within 0 to 255.
        /// </summary>
        private const float LOGO_MAX_TRANSPARENCY   = 255.0f;
        /// <summary>
        /// Size of one fade step before GetFrameBasedTimer scales it, so the length of a fade
        /// depends on that scaling.
        /// </summary>
        private const float LOGO_TRANSPARENCY_SPEED = 16.0f;
        /// <summary>
        /// Counted in elapsed game time, not in frames: at about 60 frames a second the hold lasts
        /// about 90 frames.
        /// </summary>
        private const float LOGO_HOLD_SECONDS       = 1.5f;

        /// <summary>
        /// Pixels from the bottom edge up to the loading message line; DrawLoadingText puts its
        /// text two text heights above that line.
        /// </summary>
        private const int   LOADING_ANIMATION_BOTTOM_OFFSET = 30;

        ///////////////////////////////////////////////////////////////////////
        // member variables
        OrbitronGame orbitron_game;

        /// <summary>
        /// Update and DrawText both switch on this value.
        /// </summary>
        Actions mState;
        /// <summary>
        /// Logo alpha, kept within 0 to 255 by UpdateLogo.
        /// </summary>
        float mLogoTransparency;
        /// <summary>
        /// Signed step: positive while fading in, negated at full opacity so that the same addition
        /// then fades out.
        /// </summary>
        float mLogoTransparencySpeed;
        /// <summary>
        /// Time spent at full opacity; the hold ends once it reaches LOGO_HOLD_SECONDS.
        /// </summary>
        System.TimeSpan mLogoHoldTimer;

        // textures
        Texture2D mFirebaseLogo;
        Texture2D mOrbitronLogo;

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
            // Stored first because every later call, including the next line, goes through the
            // game.
            this.OrbitronGame = orbitron_game;

            // the loading animation's text runs along the bottom of the screen
            this.OrbitronGame.mInitialTestsIndicateMessage_Y = this.OrbitronGame.gScreenSize_Height - LOADING_ANIMATION_BOTTOM_OFFSET;

            Reset();
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void Reset()
        {
            // Called from Initialize and UnloadContent, so each run of the splash starts at the
            // first logo, fully transparent.
            mState = Actions.SPLASH_FIREBASE_LOGO;
            StartLogo();
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void StartLogo()
        {
            // Each logo starts invisible, fading in, with an empty hold timer; Update calls this
            // again when moving from the first logo to the second.
            mLogoTransparency = LOGO_MIN_TRANSPARENCY;
            mLogoTransparencySpeed = LOGO_TRANSPARENCY_SPEED;
            mLogoHoldTimer = System.TimeSpan.Zero;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the fonts are loaded here: every screen draws text from the first
        //   frame on
        public void LoadContent()
        {
            this.OrbitronGame.LoadFonts();

            // DrawLogo skips a null texture, so a logo that ends up unloaded is simply not drawn.
            this.OrbitronGame.JustLoadObjectProperly(ref mFirebaseLogo, "Textures/MainMenu/FireBaseHUD");
            this.OrbitronGame.JustLoadObjectProperly(ref mOrbitronLogo, "Textures/MainMenu/OrbitronLogo");
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the logos are shared with the main menu through the content
        //   manager, so they are let go of, not disposed
        public void UnloadContent()
        {
            // With the references cleared, DrawLogo draws nothing until LoadContent runs again.
            mFirebaseLogo = null;
            mOrbitronLogo = null;

            // Rewinds the sequence so that a later LoadContent and Update start again from the
            // first logo.
            Reset();
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the splash is over once the game has moved on to the main menu
        public bool DisplayComplete()
        {
            // Reads the game's state rather than mState, so reaching SPLASH_DONE alone does not
            // make the splash complete.
            return (this.OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_SPLASH_SCREEN);
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void Update(GameTime game_time)
        {
            switch (mState)
            {
                case Actions.SPLASH_FIREBASE_LOGO:
                    // UpdateLogo returns false only on the frame the logo fades back below zero.
                    if (UpdateLogo(game_time) == false)
                    {
                        mState = Actions.SPLASH_ORBITRON_LOGO;
                        StartLogo();
                    }
                    break;

                case Actions.SPLASH_ORBITRON_LOGO:
                    if (UpdateLogo(game_time) == false)
                    {
                        mState = Actions.SPLASH_LOADING;
                        // Full opacity so that the second logo shows solidly behind the loading
                        // text, instead of at the zero where its fade ended.
                        mLogoTransparency = LOGO_MAX_TRANSPARENCY;
                    }
                    break;

                case Actions.SPLASH_LOADING:
                    // A single call that returns only after the game's assets are loaded; it
                    // leaves the state at SPLASH_DONE, so it runs once.
                    LoadGlobalAssets(game_time);
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        // - fades the logo in, holds it, fades it out; false once it is gone
        private bool UpdateLogo(GameTime game_time)
        {
            // Hold phase: at full opacity, only the timer advances until the hold time is up.
            // After that the test fails and the fade goes on with the speed that the clamp below
            // has already negated.
            if (mLogoTransparency >= LOGO_MAX_TRANSPARENCY && mLogoHoldTimer < System.TimeSpan.FromSeconds(LOGO_HOLD_SECONDS))
            {
                mLogoHoldTimer += game_time.ElapsedGameTime;
                return true;
            }

            // Adds one signed step, as scaled by the game's frame-based timer.
            mLogoTransparency += this.OrbitronGame.GetFrameBasedTimer(game_time, mLogoTransparencySpeed);
            // An overshoot past full opacity is clamped and turns the fade around, and the hold
            // starts on the next call. A step that lands exactly on 255 keeps a positive speed, so
            // the turn happens one frame after the hold instead.
            if (mLogoTransparency > LOGO_MAX_TRANSPARENCY)
            {
                mLogoTransparency = LOGO_MAX_TRANSPARENCY;
                mLogoTransparencySpeed = -LOGO_TRANSPARENCY_SPEED;
            }
            else if (mLogoTransparency < LOGO_MIN_TRANSPARENCY)
            {
                // Clamped at zero so the byte cast stays valid; false tells Update that this logo
                // is finished.
                mLogoTransparency = LOGO_MIN_TRANSPARENCY;
                return false;
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        // - puts one frame of the loading animation on screen, loads the
        //   global assets (the game's loading thread animates on meanwhile),
        //   then fades to the main menu
        private void LoadGlobalAssets(GameTime game_time)
        {
            // Draws to the device and presents from inside Update, so the loading frame is on
            // screen before the long load below; the normal draw would only come after Update
            // returns.
            this.OrbitronGame.GraphicsDevice.Clear(this.OrbitronGame.msBACKGROUND_COLOR);
            this.OrbitronGame.DoLoadingScreenAnimation(this.OrbitronGame.mGraphics, this.OrbitronGame.mcSpriteBatch, game_time);
            this.OrbitronGame.GraphicsDevice.Present();

            this.OrbitronGame.LoadGlobalAssets(game_time);

            // Set before the transition, so afterwards Update does nothing and DrawText keeps
            // showing the second logo at full opacity.
            mState = Actions.SPLASH_DONE;
            this.OrbitronGame.TransitionFromSplashScreenToMainMenu(game_time);
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
            // Calls sprite_batch.Draw without Begin, so the caller must have begun the batch.
            switch (mState)
            {
                case Actions.SPLASH_FIREBASE_LOGO:
                    DrawLogo(sprite_batch, mFirebaseLogo);
                    break;

                case Actions.SPLASH_ORBITRON_LOGO:
                case Actions.SPLASH_DONE:
                    DrawLogo(sprite_batch, mOrbitronLogo);
                    break;

                case Actions.SPLASH_LOADING:
                    DrawLogo(sprite_batch, mOrbitronLogo);
                    DrawLoadingText(sprite_batch);
                    break;
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        // - centred on screen, sized for the resolution like the menus' logos
        private void DrawLogo(SpriteBatch sprite_batch, Texture2D logo)
        {
            // Null before LoadContent and after UnloadContent.
            if (logo == null)
            {
                return;
            }

            // Size comes from the game's resolution scaling of the texture's own pixel size.
            int logo_width  = this.OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(logo.Width);
            int logo_height = this.OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(logo.Height);

            Color logo_color = Color.White;
            // Only the alpha changes, and white keeps the texture's colours; the cast truncates,
            // so 127.9 gives alpha 127.
            logo_color.A = (byte)mLogoTransparency;

            // Integer halving centres the rectangle: a 401-pixel-wide logo on a centre of 640
            // starts at 640 - 200 = 440.
            sprite_batch.Draw(logo,
                              new Rectangle(this.OrbitronGame.SCREEN_WIDTH_CENTER - logo_width / 2,
                                            this.OrbitronGame.SCREEN_HEIGHT_CENTER - logo_height / 2,
                                            logo_width,
                                            logo_height),
                              null,
                              logo_color);
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        private void DrawLoadingText(SpriteBatch sprite_batch)
        {
            SpriteFont font = this.OrbitronGame.mcFont_24;
            // Uses the larger font when the game asks for high-definition text assets.
            if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
            {
                font = this.OrbitronGame.mcFont_32;
            }

            string loading = "LOADING";
            Vector2 text_size = font.MeasureString(loading);
            // Centred horizontally, with the text's top two text heights above the message line.
            // Example: a 720-pixel-high screen puts the line at 690, and 30-pixel-high text gives
            // y = 690 - 60 = 630.
            Vector2 text_position = new Vector2(this.OrbitronGame.SCREEN_WIDTH_CENTER - text_size.X / 2,
                                                this.OrbitronGame.mInitialTestsIndicateMessage_Y - text_size.Y * 2);

            sprite_batch.DrawString(font, loading, text_position, Color.White);
        }
    }
}
