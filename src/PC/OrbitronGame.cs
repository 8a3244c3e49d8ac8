/*
 * Mostly thin forwarding members of the game class: they pass calls on to the save/load,
 * game-mode, replay, video-mode, audio and achievement managers, and add helpers for enemy pools,
 * screen scaling and video settings kept in the registry. Enemy spawning uses fixed-size pools:
 * each EnableNext method wakes the first inactive slot, and the GetNumActive counters scan the
 * same slots. REGISTRY_GetVideoModeSettings reads a stored resolution index and hands it to
 * VideoResolutionChanged. That method rewrites the shared screen-size globals, and every
 * Calculate*BasedOnResolution helper and ShouldUseHiDefAssets reads those globals. The replay
 * state decides whether ship position, speed and the mode timer come from the live objects or from
 * the replay system.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Win32;
using EasyStorage;

using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;
using SynapseGaming.LightingSystem.Lights;



namespace Orbitron
{
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {

        public void SaveScore(bool is_auto_save)
        {
            mSaveLoadManager.SaveScore(is_auto_save);
        }

        public bool LoadScores()
        {
            return mSaveLoadManager.LoadScores();
        }

        public void SaveGameOptions()
        {
            mSaveLoadManager.SaveGameOptions();
        }

        public bool LoadGameOptions()
        { 
            bool load_successful = mSaveLoadManager.LoadGameOptions();

            return load_successful;
        }

        public void SaveAchievements()
        {
            mSaveLoadManager.SaveAchievements();
        }

        public bool LoadAchievements()
        {
            return mSaveLoadManager.LoadAchievements();
        }

        /// <summary>
        /// Loads options first, then achievements, then scores, and ignores the three success
        /// flags, so a failed load does not stop the later ones.
        /// </summary>
        public void LoadAllData()
        {
            LoadGameOptions();

            LoadAchievements();

            LoadScores();
        }


        // added accessor functions so I can access it from BoostGate.cs
        public static void SetServerName(string server_name)
        {
            mServerName = server_name;
        }

        public string GetServerName()
        {
            return mServerName;
        }

        /// <summary>
        /// Builds a one-entry page from the score list for the current mode, so only the top entry
        /// is read; if that slot stays null the result is 0.
        /// </summary>
        public int GetHighestScore()
        {
            int ret_score = 0;

            // since I just added new code to store highest score for each game mode,
            // we always only ever want the first entry in the list.
            // I hacked it so that the pagecount is basically 1 per list, and so it will
            // always only return the highest score in each list.

            int pageCount = 1;

            int listIndex = GetListIndexBasedOnGameMode();

            TopScoreEntryPC[] pageEntries = new TopScoreEntryPC[pageCount];

            // Page 0 of list listIndex; with pageCount 1, entry 0 is the best score for Countdown
            // (0), Guardian (1) or Survival (2).
            GetScores().fillPageFromFullList(listIndex, 0, pageEntries);

            if (pageEntries[0] != null)
            {
                ret_score = pageEntries[0].Score;
            }

            return ret_score;
        }

        /// <summary>
        /// Same one-entry lookup as GetHighestScore, but returns the top entry's gamertag, or an
        /// empty string when the list has no entry.
        /// </summary>
        public string GetHighestGamerTag()
        {
            string gamer_tag = "";


            // since I just added new code to store highest score for each game mode,
            // we always only ever want the first entry in the list.
            // I hacked it so that the pagecount is basically 1 per list, and so it will
            // always only return the highest score in each list.

            int pageCount = 1;

            int listIndex = GetListIndexBasedOnGameMode();

            TopScoreEntryPC[] pageEntries = new TopScoreEntryPC[pageCount];

            GetScores().fillPageFromFullList(listIndex, 0, pageEntries);

            if (pageEntries[0] != null)
            {
                gamer_tag = pageEntries[0].Gamertag;
            }

            return gamer_tag;
        }

        /// <summary>
        /// Results come back through the ref parameters, which are cleared first. With no score
        /// table, the caller's own score and the signed-in gamertag are reported as the next
        /// target.
        /// </summary>
        public void GetNextHighestScoreAndGamertagFromUser(int from_score, ref string next_highest_score, ref int next_highest_score_as_value, ref string next_highest_gamer_tag)
        {
            next_highest_score = "";
            next_highest_gamer_tag = "";
            next_highest_score_as_value = 0;

            int listIndex = GetListIndexBasedOnGameMode();

            if (GetScores() == null)
            {
                next_highest_score_as_value = from_score;
                next_highest_score = next_highest_score_as_value.ToString();
                next_highest_gamer_tag = GetSignedInGamerTag();
                return;
            }

            // The signed-in gamertag is passed along with from_score so the score table can tell
            // the user's own entry apart when it picks the next higher one.
            next_highest_score_as_value = GetScores().getNextHighestScoreFromScore(listIndex, from_score, GetSignedInGamerTag());
            next_highest_score = next_highest_score_as_value.ToString();
            next_highest_gamer_tag = GetScores().getNextHighesGamertagFromScore(listIndex, from_score, GetSignedInGamerTag());
        }

        /// <summary>
        /// Maps the active game mode to a score-list index: Countdown 0, Guardian 1, Survival 2.
        /// Survival counts only once it is unlocked (see IsSurvivalMode), so a locked Survival
        /// mode, or any other mode, falls back to 0.
        /// </summary>
        public int GetListIndexBasedOnGameMode()
        {
            int listIndex = 0;      // defaults to CountDown mode

            if (IsCountdownGameMode())
            {
                listIndex = 0;
            }
            else if (IsGuardianMode())
            {
                listIndex = 1;
            }
            else if (IsSurvivalMode())
            {
                listIndex = 2;
            }

            return listIndex;
        }

        /// <summary>
        /// Trial mode is on whenever the simulated purchase flag is false; ToggleNagScreen does
        /// nothing outside trial mode.
        /// </summary>
        public bool IsTrialMode()
        {
            return !mSimulateGameHasBeenBoughtOnPC;
        }

        /// <summary>
        /// Besides returning the viewport, this also writes it to the device when the letterbox
        /// flag is set. The largest rectangle with the letterbox aspect ratio is fitted inside the
        /// back buffer and centred.
        /// </summary>
        public Viewport GetViewPort()
        {
            if (gUSE_EVDETIXS_STUFF)
            {
                int w = mGraphics.PreferredBackBufferWidth;
                // Width-first fit, rounded to the nearest pixel. With a 1280x1024 buffer and a
                // ratio of 1.6, h = 1280/1.6 + 0.5 = 800.5, which truncates to 800. That fits, so
                // the viewport is 1280x800 at X 0, Y 512 - 400 = 112.
                int h = (int)((float)w / mLETTERBOXING_AspectRatio + 0.5f);

                // If the full width gives a height that is too tall (a wide buffer), fit to the
                // full height instead and derive the width, which pillarboxes the image.
                if (h > mGraphics.PreferredBackBufferHeight)
                {
                    h = mGraphics.PreferredBackBufferHeight;
                    w = (int)((float)h * mLETTERBOXING_AspectRatio + 0.5f);
                }

                Viewport newViewport = new Viewport();
                newViewport.X = mGraphics.PreferredBackBufferWidth / 2 - w / 2;
                newViewport.Y = mGraphics.PreferredBackBufferHeight / 2 - h / 2;
                newViewport.Width = w;
                newViewport.Height = h;
                newViewport.MinDepth = 0.0f;
                newViewport.MaxDepth = 1.0f;

                mGraphics.GraphicsDevice.Viewport = newViewport;
            }


            return mGraphics.GraphicsDevice.Viewport;
        }

        /// <summary>
        /// Resets the device viewport to the whole back buffer, with no letterboxing;
        /// VideoResolutionChanged calls it after the back buffer size changes.
        /// </summary>
        private void SetViewPort()
        {
            Viewport viewport = new Viewport(0, 0, mGraphics.PreferredBackBufferWidth, mGraphics.PreferredBackBufferHeight);

            mGraphics.GraphicsDevice.Viewport = viewport;
        }

        /// <summary>
        /// Only seconds 1 to 5 play a cue; each maps to index seconds - 1, so 3 plays entry 2. The
        /// cue table therefore needs at least five entries.
        /// </summary>
        public void PlayCountdownAudio(int seconds_remaining)
        {
            if (seconds_remaining > 0 && seconds_remaining <= 5)
            {
                mcAudioManager.Play3DCue(mCountdownAudioStrings[seconds_remaining - 1], mAudioCameraObject);

                // when a countdown audio is "played", it is automatically designated as the new voice override message
                // which means no new messages can be played until it is done playing
                mVoiceOverAudioNotToBeTrumped = mCountdownAudioStrings[seconds_remaining - 1];
            }
        }

        public void PlayRingExplodesSFX()
        {
            mcAudioManager.Play3DCue( AUDIO_STRING__SND_TheRing_Explosion, mAudioCameraObject );
        }

        public void ForceGameOver()
        {
            mGameModeManager.ForceGameOver();
        }

        public bool IsShipSelectMode()
        {
            return (mGameState == Actions.GAMESTATE_SHIP_SELECT_MENU);
        }

        public bool IsCreditsMode()
        {
            return (mGameState == Actions.GAMESTATE_CREDITS);
        }

        /// <summary>
        /// Pool allocator: wakes the first inactive recon and returns true, or returns false when
        /// all MAX_RECONS slots are busy. The other EnableNext methods work the same way with
        /// hard-coded pool sizes (6 atoms, 5 carriers, 6 fighters, 4 scanners, 10 scouts, 1 sword,
        /// 2 boostgates), and each size must not exceed its array length.
        /// </summary>
        public bool EnableNextRecon(GameTime game_time)
        {
            for (int i = 0; i < MAX_RECONS; ++i)
            {
                if (!mRecons[i].IsActive())
                {
                    mRecons[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextAtom(GameTime game_time)
        {
            for (int i = 0; i < 6; ++i)
            {
                if (!mAtoms[i].IsActive())
                {
                    mAtoms[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextCarrier(GameTime game_time)
        {
            for (int i = 0; i < 5; ++i)
            {
                if (!mCarriers[i].IsActive())
                {
                    mCarriers[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextFighter(GameTime game_time)
        {
            for (int i = 0; i < 6; ++i)
            {
                if (!mFighters[i].IsActive())
                {
                    mFighters[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextScanner(GameTime game_time)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (!mScanners[i].IsActive())
                {
                    mScanners[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextScout(GameTime game_time)
        {
            for (int i = 0; i < 10; ++i)
            {
                if (!mScouts[i].IsActive())
                {
                    mScouts[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextSword(GameTime game_time)
        {
            for (int i = 0; i < 1; ++i)
            {
                if (!mSwords[i].IsActive())
                {
                    mSwords[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        public bool EnableNextBoostgate(GameTime game_time)
        {
            for (int i = 0; i < 2; ++i)
            {
                if (!mBoostgates[i].IsActive())
                {
                    mBoostgates[i].Enable(game_time);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// While a replay is being viewed, the timer shown is the recorded one, not the live
        /// game-mode stopwatch.
        /// </summary>
        public TimeSpan GetGameModeTimer()
        {
            if (mReplaySystem.IsActive())
            {
                return mReplaySystem.GetGameModeTimer();
            }
            else
            {
                return mGameModeManager.GetGameModeTimer();
            }
        }

        public void SetLastDrillerToDie(int driller_idx)
        {
            mDrillerManager.SetLastDrillerToDie(driller_idx);
        }

        public int GetNumberOfDrillsKilled()
        {
            return mDrillerManager.GetNumberOfDrillsKilled();
        }

        public int GetNumSectorsDead()
        {
            return mRingWorld.GetNumSectorsDead();
        }

        /// <summary>
        /// Returns true once the spawn manager has cleared mEnableWaveObjects, and false while wave
        /// objects are still enabled.
        /// </summary>
        public bool HasSpawnManagerSpawnedYet()
        {
            return !mSpawnManager.mEnableWaveObjects;
        }

        public void IncrementNumActiveEnemies()
        {
            mNumActiveEnemies++;
        }

        /// <summary>
        /// Kills are added to the achievement count only while the game is not over, so enemies
        /// removed after game over are not counted.
        /// </summary>
        public void DecrementNumActiveEnemies()
        {
            mNumActiveEnemies--;

            if (!IsGameOver())
            {
                mAchievementManager.IncrementNumberOfEnemiesKilled();
            }
        }

        public int GetNumActiveEnemies()
        {
            return mNumActiveEnemies;
        }

        /// <summary>
        /// Counts by scanning the pool, so the result always matches the slots that EnableNextRecon
        /// can still use; the sword, boostgate and carrier counters below use the same loop bounds
        /// as their EnableNext methods.
        /// </summary>
        public int GetNumActiveRecons()
        {
            int count = 0;
            for (int i = 0; i < MAX_RECONS; ++i)
            {
                if (mRecons[i].IsActive())
                {
                    count++;
                }
            }

            return count;
        }

        public int GetNumActiveSwords()
        {
            int count = 0;
            for (int i = 0; i < 1; ++i)
            {
                if (mSwords[i].IsActive())
                {
                    count++;
                }
            }

            return count;
        }

        public int GetNumActiveBoostgates()
        {
            int count = 0;
            for (int i = 0; i < 2; ++i)
            {
                if (mBoostgates[i].IsActive())
                {
                    count++;
                }
            }

            return count;
        }

        public int GetNumActiveCarriers()
        {
            int count = 0;
            for (int i = 0; i < 5; ++i)
            {
                if (mCarriers[i].IsActive())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// A manager that does not exist yet is reported as not busy, so callers may go ahead.
        /// </summary>
        public bool IsSaveLoadManagerBusy()
        {
            if (mSaveLoadManager == null)
            {
                return false;
            }

            return mSaveLoadManager.IsBusy();
        }

        /// <summary>
        /// Turns the accessibility shortcut keys back on after the base exit handling, since
        /// ToggleFullScreen turns them off while in fullscreen.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            base.OnExiting(sender, args);

            ToggleAccessibilityShortcutKeys(true);
        }

        /// <summary>
        /// Two-step exit. The first call only starts the fade and returns, and the method has to be
        /// called again, from update, until the screen is fully black. Only then are the
        /// accessibility keys turned back on and the game exited.
        /// </summary>
        public void EXIT_GAME()
        {
            // 1. check if we've done the shutdown transition, if not, start it
            if (!IsFadeToBlackFullyBlack())
            {
                DoFadeToBlack(200.0f, 10);          // black during 200ms, but over 10 frames
                return;                             // return out for the fade-to-black, we'll come back in update()
            }

            ToggleAccessibilityShortcutKeys(true);

            // 2. fade to black and exit is done, quit now
            base.Exit();
        }

        public bool IsGameOver()
        {
            return mGameModeManager.IsGameOver();
        }

        /// <summary>
        /// Both conditions must hold: the game-mode manager wants the texture, and the replay
        /// system is in a state that shows its HUD.
        /// </summary>
        public bool ShouldDisplayGameOverTexture()
        {
            return (mGameModeManager.ShouldDisplayGameOverTexture() && mReplaySystem.ShouldShowReplayHUD());
        }

        public void SetGameOverState(bool state)
        {
            mGameModeManager.mIsGameOver = state;
        }

        public float GetGameOverTexture_VerticalPos()
        {
            return mGameModeManager.GetGameOverTexture_VerticalPos();
        }

        /// <summary>
        /// Treats orig_pos as a coordinate on a 1280-wide layout and rescales it only on hi-def
        /// screens (width above 1280). For example, 640 on a 1920-wide screen gives 0.5 * 1920 =
        /// 960; at 1280 or below the value is returned unchanged.
        /// </summary>
        public float CalculateHorizontalScreenPositionBasedOnResolution(float orig_pos)
        {
            if (ShouldUseHiDefAssets())
            {
                float percentage_of_screen = orig_pos / 1280.0f;
                orig_pos = percentage_of_screen * gScreenSize_Width;
            }

            return orig_pos;
        }

        /// <summary>
        /// Same idea as the horizontal version on a 720-high layout, with an extra half pixel. For
        /// example, 360 at a height of 1080 gives 0.5 * 1080 + 0.5 = 540.5.
        /// </summary>
        public float CalculateVerticalScreenPositionBasedOnResolution( float orig_pos )
        {
            if (gScreenSize_Height > 720)
            {
                float percentage_of_screen = orig_pos / 720.0f;
                orig_pos = percentage_of_screen * gScreenSize_Height;
                orig_pos += 0.5f;   // add a little extra because otherwise we can get "sub-pixel hinting" (browser term), which basically means we end up with a white line along the right/bottom edge because we're trying to render a fraction of a pixel
            }

            return orig_pos;
        }

        /// <summary>
        /// Stretches a size authored for 1280 wide by width/1280, truncating the result. For
        /// example, 100 at 1920 wide gives 150; at 1280 or below it is unchanged.
        /// </summary>
        public int CalculateWidthBasedOnResolution_ForLowResTextures(int orig_width)
        {
            if (gScreenSize_Width > 1280)
            {
                float percentage_of_screen = gScreenSize_Width / 1280.0f;
                orig_width = (int)(orig_width * percentage_of_screen);
            }

            return orig_width;
        }

        /// <summary>
        /// Vertical partner of the low-res width helper: 100 at a height of 1080 gives 100 * 1.5 =
        /// 150, and heights of 720 or below leave it unchanged.
        /// </summary>
        public int CalculateHeightBasedOnResolution_ForLowResTextures(int orig_height)
        {
            if (gScreenSize_Height > 720)
            {
                float percentage_of_screen = gScreenSize_Height / 720.0f;
                orig_height = (int)(orig_height * percentage_of_screen);
            }

            return orig_height;
        }

        /// <summary>
        /// Sizes authored for 1920 wide are scaled down only when the width is strictly between
        /// 1280 and MAX_SCREEN_SIZE_WIDTH. For example, 300 at 1600 wide gives 300 * 0.8333, which
        /// truncates to 249 or 250 depending on float rounding. At MAX or wider, or at 1280 or
        /// below, the size is unchanged.
        /// </summary>
        public int CalculateWidthBasedOnResolution_ForHighResTextures(int orig_width)
        {
            if (gScreenSize_Width > 1280 && gScreenSize_Width < MAX_SCREEN_SIZE_WIDTH)
            {
                float percentage_of_screen = gScreenSize_Width / 1920.0f;
                orig_width = (int)(orig_width * percentage_of_screen);
            }

            return orig_width;
        }

        /// <summary>
        /// Works only on hi-def screens (width above 1280). A height above MAX_SCREEN_SIZE_HEIGHT
        /// scales by 1080/height. A height between 720 and MAX, both exclusive, maps orig_height
        /// from a 1080-high layout, so 540 at a height of 900 gives 450. A height exactly at MAX,
        /// or 720 and below, leaves the value unchanged.
        /// </summary>
        public int CalculateHeightBasedOnResolution_ForHighResTextures(int orig_height)
        {
            if (ShouldUseHiDefAssets())
            {
                if (gScreenSize_Height > MAX_SCREEN_SIZE_HEIGHT)
                {
                    // math = 1080 (original 1920x1080 height) / screen_size_height
                    float percentage_of_screen = 1080.0f / gScreenSize_Height;
                    orig_height = (int)(orig_height * percentage_of_screen);
                }
                else if ( gScreenSize_Height > 720 && gScreenSize_Height < MAX_SCREEN_SIZE_HEIGHT )     // added this so that 1280x800 scales up properly
                {
                    float percentage_of_screen = orig_height / 1080.0f;
                    orig_height = (int)(gScreenSize_Height * percentage_of_screen);
                }
            }

            return orig_height;
        }

        /// <summary>
        /// Both branches reduce to orig_width * (screen/orig), so the result is the screen width,
        /// give or take one pixel from float truncation. For example, 1024 on a 1920-wide screen
        /// gives 1.875 * 1024 = 1920, and an equal width is returned as it is.
        /// </summary>
        public int ScaleWidthToFitWithinResolution_ForFullScreenTextures(int orig_width)
        {
                if (orig_width < gScreenSize_Width)
                {
                    // scaling factor that we can scale up the texture by to fit on the screen
                    float percentage_of_screen = (float)gScreenSize_Width / (float)orig_width;
                    orig_width = (int)(orig_width * percentage_of_screen);
                }
                else if (orig_width > gScreenSize_Width)
                {
                    // scaling factor that we can scale down the texture to fit on the screen
                    float percentage_of_screen = (float)orig_width / (float)gScreenSize_Width;
                    orig_width = (int)(orig_width / percentage_of_screen);
                }

            return orig_width;
        }

        /// <summary>
        /// Appends one line and moves the print position down 20 pixels. Once the position passes
        /// 600, it is pulled back by 20 and the text is replaced by the newest line. From then on,
        /// every call appends, overshoots and resets again, so only the latest line stays on
        /// screen.
        /// </summary>
        public void ConsolePrint(string text)
        {
            gConsolePrint_String += "\n" + text;   // build up the text as new lines
            gConsolePrint_YPos += 20;

            if (gConsolePrint_YPos > 600)         // wait for the text to go off the screen
            {
                gConsolePrint_YPos -= 20;         // stop the text from updating down the screen
                gConsolePrint_String = text;        // wipe the old text, so that we can build up again, with the new text in the first row
            }
        }

        public int GetNumVideoResolutionsSupported()
        {
            return mVideoModeManager.GetNumVideoResolutionsSupported();
        }

        public int GetCurrentVideoResolutionIdx()
        {
            return mVideoModeManager.GetCurrentVideoResolutionIdx();
        }

        public DisplayMode GetVideoResolutionAtIdx(int idx)
        {
            return mVideoModeManager.GetVideoResolutionAtIdx(idx);
        }

        /// <summary>
        /// Looks up the mode at the manager's current index; VideoResolutionChanged treats a null
        /// result as an unsupported mode.
        /// </summary>
        public DisplayMode GetCurrentVideoMode()
        {
            return mVideoModeManager.GetVideoResolutionAtIdx(mVideoModeManager.GetCurrentVideoResolutionIdx());
        }

        /// <summary>
        /// Switches the manager to the new index and then pushes the mode into the screen-size
        /// globals, the screen centres and the back buffer. If the mode lookup gives null, the old
        /// index is restored and false is returned. The REGISTRY_DEBUG_SetSetting calls leave a
        /// breadcrumb in the registry that marks how far the switch got.
        /// </summary>
        public bool VideoResolutionChanged(int new_resolution_idx, bool is_currently_low_res)
        {
            bool ret_val = false;

            REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - 1");

            int original_mode = mVideoModeManager.GetCurrentVideoResolutionIdx();

            // if the video resolution is changed
            mVideoModeManager.VideoResolutionChanged(new_resolution_idx);

            DisplayMode dm = GetCurrentVideoMode();

            if (dm != null)
            {
                REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - 2");

                gScreenSize_Width = dm.Width;
                gScreenSize_Height = dm.Height;

                SCREEN_WIDTH_CENTER = gScreenSize_Width / 2;               // find the center of the screen
                SCREEN_HEIGHT_CENTER = gScreenSize_Height / 2;              // find the center of the screen

                mGraphics.PreferredBackBufferWidth = gScreenSize_Width;
                mGraphics.PreferredBackBufferHeight = gScreenSize_Height;

                REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - w: " + dm.Width + " h: " + dm.Height);

                // apply the changes to our graphics
                try
                {
                    // ApplyChanges can throw when the device rejects the mode; the catch falls
                    // back to the index recorded at boot and stores that index in the registry.
                    mGraphics.ApplyChanges();
                }
                catch
                {
                    REGISTRY_DEBUG_SetSetting("mGraphics.ApplyChanges() failed!");

                    // go back to whatever we originally booted game up in
                    int initial_boot_mode = mVideoModeManager.GetInitialVideoModeIdxAtBoot();
                    mVideoModeManager.VideoResolutionChanged(initial_boot_mode);

                    dm = GetCurrentVideoMode();

                    gScreenSize_Width = dm.Width;
                    gScreenSize_Height = dm.Height;

                    SCREEN_WIDTH_CENTER = gScreenSize_Width / 2;               // find the center of the screen
                    SCREEN_HEIGHT_CENTER = gScreenSize_Height / 2;              // find the center of the screen

                    mGraphics.PreferredBackBufferWidth = dm.Width;
                    mGraphics.PreferredBackBufferHeight = dm.Height;

                    REGISTRY_SetVideoModeSettings();
                }

                REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - 4");

                bool reload_hd_assets_if_any = false;
                // True when the hi-def tier has flipped: the caller was low-res and the new width
                // is above 1280, or the caller was hi-res and it no longer is. Listeners reload
                // assets only in that case.
                if ((is_currently_low_res && ShouldUseHiDefAssets()) ||
                    ((!is_currently_low_res && !ShouldUseHiDefAssets())))
                {
                    reload_hd_assets_if_any = true;
                }

                if (mSplashScreen != null)
                {
                    mInitialTestsIndicateMessage_Y = gScreenSize_Height - 30;
                }

                // Order matters: the viewport and the cached resolution values must be updated
                // before any menu or HUD rescales from them.
                SetViewPort();

                CacheVarsBasedOnVideoResolution();

                // Other objects are told of the change only while in the main menu. Each one is
                // null-checked because it may not have been created yet.
                if (mGameState == Actions.GAMESTATE_MAIN_MENU)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (mLensFlares[i] != null)
                        {
                            mLensFlares[i].VideoResolutionChanged(reload_hd_assets_if_any);
                        }
                    }

                    if (mMainMenu != null)
                    {
                        mMainMenu.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mHUD != null)
                    {
                        mHUD.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mShipSelectMenu != null)
                    {
                        mShipSelectMenu.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mReplaySystem != null)
                    {
                        mReplaySystem.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mNagScreen != null)
                    {
                        mNagScreen.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mPauseMenu != null)
                    {
                        mPauseMenu.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mCredits != null)
                    {
                        mCredits.VideoResolutionChanged(reload_hd_assets_if_any);
                    }

                    if (mAchievementManager != null)
                    {
                        mAchievementManager.VideoResolutionChanged(reload_hd_assets_if_any);
                    }
                }

                REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - 5");

                ret_val = true;
            }
            else
            {
                // hack unsupported video modes - go back to what we were
                mVideoModeManager.VideoResolutionChanged(original_mode);
                REGISTRY_DEBUG_SetSetting("unsupported video mode setting");

                ret_val = false;
            }

            return ret_val;
        }

        /// <summary>
        /// Returns true only when the settings subkey opens and holds the video value. A failed
        /// open is swallowed and treated as missing, and the key is closed before the value is
        /// checked.
        /// </summary>
        public bool REGISTRY_DoesVideoKeyExist()
        {
            RegistryKey reg_base = null;

            try
            {
                reg_base = Registry.CurrentUser.OpenSubKey("Software\\Firebase\\OrbitronRevolution");
            }
            catch
            {
            }


            if (reg_base == null)
            {
                return false;
            }

            // get value
            Object valueAsObject = reg_base.GetValue(REGISTRY_key_value, null);
            reg_base.Close();

            if (valueAsObject != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Even though it is called bad_registry_flag, the flag is set when a stored video index
        /// exists. Holding either Shift key clears it, so the stored index is skipped. Whenever no
        /// stored value gets applied, the current index is written back.
        /// </summary>
        private void REGISTRY_GetVideoModeSettings()
        {
            bool bad_registry_flag = REGISTRY_DoesVideoKeyExist();

            // if the user is holding shift on boot, that means they had a bad registry setting
            // for their machine in the past, and they are telling the game to ignore the registry so they can bootup
            KeyboardState state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.RightShift) ||
                state.IsKeyDown(Keys.LeftShift))
            {
                bad_registry_flag = false;
            }

            bool registry_valid = false;
            if (bad_registry_flag)
            {
                RegistryKey reg_base = null;

                try
                {
                    reg_base = Registry.CurrentUser.OpenSubKey("Software\\Firebase\\OrbitronRevolution");
                }
                catch
                {
                }

                if (reg_base != null)
                {
                    // get value
                    Object valueAsObject = reg_base.GetValue(REGISTRY_key_value, null);
                    reg_base.Close();

                    if (valueAsObject != null)
                    {
                        registry_valid = true;

                        // Unboxing to int succeeds only if the value was stored as a 32-bit
                        // integer, which REGISTRY_SetVideoModeSettings does; any other registry
                        // type throws here.
                        int video_resolution_idx = (int)valueAsObject;

                        // if the user idx is out of range compared to whatever video modes are currently supported, then fallback to whatever the registry initialized us with
                        if (video_resolution_idx < 0 ||
                             (video_resolution_idx >= GetNumVideoResolutionsSupported()))
                        {
                            video_resolution_idx = (int)mVideoModeManager.GetInitialVideoModeIdxAtBoot();

                            bool is_currently_low_res = (!ShouldUseHiDefAssets());
                            bool registry_valid_inner = VideoResolutionChanged((int)video_resolution_idx, is_currently_low_res);        // this calls SetViewPort.
                            if (registry_valid_inner)
                            {
                                REGISTRY_DEBUG_SetSetting("REGISTRY_SetVideoModeSettings");
                            }
                        }
                        else
                        {
                            REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - BEFORE");

                            bool is_currently_low_res = (!ShouldUseHiDefAssets());
                            VideoResolutionChanged((int)video_resolution_idx, is_currently_low_res);        // this calls SetViewPort.

                            REGISTRY_DEBUG_SetSetting("VideoResolutionChanged() - AFTER");
                        }
                    }
                    else
                    {
                        registry_valid = false;
                    }
                }
                else
                {
                    registry_valid = false;
                }
            }

            if (!registry_valid)
            {
                REGISTRY_SetVideoModeSettings();
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it, and the current index is stored as a boxed int
        /// so that REGISTRY_GetVideoModeSettings can unbox it. Errors are swallowed, so a failed
        /// write leaves whatever value was there before.
        /// </summary>
        public void REGISTRY_SetVideoModeSettings()
        {
            RegistryKey reg_base = null;

            try
            {
                reg_base = Registry.CurrentUser.CreateSubKey("Software\\Firebase\\OrbitronRevolution");

                if (reg_base != null)
                {
                    reg_base.SetValue(REGISTRY_key_value, (object)GetCurrentVideoResolutionIdx());
                }
            }
            catch
            {
            }

            if (reg_base != null)
            {
                reg_base.Close();
            }

        }

        /// <summary>
        /// Each call overwrites the one debug value, so only the last message is kept; after a
        /// crash during a resolution change it shows the last step that was reached.
        /// </summary>
        public void REGISTRY_DEBUG_SetSetting(string str)
        {
            RegistryKey reg_base = null;

            try
            {
                reg_base = Registry.CurrentUser.CreateSubKey("Software\\Firebase\\OrbitronRevolution");

                if (reg_base != null)
                {
                    reg_base.SetValue(REGISTRY_DEBUG_key_value, (object)str);
                }
            }
            catch
            {
            }

            if (reg_base != null)
            {
                reg_base.Close();
            }

        }


        public bool IsGameSuspended()
        {
            return mGameSuspended;
        }

        /// <summary>
        /// Suspending silences non-ambient audio, pauses everything, and freezes the mode
        /// stopwatch, the multiplier stopwatch and the trial timer, but only during a live game
        /// that is not over. Resuming undoes the same steps under the same game-state test, so the
        /// pause and resume calls stay paired.
        /// </summary>
        private void SuspendGame(bool state)
        {
            mGameSuspended = state;

            if (mGameSuspended)
            {
                if (mcAudioManager != null)
                {
                    mcAudioManager.StopAllNonAmbientAudio();
                    mcAudioManager.PauseAllAudio();
                }

                if (mGameState == Actions.GAMESTATE_GAME && !IsGameOver() && mGameModeManager != null)
                {
                    mGameModeManager.StopWatch_Pause();
                    MultiplierStopWatch_Pause();

                    mTrialModeTimer.Stop();
                }

            }
            else
            {
                if (mcAudioManager != null)
                {
                    // A paused Countdown replay keeps its audio paused on resume; in every other
                    // case all audio resumes.
                    if (IsCountdownGameMode() &&
                         mReplaySystem.IsActive() &&
                         !IsReplaySystemRecording() &&
                         IsReplaySystemPaused() )
                    {
                        // do nothing
                    }
                    else
                    {
                        mcAudioManager.ResumeAllAudio();
                    }
                }

                if (mGameState == Actions.GAMESTATE_GAME && !IsGameOver()  && mGameModeManager != null)
                {
                    mGameModeManager.StopWatch_Resume();
                    MultiplierStopWatch_Resume();

                    mTrialModeTimer.Start();
                }
            }

            // The HUD is told about the suspend only after in-game assets exist, because mHUD is
            // not ready before that.
            if (AreInGameAssetsLoaded())
            {
                mHUD.Suspend(mGameSuspended);
            }
        }

        /// <summary>
        /// Any width above 1280 selects hi-def assets; the height is ignored.
        /// </summary>
        public bool ShouldUseHiDefAssets()
        {
            return (gScreenSize_Width > 1280);
        }
        /// <summary>
        /// Text also needs a height above 900, so 1920x1080 uses hi-def text but 1440x900 does not.
        /// </summary>
        public bool ShouldUseHiDefAssets_ForText()
        {
            return (gScreenSize_Width > 1280 && gScreenSize_Height > 900);
        }

        /// <summary>
        /// Sets the global unlock flag, which IsSurvivalMode and GetListIndexBasedOnGameMode depend
        /// on, and saves it right away through the options save. The announcement is marked as the
        /// voice-over that other messages must not cut off.
        /// </summary>
        public void UnlockSurvivalMode()
        {
            mcAudioManager.Play3DCue(AUDIO_STRING__SND_ExtraModeUnlocked, mAudioCameraObject);
            gSURVIVAL_MODE_UNLOCKED = true;

            mVoiceOverAudioNotToBeTrumped = AUDIO_STRING__SND_ExtraModeUnlocked; // survival mode unlocked

            // save game
            SaveGameOptions();
        }

        /// <summary>
        /// Static so that code without a game instance can set the message; the getter is an
        /// instance method that reads the same static field.
        /// </summary>
        public static void SetOnlineSystemMessage(string message)
        {
            mOnlineSystemMessage = message;
        }

        public string GetOnlineSystemMessage()
        {
            return mOnlineSystemMessage;
        }

        public static void SetOnlineSystemMessage_Detailed(string message)
        {
            mOnlineSystemMessage_Detailed = message;
        }

        public string GetOnlineSystemMessage_Detailed()
        {
            return mOnlineSystemMessage_Detailed;
        }

        public void EnsureScoreboardAndLocalScoresAreInSync()
        {
            return;  // no leaderboards on PC, so dont worry basically
        }

        public int GetCurrentPowerAvailable()
        {
            return mSpaceShip.GetCurrentPowerAvailable();
        }

        public int GetDefaultPowerWhenGameStarts()
        {
            return mSpaceShip.mDefaultPowerWhenGameStarts;
        }

        public bool HasPlayerUsedTurboThisGame()
        {
            return mSpaceShip.mHasUsedTurboThisGame;
        }

        public bool IsSignInRequired()
        {
            return false;
        }

        public void ResetAllAchievements()
        {
            mAchievementManager.ResetAllAchievements();
        }

        public void SetMainMenuStateTo_LOADINGSCREEN()
        {
            mMainMenu.mState = MainMenu.Actions.MENU_SUBMENU_LOADINGSCREEN;
        }

        public bool IsUserInScoreboard(int listIndex_gameMode)
        {
            if (mMainMenu == null)
            {
                return false;
            }

            return mMainMenu.IsUserInScoreboard(listIndex_gameMode);
        }

        /// <summary>
        /// Both stopwatch helpers do nothing before the stopwatch exists. Resume calls Start
        /// without checking, which has no effect on a Stopwatch that is already running.
        /// </summary>
        public void MultiplierStopWatch_Pause()
        {
            if (mMultiplier_Stopwatch == null)
            {
                return;
            }

            if (mMultiplier_Stopwatch.IsRunning)
            {
                mMultiplier_Stopwatch.Stop();
            }
        }

        public void MultiplierStopWatch_Resume()
        {
            if (mMultiplier_Stopwatch == null)
            {
                return;
            }

            mMultiplier_Stopwatch.Start();
        }

        /// <summary>
        /// XOR of every character's code, as two uppercase hex digits. For example, "AB" gives 0x41
        /// ^ 0x42 = 0x03, so "03". An empty string returns an empty string, a null argument throws
        /// at sentence[0], and a character above 255 makes Convert.ToByte throw OverflowException.
        /// </summary>
        public static String getChecksum(String sentence)
        {
            if (sentence == "")
            {
                return "";
            }

            int crc = System.Convert.ToByte(sentence[0]);

            for (int i = 1; i < sentence.Length; i++)
            {
                crc ^= System.Convert.ToByte(sentence[i]);
            }

            return crc.ToString("X2");
        }

        public bool DoesGameNeedToSaveScores()
        {
            bool save_scores = false;

            save_scores = save_scores && mSaveRequired;

            return save_scores;
        }


        public void SetGameNeedsToSaveScores(bool state)
        {
            mSaveRequired = state;
        }



        public bool ENCRYPTION_HasFileBeenTamperedWith()
        {
            bool ret = false;
            ret = ret && mFileHasBeenTamperedWith;

            return ret;
        }

        public void ENCRYPTION_SetFileBeenTamperedWith(bool state)
        {
            mFileHasBeenTamperedWith = state;
        }

        /// <summary>
        /// Swaps the two bytes inside each 16-bit half of the value, so applying it twice gives
        /// back the original. For example, 0x00010203 has the bytes 03 02 01 00, which become 02 03
        /// 00 01, read back as 0x01000302.
        /// </summary>
        public static int GarbleScore(int orig_score)
        {
            byte[] byteArray = BitConverter.GetBytes(orig_score);
            byte[] backwardsByteArray = BitConverter.GetBytes(orig_score);
            byteArray[0] = backwardsByteArray[1];
            byteArray[1] = backwardsByteArray[0];
            byteArray[2] = backwardsByteArray[3];
            byteArray[3] = backwardsByteArray[2];

            return BitConverter.ToInt32(byteArray, 0);
        }


        /// <summary>
        /// After the switch, the HUD render targets are rebuilt because they become invalid. The
        /// HUD is then flagged to rescale, but not to reload, its assets. The accessibility
        /// shortcut keys are off in fullscreen and on in a window.
        /// </summary>
        public void ToggleFullScreen()
        {
            mGraphics.ToggleFullScreen();

            mGraphics.ApplyChanges();

            if (AreInGameAssetsLoaded())
            {
                mHUD.LoadAllRenderTargetObjects();  // load all the render targets again (toggling fullscreen causes them to go invalid)

                mHUD.mLoadAssetsAfterSuspendedGameRequired = false;
                mHUD.mScaleAssetsAfterSuspendedGameRequired = true;
            }

            if (mGraphics.IsFullScreen)
            {
                ToggleAccessibilityShortcutKeys(false);
            }
            else
            {
                ToggleAccessibilityShortcutKeys(true);
            }
        }

        public int GetScoreborderHeight()
        {
            return mHUD.mScoreBorder_Height;
        }

        public int GetReplayborderHeight()
        {
            return mReplaySystem.mReplayScore_Height;
        }

        public void SetGameMode_COUNTDOWN()
        {
            mGameModeManager.SetGameMode_COUNTDOWN();
        }

        public void SetGameMode_GUARDIAN()
        {
            mGameModeManager.SetGameMode_GUARDIAN();
        }

        public void SetGameMode_SURVIVAL()
        {
            mGameModeManager.SetGameMode_SURVIVAL();
        }

        public bool IsCountdownGameMode()
        {
            return (mGameModeManager.mGameMode == GameModeManager.eGameModes.GAME_MODE_COUNTDOWN);
        }

        public bool IsGuardianMode()
        {
            return (mGameModeManager.mGameMode == GameModeManager.eGameModes.GAME_MODE_GUARDIAN);
        }

        /// <summary>
        /// Reports false while Survival is locked, even if the manager's mode is set to Survival.
        /// </summary>
        public bool IsSurvivalMode()
        {
            if (!gSURVIVAL_MODE_UNLOCKED)
            {
                return false;
            }
            return (mGameModeManager.mGameMode == GameModeManager.eGameModes.GAME_MODE_SURVIVAL);
        }

        public void SaveDataBeforeReplay()
        {
            mReplaySystem.SaveDataBeforeReplay();
        }

        public void LoadDataAfterReplay()
        {
            mReplaySystem.LoadDataAfterReplay();
        }

        /// <summary>
        /// Garbage is collected only when the toggle closed the menu, not when it opened it.
        /// </summary>
        public void TogglePauseMenu()
        {
            mPauseMenu.Toggle();

            if (!mPauseMenu.IsEnabled())
            {
                Do_GarbageCollection();
            }
        }

        public void AskIfUserWantsToQuit()
        {
            mPauseMenu.AskIfUserWantsToQuit();
        }

        /// <summary>
        /// Before the global assets are loaded, the pause menu object may not exist, so it is
        /// reported as inactive.
        /// </summary>
        public bool IsPauseMenuActive()
        {
            if (!mGlobalAssetsLoaded)
            {
                return false;
            }

            return mPauseMenu.IsEnabled();
        }


        /// <summary>
        /// Does nothing for a bought game. As with the pause menu, memory is collected only when
        /// the screen has just been closed.
        /// </summary>
        public void ToggleNagScreen(bool is_end_of_trial_mode)
        {
            if (!IsTrialMode())
            {
                return;
            }

            mNagScreen.Toggle(is_end_of_trial_mode);

            if (!mNagScreen.IsEnabled())
            {
                Do_GarbageCollection(); // when we close this, we want to empty all local vars
            }
        }

        public bool IsNagScreenActive()
        {
            if (!mGlobalAssetsLoaded)
            {
                return false;
            }

            return mNagScreen.IsEnabled();
        }

        /// <summary>
        /// Switches between live play and viewing the replay. Blur is turned off and input is
        /// flushed first, so the press that opened the replay is not read again. On entry, audio is
        /// paused, live state is saved, and the replay starts paused at its end; on exit, the saved
        /// state is restored and recording starts again.
        /// </summary>
        public void ToggleReplay()
        {
            DisableMotionBlurOnRing();
            FlushKeyboardAndController();

            if (IsReplaySystemRecording())
            {
                mcAudioManager.StopAllNonAmbientAudio();
                mcAudioManager.PauseAllAudio();

                mReplaySystem.SaveDataBeforeReplay();
                mReplaySystem.JumpToEnd();
                mReplaySystem.mState = ReplaySystem.Actions.REPLAY_PAUSED;

                mReplaySystem.SetIsActive(true);
            }
            else
            {
                mcAudioManager.ResumeAllAudio();

                mReplaySystem.LoadDataAfterReplay();

                mReplaySystem.mState = ReplaySystem.Actions.REPLAY_RECORDING;

                mReplaySystem.SetIsActive(false);
            }
        }

        /// <summary>
        /// Live data is saved only while recording, so calling this again during playback does not
        /// overwrite the saved live state with replay state. The ship is then reset, the replay is
        /// rewound and playback starts.
        /// </summary>
        public void ReplayFromTheBeginning()
        {
            if (IsReplaySystemRecording())
            {
                mReplaySystem.SaveDataBeforeReplay();
            }

            mSpaceShip.ReplayFromTheBeginning();

            mReplaySystem.JumpToBeginning();

            mReplaySystem.Play();
        }

        public void RestartRecording()
        {
            mReplaySystem.RestartRecording();
        }

        /// <summary>
        /// A missing replay system counts as recording, and so does every non-Countdown mode, so
        /// replay viewing only happens in Countdown. Callers use this to choose between live and
        /// recorded ship data.
        /// </summary>
        public bool IsReplaySystemRecording()
        {
            if (mReplaySystem == null)
            {
                return true;
            }

            return (mGameModeManager.mGameMode != GameModeManager.eGameModes.GAME_MODE_COUNTDOWN ||
                    mReplaySystem.mState == ReplaySystem.Actions.REPLAY_RECORDING);
        }

        private bool IsReplaySystemInFastForward()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PLAYING_FAST_FORWARD);
        }

        private bool IsReplaySystemInFastReverse()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PLAYING_FAST_REVERSE);
        }

        public bool IsReplaySystemPaused()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PAUSED);
        }

        public bool IsReplaySystemPlayingForward()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PLAYING_FORWARD);
        }

        public bool IsReplaySystemPlayingFastForward()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PLAYING_FAST_FORWARD);
        }

        public bool IsReplaySystemPlayingFastReverse()
        {
            return (mReplaySystem.mState == ReplaySystem.Actions.REPLAY_PLAYING_FAST_REVERSE);
        }

        public ObjectEntity GetSpaceship()
        {
            return mSpaceShip;
        }

        /// <summary>
        /// While a replay is viewed, the ship position comes from the recording; otherwise it comes
        /// from the live ship.
        /// </summary>
        public Vector3 GetSpaceshipPos()
        {

            if (IsReplaySystemRecording())
            {
                return mSpaceShip.Position;
            }
            else
            {
                return mReplaySystem.GetShipPos();
            }
        }

        public float GetSpaceshipSpeedIncreasePerFrame()
        {
            if (IsReplaySystemRecording())
            {
                return mSpaceShip.mShipSpeedIncreasePerFrame;
            }
            else
            {
                return mReplaySystem.GetShipSpeedIncreasePerFrame();
            }
        }

        public void SetSpaceshipPos(Vector3 pos)
        {
            mSpaceShip.Position = pos;
        }

        /// <summary>
        /// The ship's rotation is kept in the first renderable mesh's MeshToObject matrix, and the
        /// setter below writes the same matrix.
        /// </summary>
        public Matrix GetSpaceshipRot()
        {
            return mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject;
        }


        public void SetSpaceshipRot(Matrix rot)
        {
            mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }


        /// <summary>
        /// Speed is the per-frame increase from the live or recorded source, with negative values
        /// clamped to 0.
        /// </summary>
        public float GetSpaceshipSpeed()
        {
            float speed = GetSpaceshipSpeedIncreasePerFrame();
            if (speed < 0.0f)
            {
                speed = 0.0f;
            }
            return speed;
        }

        public bool GetIsSpaceshipActive()
        {
            return mSpaceShip.IsActive();
        }

        public bool GetIsSpaceshipMovingLeft()
        {
            return mSpaceShip.IsMovingLeft();
        }
    }




}
