/*
 * Runs the play-session rules for three game modes: it starts a shared stopwatch and mode music
 * once recording begins, decides when a session ends, keeps the per-mode local best score, steps
 * through a timed game-over sequence, and draws the mode clock. Update sends each frame either to
 * the mode's update or, once mIsGameOver is set, to UpdateGameMode_GameOver. A mode update reaches
 * HandleGameOver when ForceGameOver was called or the countdown hits zero; HandleGameOver sets the
 * game-over flag, which stops the stopwatch. UpdateGameMode_GameOver only does work after
 * HandleGameOver_SettingUpForReplay has moved mGameOverStates to
 * GAMEOVER_DISPLAY_GAMEOVER_TEXTURE. No case handles GAMEOVER_INVALID, so nothing happens until
 * then. Init must run before any game, because it reads music volume from the game object and
 * clears every flag the sequence relies on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace Orbitron
{
    public class GameModeManager
    {
        //---------------------------
        //FOR THE GAME"S UNLOCKABLES
        //---------------------------
        private const int MAX_SHIPS_FOR_SURVIVAL_MODE = 1;
        /// <summary>
        /// Compared with the guardian clock's whole minutes in
        /// CheckToSeeIfWeShouldUnlockSurvivalMode, so survival unlocks once a guardian run has
        /// lasted 3 minutes.
        /// </summary>
        private const int NUM_MINUTES_BEFORE_UNLOCKING_SURVIVAL_MODE = 3;

        //---------------------------
        //FOR DURATION OF GAME OVER
        //---------------------------
        private const int MIN_TIME_GAME_OVER_STATE_FOR_COUNTDOWN_MODE = 3;
        /// <summary>
        /// Seconds the GAMEOVER_DISPLAY_GAMEOVER_TEXTURE stage lasts in each mode; the stage ends
        /// once its timer passes this value minus one, so countdown leaves after more than 2 s,
        /// survival after 4 s and guardian after 5 s.
        /// </summary>
        private const int MIN_TIME_GAME_OVER_STATE_FOR_SURVIVAL_MODE = 5;
        /// <summary>
        /// Guardian is also the default when the mode check falls through, and the ring-destruction
        /// effects are timed backwards from it: explosions after 2 s, shockwave after 3 s,
        /// game-over texture after 4 s.
        /// </summary>
        private const int MIN_TIME_GAME_OVER_STATE_FOR_GUARDIAN_MODE = 6;

        /// <summary>
        /// Base amount handed to GetFrameBasedTimer each frame of the guardian game-over stage,
        /// then subtracted from mEndOfGameMusicVolume.
        /// </summary>
        private const float MUSIC_VOLUME_DECREASE_SPEED = 0.01f;

        /// <summary>
        /// Set by Initialize, and used by nearly every method, so Initialize must come before
        /// Update or drawing.
        /// </summary>
        OrbitronGame orbitron_game = null;
        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }
        public enum eGameModes
        {
            GAME_MODE_COUNTDOWN,
            GAME_MODE_GUARDIAN,
            GAME_MODE_SURVIVAL,

            /// <summary>
            /// Count sits after the real modes, so its value equals the number of modes.
            /// </summary>
            Count
        }

        public enum eGameOverStates
        {
            GAMEOVER_INVALID,
            GAMEOVER_DISPLAY_GAMEOVER_TEXTURE,
            GAMEOVER_FADE_DOWN,
            GAME_OVER_SHOW_REPLAY_CONTROLS,
            GAMEOVER_SHOW_STATS,
            GAME_OVER_DONE,

            /// <summary>
            /// Count sits after the real states, so its value equals the number of states.
            /// </summary>
            Count
        }

        /// <summary>
        /// Chosen through the SetGameMode_ methods; Init does not reset it, so the mode outlasts a
        /// restart.
        /// </summary>
        public eGameModes mGameMode = eGameModes.GAME_MODE_COUNTDOWN;
        public bool mIsGameOver = false;
        /// <summary>
        /// Makes sure the game-over voice plays only once per game, whether HandleGameOver or the
        /// guardian timeline triggers it first.
        /// </summary>
        bool mGameOverVoiceOverAlreadyPlayed = false;
        /// <summary>
        /// Set by ForceGameOver and read by the next recording frame of any mode update; only Init
        /// clears it.
        /// </summary>
        bool mForceGameOverNextFrame = false;

        public eGameOverStates mGameOverStates = eGameOverStates.GAMEOVER_INVALID;
        /// <summary>
        /// Time spent in the current game-over stage; it builds from ElapsedGameTime and goes back
        /// to zero when a stage starts.
        /// </summary>
        private TimeSpan mGameOverState_Timer = TimeSpan.Zero;
        /// <summary>
        /// Starts at the user's music volume in Init and falls toward zero during the guardian
        /// game-over stage.
        /// </summary>
        private float mEndOfGameMusicVolume = 1.0f;
        /// <summary>
        /// With one ship, a single PlayerDies reaches zero, and the next PlayerRespawns ends a
        /// survival game.
        /// </summary>
        private int mShipsRemainingForSurvivalMode = MAX_SHIPS_FOR_SURVIVAL_MODE;
        public bool mDisplayGameOverTexture = false;

        /// <summary>
        /// Holds the last second for which a countdown beep played, so each of the final seconds
        /// beeps once and not every frame; -1 matches no second.
        /// </summary>
        private int mLastCountdownSecondBeep = -1;
        /// <summary>
        /// One-shot guards for the guardian shockwave and ring explosions, because their time
        /// checks stay true for every later frame.
        /// </summary>
        private bool mOnlyShowRingShockwaveOnce = false;
        private bool mOnlyShowSectorExplosionsOnce = false;

        /// <summary>
        /// The clock text is cached here and rebuilt only when the whole minute or second changes,
        /// so a string is not built every frame.
        /// </summary>
        private int mPreviousSecondValue = 0;
        private string mCurrentSecondString = "00";
        private int mPreviousMinuteValue = 2;
        private string mCurrentMinuteString = "";
        private string mCurrentTimeString = "";
        /// <summary>
        /// Measures elapsed play time; countdown mode turns it into time remaining in
        /// ConvertStopwatchTimerToMatchGameMode.
        /// </summary>
        private Stopwatch mStopwatchTimer = new Stopwatch();//for the game mode time.


        /// <summary>
        /// Multipliers on the score or replay border height that set where the clock's text sits
        /// vertically; DrawTime picks one from recording state and hi-def text.
        /// </summary>
        float replay_small = 0.34f;
        float replay_large = 0.24f;
        float ingame_small = 0.25f;
        float ingame_large = 0.21f;
        public void Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;
            Init();
        }

        /// <summary>
        /// Resets all session state for a new game; Initialize and GameStart both call it.
        /// </summary>
        public void Init()
        {
            SetGameOverState(false);
            mGameOverVoiceOverAlreadyPlayed = false;
            mForceGameOverNextFrame = false;
            mLastCountdownSecondBeep = -1;//reset the countdown

            mGameOverStates = eGameOverStates.GAMEOVER_INVALID;
            mGameOverState_Timer = TimeSpan.Zero;
            mDisplayGameOverTexture = false;
            mOnlyShowRingShockwaveOnce = false;
            mOnlyShowSectorExplosionsOnce = false;

            // Captured now so that the guardian fade-out starts from the player's chosen volume,
            // not from full volume.
            mEndOfGameMusicVolume = this.OrbitronGame.GetUserPreferences_MusicVolume();

            mShipsRemainingForSurvivalMode = MAX_SHIPS_FOR_SURVIVAL_MODE;

            mPreviousSecondValue = 0;
            mCurrentSecondString = "00";
            mPreviousMinuteValue = 2;
            // Gives "2:00" as the first clock text; DrawTime rebuilds it as soon as the live
            // minute differs from 2.
            mCurrentMinuteString = mPreviousMinuteValue.ToString();
            mCurrentTimeString = mCurrentMinuteString + ":" + mCurrentSecondString;

            this.OrbitronGame.Disable_RingSectorExplosion_Effect();

            // Reset stops the stopwatch and zeroes it; the mode updates then start it again on the
            // first recording frame.
            mStopwatchTimer.Reset();
        }

        public void UnloadContent()
        {
        }

        public void Update(GameTime game_time)
        {
            if (mIsGameOver)
            {
                UpdateGameMode_GameOver(game_time);
            }
            else
            {
                // Only guardian mode also checks the survival unlock, so playing that mode is the
                // only path to unlocking survival here.
                switch (mGameMode)
                {
                    case eGameModes.GAME_MODE_COUNTDOWN:
                        {
                            UpdateGameMode_Countdown(game_time);
                        }
                        break;

                    case eGameModes.GAME_MODE_GUARDIAN:
                        {
                            UpdateGameMode_Guardian(game_time);
                            CheckToSeeIfWeShouldUnlockSurvivalMode();
                        }
                        break;

                    case eGameModes.GAME_MODE_SURVIVAL:
                        {
                            UpdateGameMode_Survival(game_time);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Ends the game when forced or when the game's mode timer reads zero minutes and under one
        /// second. Otherwise it starts the stopwatch during its first elapsed second.
        /// </summary>
        public void UpdateGameMode_Countdown(GameTime game_time)
        {
            if (mIsGameOver) { return; }

            // Nothing happens until the replay system is recording, so the clock and the music
            // wait for recording to begin.
            if (this.OrbitronGame.IsReplaySystemRecording())
            {
                int minutes = this.OrbitronGame.GetGameModeTimer().Minutes;
                int seconds = this.OrbitronGame.GetGameModeTimer().Seconds;

                if (mForceGameOverNextFrame || (minutes <= 0 && seconds < 1))
                {
                    HandleGameOver(game_time);
                }
                else
                {
                    // A zero elapsed minute and second means the run has just begun. Start on a
                    // running stopwatch changes nothing, so doing this on every frame of that
                    // second is harmless, and the IsPlaying guard keeps the cue from restarting.
                    if (mStopwatchTimer.Elapsed.Minutes == 0)
                    {
                        if (mStopwatchTimer.Elapsed.Seconds == 0)
                        {
                            if (this.OrbitronGame.mcAudioManager.IsPlaying("Orbitron_Countdown") == false)
                            {
                                this.OrbitronGame.mcAudioManager.Play3DCue("Orbitron_Countdown", this.OrbitronGame.GetAudioCameraObject());
                            }

                            mStopwatchTimer.Start();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Guardian has no time limit; it only ends through ForceGameOver. Apart from that, it
        /// starts the stopwatch and guardian music the same way countdown does.
        /// </summary>
        public void UpdateGameMode_Guardian(GameTime game_time)
        {
            if (mIsGameOver) { return; }

            if (this.OrbitronGame.IsReplaySystemRecording())
            {
                if (mForceGameOverNextFrame)
                {
                    HandleGameOver(game_time);
                }
                else
                {
                    if (mStopwatchTimer.Elapsed.Minutes == 0)
                    {
                        if (mStopwatchTimer.Elapsed.Seconds == 0)
                        {
                            if (this.OrbitronGame.mcAudioManager.IsPlaying("Orbitron_Guardian") == false)
                            {
                                this.OrbitronGame.mcAudioManager.Play3DCue("Orbitron_Guardian", this.OrbitronGame.GetAudioCameraObject());
                            }

                            mStopwatchTimer.Start();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Survival shares the guardian music cue and start-up logic. It ends when forced, or
        /// through PlayerRespawns once no ships remain.
        /// </summary>
        public void UpdateGameMode_Survival(GameTime game_time)
        {
            if (mIsGameOver) { return; }

            if (this.OrbitronGame.IsReplaySystemRecording())
            {
                if (mForceGameOverNextFrame)//will be set if the player gets hit
                {
                    HandleGameOver(game_time);
                }
                else
                {
                    if (mStopwatchTimer.Elapsed.Minutes == 0)
                    {
                        if (mStopwatchTimer.Elapsed.Seconds == 0)
                        {
                            if (this.OrbitronGame.mcAudioManager.IsPlaying("Orbitron_Guardian") == false)
                            {
                                this.OrbitronGame.mcAudioManager.Play3DCue("Orbitron_Guardian", this.OrbitronGame.GetAudioCameraObject());
                            }

                            mStopwatchTimer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrements the survival ship count, clamped at zero so more deaths cannot push it
        /// negative; other modes ignore deaths here.
        /// </summary>
        public void PlayerDies()
        {
            if (mGameMode == eGameModes.GAME_MODE_SURVIVAL)
            {
                mShipsRemainingForSurvivalMode--;

                if (mShipsRemainingForSurvivalMode < 0)
                {
                    mShipsRemainingForSurvivalMode = 0;
                }
            }
        }

        /// <summary>
        /// The game ends on the respawn after the last ship is lost, not on the death itself. Both
        /// ships and the engine lens flare are then hidden so no player ship stays on screen.
        /// </summary>
        public void PlayerRespawns(GameTime game_time)
        {
            if (mGameMode == eGameModes.GAME_MODE_SURVIVAL)
            {
                if (mShipsRemainingForSurvivalMode == 0)
                {
                    HandleGameOver(game_time);
                    this.OrbitronGame.SetRedShipVisibility(false);
                    this.OrbitronGame.SetBlueShipVisibility(false);
                    this.OrbitronGame.SetLensFlareActiveState_ForShipsEngine(false);//make the lens flare go away
                }
            }
        }

        public int GetShipsRemainingForSurvivalMode()
        {
            return mShipsRemainingForSurvivalMode;
        }

        /// <summary>
        /// Runs once when a game ends: it sets the game-over flag, which stops the stopwatch, shows
        /// the texture and voice at once for countdown and survival, stores a new local best, then
        /// hands replay setup to the game object.
        /// </summary>
        private void HandleGameOver(GameTime game_time)
        {
            SetGameOverState(true);

            // Guardian is left out here because its texture and voice come later, inside the
            // GAMEOVER_DISPLAY_GAMEOVER_TEXTURE timeline.
            if (this.OrbitronGame.IsCountdownGameMode() || mGameMode == eGameModes.GAME_MODE_SURVIVAL)
            {
                mDisplayGameOverTexture = true;

                if (mGameOverVoiceOverAlreadyPlayed == false)
                {
                    this.OrbitronGame.mcAudioManager.PlayGameOverSFX();
                    mGameOverVoiceOverAlreadyPlayed = true;
                }
            }

            //check for scoring
            int curr_score = this.OrbitronGame.GetPoints();
            // At most one best score changes, and only when the current points beat it strictly; a
            // tie leaves the stored value as it is. The first branch asks the game object about
            // countdown mode, while the others check mGameMode.
            if (this.OrbitronGame.IsCountdownGameMode() && curr_score > this.OrbitronGame.mUsersLocalScore_COUNTDOWN)
            {
                this.OrbitronGame.mUsersLocalScore_COUNTDOWN = curr_score;
            }
            else if (mGameMode == eGameModes.GAME_MODE_GUARDIAN && curr_score > this.OrbitronGame.mUsersLocalScore_GUARDIAN)
            {
                this.OrbitronGame.mUsersLocalScore_GUARDIAN = curr_score;
            }
            else if (mGameMode == eGameModes.GAME_MODE_SURVIVAL && curr_score > this.OrbitronGame.mUsersLocalScore_SURVIVAL)
            {
                this.OrbitronGame.mUsersLocalScore_SURVIVAL = curr_score;
            }

            this.OrbitronGame.mAchievementManager.CheckForAChievementCondition_GET_ON_BOARD();
            this.OrbitronGame.HandleGameOver_SettingUpForReplay(game_time);
        }

        /// <summary>
        /// Moves the game-over sequence forward one frame, in this order:
        /// GAMEOVER_DISPLAY_GAMEOVER_TEXTURE, then GAMEOVER_FADE_DOWN, then
        /// GAME_OVER_SHOW_REPLAY_CONTROLS for countdown or GAMEOVER_SHOW_STATS for the other modes,
        /// then GAME_OVER_DONE.
        /// </summary>
        public void UpdateGameMode_GameOver(GameTime game_time)
        {
            if (mIsGameOver == false) { return; }

            switch (mGameOverStates)
            {
                case eGameOverStates.GAMEOVER_DISPLAY_GAMEOVER_TEXTURE:
                    {
                        mGameOverState_Timer += game_time.ElapsedGameTime;

                        // Example: in survival min_dur is 5, so the stage ends on the first frame
                        // where the timer passes 4 s.
                        int min_dur = MIN_TIME_GAME_OVER_STATE_FOR_GUARDIAN_MODE;
                        if (mGameMode == eGameModes.GAME_MODE_COUNTDOWN)
                        {
                            min_dur = MIN_TIME_GAME_OVER_STATE_FOR_COUNTDOWN_MODE;
                        }
                        else if (mGameMode == eGameModes.GAME_MODE_SURVIVAL)
                        {
                            min_dur = MIN_TIME_GAME_OVER_STATE_FOR_SURVIVAL_MODE;
                        }
                        else
                        {
                            //lower the volume for the game over state
                            mEndOfGameMusicVolume -= OrbitronGame.GetFrameBasedTimer(game_time, MUSIC_VOLUME_DECREASE_SPEED);
                            // SetVolume is only called while the value is still positive, so a
                            // negative volume is never passed to the music or ambient categories.
                            if (mEndOfGameMusicVolume > 0.0f)
                            {
                                this.OrbitronGame.mcAudioManager.SetVolume(this.OrbitronGame.mcAudioManager.mCategory_Music, mEndOfGameMusicVolume);
                                this.OrbitronGame.mcAudioManager.SetVolume(this.OrbitronGame.mcAudioManager.mCategory_AmbientLoops, mEndOfGameMusicVolume);
                            }

                            // With the guardian min_dur of 6 this happens after 3 s. The ambient
                            // and thrust sounds stop, the ring-explosion sound plays, and a 7 s
                            // camera shake plus 2 s of controller vibration begin together.
                            if (mGameOverState_Timer > TimeSpan.FromSeconds(min_dur - 3))
                            {
                                if (mOnlyShowRingShockwaveOnce == false)
                                {
                                    this.OrbitronGame.StopAllAmbientAudioForMainMenu();

                                    this.OrbitronGame.PlayRingExplodesSFX();
                                    this.OrbitronGame.mcAudioManager.Stop3DCue("SND_PlayerShip_ForwardThrustSustained");
                                    this.OrbitronGame.mcAudioManager.Stop3DCue("SND_Fighter_Thust");
                                    mOnlyShowRingShockwaveOnce = true;

                                    float shake_duration = 7.0f;
                                    float shake_magnitude = 3.0f;
                                    this.OrbitronGame.DoCameraShake(shake_magnitude, shake_duration);
                                    this.OrbitronGame.EnableMotionBlurOnRing();

                                    float vibrate_duration = 2.0f;
                                    float low_frequency_vibrate_power = 0.8f;
                                    float high_frequency_vibrate_power = 0.8f;
                                    this.OrbitronGame.SetGamePadVibration(vibrate_duration, low_frequency_vibrate_power, high_frequency_vibrate_power);
                                }
                            }

                            // After 2 s, so a second before the shockwave. Explosions go off at
                            // four ring sector positions and at four points 6400 units out along
                            // positive and negative X and Z.
                            if (mGameOverState_Timer > TimeSpan.FromSeconds(min_dur - 4))
                            {
                                if (mOnlyShowSectorExplosionsOnce == false)
                                {
                                    mOnlyShowSectorExplosionsOnce = true;

                                    for (int p = 0; p < 4; p++)
                                    {
                                        Vector3 ring_sector_pos = this.OrbitronGame.GetRingSectorPosition(p);
                                        this.OrbitronGame.Do_RingSectorExplosion_Effect(ring_sector_pos);
                                    }

                                    Vector3 right_of_ring = new Vector3(6400f, 0, 0);
                                    this.OrbitronGame.Do_RingSectorExplosion_Effect(right_of_ring);

                                    Vector3 left_of_ring = new Vector3(-6400f, 0, 0);
                                    this.OrbitronGame.Do_RingSectorExplosion_Effect(left_of_ring);

                                    Vector3 in_front_of_ring = new Vector3(0, 0, 6400f);
                                    this.OrbitronGame.Do_RingSectorExplosion_Effect(in_front_of_ring);

                                    Vector3 behind_of_ring = new Vector3(0, 0, -6400f);
                                    this.OrbitronGame.Do_RingSectorExplosion_Effect(behind_of_ring);
                                }
                            }

                            // After 4 s, the guardian game-over texture and voice appear. The
                            // shared flag means the voice still plays only once.
                            if (mGameOverState_Timer > TimeSpan.FromSeconds(min_dur - 2))
                            {
                                mDisplayGameOverTexture = true;

                                if (mGameOverVoiceOverAlreadyPlayed == false)
                                {
                                    this.OrbitronGame.mcAudioManager.PlayGameOverSFX();
                                    mGameOverVoiceOverAlreadyPlayed = true;
                                }
                            }
                        }

                        // Leaving the stage starts a fade and resets the stage timer. Guardian
                        // fades to white at speed 100; the other modes fade to black at 200.
                        if (mGameOverState_Timer > TimeSpan.FromSeconds(min_dur - 1))
                        {
                            mGameOverStates = eGameOverStates.GAMEOVER_FADE_DOWN;
                            mGameOverState_Timer = TimeSpan.Zero;

                            if (mGameMode == eGameModes.GAME_MODE_GUARDIAN)
                            {
                                this.OrbitronGame.DoFadeToWhite(100.0f, -1);
                            }
                            else
                            {
                                this.OrbitronGame.DoFadeToBlack(200.0f, -1);
                            }
                        }
                    }
                    break;

                case eGameOverStates.GAMEOVER_FADE_DOWN:
                    {
                        // This branch can run on every frame that the screen is fully covered, so
                        // the work inside it must stay harmless to repeat.
                        if (this.OrbitronGame.IsFadeToBlackFullyBlack())
                        {
                            if (mGameMode == eGameModes.GAME_MODE_GUARDIAN)
                            {
                                this.OrbitronGame.mGuardianModeRingExploded = true;
                            }
                            else
                            {
                                // Survival clears the remaining enemies while they are hidden
                                // behind the fade, and countdown takes down its game-over texture
                                // before the replay starts.
                                this.OrbitronGame.Do_GarbageCollection();

                                if (mGameMode == eGameModes.GAME_MODE_SURVIVAL)
                                {
                                    GameIsOver_DestroyAllEnemies(game_time);
                                }
                                else if (mGameMode == GameModeManager.eGameModes.GAME_MODE_COUNTDOWN)
                                {
                                    mDisplayGameOverTexture = false;
                                }
                            }
                        }

                        // The stage changes once the fade reports it is finished. Countdown goes
                        // on to replay its game; the others show stats and switch off the ring
                        // motion blur that the guardian timeline turned on.
                        if (this.OrbitronGame.IsFadingToBlack() == false)
                        {
                            if (mGameMode == eGameModes.GAME_MODE_COUNTDOWN)
                            {
                                mGameOverStates = eGameOverStates.GAME_OVER_SHOW_REPLAY_CONTROLS;
                            }
                            else
                            {
                                mGameOverStates = eGameOverStates.GAMEOVER_SHOW_STATS;
                                this.OrbitronGame.DisableMotionBlurOnRing();
                            }
                        }
                    }
                    break;

                case eGameOverStates.GAMEOVER_SHOW_STATS:
                    // Input is ignored while any fade is still running, so the player cannot leave
                    // before the stats screen is fully visible.
                    if (!this.OrbitronGame.IsFadeToBlackSystemActive())
                    {
                        if (this.OrbitronGame.KeyWasJustPressed(Keys.Enter) || this.OrbitronGame.ButtonWasJustPressed(Buttons.A))
                        {
                            this.OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionSelection", this.OrbitronGame.GetAudioCameraObject());
                            mGameOverStates = eGameOverStates.GAME_OVER_DONE;
                            this.OrbitronGame.TransitionFromGameToMainMenu(game_time);
                        }
                    }
                    break;

                // Runs for one frame only. It turns on replay, plays the countdown cue and
                // restarts the replay from the beginning, then goes to GAME_OVER_DONE, where no
                // case matches, so the sequence stops.
                case eGameOverStates.GAME_OVER_SHOW_REPLAY_CONTROLS:
                    //do all of the replay stuff
                    this.OrbitronGame.ToggleReplay();
                    this.OrbitronGame.mcAudioManager.Play3DCue("Orbitron_Countdown", this.OrbitronGame.GetAudioCameraObject());
                    this.OrbitronGame.ReplayFromTheBeginning();

                    mGameOverStates = eGameOverStates.GAME_OVER_DONE;
                    this.OrbitronGame.Do_GarbageCollection();
                    break;
            }

            if (this.OrbitronGame.IsShowInGameHUD())
            {
                // The same condition that DrawText uses before it shows the press-A prompt, so the
                // loading overlay's transparency moves only while that prompt can appear.
                if (this.OrbitronGame.mGuardianModeRingExploded || (mGameMode == eGameModes.GAME_MODE_SURVIVAL && mIsGameOver && mGameOverStates == eGameOverStates.GAMEOVER_SHOW_STATS))
                {
                    this.OrbitronGame.UpdateLoadingScreenTransparency(game_time);
                }
            }
        }

        /// <summary>
        /// Gives the game-over texture's vertical position: 50 in general, or 215 (275 with hi-def
        /// assets) while a countdown or survival game is in its first two game-over stages.
        /// Guardian always gets 50.
        /// </summary>
        public float GetGameOverTexture_VerticalPos()
        {
            float game_over_texture_height_pos = 50f;

            if (mGameMode != eGameModes.GAME_MODE_GUARDIAN)
            {
                if (mGameOverStates == eGameOverStates.GAMEOVER_DISPLAY_GAMEOVER_TEXTURE || mGameOverStates == eGameOverStates.GAMEOVER_FADE_DOWN)
                {
                    game_over_texture_height_pos = 215f;
                    if (this.OrbitronGame.ShouldUseHiDefAssets())
                    {
                        game_over_texture_height_pos = 275f;
                    }
                }
            }

            return game_over_texture_height_pos;
        }

        public void GameStart(GameTime game_time)
        {
            Init();
        }

        /// <summary>
        /// Starts the game-over sequence. It removes all enemies without awarding points, resets
        /// the stage timer, and puts the state machine in GAMEOVER_DISPLAY_GAMEOVER_TEXTURE.
        /// </summary>
        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            GameIsOver_DestroyAllEnemies(game_time);

            if (mGameMode == eGameModes.GAME_MODE_GUARDIAN)
            {
                this.OrbitronGame.SetVisibleDisance(3500f);//for the shockwave to be seen with the super far away celestial geometry
                this.OrbitronGame.Do_RingShockWave_Effect(Vector3.Zero);
            }
            else
            {
                // Other modes stop both mode music cues here; guardian keeps its music and fades
                // it out in the display stage.
                this.OrbitronGame.mcAudioManager.Stop3DCue("Orbitron_Countdown");
                this.OrbitronGame.mcAudioManager.Stop3DCue("Orbitron_Guardian");
            }

            mGameOverStates = eGameOverStates.GAMEOVER_DISPLAY_GAMEOVER_TEXTURE;
            mGameOverState_Timer = TimeSpan.Zero;
        }

        /// <summary>
        /// Destroys every active enemy, ignoring distance, with explosion effects but without
        /// adding points or spawning power cells.
        /// </summary>
        private void GameIsOver_DestroyAllEnemies(GameTime game_time)
        {
            bool regardless_of_radius = true;
            float within_this_radius = 0.0f;
            Vector3 from_this_point = Vector3.Zero;
            bool add_points_and_spawn_powercells = false;
            bool with_explosion_effect = true;
            this.OrbitronGame.DestroyAllActiveEnemies(regardless_of_radius, within_this_radius, from_this_point, 0.0f, add_points_and_spawn_powercells, with_explosion_effect, game_time);
        }

        /// <summary>
        /// Sets the game-over flag directly. Unlike SetGameOverState(true), it leaves the stopwatch
        /// running.
        /// </summary>
        public void GameEnd()
        {
            mIsGameOver = true;
        }

        public void TransitionFromGameToMainMenu()
        {
            mDisplayGameOverTexture = false;
            this.OrbitronGame.InitCameraShake();
        }

        public bool ShouldDisplayGameOverTexture()
        {
            return mDisplayGameOverTexture;
        }

        /// <summary>
        /// Draws the clock first, so it still appears when the in-game HUD is hidden. The press-A
        /// prompt appears only with the HUD on, once the guardian ring has exploded or a survival
        /// game has reached its stats screen, and not during a fade or pause.
        /// </summary>
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            DrawTime(sprite_batch, font);

            if (this.OrbitronGame.IsShowInGameHUD() == false) { return; }

            if (this.OrbitronGame.mGuardianModeRingExploded || (mGameMode == eGameModes.GAME_MODE_SURVIVAL && mIsGameOver && mGameOverStates == eGameOverStates.GAMEOVER_SHOW_STATS))
            {
                if (!this.OrbitronGame.IsFadeToBlackSystemActive() && !this.OrbitronGame.IsPauseMenuActive())
                {
                    this.OrbitronGame.Show_PressAToContinueTexture(sprite_batch);
                }
            }

            if (this.OrbitronGame.IsCountdownGameMode())
            {
                if (this.OrbitronGame.IsReplaySystemRecording())
                {
                }
            }
        }

        /// <summary>
        /// Draws the mode clock. It skips drawing when the replay HUD is hidden, or when the game
        /// is over while recording.
        /// </summary>
        private void DrawTime(SpriteBatch sprite_batch, SpriteFont font)
        {
            int num_pixels_added_when_min_is_one_digit = 18;
            if (!this.OrbitronGame.mReplaySystem.ShouldShowReplayHUD()) { return; }

            bool text_will_change = false;

            if ((mIsGameOver && this.OrbitronGame.IsReplaySystemRecording()) == false)
            {
                int minutes = this.OrbitronGame.GetGameModeTimer().Minutes;
                int seconds = this.OrbitronGame.GetGameModeTimer().Seconds;

                // Seconds get two digits and minutes stay unpadded: 1 minute 7 seconds becomes
                // "1:07".
                if (seconds != mPreviousSecondValue)
                {
                    mPreviousSecondValue = seconds;
                    mCurrentSecondString = seconds.ToString();
                    if (seconds < 10)
                    {
                        mCurrentSecondString = "0" + mCurrentSecondString;
                    }

                    text_will_change = true;
                }

                Color text_color = Color.White;
                if (mGameMode == eGameModes.GAME_MODE_COUNTDOWN)
                {
                    // Beeps for each of the last remaining seconds from 5 down to 0 in countdown;
                    // the cached value stops a second from beeping on every frame it is shown.
                    if (minutes == 0)
                    {
                        if (seconds < 6)//countdown for the last 5 seconds
                        {
                            if (mLastCountdownSecondBeep != seconds)
                            {
                                this.OrbitronGame.PlayCountdownAudio(seconds);
                                mLastCountdownSecondBeep = seconds;
                            }
                        }
                    }
                }

                if (mPreviousMinuteValue != minutes)
                {
                    mPreviousMinuteValue = minutes;
                    mCurrentMinuteString = minutes.ToString();
                    text_will_change = true;
                }

                if (text_will_change)
                {
                    mCurrentTimeString = mCurrentMinuteString + ":" + mCurrentSecondString;
                }

                Vector2 postion_to_draw_text = Vector2.Zero;
                float height = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.GetScoreborderHeight() * replay_small);
                SpriteFont display_font = this.OrbitronGame.mcFont_24;
                if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
                {
                    display_font = this.OrbitronGame.mcFont_45;
                }

                // While recording, the Y position uses the score border height times 0.21 or 0.25;
                // in replay it uses the replay border height times 0.24 or 0.34. The larger font
                // is paired with the smaller factor.
                if (this.OrbitronGame.IsReplaySystemRecording())
                {
                    if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
                    {
                        height = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.GetScoreborderHeight() * ingame_large);
                    }
                    else
                    {
                        height = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.GetScoreborderHeight() * ingame_small);
                    }
                }
                else
                {
                    if (this.OrbitronGame.ShouldUseHiDefAssets_ForText())
                    {
                        height = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.GetReplayborderHeight() * replay_large);
                    }
                    else
                    {
                        height = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.GetReplayborderHeight() * replay_small);
                    }
                }

                postion_to_draw_text.Y = height;

                if (this.OrbitronGame.IsReplaySystemRecording())
                {
                    int num_pixels_to_add_to_x_pos_for_min = num_pixels_added_when_min_is_one_digit;
                    if (minutes == 1)
                    {
                        num_pixels_to_add_to_x_pos_for_min += 8;
                    }

                    postion_to_draw_text.X = ((float)(this.OrbitronGame.SCREEN_WIDTH_CENTER) - num_pixels_to_add_to_x_pos_for_min);
                }
                // The clock is centred on the screen while recording and placed at 85% of the
                // screen width in replay.
                if (this.OrbitronGame.IsReplaySystemRecording())
                {
                    postion_to_draw_text.X = this.OrbitronGame.SCREEN_WIDTH_CENTER;
                }
                else
                {
                    postion_to_draw_text.X = (int)(OrbitronGame.SCREEN_LEFT_POS + this.OrbitronGame.gScreenSize_Width * 0.85f);
                }
                    
                Vector2 string_dims = display_font.MeasureString(mCurrentTimeString);
                // Subtracting half the measured size centres the text on that X; Y is then set
                // back so only the horizontal centring remains. Example: text 60 px wide with X at
                // 640 is drawn from 610.
                postion_to_draw_text -= string_dims / 2.0f;
                postion_to_draw_text.Y = height;
                sprite_batch.DrawString(display_font, mCurrentTimeString, postion_to_draw_text, text_color);
            }
        }

        public void SetGameMode_COUNTDOWN()
        {
            mGameMode = eGameModes.GAME_MODE_COUNTDOWN;
        }

        public void SetGameMode_GUARDIAN()
        {
            mGameMode = eGameModes.GAME_MODE_GUARDIAN;
        }

        public void SetGameMode_SURVIVAL()
        {
            mGameMode = eGameModes.GAME_MODE_SURVIVAL;
        }

        public bool IsGameOver()
        {
            return mIsGameOver;
        }

        /// <summary>
        /// Only true stops the stopwatch; false clears the flag but does not restart timing.
        /// </summary>
        public void SetGameOverState(bool state)
        {
            mIsGameOver = state;

            if (mIsGameOver)
            {
                //stop timer for game
                mStopwatchTimer.Stop();
            }
        }

        /// <summary>
        /// Requests game over for the next recording frame of the active mode update, which then
        /// calls HandleGameOver.
        /// </summary>
        public void ForceGameOver()
        {
            mForceGameOverNextFrame = true;
        }

        public TimeSpan GetGameModeTimer()
        {
            TimeSpan ret_timer = ConvertStopwatchTimerToMatchGameMode();

            return ret_timer;
        }

        public int GetMinutes()
        {
            return ConvertStopwatchTimerToMatchGameMode().Minutes;
        }

        public int GetSeconds()
        {
            return ConvertStopwatchTimerToMatchGameMode().Seconds;
        }

        /// <summary>
        /// Also pauses the stopwatch whenever the pause menu is open, so reading the clock has that
        /// side effect. Countdown mode turns elapsed time into time remaining from 3:00; other
        /// modes return elapsed time unchanged.
        /// </summary>
        private TimeSpan ConvertStopwatchTimerToMatchGameMode()
        {
            if (this.OrbitronGame.IsPauseMenuActive())
            {
                StopWatch_Pause();
            }

            if (mGameMode == eGameModes.GAME_MODE_COUNTDOWN)
            {
                int hours = 0;
                int minutes = mStopwatchTimer.Elapsed.Minutes;
                int seconds = mStopwatchTimer.Elapsed.Seconds;

                // Example: 1:15 elapsed gives minutes 1 and seconds 45, so 1:45 remains. At 0:00
                // elapsed this gives 2 and 60, which TimeSpan reads as 3:00.
                minutes = 3 - minutes - 1;
                seconds = 60 - seconds;

                // Seconds is at most 59, so 60 minus it is always at least 1; only minutes can go
                // negative. That happens at 3:00 elapsed, where -1 minute plus 60 seconds reads as
                // 0:00 and the stopwatch is paused.
                if (minutes < 0 || seconds < 0)
                {
                    StopWatch_Pause();
                }

                TimeSpan rev_count_timer = new TimeSpan(hours, minutes, seconds);
                return rev_count_timer;
            }
            else
            {
                return mStopwatchTimer.Elapsed;
            }
        }

        public void StopWatch_Pause()
        {
            if (mStopwatchTimer == null) { return; }
            if (mStopwatchTimer.IsRunning)
            {
                mStopwatchTimer.Stop();
            }
        }

        /// <summary>
        /// Start on a running stopwatch changes nothing, so resuming twice is harmless.
        /// </summary>
        public void StopWatch_Resume()
        {
            if (mStopwatchTimer == null) { return; }
            mStopwatchTimer.Start();
        }

        /// <summary>
        /// Runs on every guardian frame. It returns early once survival is unlocked or in trial
        /// mode, and otherwise unlocks survival when the game's mode timer reaches the minute
        /// limit.
        /// </summary>
        private void CheckToSeeIfWeShouldUnlockSurvivalMode()
        {
            if (this.OrbitronGame.gSURVIVAL_MODE_UNLOCKED == true) { return; }//it has been unlocked 
            if (this.OrbitronGame.IsTrialMode()) { return; }

            int minutes = this.OrbitronGame.GetGameModeTimer().Minutes;
            if (minutes >= NUM_MINUTES_BEFORE_UNLOCKING_SURVIVAL_MODE)
            {
                this.OrbitronGame.UnlockSurvivalMode();
            }
        }
    }
}
