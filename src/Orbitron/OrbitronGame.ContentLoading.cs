/*
 * Loads and tears down the game's content, and runs a loading animation on a worker thread while
 * the in-game content loads. LoadInGameAssets starts that thread first and then builds the
 * gameplay managers. Next it fills fixed-size pools of enemies and pickups, caching collision
 * radii from the first object in each pool. It then adds a ship light and sets up motion blur, and
 * only then stops the thread and sets mInGameAssetsLoaded. The worker repeatedly turns stopwatch
 * ticks into a GameTime and calls DrawLoadAnimation, which draws under a lock only while a loading
 * graphics device is assigned. UnloadContent runs UnloadGlobalAssets and then UnloadInGameAssets,
 * and each of these returns at once unless its own loaded flag is set.
 */
#region
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using EasyStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using Color = Microsoft.Xna.Framework.Color;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;

using DPSF;

using Microsoft.Xna.Framework.Media;

#endregion

namespace Orbitron
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {
        #region Content Loading Related Methods

        /// <summary>
        /// Unloads the game assets.
        /// </summary>
        private void UnloadGlobalAssets()
        {
            // Make only if we have actually loaded all game assets.
            if (mGlobalAssetsLoaded == false)
            {
                // Returning here makes a repeated call, or a call before any load, do nothing, so
                // the UnloadContent calls below never run on fields that were never created.
                return;
            }


            //
            // First Things First
            //
            mSceneInterface.Unload();
            // The scene, the lighting system and the audio manager are shut down before any other
            // object is released; the blocks below only call UnloadContent on their own objects
            // and drop references.
            mLightingSystemManager.Unload();
            mcAudioManager.Dispose(true);


            //
            // Get rid of any lingering resources (other class references not explicitly destroyed here).
            // This will prevent Game Play from working, so make sure to call LoadGameAssets() too.
            //
            mGameModeManager.UnloadContent();
            // Each object is unloaded and then its field set to null, so any later use without a
            // fresh load fails at once with a null reference instead of touching unloaded content.
            mGameModeManager = null;

            mSkyBox = null;


            mEnvironment = null;


            // Indexes 0 to 4 directly, so mLensFlares must hold at least five entries here or the
            // indexer throws; entries past the fifth are cleared without UnloadContent being
            // called.
            for (int i = 0; i < 5; i++)
            {
                mLensFlares[i].UnloadContent();
            }
            mLensFlares.Clear();
            mLensFlares = null;


            mRingWorld.UnloadContent();
            mRingWorld = null;


            mPauseMenu.UnloadContent();
            mPauseMenu = null;


            mNagScreen.UnloadContent();
            mNagScreen = null;


            mMainMenu.UnloadContent();
            mMainMenu = null;


            mAchievementManager.UnloadContent();
            mAchievementManager = null;


            mCredits.UnloadContent();
            mCredits = null;


            mDebugMenu.UnloadContent();
            mDebugMenu = null;


            mSplashScreen.UnloadContent();
            mSplashScreen = null;


            mSaveLoadManager.UnloadContent();
            mSaveLoadManager = null;


            // mSpawnManager has no UnloadContent call; it is only dropped here, and
            // LoadInGameAssets creates a new one.
            mSpawnManager = null;


            mFadeToBlackSystem.UnloadContent();
            mFadeToBlackSystem = null;

            mVideoModeManager = null;

            // Each particle system is destroyed only if it was created; the fields keep their
            // references after Destroy.
            if (mcExplosionShockwaveParticleSystem != null)
            {
                mcExplosionShockwaveParticleSystem.Destroy();
            }
            if (mcWaveBombParticleSystem != null)
            {
                mcWaveBombParticleSystem.Destroy();
            }
            if (mcRingShockwaveParticleSystem != null)
            {
                mcRingShockwaveParticleSystem.Destroy();
            }
            if (mcRingSectorExplosionParticleSystem != null)
            {
                mcRingSectorExplosionParticleSystem.Destroy();
            }
            if (mcWarpInParticleSystem != null)
            {
                mcWarpInParticleSystem.Destroy();
            }
            if (mcShipDeathParticleSystem != null)
            {
                mcShipDeathParticleSystem.Destroy();
            }
            if (mcExplosionParticleSystem != null)
            {
                mcExplosionParticleSystem.Destroy();
            }
            if (mcExplosionDebrisParticleSystem != null)
            {
                mcExplosionDebrisParticleSystem.Destroy();
            }
            if (mcFlyingSparksParticleSystem != null)
            {
                mcFlyingSparksParticleSystem.Destroy();
            }


            mMotionBlur.Unload();
            mMotionBlur = null;


            // The debug line texture may never have been created, so it is disposed and cleared
            // only when present.
            if (mDEBUG_WhiteLineTexture != null)
            {
                mDEBUG_WhiteLineTexture.Dispose();
                mDEBUG_WhiteLineTexture = null;
            }


            //
            // Tell it its unloaded in there, like its suppose to
            //
            mGlobalAssetsLoaded = false;
        }


        /// <summary>
        /// Sets up the background loading thread.
        /// </summary>
        private void SetupBackgroundLoadingThread(GameTime game_time)
        {
            // Clears to the background colour on the calling thread before the worker starts, so
            // the screen does not show a stale frame during the load.
            GraphicsDevice.Clear(msBACKGROUND_COLOR);
            mLoadingScreen_BackgroundThread = new Thread(new ThreadStart(BackgroundWorkerThread));
            // The event starts unsignalled; the worker loops until StopBackgroundLoadingThread
            // sets it.
            mLoadingScreen_BackgroundThreadExit = new ManualResetEvent(false);
            // MonoGame's GL device draws on the UI thread only (elsewhere it throws and leaves
            // mcSpriteBatch begun): the loading thread gets no device; the screens put a
            // loading frame on screen before they load
            mLoadingScreen_GraphicsDevice = null;


            // The animation timer is reset and the start time stored before Start, because the
            // worker reads both as soon as it runs.
            if (mLoadingScreen_BackgroundThread != null)
            {
                mBackgroundThread_AnimationTimer = TimeSpan.Zero;
                mLoadingScreen_LoadStartTime = game_time;
                mLoadingScreen_BackgroundThread.Start();
            }
        }


        /// <summary>
        /// Stops the background loading thread.
        /// </summary>
        private void StopBackgroundLoadingThread()
        {
            if (mLoadingScreen_BackgroundThread != null)
            {
                // Sets the exit event and then blocks in Join until the worker's loop has seen it
                // and returned, so nothing from the loading thread is still running when loading
                // carries on.
                mLoadingScreen_BackgroundThreadExit.Set();
                mLoadingScreen_BackgroundThread.Join();
            }
        }


        /// <summary>
        /// Our manual loading thread.
        /// </summary>
        private void BackgroundWorkerThread()
        {
            // The stopwatch reading taken before the loop is the base for the first interval;
            // GetGameTime moves it forward on every pass.
            long then = System.Diagnostics.Stopwatch.GetTimestamp();


            // Loop until we signal the thread that it can exit
            while (mLoadingScreen_BackgroundThreadExit.WaitOne(33) == false)
            {
                // Each pass waits up to 33 ms on the exit event and then sleeps for
                // BACKGROUND_THREAD_SLEEP_TIMER, so one frame takes about the sum of the two, and
                // a stop request is seen at the next wait.
                Thread.Sleep(BACKGROUND_THREAD_SLEEP_TIMER);

                // Construct a GameTime using that info
                GameTime real_gameTime = GetGameTime(ref then);

                // Draw
                DrawLoadAnimation(real_gameTime);
            }
        }


        /// <summary>
        /// Gets the time from the system clock.
        /// </summary>
        private GameTime GetGameTime(ref long lastTime)
        {
            // Converts raw stopwatch ticks to TimeSpan ticks (100 ns each). For example, with a
            // Frequency of 10,000,000 the delta is unchanged; with 3,000,000, a delta of 100,000
            // gives 100,000 * 10,000,000 / 3,000,000 = 333,333 ticks, about 33 ms.
            long now = Stopwatch.GetTimestamp();
            long delta = now - lastTime;
            // Writes the current reading back through the ref parameter, so the next call measures
            // only the time since this one.
            lastTime = now;

            TimeSpan elapsed = TimeSpan.FromTicks(delta * TimeSpan.TicksPerSecond / Stopwatch.Frequency);
            // TotalGameTime is the load start time plus only this latest interval, not a running
            // sum; ElapsedGameTime is the interval itself, which is what the animation timer adds
            // up.
            return new GameTime(mLoadingScreen_LoadStartTime.TotalGameTime + elapsed, elapsed);
        }


        /// <summary>
        /// Draw the background thread animation.
        /// </summary>
        /// <param name="game_time">Time passed since the last call to Draw.</param>
        private void DrawLoadAnimation(GameTime game_time)
        {
            // If there is nothing to draw on or device is disposed, exit
            if (mLoadingScreen_GraphicsDevice == null || mLoadingScreen_GraphicsDevice.IsDisposed == true)
            {
                // When no loading device is assigned or it has been disposed, nothing is drawn and
                // the frame is skipped.
                return;
            }

            try
            {
                // Holds BackgroundThreadLoadingDataLock while drawing and presenting, so code that
                // takes the same lock cannot run alongside this frame.
                lock (BackgroundThreadLoadingDataLock)
                {
                    try
                    {
                        // The global mGraphics and mcSpriteBatch are passed in, so the animation
                        // draws with the same sprite batch as the rest of the game.
                        DoLoadingScreenAnimation(mGraphics, mcSpriteBatch, game_time);
                    }
                    catch
                    {
                        // DEBUG - this seems to work better when just ignoring a problem state
                    }

                    // If this call errors out, then it should be because another thread is doing a render.
                    // In this case, just exit this iteration... next one will work better, remember this is a loading screen.
                    try
                    {
                        // Present is tried even if the draw above failed; each failure is
                        // swallowed on its own.
                        mLoadingScreen_GraphicsDevice.Present();
                    }
                    catch
                    {
                        // DEBUG - this seems to work better when just ignoring a problem state
                    }
                }
            }
            catch
            {
                //
                // Garbage was generated - or invalid operation, so just exit... it will work on the next round
                //
                mLoadingScreen_GraphicsDevice = null;
            }
        }


        /// <summary>
        /// This is the do screen animation method body that all loading screens will use.
        /// </summary>
        public void DoLoadingScreenAnimation(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, GameTime game_time)
        {
            // Begin
            if (mLETTERBOXING_LetterboxingRequired == true)
            {
                // When letterboxing is needed, everything in this batch is drawn through
                // mLETTERBOX_Transform so it lines up with the letterboxed game screen; Immediate
                // mode draws each call as it is made.
                sprite_batch.Begin (SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, mLETTERBOX_Transform);
            }
            else
            {
                sprite_batch.Begin (SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            }


            // Additional stuff before splash screen is drawn
            if (mGameState == Actions.GAMESTATE_SPLASH_SCREEN)
            {
                // Only the splash screen state clears the device first; in the main menu state the
                // menu text is drawn over what is already there.
                GraphicsDevice.Clear(msBACKGROUND_COLOR);

                // Splash Screen Graphics
                mSplashScreen.DrawText(graphics, sprite_batch);
            }

            // Main Menu
            else if (mGameState == Actions.GAMESTATE_MAIN_MENU)
            {
                // Main Menu
                mMainMenu.DrawText(mGraphics, mcSpriteBatch);

            }

            // Draw Watermark stuff
            DrawWatermarkInfo();


            //
            // Animated Text
            //

            // Get Number Sequence
            mBackgroundThread_AnimationTimer += game_time.ElapsedGameTime;
            // The string grows by one character every 0.2 s and wraps after 32 steps. For example,
            // at 2.3 s the sum is 11.5, truncated to 11 characters; at 6.4 s it is 32 % 32 = 0, so
            // the string is empty again.
            int num_seq = ((int)(mBackgroundThread_AnimationTimer.TotalSeconds * 5.0f)) % 32;


            // Create Number Sequence String
            string num_seq_string = "";
            for (int i = 0; i < num_seq; ++i)
            {
                // Each character is picked anew on every frame, so the digits flicker while the
                // length grows steadily.
                if (RNG.GetRandomFloat(0, 1) < 0.5f)
                {
                    num_seq_string += "0";
                }
                else
                {
                    num_seq_string += "1";
                }
            }


            // Position Text
            float text_y = mInitialTestsIndicateMessage_Y;
            // Measuring the string and subtracting half its size centres it horizontally on
            // SCREEN_WIDTH_CENTER; an empty string measures zero wide and stays at the centre.
            Vector2 text_position = new Vector2(SCREEN_WIDTH_CENTER, text_y);
            Vector2 text_string_size = mcFont_12.MeasureString(num_seq_string);
            text_position -= (text_string_size / 2);
            // The Y coordinate is reset after the centring step, so only X is centred and the top
            // of the text stays at mInitialTestsIndicateMessage_Y.
            text_position.Y = mInitialTestsIndicateMessage_Y;


            // Text Shadow
            text_position.X -= 1;
            // Starting from the centred point (x, y), the four black copies are drawn at (x-2, y),
            // (x, y+2), (x, y) and (x-2, y+2).
            text_position.X -= 1;
            sprite_batch.DrawString(mcFont_12, num_seq_string, text_position, Color.Black);
            text_position.X += 2;
            text_position.Y += 2;
            sprite_batch.DrawString(mcFont_12, num_seq_string, text_position, Color.Black);
            text_position.Y -= 2;
            sprite_batch.DrawString(mcFont_12, num_seq_string, text_position, Color.Black);
            text_position.X -= 2;
            text_position.Y += 2;
            sprite_batch.DrawString(mcFont_12, num_seq_string, text_position, Color.Black);


            // Animated Bit Text
            Color text_color = Color.Black;
            // Black is (0, 0, 0), so adding 130 to each channel gives a mid grey (130, 130, 130)
            // with alpha unchanged.
            text_color.R += 130;
            text_color.G += 130;
            text_color.B += 130;
            
            // Moves to (x-1, y+1), the middle of the four black copies, so the grey text has a
            // one-pixel black outline on every side.
            text_position.X += 1;
            text_position.Y -= 1;
            sprite_batch.DrawString(mcFont_12, num_seq_string, text_position, text_color);


            // End
            sprite_batch.End();
        }


        /// <summary>
        /// Setup motion blur function.
        /// </summary>
        private void SetupMotionBlur()
        {
            // Motion Blur Settings
            mMotionBlur.BlurScale = 0.4f;


            // Ring
            mMotionBlur.AddModel(mRingWorld.Model, mRingWorld.SceneObject.World);
            // The ring is registered with a mask amount of 0, while ships added by
            // AddShipToExcludeFromMotionBlur get 1.0, which marks the two groups apart for the
            // blur effect. This needs mRingWorld and mMotionBlur to be loaded already.
            mMotionBlur.ModelEntities[mRingWorld.Model].CurrentMaskAmount = 0;
        }


        /// <summary>
        /// Adds a ship to exclude from motion blur.
        /// </summary>
        /// <param name="model">The model with meshes to exclude.</param>
        public void AddShipToExcludeFromMotionBlur(SceneObject ship, Model model)
        {
            // Collects every mesh of the model, so the whole ship is listed against its scene
            // object with nothing left out.
            List<ModelMesh> model_meshes_to_ignore = new List<ModelMesh>();
            foreach (ModelMesh current_meshName in model.Meshes)
            {
                model_meshes_to_ignore.Add(current_meshName);
            }
            mMotionBlur.AddSceneObject(ship, model_meshes_to_ignore.ToArray());
            // Looks up the entry just made by AddSceneObject, keyed by the same scene object, and
            // gives it the full mask amount of 1.0.
            mMotionBlur.SceneObjectEntities[ship].CurrentMaskAmount = 1.0f;
        }


        /// <summary>
        /// Clears any scene object entities for motion blur.
        /// </summary>
        public void ClearSceneObjectEntities()
        {
            // Removes the registered scene objects such as ships; the ring model added in
            // SetupMotionBlur is held in a separate model collection.
            mMotionBlur.ClearSceneObjectEntities();
        }


        /// <summary>
        /// Initialize the current particle system.
        /// </summary>
        public void InitializeCurrentParticleSystem()
        {
            // Only particle systems that exist are initialized; each gets the game's device,
            // content manager and shared sprite batch, and then has its automatic memory
            // management turned off.
            if (mcExplosionShockwaveParticleSystem != null)
            {
                mcExplosionShockwaveParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcExplosionShockwaveParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcWaveBombParticleSystem != null)
            {
                mcWaveBombParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcWaveBombParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcRingShockwaveParticleSystem != null)
            {
                mcRingShockwaveParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcRingShockwaveParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcRingSectorExplosionParticleSystem != null)
            {
                mcRingSectorExplosionParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcRingSectorExplosionParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcWarpInParticleSystem != null)
            {
                mcWarpInParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcWarpInParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcShipDeathParticleSystem != null)
            {
                mcShipDeathParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcShipDeathParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcExplosionParticleSystem != null)
            {
                mcExplosionParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcExplosionParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcExplosionDebrisParticleSystem != null)
            {
                mcExplosionDebrisParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcExplosionDebrisParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
            if (mcFlyingSparksParticleSystem != null)
            {
                mcFlyingSparksParticleSystem.AutoInitialize(GraphicsDevice, Content, mcSpriteBatch);
                mcFlyingSparksParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
        }




        /// <summary>
        /// Loads the in game assets for the selected ship.
        /// </summary>
        public void LoadInGameAssets(GameTime game_time)
        {
            // Make only if we have actually loaded all game assets.
            if (mInGameAssetsLoaded == true)
            {
                // Returns when the assets are already loaded, so a second call neither rebuilds
                // the pools nor starts another loading thread.
                return;
            }


            // The loading thread is started before any heavy work and stopped near the end of this
            // method, so the animation runs for the whole load.
            SetupBackgroundLoadingThread(game_time);


            // Instantiate
            mReplaySystem = new ReplaySystem();
            // Each manager is created and handed the game through Initialize before any
            // LoadContent call below runs.
            mReplaySystem.Initialize(this);


            mHUD = new HUD();
            mHUD.Initialize(this);


            mWaveManager = new WaveManager();
            mWaveManager.Initialize(this);


            mDrillerManager = new DrillerManager();
            mDrillerManager.Initialize(this);


            mSpawnManager = new SpawnManager();
            // SpawnManager is only initialized here; it has no LoadContent step in this method.
            mSpawnManager.Initialize(this);


            // Load
            mReplaySystem.LoadContent();


            mWaveManager.LoadContent();


            // mShipSelectMenu is not created here, so it must already be assigned;
            // UnloadInGameAssets sets it to null.
            mShipSelectMenu.LoadContent();


            // Load - Driller
            mDrillerManager.LoadContent(mSceneInterface, msWorldMatrix, SHIP_TO_RING_DISTANCE_OFFSET);


            // Load - Recons
            int num_recons_int = 0;
            // Every enemy and pickup type is loaded as a pool of fixed size up front: MAX_RECONS
            // recons, then 6 fighters, 4 scanners, 5 carriers, 10 scouts, 50 power cells, 11
            // multipliers, 1 sword, 6 atoms, MAX_QUARKS quarks and 2 boostgates.
            mRecons = new List<Recon>();
            for (num_recons_int = 0; num_recons_int < MAX_RECONS; num_recons_int++)
            {
                Recon new_recon = new Recon();
                new_recon.Initialize(this,
                    mSceneInterface,
                    "Models/Recon",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mRecons.Add(new_recon);
            }
            // The collision radius for the whole type is read from the first pool entry's bounding
            // sphere, so each pool must hold at least one entry.
            RADIUS_RECON = mRecons[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Fighters
            mFighters = new List<Fighter>();
            for (num_recons_int = 0; num_recons_int < 6; num_recons_int++)
            {
                Fighter new_recon = new Fighter();
                new_recon.Initialize(this,
                    mSceneInterface,
                    "Models/Fighter",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mFighters.Add(new_recon);
            }
            RADIUS_FIGHTER = mFighters[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Scanners
            mScanners = new List<Scanner>();
            for (num_recons_int = 0; num_recons_int < 4; num_recons_int++)
            {
                Scanner new_recon = new Scanner();
                new_recon.Initialize(this,
                    mSceneInterface,
                    "Models/Scanner",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mScanners.Add(new_recon);
            }
            RADIUS_SCANNER = mScanners[0].SceneObject.ObjectBoundingSphere.Radius;
            // Reads the projectile radius from the first scanner's first projectile, so that
            // scanner must have created at least one projectile during Initialize.
            RADIUS_SCANNER_PROJECTILE = mScanners[0].mScannerProjectiles[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Carriers
            mCarriers = new List<Carrier>();
            for (num_recons_int = 0; num_recons_int < 5; num_recons_int++)
            {
                Carrier new_recon = new Carrier();
                new_recon.Initialize(this,
                    mSceneInterface,
                    "Models/Carrier",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mCarriers.Add(new_recon);
            }
            RADIUS_CARRIER = mCarriers[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Scouts
            mScouts = new List<Scout>();
            for (num_recons_int = 0; num_recons_int < 10; num_recons_int++)
            {
                Scout new_recon = new Scout();
                new_recon.Initialize(this,
                    mSceneInterface,
                    "Models/Scout",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mScouts.Add(new_recon);
            }
            RADIUS_SCOUT = mScouts[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Power Cells
            mPowerCells = new List<PowerCell>();
            for (num_recons_int = 0; num_recons_int < 50; num_recons_int++)
            {
                PowerCell new_powerCell = new PowerCell();
                new_powerCell.Initialize(this,
                    mSceneInterface,
                    "Models/PowerCell",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mPowerCells.Add(new_powerCell);
            }
            RADIUS_POWERCELL = mPowerCells[0].SceneObject.ObjectBoundingSphere.Radius;
            // The power cell pickup radius is four times the model's bounding sphere. For example,
            // a sphere of radius 10 gives a collision radius of 40.
            RADIUS_POWERCELL *= 4;


            // Load - Multipliers
            mMultiplierModels = new List<Multiplier>();

            // The eleven values become model names: entry 0 loads
            // "Models/Multipliers/Multiplier_5" and entry 10 loads "Multiplier_100".
            // mMultiplierModelsArray must therefore have at least 11 slots.
            mMultiplierModelsArray[0] = 5;
            mMultiplierModelsArray[1] = 10;
            mMultiplierModelsArray[2] = 20;
            mMultiplierModelsArray[3] = 30;
            mMultiplierModelsArray[4] = 40;
            mMultiplierModelsArray[5] = 50;
            mMultiplierModelsArray[6] = 60;
            mMultiplierModelsArray[7] = 70;
            mMultiplierModelsArray[8] = 80;
            mMultiplierModelsArray[9] = 90;
            mMultiplierModelsArray[10] = 100;

            for (num_recons_int = 0; num_recons_int < 11; num_recons_int++)
            {
                Multiplier new_multiplierModel = new Multiplier();
                string multipler_model_path = "Models/Multipliers/Multiplier_" + mMultiplierModelsArray[num_recons_int];
                new_multiplierModel.Initialize(this,
                    mSceneInterface,
                    multipler_model_path,
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mMultiplierModels.Add(new_multiplierModel);
            }


            // Load - Swords
            mSwords = new List<Sword>();
            for (num_recons_int = 0; num_recons_int < 1; num_recons_int++)
            {
                Sword new_icon = new Sword();
                new_icon.Initialize(this,
                    mSceneInterface,
                    "Models/sword",
                    msWorldMatrix,
                    SHIP_TO_RING_DISTANCE_OFFSET);

                mSwords.Add(new_icon);
            }


            // Load - Atoms
            mAtoms = new List<Atom>();
            for (num_recons_int = 0; num_recons_int < 6; num_recons_int++)
            {
                Atom new_atom = new Atom();
                new_atom.Initialize(this, mSceneInterface, "Models/Atom", msWorldMatrix, SHIP_TO_RING_DISTANCE_OFFSET);
                mAtoms.Add(new_atom);
            }
            RADIUS_ATOM = mAtoms[0].SceneObject.ObjectBoundingSphere.Radius;


            // Load - Quarks
            mQuarks = new List<Quark>();
            for (num_recons_int = 0; num_recons_int < MAX_QUARKS; num_recons_int++)
            {
                Quark new_quark = new Quark();
                new_quark.Initialize(this, mSceneInterface, "Models/Quark", msWorldMatrix, SHIP_TO_RING_DISTANCE_OFFSET);
                mQuarks.Add(new_quark);
            }
            RADIUS_QUARK = mQuarks[0].SceneObject.ObjectBoundingSphere.Radius;
            // The quark radius is twice the bounding sphere.
            RADIUS_QUARK *= 2;


            // Load - Boostgates
            mBoostgates = new List<Boostgate>();
            for (num_recons_int = 0; num_recons_int < 2; num_recons_int++)
            {
                Boostgate new_powerCell = new Boostgate();
                new_powerCell.Initialize(this, mSceneInterface, "Models/boostgate", msWorldMatrix, SHIP_TO_RING_DISTANCE_OFFSET);
                mBoostgates.Add(new_powerCell);
            }
            // The boostgate radius is shrunk by 50 units, and the reversing buffer is set 15 units
            // past that. For example, a sphere of radius 200 gives 150 and 165.
            RADIUS_BOOSTGATE = mBoostgates[0].SceneObject.ObjectBoundingSphere.Radius - 50;
            RADIUS_BOOSTGATE_INVALID_BUFFER_FOR_REVERSING = RADIUS_BOOSTGATE + 15;


            // HUD
            mHUD.LoadContent();


            // Ship Point Light
            mShipPointLight = new PointLight();
            mShipPointLight.Name = "ShipPointLight";
            // The ship light starts red with zero intensity, a 150-unit radius, no shadows and
            // disabled, so it has no effect until gameplay code turns it on.
            mShipPointLight.DiffuseColor = Color.Red.ToVector3();
            mShipPointLight.Intensity = 0f;
            mShipPointLight.Radius = 150;
            mShipPointLight.ShadowType = ShadowType.None;
            mShipPointLight.Enabled = false;
            // Submitting the light to the light manager is what lets UnloadInGameAssets remove it
            // again later.
            mSceneInterface.LightManager.Submit(mShipPointLight);


            // Cache sun gameplay light
            mSceneInterface.LightManager.Find<ILight>("SunGameplay", out mSunGameplayLight);


            // Setup Post Processing
            SetupMotionBlur();


            // Optimize Scene
            mSceneInterface.ObjectManager.Optimize();


            // Garbage Collection
            Do_GarbageCollection();


            // Stop Background Loading Thread
            StopBackgroundLoadingThread();


            // Do It
            mInGameAssetsLoaded = true;
            // ResetElapsedTime keeps the Game loop from treating the long load as elapsed time, so
            // the next update does not try to catch up.
            ResetElapsedTime();
        }


        /// <summary>
        /// Unloads the in game assets.
        /// </summary>
        private void UnloadInGameAssets()
        {
            // Make only if we have actually loaded all game assets.
            if (mInGameAssetsLoaded == false)
            {
                // Returns when nothing is loaded, so calling this twice does no harm.
                return;
            }


            //
            // Get rid of any lingering resources (other class references not explicitly destroyed here).
            // This will prevent Game Play from working, so make sure to call LoadGameAssets() too.
            //
            mDrillerManager.UnloadContent();
            mDrillerManager = null;


            mShipSelectMenu.UnloadContent();
            // The ship select menu and the spaceship are released here as well. LoadInGameAssets
            // does not create either one again, so both must be reassigned before the next load.
            mShipSelectMenu = null;


            mSpaceShip.UnloadContent();
            mSpaceShip = null;


            mReplaySystem.UnloadContent();
            mReplaySystem = null;


            mWaveManager.UnloadContent();
            mWaveManager = null;


            // Related to boostgate
            int num_recons_int = 0;
            // Every pooled object has UnloadContent called on it before its list is cleared and
            // the field set to null, so nothing stays reachable through the lists.
            for (num_recons_int = 0; num_recons_int < mBoostgates.Count; num_recons_int++)
            {
                mBoostgates[num_recons_int].UnloadContent();
            }
            mBoostgates.Clear();
            mBoostgates = null;


            // Related to recons
            for (num_recons_int = 0; num_recons_int < mRecons.Count; num_recons_int++)
            {
                mRecons[num_recons_int].UnloadContent();
            }
            mRecons.Clear();
            mRecons = null;


            // Related to fighters
            for (num_recons_int = 0; num_recons_int < mFighters.Count; num_recons_int++)
            {
                mFighters[num_recons_int].UnloadContent();
            }
            mFighters.Clear();
            mFighters = null;


            // Related to scanners
            for (num_recons_int = 0; num_recons_int < mScanners.Count; num_recons_int++)
            {
                mScanners[num_recons_int].UnloadContent();
            }
            mScanners.Clear();
            mScanners = null;


            // Related to carriers
            for (num_recons_int = 0; num_recons_int < mCarriers.Count; num_recons_int++)
            {
                mCarriers[num_recons_int].UnloadContent();
            }
            mCarriers.Clear();
            mCarriers = null;


            // Related to scouts
            for (num_recons_int = 0; num_recons_int < mScouts.Count; num_recons_int++)
            {
                mScouts[num_recons_int].UnloadContent();
            }
            mScouts.Clear();
            mScouts = null;


            // Related to power cells
            for (num_recons_int = 0; num_recons_int < mPowerCells.Count; num_recons_int++)
            {
                mPowerCells[num_recons_int].UnloadContent();
            }
            mPowerCells.Clear();
            mPowerCells = null;


            // Related to multiplier models
            for (num_recons_int = 0; num_recons_int < mMultiplierModels.Count; num_recons_int++)
            {
                mMultiplierModels[num_recons_int].UnloadContent();
            }
            mMultiplierModels.Clear();
            mMultiplierModels = null;


            // Related to swords
            for (num_recons_int = 0; num_recons_int < mSwords.Count; num_recons_int++)
            {
                mSwords[num_recons_int].UnloadContent();
            }
            mSwords.Clear();
            mSwords = null;


            // Related to atoms
            for (num_recons_int = 0; num_recons_int < mAtoms.Count; num_recons_int++)
            {
                mAtoms[num_recons_int].UnloadContent();
            }
            mAtoms.Clear();
            mAtoms = null;


            // Related to quarks
            for (num_recons_int = 0; num_recons_int < mQuarks.Count; num_recons_int++)
            {
                mQuarks[num_recons_int].UnloadContent();
            }
            mQuarks.Clear();
            mQuarks = null;


            // HUD
            mHUD.UnloadContent();
            mHUD = null;


            // Ship Point Light
            mShipPointLight.Enabled = false;
            // Removes the light that LoadInGameAssets submitted, after first disabling it.
            mSceneInterface.LightManager.Remove(mShipPointLight);
            mShipPointLight = null;


            // Set
            mInGameAssetsLoaded = false;
        }


        /// <summary>
        /// Unloads all global and in game assets.
        /// </summary>
        protected override void UnloadContent()
        {
            // Global assets are unloaded first, then in-game assets; each call checks its own
            // loaded flag, so whatever was never loaded is skipped.
            UnloadGlobalAssets();
            UnloadInGameAssets();
        }


        #endregion


    }
}
