using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using EasyStorage;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    /// <summary>
    /// Keeps track of all information necessary to replay the player's last game.
    /// Allows the player to pause, play, fast-forward and rewind the replay.
    /// </summary>
    public class ReplaySystem
    {
        /// <summary>
        /// Playback mode that Update dispatches on. Only RECORDING, PLAYING_FORWARD and
        /// PLAYING_REVERSE get a call in Update. The two fast modes move the frame only inside
        /// StepForwardFast and StepReverseFast, which ProcessInput calls on each update while a
        /// trigger or arrow key stays held. Count equals the number of values listed before it.
        /// </summary>
        public enum Actions
        {
            REPLAY_PAUSED,
            REPLAY_RECORDING,
            REPLAY_PLAYING_FORWARD,
            REPLAY_PLAYING_REVERSE,
            REPLAY_PLAYING_FAST_FORWARD,
            REPLAY_PLAYING_FAST_REVERSE,

            Count
        }

        /// <summary>
        /// Control that currently has focus on the replay HUD. ProcessInput sets it from input and
        /// then acts on it. Focusing PAUSE or PLAY forces the matching state. The camera, restart
        /// and hide textures highlight from this value, while the transport buttons highlight from
        /// mState instead.
        /// </summary>
        public enum eReplayButtons
        {
            REPLAY_BUTTON__PLAY,
            REPLAY_BUTTON__PAUSE,
            REPLAY_BUTTON__REWIND,
            REPLAY_BUTTON__FAST_FORWARD,
            REPLAY_BUTTON__CAMERA,
            REPLAY_BUTTON__TOGGLE_HUD,
            REPLAY_BUTTON__RESTART
        }

        // Constants
        private const int NUM_MINUTES_TO_RECORD = 3;
        private const int NUM_SECONDS_PER_MINUTE = 60;
        private const int NUM_FRAMES_PER_SECOND = 60;
        /// <summary>
        /// Pool size in frames: (3 * 60 + 1) * 60 = 181 * 60 = 10860 slots, one per recorded
        /// update. At 60 recorded frames per second that is 181 seconds before Record starts
        /// recycling the oldest slot.
        /// </summary>
        private const int MAX_REPLAY_BUFFERSIZE = (NUM_MINUTES_TO_RECORD * NUM_SECONDS_PER_MINUTE + 1) * NUM_FRAMES_PER_SECOND;//a little over 3 minutes are recorded at a time;

        /// <summary>
        /// Lowest frame that JumpToBeginning and StepReverseFast move to. Slot 0 is still written
        /// by Record, but these navigation methods never land on it. ProcessInput stops the rewind
        /// sound once the frame equals this value.
        /// </summary>
        private const int REPLAY_BUFFER_FIRST_FRAME = 1;

        /// <summary>
        /// Frames moved per update in fast-forward and fast-rewind, against one per update in
        /// Playback_Forward, so scanning runs at twice normal speed. Example: frame 300 becomes
        /// 302, 304, 306 over three held updates.
        /// </summary>
        private const int NUM_FRAMES_FOR_QUICK_SCANNING = 2;

        /// <summary>
        /// Game whose live state Record copies, and whose audio, fade, camera, input and layout
        /// helpers the playback code drives. It is set by Initialize and read through the
        /// OrbitronGame property.
        /// </summary>
        private OrbitronGame orbitron_game;
        /// <summary>
        /// True only while replay controls are active. It gates ProcessInput in Update and the
        /// button strip in DrawText. SetIsActive keeps it false in guardian and survival modes, and
        /// Reset clears it.
        /// </summary>
        private bool mIsActive = false;

        /// <summary>
        /// Current mode, public so the game can read and set it. GameStart sets RECORDING only in
        /// countdown mode, while GameEnd and Pause set PAUSED. Reset leaves it alone.
        /// </summary>
        public Actions mState = Actions.REPLAY_PAUSED;
        /// <summary>
        /// Starts on PLAY. Initialize restores this, but Reset does not.
        /// </summary>
        public eReplayButtons mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;

        // Data
        private List<ReplayData> mReplayData;

        /// <summary>
        /// During recording, this is the slot the next Record call fills and the one
        /// RecordParticleEvent and RecordAudioEvent write into. During playback it is the frame
        /// being shown. The navigation methods keep it between REPLAY_BUFFER_FIRST_FRAME and
        /// mLastValidRecordedFrame. mReplayData above holds MAX_REPLAY_BUFFERSIZE slots allocated
        /// once by Initialize, and every index here assumes they all exist.
        /// </summary>
        public int mCurrentFrameInBuffer = 0;
        /// <summary>
        /// Frame shown on the previous step. The event getters report something only when it
        /// differs from mCurrentFrameInBuffer. The jump methods set it equal to the current frame,
        /// so nothing fires on the first frame after a jump.
        /// </summary>
        public int mPreviousFrameInBuffer = 0;
        /// <summary>
        /// Number of frames Record has written, which is also the index of the first unwritten
        /// slot. Example: after five Record calls it is 5 and the newest data sits in slot 4, which
        /// is why GetBufferIndex steps back one when the current frame equals it. It is capped at
        /// 10859 once the pool wraps.
        /// </summary>
        public int mLastValidRecordedFrame = 0;

        /// <summary>
        /// Last score, multiplier high-water mark, wave and power-cell values that DrawText turned
        /// into text, paired with the m...AsString fields at the end of the class. ToString runs
        /// only when the live value differs from these. Reset puts them back to 0.
        /// </summary>
        private int mPreviousPointsAsValue = 0;
        private int mPreviousMultiplierAsValue = 0;
        private int mPreviousWaveAsValue = 0;
        private int mPreviousPowerCellsAsValue = 0;

        /// <summary>
        /// Size of the score HUD texture after scaling for the current resolution.
        /// SetVarsBasedOnResolution computes it, so it stays zero until LoadContent runs.
        /// </summary>
        public int mReplayScore_Width;
        public int mReplayScore_Height;

        // GUI Objects
        public Texture2D mReplayBackground;
        /// <summary>
        /// Left and right stats panels drawn under the score, multiplier, wave and power-cell
        /// numbers in DrawText.
        /// </summary>
        private Texture2D mStatsHUD_1;
        private Texture2D mStatsHUD_2;
        private Texture2D mReplayScoreHUD;
        /// <summary>
        /// Gamepad-style button images, one unselected and one selected per control. The matching
        /// *_PC set below replaces them when OrbitronGame.mUserIsEnteringGameWithKeyboard is true.
        /// </summary>
        private Texture2D mReplay_Rewind_UNSELECTED;
        private Texture2D mReplay_Rewind_SELECTED;
        private Texture2D mReplay_Play_UNSELECTED;
        private Texture2D mReplay_Play_SELECTED;
        private Texture2D mReplay_Pause_UNSELECTED;
        private Texture2D mReplay_Pause_SELECTED;
        private Texture2D mReplay_Forward_UNSELECTED;
        private Texture2D mReplay_Forward_SELECTED;
        private Texture2D mReplay_Camera_UNSELECTED;
        private Texture2D mReplay_Camera_SELECTED;
        private Texture2D mHide_HUD_UNSELECTED;
        private Texture2D mHide_HUD_SELECTED;
        private Texture2D mHide_RESTART_UNSELECTED;
        private Texture2D mHide_RESTART_SELECTED;

        /// <summary>
        /// Keyboard versions of the button images. The Get_*_Button helpers choose between them
        /// with the same highlight rules as the gamepad set.
        /// </summary>
        private Texture2D mReplay_Rewind_UNSELECTED_PC;
        private Texture2D mReplay_Rewind_SELECTED_PC;
        private Texture2D mReplay_Play_UNSELECTED_PC;
        private Texture2D mReplay_Play_SELECTED_PC;
        private Texture2D mReplay_Pause_UNSELECTED_PC;
        private Texture2D mReplay_Pause_SELECTED_PC;
        private Texture2D mReplay_Forward_UNSELECTED_PC;
        private Texture2D mReplay_Forward_SELECTED_PC;
        private Texture2D mReplay_Camera_UNSELECTED_PC;
        private Texture2D mReplay_Camera_SELECTED_PC;
        private Texture2D mHide_HUD_UNSELECTED_PC;
        private Texture2D mHide_HUD_SELECTED_PC;
        private Texture2D mHide_RESTART_UNSELECTED_PC;
        private Texture2D mHide_RESTART_SELECTED_PC;

        /// <summary>
        /// When false, DrawText returns at once, hiding both the button strip and the debug state
        /// text. Reset and a successful SetIsActive(true) turn it back on, and ToggleReplayHUD
        /// flips it.
        /// </summary>
        public bool mShowReplayHUD = true;

        // Default camera comes from the game
        // Custom camera (instead of game cam) is allowed during replay only
        private float debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = 0f;
        /// <summary>
        /// These debug offsets, together with the horizontal one above, are nudged by
        /// ProcessCameraMovementInput from the numeric keypad while debug info is shown.
        /// GetReplayCam_ViewMatrix adds them on top of each custom camera's preset. Reset does not
        /// clear them, so nudges carry over between replays.
        /// </summary>
        private float debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP = 0f;
        private float debug_DISTANCE_AWAY_FROM_SHIP_OFFSET = 0f;
        private float debug_EXTRA_TILT_ROTATION = 0f;

        /// <summary>
        /// Working camera offsets that GetReplayCam_ViewMatrix overwrites on every call for the
        /// selected custom camera. The initial values here apply only if the camera matches none of
        /// the switch cases. Horizontal and tilt feed rotation matrices, so they are radians.
        /// Vertical and distance are position units.
        /// </summary>
        private float HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = 0f;
        private float VERTICAL_DISTANCE_OFFSET_FROM_SHIP = 10f;
        private float DISTANCE_AWAY_FROM_SHIP_OFFSET = 20f;
        private float EXTRA_TILT_ROTATION = 0f;

        /// <summary>
        /// Wraps orbitron_game. The class reaches the game through this property, so with a null
        /// value any method that touches the game throws.
        /// </summary>
        public OrbitronGame OrbitronGame
        {
            get
            {
                return orbitron_game;
            }

            set
            {
                orbitron_game = value;
            }
        }

        /// <summary>
        /// Stores the game, returns to paused with PLAY focused, and allocates the whole pool up
        /// front: 10860 ReplayData objects, each Init'd once. It must run before Reset, Record,
        /// Update or any getter, because they index mReplayData without checks.
        /// </summary>
        public void Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;

            mState = Actions.REPLAY_PAUSED;
            mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;

            // Allocate space for replay 
            mReplayData = new List<ReplayData>();

            // Filling every slot now lets Record and the getters index any frame from 0 to 10859
            // without the list growing during play.
            for (int i = 0; i < MAX_REPLAY_BUFFERSIZE; ++i)
            {
                ReplayData new_replay_data = new ReplayData();
                new_replay_data.Init();

                mReplayData.Add(new_replay_data);
            }
        }

        /// <summary>
        /// Initializes replay system.
        /// </summary>
        public void Reset()
        {
            // Clears the buffer for a new recording: the replay becomes inactive, the frame
            // counters return to 0, the HUD is shown again and every slot is re-Init'd. mState and
            // the focused button are left unchanged, so callers such as GameStart and GameEnd set
            // the state themselves.
            mIsActive = false;

            mCurrentFrameInBuffer = 0;
            mPreviousFrameInBuffer = 0;
            mLastValidRecordedFrame = 0;
            mShowReplayHUD = true;

            // Record never touches a slot's particle or audio event entries. Whatever Init leaves
            // in them is what RecordParticleEvent and RecordAudioEvent find when looking for a
            // free entry.
            for (int i = 0; i < MAX_REPLAY_BUFFERSIZE; ++i )
            {
                mReplayData[i].Init();
            }

            // Pairing a value of 0 with the text "0" keeps the cache consistent. A live value of 0
            // then shows "0" without calling ToString, and any other value triggers a rebuild on
            // the next DrawText.
            mPreviousPointsAsValue = 0;
            mCurrentPointsAsString = "0";
            
            mPreviousMultiplierAsValue = 0;
            mCurrentMultiplierAsString = "0";

            mPreviousWaveAsValue = 0;
            mCurrentWaveAsString = "0";

            mPreviousPowerCellsAsValue = 0;
            mCurrentPowerCellsAsString = "0";
        }

        /// <summary>
        /// Per-update entry point. Input runs before the state switch, so a state set by
        /// ProcessInput takes effect in the same update; for example, focusing PLAY forces forward
        /// playback and Playback_Forward advances at once. The fast modes and PAUSED do no work
        /// here.
        /// </summary>
        public void Update(GameTime game_time)
        {
            if (mIsActive)
            {
                ProcessInput(game_time);
            }

            switch (mState)
            {
                case Actions.REPLAY_RECORDING:
                    Record(game_time);
                    break;

                case Actions.REPLAY_PLAYING_FORWARD:
                    Playback_Forward();
                    break;

                case Actions.REPLAY_PLAYING_REVERSE:
                    Playback_Reverse();
                    break;

                case Actions.REPLAY_PAUSED:
                    break;
            }
        }

        /// <summary>
        /// Loads every texture, then derives the score HUD size. The order matters because
        /// SetVarsBasedOnResolution reads mReplayScoreHUD.Width and Height.
        /// </summary>
        public void LoadContent()
        {
            LoadReplayTexturesBasedOnResolution();
            SetVarsBasedOnResolution();
        }

        /// <summary>
        /// Loads the 18 gamepad-style and 14 keyboard textures. Each field is passed by ref to
        /// OrbitronGame.JustLoadObjectProperly, so the helper can set it in place.
        /// </summary>
        private void LoadReplayTexturesBasedOnResolution()
        {
            OrbitronGame.JustLoadObjectProperly(ref mReplayScoreHUD, "Textures/ReplayButtons/ReplayScoreHUD");
            OrbitronGame.JustLoadObjectProperly(ref mReplayBackground, "Textures/ReplayButtons/ReplayHUD");
            OrbitronGame.JustLoadObjectProperly(ref mStatsHUD_1, "Textures/ReplayButtons/CDScoreMultiStats");
            OrbitronGame.JustLoadObjectProperly(ref mStatsHUD_2, "Textures/ReplayButtons/CDCellsWaveStats");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Rewind_UNSELECTED, "Textures/ReplayButtons/RewindUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Rewind_SELECTED, "Textures/ReplayButtons/RewindSelected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Play_UNSELECTED, "Textures/ReplayButtons/PlayUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Play_SELECTED, "Textures/ReplayButtons/PlaySelected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Pause_UNSELECTED, "Textures/ReplayButtons/PauseUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Pause_SELECTED, "Textures/ReplayButtons/PauseSelected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Forward_UNSELECTED, "Textures/ReplayButtons/FastForwardUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Forward_SELECTED, "Textures/ReplayButtons/FastForwardSelected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Camera_UNSELECTED, "Textures/ReplayButtons/CameraUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Camera_SELECTED, "Textures/ReplayButtons/CameraSelected");
            OrbitronGame.JustLoadObjectProperly(ref mHide_HUD_UNSELECTED, "Textures/ReplayButtons/HideHUDUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mHide_HUD_SELECTED, "Textures/ReplayButtons/HideHUDSelected");
            OrbitronGame.JustLoadObjectProperly(ref mHide_RESTART_UNSELECTED, "Textures/ReplayButtons/ReStartUnselected");
            OrbitronGame.JustLoadObjectProperly(ref mHide_RESTART_SELECTED, "Textures/ReplayButtons/ReStartSelected");

            OrbitronGame.JustLoadObjectProperly(ref mReplay_Rewind_UNSELECTED_PC, "Textures/ReplayButtons/PC/RewindUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Rewind_SELECTED_PC, "Textures/ReplayButtons/PC/RewindSelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Play_UNSELECTED_PC, "Textures/ReplayButtons/PC/PlayUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Play_SELECTED_PC, "Textures/ReplayButtons/PC/PlaySelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Pause_UNSELECTED_PC, "Textures/ReplayButtons/PC/PauseUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Pause_SELECTED_PC, "Textures/ReplayButtons/PC/PauseSelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Forward_UNSELECTED_PC, "Textures/ReplayButtons/PC/FastForwardUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Forward_SELECTED_PC, "Textures/ReplayButtons/PC/FastForwardSelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Camera_UNSELECTED_PC, "Textures/ReplayButtons/PC/CameraUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mReplay_Camera_SELECTED_PC, "Textures/ReplayButtons/PC/CameraSelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mHide_HUD_UNSELECTED_PC, "Textures/ReplayButtons/PC/HideHUDUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mHide_HUD_SELECTED_PC, "Textures/ReplayButtons/PC/HideHUDSelectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mHide_RESTART_UNSELECTED_PC, "Textures/ReplayButtons/PC/ReStartUnselectedPC");
            OrbitronGame.JustLoadObjectProperly(ref mHide_RESTART_SELECTED_PC, "Textures/ReplayButtons/PC/ReStartSelectedPC");

        }

        /// <summary>
        /// Repeats the two LoadContent steps, so the textures and the score HUD size match the new
        /// resolution.
        /// </summary>
        public void VideoResolutionChanged(bool is_swapping_hi_low_res_textures)
        {
            LoadReplayTexturesBasedOnResolution();
            SetVarsBasedOnResolution();
        }

        /// <summary>
        /// Scales the score texture's pixel size through the game's high-res helpers. It needs
        /// mReplayScoreHUD loaded, or reading Width throws.
        /// </summary>
        private void SetVarsBasedOnResolution()
        {
            mReplayScore_Width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mReplayScoreHUD.Width);
            mReplayScore_Height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mReplayScoreHUD.Height);
        }

        /// <summary>
        /// Disposes each loaded texture and nulls its field. The null checks make a second call, or
        /// a call before LoadContent, do nothing for that field. DrawText reads these textures
        /// without checks, so it must not draw while active until they are loaded again.
        /// </summary>
        public void UnloadContent()
        {
            if (mReplayBackground != null)
            {
                mReplayBackground.Dispose();
                mReplayBackground = null;
            }
            if (mStatsHUD_1 != null)
            {
                mStatsHUD_1.Dispose();
                mStatsHUD_1 = null;
            }
            if (mStatsHUD_2 != null)
            {
                mStatsHUD_2.Dispose();
                mStatsHUD_2 = null;
            }
            if (mReplayScoreHUD != null)
            {
                mReplayScoreHUD.Dispose();
                mReplayScoreHUD = null;
            }
            if (mReplay_Rewind_UNSELECTED != null)
            {
                mReplay_Rewind_UNSELECTED.Dispose();
                mReplay_Rewind_UNSELECTED = null;
            }
            if (mReplay_Rewind_SELECTED != null)
            {
                mReplay_Rewind_SELECTED.Dispose();
                mReplay_Rewind_SELECTED = null;
            }
            if (mReplay_Play_UNSELECTED != null)
            {
                mReplay_Play_UNSELECTED.Dispose();
                mReplay_Play_UNSELECTED = null;
            }
            if (mReplay_Play_SELECTED != null)
            {
                mReplay_Play_SELECTED.Dispose();
                mReplay_Play_SELECTED = null;
            }
            if (mReplay_Pause_UNSELECTED != null)
            {
                mReplay_Pause_UNSELECTED.Dispose();
                mReplay_Pause_UNSELECTED = null;
            }
            if (mReplay_Pause_SELECTED != null)
            {
                mReplay_Pause_SELECTED.Dispose();
                mReplay_Pause_SELECTED = null;
            }
            if (mReplay_Forward_UNSELECTED != null)
            {
                mReplay_Forward_UNSELECTED.Dispose();
                mReplay_Forward_UNSELECTED = null;
            }
            if (mReplay_Forward_SELECTED != null)
            {
                mReplay_Forward_SELECTED.Dispose();
                mReplay_Forward_SELECTED = null;
            }
            if (mReplay_Camera_UNSELECTED != null)
            {
                mReplay_Camera_UNSELECTED.Dispose();
                mReplay_Camera_UNSELECTED = null;
            }
            if (mReplay_Camera_SELECTED != null)
            {
                mReplay_Camera_SELECTED.Dispose();
                mReplay_Camera_SELECTED = null;
            }
            if (mHide_HUD_UNSELECTED != null)
            {
                mHide_HUD_UNSELECTED.Dispose();
                mHide_HUD_UNSELECTED = null;
            }
            if (mHide_HUD_SELECTED != null)
            {
                mHide_HUD_SELECTED.Dispose();
                mHide_HUD_SELECTED = null;
            }
            if (mHide_RESTART_UNSELECTED != null)
            {
                mHide_RESTART_UNSELECTED.Dispose();
                mHide_RESTART_UNSELECTED = null;
            }
            if (mHide_RESTART_SELECTED != null)
            {
                mHide_RESTART_SELECTED.Dispose();
                mHide_RESTART_SELECTED = null;
            }

            if (mReplay_Rewind_UNSELECTED_PC != null)
            {
                mReplay_Rewind_UNSELECTED_PC.Dispose();
                mReplay_Rewind_UNSELECTED_PC = null;
            }
            if (mReplay_Rewind_SELECTED_PC != null)
            {
                mReplay_Rewind_SELECTED_PC.Dispose();
                mReplay_Rewind_SELECTED_PC = null;
            }
            if (mReplay_Play_UNSELECTED_PC != null)
            {
                mReplay_Play_UNSELECTED_PC.Dispose();
                mReplay_Play_UNSELECTED_PC = null;
            }
            if (mReplay_Play_SELECTED_PC != null)
            {
                mReplay_Play_SELECTED_PC.Dispose();
                mReplay_Play_SELECTED_PC = null;
            }
            if (mReplay_Pause_UNSELECTED_PC != null)
            {
                mReplay_Pause_UNSELECTED_PC.Dispose();
                mReplay_Pause_UNSELECTED_PC = null;
            }
            if (mReplay_Pause_SELECTED_PC != null)
            {
                mReplay_Pause_SELECTED_PC.Dispose();
                mReplay_Pause_SELECTED_PC = null;
            }
            if (mReplay_Forward_UNSELECTED_PC != null)
            {
                mReplay_Forward_UNSELECTED_PC.Dispose();
                mReplay_Forward_UNSELECTED_PC = null;
            }
            if (mReplay_Forward_SELECTED_PC != null)
            {
                mReplay_Forward_SELECTED_PC.Dispose();
                mReplay_Forward_SELECTED_PC = null;
            }
            if (mReplay_Camera_UNSELECTED_PC != null)
            {
                mReplay_Camera_UNSELECTED_PC.Dispose();
                mReplay_Camera_UNSELECTED_PC = null;
            }
            if (mReplay_Camera_SELECTED_PC != null)
            {
                mReplay_Camera_SELECTED_PC.Dispose();
                mReplay_Camera_SELECTED_PC = null;
            }
            if (mHide_HUD_UNSELECTED_PC != null)
            {
                mHide_HUD_UNSELECTED_PC.Dispose();
                mHide_HUD_UNSELECTED_PC = null;
            }
            if (mHide_HUD_SELECTED_PC != null)
            {
                mHide_HUD_SELECTED_PC.Dispose();
                mHide_HUD_SELECTED_PC = null;
            }
            if (mHide_RESTART_UNSELECTED_PC != null)
            {
                mHide_RESTART_UNSELECTED_PC.Dispose();
                mHide_RESTART_UNSELECTED_PC = null;
            }
            if (mHide_RESTART_SELECTED_PC != null)
            {
                mHide_RESTART_SELECTED_PC.Dispose();
                mHide_RESTART_SELECTED_PC = null;
            }
        }

        /// <summary>
        /// Copies one frame of live game state into the slot at mCurrentFrameInBuffer, then
        /// advances. Once the game reports game over nothing is written, so the last written slot
        /// holds the final frame before that point. Only score, ship, camera and object fields are
        /// set here. RecordParticleEvent and RecordAudioEvent write into the slot this call is
        /// about to fill, so events raised after one Record call are stored with the next frame's
        /// snapshot.
        /// </summary>
        public void Record(GameTime game_time)
        {
            if (OrbitronGame.IsGameOver())
            {
                return;
            }

            // One counter shared by every loop below.
            int i = 0;

            //---------------- Basic info ----------------
            mReplayData[mCurrentFrameInBuffer].mPoints = OrbitronGame.GetPoints();
            mReplayData[mCurrentFrameInBuffer].mMultiplier = OrbitronGame.GetMultiplier();
            mReplayData[mCurrentFrameInBuffer].mMotionBlurActive = OrbitronGame.IsMotionBlurActive();
            mReplayData[mCurrentFrameInBuffer].mGameModeTimer = OrbitronGame.GetGameModeTimer();

            //---------------- Ship ----------------
            mReplayData[mCurrentFrameInBuffer].mShip_Pos = OrbitronGame.GetSpaceshipPos();
            mReplayData[mCurrentFrameInBuffer].mShip_SpeedIncreasePerFrame = OrbitronGame.GetSpaceshipSpeedIncreasePerFrame();
            mReplayData[mCurrentFrameInBuffer].mShip_Rot = OrbitronGame.GetSpaceshipRot();
            mReplayData[mCurrentFrameInBuffer].mShip_ObjectToRingPosOffset = OrbitronGame.GetSpaceshipHorizontalPosOffset();
            mReplayData[mCurrentFrameInBuffer].mShip_IsMovingLeft = OrbitronGame.GetSpaceshipIsMovingLeft();
            mReplayData[mCurrentFrameInBuffer].mShipProjectile_FiringIndex = OrbitronGame.GetSpaceshipProjectileFiringIndex();
            mReplayData[mCurrentFrameInBuffer].mShipProjectile_IsFiringPowerShot = OrbitronGame.GetIsSpaceShipFiringPowerShot();
            mReplayData[mCurrentFrameInBuffer].mShip_IsDead = OrbitronGame.IsPlayerDead();

            //---------------- Camera ----------------
            mReplayData[mCurrentFrameInBuffer].mCam_ViewMatrix = OrbitronGame.msViewMatrix;
            // Together with the view matrix above, this is what GetReplayCam_ViewMatrix uses
            // unchanged for REPLAY_CAMERA_GAME_CAM.
            mReplayData[mCurrentFrameInBuffer].mCam_ViewPosition = OrbitronGame.mViewPosition;
            
            //---------------- Boost Gate ----------------
            for (i = 0; i < ReplayData.NUM_BOOSTGATES; ++i)
            {
                // Every object type below is captured the same way: visibility, position and
                // rotation for each index up to its ReplayData count. The playback getters and
                // LoadDataAfterReplay can then use the same index the game uses.
                mReplayData[mCurrentFrameInBuffer].mBoostgateData[i].mBoostgate_Visibility = OrbitronGame.GetBoostgateVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mBoostgateData[i].mBoostgate_Pos = OrbitronGame.GetBoostgatePos(i);
                mReplayData[mCurrentFrameInBuffer].mBoostgateData[i].mBoostgate_Rot = OrbitronGame.GetBoostgateRot(i);
            }

            //---------------- Ship Shield ----------------
            mReplayData[mCurrentFrameInBuffer].mShipShieldData.mShipShield_Visibility = OrbitronGame.GetShipShieldVisibility(i);
            mReplayData[mCurrentFrameInBuffer].mShipShieldData.mShipShield_Pos = OrbitronGame.GetShipShieldPos(i);
            mReplayData[mCurrentFrameInBuffer].mShipShieldData.mShipShield_Rot = OrbitronGame.GetShipShieldRot(i);

            //---------------- Recon ---------------- 
            for (i = 0; i < ReplayData.NUM_RECONS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mReconData[i].mVisibility = OrbitronGame.GetReconVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mReconData[i].mRecon_Pos = OrbitronGame.GetReconPos(i);
                mReplayData[mCurrentFrameInBuffer].mReconData[i].mRecon_Rot = OrbitronGame.GetReconRot(i);
            }

            //---------------- Atom ---------------- 
            for (i = 0; i < ReplayData.NUM_ATOMS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mAtomData[i].mVisibility = OrbitronGame.GetAtomVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mAtomData[i].mAtom_Pos = OrbitronGame.GetAtomPos(i);
                mReplayData[mCurrentFrameInBuffer].mAtomData[i].mAtom_Rot = OrbitronGame.GetAtomRot(i);
            }

            //---------------- Quark ---------------- 
            for (i = 0; i < ReplayData.NUM_QUARKS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mQuarkData[i].mVisibility = OrbitronGame.GetQuarkVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mQuarkData[i].mQuark_Pos = OrbitronGame.GetQuarkPos(i);
                mReplayData[mCurrentFrameInBuffer].mQuarkData[i].mQuark_Rot = OrbitronGame.GetQuarkRot(i);
            }
            
            //---------------- Fighters ---------------- 
            for (i = 0; i < ReplayData.NUM_FIGHTERS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mFighterData[i].mVisibility = OrbitronGame.GetFighterVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mFighterData[i].mFighter_Pos = OrbitronGame.GetFighterPos(i);
                mReplayData[mCurrentFrameInBuffer].mFighterData[i].mFighter_Rot = OrbitronGame.GetFighterRot(i);
            }

            //---------------- Scanner ---------------- 
            for (i = 0; i < ReplayData.NUM_SCANNERS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mScannerData[i].mVisibility = OrbitronGame.GetScannerVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mScannerData[i].mScanner_Pos = OrbitronGame.GetScannerPos(i);
                mReplayData[mCurrentFrameInBuffer].mScannerData[i].mScanner_Rot = OrbitronGame.GetScannerRot(i);

                for (int j = 0; j < ReplayData.NUM_PROJECTILES_PER_SCANNER; ++j)
                {
                    // Scanner projectiles live in one flat array, ordered by scanner first: slot =
                    // scanner * NUM_PROJECTILES_PER_SCANNER + projectile. With 4 projectiles per
                    // scanner, projectile 1 of scanner 2 would be slot 9. The
                    // GetScannerProjectile* getters and LoadDataAfterReplay rebuild the same
                    // index.
                    int full_scanner_index = i * ReplayData.NUM_PROJECTILES_PER_SCANNER + j;
                    
                    mReplayData[mCurrentFrameInBuffer].mScannerProjectileData[full_scanner_index].mVisibility = OrbitronGame.GetScannerProjectileVisibility(i, j);
                    mReplayData[mCurrentFrameInBuffer].mScannerProjectileData[full_scanner_index].mScannerProjectile_Pos = OrbitronGame.GetScannerProjectilePos(i, j);
                    mReplayData[mCurrentFrameInBuffer].mScannerProjectileData[full_scanner_index].mScannerProjectile_Rot = OrbitronGame.GetScannerProjectileRot(i, j);
                }
            }

            //---------------- Carrier ---------------- 
            for (i = 0; i < ReplayData.NUM_CARRIERS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mCarrierData[i].mVisibility = OrbitronGame.GetCarrierVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mCarrierData[i].mCarrier_Pos = OrbitronGame.GetCarrierPos(i);
                mReplayData[mCurrentFrameInBuffer].mCarrierData[i].mCarrier_Rot = OrbitronGame.GetCarrierRot(i);
            }

            //---------------- Scout ---------------- 
            for (i = 0; i < ReplayData.NUM_SCOUTS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mScoutData[i].mVisibility = OrbitronGame.GetScoutVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mScoutData[i].mScout_Pos = OrbitronGame.GetScoutPos(i);
                mReplayData[mCurrentFrameInBuffer].mScoutData[i].mScout_Rot = OrbitronGame.GetScoutRot(i);
            }

            //---------------- Power Cell ---------------- 
            for (i = 0; i < ReplayData.NUM_POWERCELLS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mPowerCellData[i].mVisibility = OrbitronGame.GetPowerCellVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mPowerCellData[i].mPowerCell_Pos = OrbitronGame.GetPowerCellPos(i);
                mReplayData[mCurrentFrameInBuffer].mPowerCellData[i].mPowerCell_Rot = OrbitronGame.GetPowerCellRot(i);
            }

            //---------------- Multiplier ---------------- 
            for (i = 0; i < ReplayData.NUM_MULTIPLIERS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mMultiplierData[i].mVisibility = OrbitronGame.GetMultiplierVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mMultiplierData[i].mMultiplier_Pos = OrbitronGame.GetMultiplierPos(i);
                mReplayData[mCurrentFrameInBuffer].mMultiplierData[i].mMultiplier_Rot = OrbitronGame.GetMultiplierRot(i);
            }

            //---------------- Sword ---------------- 
            for (i = 0; i < ReplayData.NUM_SWORDS; ++i)
            {
                mReplayData[mCurrentFrameInBuffer].mSwordData[i].mVisibility = OrbitronGame.GetSwordVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mSwordData[i].mSword_Pos = OrbitronGame.GetSwordPos(i);
                mReplayData[mCurrentFrameInBuffer].mSwordData[i].mSword_Rot = OrbitronGame.GetSwordRot(i);
            }

            //---------------- Driller ---------------- 
            for (i = 0; i < ReplayData.NUM_DRILLERS; ++i)
            {
                // Driller
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mVisibility = OrbitronGame.GetDrillerVisibility(i);
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mDriller_Pos = OrbitronGame.GetDrillerPos(i);
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mDriller_Rot = OrbitronGame.GetDrillerRot(i);

                // Driller beam 
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mDrillerBeam_Visibility = OrbitronGame.GetDrillerBeamVisibility(i);
                // The beam is stored in the driller's own entry, not in a separate array, so it
                // shares the driller's index.
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mDrillerBeam_Pos = OrbitronGame.GetDrillerBeamPos(i);
                mReplayData[mCurrentFrameInBuffer].mDrillerData[i].mDrillerBeam_Rot = OrbitronGame.GetDrillerBeamRot(i);
            }

            // Advance after writing. Previous remembers the slot just filled, current moves to the
            // next free slot and the written-frame count grows by one. The two counters therefore
            // stay equal throughout recording unless a navigation method moves the current frame.
            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
            mCurrentFrameInBuffer++;
            mLastValidRecordedFrame++;

            // The pool is full. Example: the call that writes slot 10859 moves current to 10860.
            // The list then rotates, so the object that held frame 0 is Init'd and placed at index
            // 10859, every other frame moves down one, and both counters go back to 10859. From
            // then on the pool holds the newest 10859 frames plus one slot waiting for the next
            // write.
            if (mCurrentFrameInBuffer >= MAX_REPLAY_BUFFERSIZE)
            {
                // We are past the end of our buffer
                // Shift all elements up by one, reuse the oldest frame at the end, and reset overall counter to end of our buffer
                ReplayData oldest_frame = mReplayData[0];
                // This shifts references, not frame data. Each of the 10859 moves reassigns one
                // list element, and it runs on every recorded frame once the pool is full.
                for (i = 0; i < MAX_REPLAY_BUFFERSIZE-1; ++i)
                {
                    mReplayData[i] = mReplayData[i + 1];
                }
                // The reused object gets the same Init every slot gets in Reset before it becomes
                // the write target.
                oldest_frame.Init();
                mReplayData[MAX_REPLAY_BUFFERSIZE - 1] = oldest_frame;

                mCurrentFrameInBuffer = MAX_REPLAY_BUFFERSIZE - 1;
                mLastValidRecordedFrame = MAX_REPLAY_BUFFERSIZE - 1;
            }
        }


        /// <summary>
        /// Stores one particle effect in the first free entry of the slot Record will fill next,
        /// where a type of -1 marks an entry as free. If all MAX_PARTICLE_EFFECT_EVENTS entries are
        /// taken, the event is dropped without notice. Playback reads it back by the same entry
        /// index through GetParticleEventType, GetParticleEventPosition and GetParticleEventColor.
        /// </summary>
        public void RecordParticleEvent(int particle_event, Vector3 pos, Color color)
        {
            for (int i = 0; i < ReplayData.MAX_PARTICLE_EFFECT_EVENTS; ++i)
            {
                if (mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[i].mParticleEvent_Type == -1)
                {
                    mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[i].mParticleEvent_Type = particle_event;
                    mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[i].mParticleEvent_Pos = pos;
                    mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[i].mParticleEvent_Color = color;
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same first-free scheme as RecordParticleEvent, for audio. The first entry whose
        /// string is still empty takes the event, and if none is free the event is dropped.
        /// Playback reads it back with GetAudioEvent.
        /// </summary>
        public void RecordAudioEvent(string audio_event)
        {
            for (int i = 0; i < ReplayData.MAX_AUDIO_EVENTS_PER_FRAME; ++i)
            {
                if (mReplayData[mCurrentFrameInBuffer].mAudioEventInfo[i].mAudioEvent_String == "")
                {
                    mReplayData[mCurrentFrameInBuffer].mAudioEventInfo[i].mAudioEvent_String = audio_event;
                    return;
                }
            }
        }

        /// <summary>
        /// Advances one frame per Update while playing. Stepping past the last recorded frame
        /// clamps back to it, pauses, stops the countdown cue and starts a fade to black, which is
        /// how playback ends. Example: with 500 frames recorded, 499 goes to 500, where
        /// GetBufferIndex serves slot 499; on the next update 501 clamps to 500 and playback
        /// pauses.
        /// </summary>
        public void Playback_Forward()
        {
            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
            mCurrentFrameInBuffer++;

            if (mCurrentFrameInBuffer > mLastValidRecordedFrame)
            {
                mCurrentFrameInBuffer = mLastValidRecordedFrame;
                mState = Actions.REPLAY_PAUSED;

                // Stop playing countdown audio
                OrbitronGame.mcAudioManager.Stop3DCue("Orbitron_Countdown");

                // Fade-to-black because we're playing the last valid frame
                OrbitronGame.DoFadeToBlack(200f, 11);
            }
        }

        /// <summary>
        /// Plays the countdown cue from the start, jumps to REPLAY_BUFFER_FIRST_FRAME and sets
        /// forward playback; the next Update advances from there. The restart path in ProcessInput
        /// stops the running countdown cue before calling this.
        /// </summary>
        public void RestartReplayFromBeginning()
        {
            OrbitronGame.mcAudioManager.Play3DCue("Orbitron_Countdown", OrbitronGame.GetAudioCameraObject());
            JumpToBeginning();
            Play();
        }

        public void Playback_Reverse()
        {
        }

        /// <summary>
        /// Maps the current frame to the slot most getters read. During recording, and at the end
        /// of playback, the current frame equals mLastValidRecordedFrame, which indexes a slot not
        /// yet written, so this steps back to the newest written slot. Frame 0 stays 0. Examples:
        /// current 120 with last 120 gives 119; current 60 with last 120 gives 60.
        /// </summary>
        private int GetBufferIndex()
        {
            int index = mCurrentFrameInBuffer;

            if (mCurrentFrameInBuffer == mLastValidRecordedFrame)
            {
                if (mCurrentFrameInBuffer > 0)
                {
                    index = mCurrentFrameInBuffer - 1;
                }
            }

            return index;
        }

        /// <summary>
        /// Moves to the first navigable frame and makes previous equal to current, so the event
        /// getters report nothing until playback actually advances.
        /// </summary>
        public void JumpToBeginning()
        {
            mCurrentFrameInBuffer = REPLAY_BUFFER_FIRST_FRAME;
            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
        }

        /// <summary>
        /// Moves to the last recorded frame. Getters then read one slot earlier through
        /// GetBufferIndex, and the event getters stay quiet because previous equals current.
        /// </summary>
        public void JumpToEnd()
        {
            mCurrentFrameInBuffer = mLastValidRecordedFrame;
            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
        }

        /// <summary>
        /// Only sets the state. Unlike TogglePlayPause, it does not resume audio.
        /// </summary>
        public void Play()
        {
            mState = Actions.REPLAY_PLAYING_FORWARD;
        }

        /// <summary>
        /// ProcessInput calls this once per update while fast-forward stays focused. On the first
        /// call from any other state it pauses all audio. It then moves two frames ahead, clamped
        /// to the last recorded frame, and enters REPLAY_PLAYING_FAST_FORWARD. Example: with last
        /// at 1000, current 999 becomes 1001 and is clamped to 1000, and at that point ProcessInput
        /// stops the fast-forward sound.
        /// </summary>
        public void StepForwardFast()
        {
            if (mState != Actions.REPLAY_PLAYING_FAST_FORWARD)
            {
                OrbitronGame.mcAudioManager.PauseAllAudio();
            }

            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
            mCurrentFrameInBuffer += NUM_FRAMES_FOR_QUICK_SCANNING;

            if (mCurrentFrameInBuffer > mLastValidRecordedFrame)
            {
                mCurrentFrameInBuffer = mLastValidRecordedFrame;
            }

            mState = Actions.REPLAY_PLAYING_FAST_FORWARD;
        }

        /// <summary>
        /// Mirrors StepForwardFast, going back two frames with a floor of
        /// REPLAY_BUFFER_FIRST_FRAME. Example: current 2 becomes 0 and is raised to 1, and at 1
        /// ProcessInput stops the rewind sound.
        /// </summary>
        public void StepReverseFast()
        {
            if (mState != Actions.REPLAY_PLAYING_FAST_REVERSE)
            {
                OrbitronGame.mcAudioManager.PauseAllAudio();
            }

            mPreviousFrameInBuffer = mCurrentFrameInBuffer;
            mCurrentFrameInBuffer -= NUM_FRAMES_FOR_QUICK_SCANNING;

            if (mCurrentFrameInBuffer < REPLAY_BUFFER_FIRST_FRAME)
            {
                mCurrentFrameInBuffer = REPLAY_BUFFER_FIRST_FRAME;
            }

            mState = Actions.REPLAY_PLAYING_FAST_REVERSE;
        }

        /// <summary>
        /// Unlike the pause path of TogglePlayPause, this only pauses audio and does not stop
        /// non-ambient sounds first.
        /// </summary>
        public void Pause()
        {
            mState = Actions.REPLAY_PAUSED;
            OrbitronGame.mcAudioManager.PauseAllAudio();
        }

        /// <summary>
        /// Flips between paused and forward playback. Any state other than paused, including both
        /// fast modes, counts as playing and gets paused. Resuming resumes all audio, while pausing
        /// stops non-ambient audio and then pauses what remains. ProcessInput forces the opposite
        /// state before calling this, so the outcome is fixed and only the audio handling comes
        /// from here.
        /// </summary>
        public void TogglePlayPause()
        {
            if (mState == Actions.REPLAY_PAUSED)
            {
                // Play
                mState = Actions.REPLAY_PLAYING_FORWARD;

                OrbitronGame.mcAudioManager.ResumeAllAudio();
            }
            else
            {
                // Pause
                mState = Actions.REPLAY_PAUSED;
                OrbitronGame.mcAudioManager.StopAllNonAmbientAudio();
                OrbitronGame.mcAudioManager.PauseAllAudio();
            }
        }

        /// <summary>
        /// Erases the buffer only while recording. In any other state the call does nothing,
        /// leaving a finished recording untouched.
        /// </summary>
        public void RestartRecording()
        {
            if (mState == Actions.REPLAY_RECORDING)
            {
                // Erase previously recorded data
                Reset();
            }
        }

        public void ToggleReplayHUD()
        {
            mShowReplayHUD = !mShowReplayHUD;
        }

        public bool ShouldShowReplayHUD()
        {
            return mShowReplayHUD;
        }

        public void SaveDataBeforeReplay()
        {
            // Don't need to swap anything out for Bloom settings or anything.  We want the best
            // quality we can get for the replay, don't we?  However, visibility for objects, the
            // custom camera and the HighScoreMessage are stepped on, but we don't need to save and
            // reload those because they get restored upon game restart post-replay.
        }

        /// <summary>
        /// Writes object visibility back into the game for each category handled below, taken from
        /// the last written frame: mLastValidRecordedFrame - 1, never below 0. This happens
        /// regardless of which frame playback stopped on. Example: with 800 frames recorded it
        /// reads slot 799.
        /// </summary>
        public void LoadDataAfterReplay()
        {
            int i = 0;
            int record_frame = mLastValidRecordedFrame - 1;
            if (record_frame < 0)
            {
                record_frame = 0;
            }

            //---------------- Then Recon visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_RECONS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mReconData[i].mVisibility;
                    OrbitronGame.SetReconVisibility(i, vis);
                }
            }

            //---------------- Then Atom visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_ATOMS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mAtomData[i].mVisibility;
                    OrbitronGame.SetAtomVisibility(i, vis);
                }
            }

            //---------------- Then Quark visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_QUARKS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mQuarkData[i].mVisibility;
                    OrbitronGame.SetQuarkVisibility(i, vis);
                }
            }

            //---------------- Then Fighter visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_FIGHTERS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mFighterData[i].mVisibility;
                    OrbitronGame.SetFighterVisibility(i, vis);
                }
            }

            //---------------- Then Scanner visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_SCANNERS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mScannerData[i].mVisibility;
                    OrbitronGame.SetScannerVisibility(i, vis);

                    for (int j = 0; j < ReplayData.NUM_PROJECTILES_PER_SCANNER; ++j)
                    {
                        // Same flat index as in Record, ordered by scanner first, so each
                        // projectile's visibility goes back to the scanner and slot it came from.
                        int full_scanner_index = i * ReplayData.NUM_PROJECTILES_PER_SCANNER + j;

                        vis = mReplayData[record_frame].mScannerProjectileData[full_scanner_index].mVisibility;
                        OrbitronGame.SetScannerProjectileVisibility(i, j, vis);
                    }
                }
            }

            //---------------- Then Carrier visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_CARRIERS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mCarrierData[i].mVisibility;
                    OrbitronGame.SetCarrierVisibility(i, vis);
                }
            }

            //---------------- Then Scout visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_SCOUTS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mScoutData[i].mVisibility;
                    OrbitronGame.SetScoutVisibility(i, vis);
                }
            }

            //---------------- Then Power Cell visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_POWERCELLS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mPowerCellData[i].mVisibility;
                    OrbitronGame.SetPowerCellVisibility(i, vis);
                }
            }

            //---------------- Then Multiplier visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_MULTIPLIERS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mMultiplierData[i].mVisibility;
                    OrbitronGame.SetMultiplierVisibility(i, vis);
                }
            }

            //---------------- Then Sword visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_SWORDS; ++i)
                {
                    ObjectVisibility vis = mReplayData[record_frame].mSwordData[i].mVisibility;
                    OrbitronGame.SetSwordVisibility(i, vis);
                }
            }

            
            //---------------- Then Driller visibility ----------------
            {
                for (i = 0; i < ReplayData.NUM_DRILLERS; ++i)
                {
                    // Driller
                    ObjectVisibility vis = mReplayData[record_frame].mDrillerData[i].mVisibility;
                    OrbitronGame.SetDrillerVisibility(i, vis);

                    // Driller beam
                    vis = mReplayData[record_frame].mDrillerData[i].mDrillerBeam_Visibility;
                    OrbitronGame.SetDrillerBeamVisibility(i, vis);
                }
            }
            
        }

        /// <summary>
        /// In countdown mode this switches to recording; other modes leave mState as it was. Reset
        /// runs after the state change and does not touch mState, so recording starts on a clean
        /// buffer at frame 0.
        /// </summary>
        public void GameStart(GameTime game_time)
        {
            if (OrbitronGame.IsCountdownGameMode())
            {
                mState = Actions.REPLAY_RECORDING;
            }

            Reset();
        }

        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            
        }

        /// <summary>
        /// Pauses and clears the buffer, leaving no frames to play until the next recording.
        /// </summary>
        public void GameEnd()
        {
            mState = Actions.REPLAY_PAUSED;
            Reset();
        }

        /// <summary>
        /// In guardian and survival modes the replay ends up inactive whatever the argument, so
        /// ProcessInput and the button strip never run there. Activating also shows the HUD again,
        /// undoing a hide left over from an earlier replay.
        /// </summary>
        public void SetIsActive(bool is_active)
        {
            if (OrbitronGame.IsGuardianMode() || OrbitronGame.IsSurvivalMode())
            {
                mIsActive = false;
                return;
            }

            mIsActive = is_active;

            if (mIsActive)
            {
                mShowReplayHUD = true;
            }
        }

        public bool IsActive()
        {
            return mIsActive;
        }

        /// <summary>
        /// Draws the replay button strip and stats panels while the replay is active, then optional
        /// debug text about the replay state; everything is skipped when the HUD is hidden. The
        /// numbers drawn come from the live game (points, multiplier high-water mark, wave, power
        /// cells), not from the replay buffer. Sizes and positions go through the game's resolution
        /// helpers.
        /// </summary>
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            if (mShowReplayHUD == false)
            {
                return;
            }

            // Hi-def layouts place the bottom rows and the debug text 60 pixels higher; this
            // amount is subtracted from those y values below.
            int y_offsetting_due_to_hi_res_textures = 0;
            if (OrbitronGame.ShouldUseHiDefAssets())
            {
                y_offsetting_due_to_hi_res_textures = 60;
            }

            //---------------- Draw Replay HUD ----------------

            if (mIsActive)
            {
                Color color = new Color(255, 255, 255, 255);
                int width;
                int height;
                float x;
                float y;

                {
                    width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mReplayBackground.Width);
                    height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mReplayBackground.Height);

                    // Centres the background horizontally: x = screen centre - width / 2, using
                    // integer division on width.
                    x = OrbitronGame.SCREEN_WIDTH_CENTER - width / 2;
                    y = OrbitronGame.CalculateVerticalScreenPositionBasedOnResolution(40f);

                    sprite_batch.Draw(mReplayBackground, new Rectangle((int)x, (int)y, width, height), color);
                }

                // Score HUD
                int score_bg_width;
                int score_bg_height;
                int score_x;
                float score_y;

                {
                    score_bg_width = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mStatsHUD_1.Width);
                    score_bg_height = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mStatsHUD_1.Height);

                    // The left panel starts 1% in from the left edge. Example: at 1280 wide, 12.8
                    // truncates to 12.
                    score_x = (int)((0) + OrbitronGame.gScreenSize_Width * 0.010f);
                    score_y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;
                    
                    sprite_batch.Draw(mStatsHUD_1, new Rectangle(score_x, (int)score_y, score_bg_width, score_bg_height), color);
                }

                // Multi HUD
                int multi_bg_width;
                int multi_bg_height;
                int multi_x;
                float multi_y;

                {
                    multi_bg_width = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(mStatsHUD_2.Width);
                    multi_bg_height = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(mStatsHUD_2.Height);
                    
                    // The right panel is right-aligned at 99.5% of the width. At 1280 wide, 1273.6
                    // truncates to 1273, and the panel width is then subtracted so the panel's
                    // right edge lands there.
                    multi_x = (int)((0) + OrbitronGame.gScreenSize_Width * 0.995f);
                    multi_x -= multi_bg_width;
                    multi_y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;

                    sprite_batch.Draw(mStatsHUD_2, new Rectangle(multi_x, (int)multi_y, multi_bg_width, multi_bg_height), color);
                }

                int hardcoded_y_offset_in_pixels = 30 - y_offsetting_due_to_hi_res_textures;
                SpriteFont font2 = OrbitronGame.mcFont_12;
                int font_offset = 101;
                if (OrbitronGame.ShouldUseHiDefAssets())
                {
                    font2 = OrbitronGame.mcFont_20;
                    hardcoded_y_offset_in_pixels += 15;
                    font_offset -= 14;
                }

                // Drawn at the top-left corner at the size SetVarsBasedOnResolution computed.
                sprite_batch.Draw(mReplayScoreHUD, new Rectangle(0, 0, mReplayScore_Width, mReplayScore_Height), Color.White);

                //Font
                // Score
                if (mPreviousPointsAsValue != OrbitronGame.GetPoints())
                {
                    // The cached text is rebuilt only when the score changes, so ToString does not
                    // run on updates where the score stays the same.
                    mPreviousPointsAsValue = OrbitronGame.GetPoints();
                    mCurrentPointsAsString = OrbitronGame.GetPoints().ToString();
                }
                // Right-aligns the number. It starts 40 pixels left of the panel's right edge and
                // subtracts the measured text size, then restores Y because subtracting the vector
                // also moved it up. Example: a panel right edge at 300 with text 52 wide puts the
                // text at x 208.
                y = score_y + score_bg_height * 0.13f;
                Vector2 pos = new Vector2(score_x + score_bg_width - 40, y);
                Vector2 value = font2.MeasureString(mCurrentPointsAsString);
                pos -= value;
                pos.Y = y;
                sprite_batch.DrawString(font2, mCurrentPointsAsString, pos, Color.White);

                // Multi
                if (mPreviousMultiplierAsValue != OrbitronGame.GetMultiplier_HighWaterMark())
                {
                    // Shows the multiplier's high-water mark, not its current value.
                    mPreviousMultiplierAsValue = OrbitronGame.GetMultiplier_HighWaterMark();
                    mCurrentMultiplierAsString = OrbitronGame.GetMultiplier_HighWaterMark().ToString();
                }
                // Second line of the same panel, 53% of the panel height down instead of 13%.
                y = score_y + score_bg_height * 0.53f;
                pos = new Vector2(score_x + score_bg_width - 40, y);
                value = font2.MeasureString(mCurrentMultiplierAsString);
                pos -= value;
                pos.Y = y;
                sprite_batch.DrawString(font2, mCurrentMultiplierAsString, pos, Color.White);

                // Wave
                if (mPreviousWaveAsValue != OrbitronGame.GetWave())
                {
                    mPreviousWaveAsValue = OrbitronGame.GetWave();
                    mCurrentWaveAsString = OrbitronGame.GetWave().ToString();
                }
                // The right panel uses the same right-aligned layout for the wave and power-cell
                // counts.
                y = multi_y + multi_bg_height * 0.13f;
                pos = new Vector2(multi_x + multi_bg_width - 40, y);
                value = font2.MeasureString(mCurrentWaveAsString);
                pos -= value;
                pos.Y = y;
                sprite_batch.DrawString(font2, mCurrentWaveAsString, pos, Color.White);

                // Power
                if (mPreviousPowerCellsAsValue != OrbitronGame.GetTotalNumPowerCellsPickedUp())
                {
                    mPreviousPowerCellsAsValue = OrbitronGame.GetTotalNumPowerCellsPickedUp();
                    mCurrentPowerCellsAsString = OrbitronGame.GetTotalNumPowerCellsPickedUp().ToString();
                }
                y = multi_y + multi_bg_height * 0.53f;
                pos = new Vector2(multi_x + multi_bg_width - 40, y);
                value = font2.MeasureString(mCurrentPowerCellsAsString);
                pos -= value;
                pos.Y = y;
                sprite_batch.DrawString(font2, mCurrentPowerCellsAsString, pos, Color.White);
                

                // Rewind button
                Texture2D button = Get_REWIND_Button();
                height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                // The horizontal position comes from the game's resolution helper given 480. The
                // other buttons are placed the same way from 545, 610, 674 and 738.
                x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(480f);
                y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;

                sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);

                // PAUSE/PLAY button
                if ((mState == Actions.REPLAY_PAUSED) ||
                    (mState == Actions.REPLAY_PLAYING_FAST_FORWARD) ||
                    (mState == Actions.REPLAY_PLAYING_FAST_REVERSE))
                {
                    // The pause image shows while paused or scanning and is highlighted only when
                    // actually paused. The play image replaces it during forward playback,
                    // recording or reverse, and is highlighted only during forward playback.
                    button = Get_PAUSE_Button();
                    height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                    width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                    x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(610f);
                    // This button sits 33 pixels lower than the outer buttons (97 against 130). On
                    // hi-def a quarter of the 60-pixel lift is given back: H - 97 - 60 + 15 = H -
                    // 142.
                    y = OrbitronGame.gScreenSize_Height - 97 - y_offsetting_due_to_hi_res_textures + y_offsetting_due_to_hi_res_textures / 4f;

                    sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);
                }
                else
                {
                    button = Get_PLAY_Button();
                    height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                    width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                    x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(610f);
                    y = OrbitronGame.gScreenSize_Height - 97 - y_offsetting_due_to_hi_res_textures + y_offsetting_due_to_hi_res_textures / 4f;

                    sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);
                }


                // Fast Forward button
                button = Get_FASTFORWARD_Button();
                height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(738f);
                y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;

                sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);

                // CAMERA button
                button = Get_CAMERA_Button();
                height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(674f);
                y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;

                sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);

                // RESTART button
                button = Get_RESTART_Button();
                height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(610f);
                // Restart sits above the play button, 162 pixels up. On hi-def it rises a further
                // quarter of the lift: H - 162 - 60 - 15 = H - 237.
                y = OrbitronGame.gScreenSize_Height - 162 - y_offsetting_due_to_hi_res_textures - y_offsetting_due_to_hi_res_textures / 4f;

                sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);

                // HIDE button
                button = Get_HIDE_Button();
                height = OrbitronGame.CalculateHeightBasedOnResolution_ForHighResTextures(button.Height);
                width = OrbitronGame.CalculateWidthBasedOnResolution_ForHighResTextures(button.Width);
                x = OrbitronGame.CalculateHorizontalScreenPositionBasedOnResolution(545f);
                y = OrbitronGame.gScreenSize_Height - 130 - y_offsetting_due_to_hi_res_textures;

                sprite_batch.Draw(button, new Rectangle((int)x, (int)y, width, height), color);
            }


            //---------------- Draw Debug Replay State ----------------

            float text_x = 190f;
            float text_y = 20f - y_offsetting_due_to_hi_res_textures;
            
            {
                Color text_color = new Color(255, 255, 255, 255);
                // Debug state text appears only in countdown mode with the in-game HUD and debug
                // info on. REPLAY_PLAYING_REVERSE has no case here and draws nothing.
                if (OrbitronGame.IsCountdownGameMode() && OrbitronGame.IsShowInGameHUD() && (OrbitronGame.IsShowDebugInfo()))
                {
                    text_color = Color.White;

                    switch (mState)
                    {
                        case Actions.REPLAY_PAUSED:
                            sprite_batch.DrawString(font, "PAUSED: " + mCurrentFrameInBuffer + " of " + mLastValidRecordedFrame, new Vector2(text_x, text_y), text_color);
                            break;
                        case Actions.REPLAY_RECORDING:
                            if (OrbitronGame.IsShowDebugInfo())
                            {
                                sprite_batch.DrawString(font, "REC: " + mCurrentFrameInBuffer, new Vector2(text_x, text_y), text_color);
                            }
                            break;
                        case Actions.REPLAY_PLAYING_FORWARD:
                            sprite_batch.DrawString(font, "PLAYBACK: " + mCurrentFrameInBuffer + " of " + mLastValidRecordedFrame, new Vector2(text_x, text_y), text_color);
                            break;
                        case Actions.REPLAY_PLAYING_FAST_FORWARD:
                            sprite_batch.DrawString(font, "FAST FORWARD: " + mCurrentFrameInBuffer + " of " + mLastValidRecordedFrame, new Vector2(text_x, text_y), text_color);
                            break;
                        case Actions.REPLAY_PLAYING_FAST_REVERSE:
                            sprite_batch.DrawString(font, "FAST REVERSE: " + mCurrentFrameInBuffer + " of " + mLastValidRecordedFrame, new Vector2(text_x, text_y), text_color);
                            break;
                    }

                    // The camera label is added only while the replay is active, with fixed text
                    // for each of the five replay camera values tested.
                    if (mIsActive && OrbitronGame.IsShowDebugInfo())
                    {
                        text_x = 357f;
                        text_y = 608f - y_offsetting_due_to_hi_res_textures;

                        if (OrbitronGame.GetReplayCamera() == OrbitronGame.eReplayCameras.REPLAY_CAMERA_GAME_CAM)
                        {
                            sprite_batch.DrawString(OrbitronGame.mcFont_14, "GAME CAMERA", new Vector2(text_x, text_y), Color.White);
                        }
                        else if (OrbitronGame.GetReplayCamera() == OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_1)
                        {
                            sprite_batch.DrawString(OrbitronGame.mcFont_14, "CUSTOM CAMERA 1", new Vector2(text_x, text_y), Color.White);
                        }
                        else if (OrbitronGame.GetReplayCamera() == OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_2)
                        {
                            sprite_batch.DrawString(OrbitronGame.mcFont_14, "CUSTOM CAMERA 2", new Vector2(text_x, text_y), Color.White);
                        }
                        else if (OrbitronGame.GetReplayCamera() == OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_3)
                        {
                            sprite_batch.DrawString(OrbitronGame.mcFont_14, "CUSTOM CAMERA 3", new Vector2(text_x, text_y), Color.White);
                        }
                        else if (OrbitronGame.GetReplayCamera() == OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_4)
                        {
                            sprite_batch.DrawString(OrbitronGame.mcFont_14, "CUSTOM CAMERA 4", new Vector2(text_x, text_y), Color.White);
                        }
                    }
                }
            }
        }
        
        // ----- Orbitron Custom Camera -----
        private void ProcessInput(GameTime game_time)
        {
            //---------------- To modify camera controls ----------------
            if (OrbitronGame.IsShowDebugInfo())
            {
                // Keypad camera nudging works only while the game shows debug info, and it runs
                // before the navigation checks.
                ProcessCameraMovementInput(game_time);
            }

            // Poll for current gamepad state
            GamePadState current_gamepad_state = GamePad.GetState(OrbitronGame.GetPlayerIndex());

            //---------------- Replay Navigation ----------------
            bool navigation_occurred = false;
            {
                // The chain checks releases first. While Rewind, Fast Forward, Camera, Restart or
                // Toggle HUD has focus and all of its inputs are up, focus returns to Pause or
                // Play. Press checks run only if no release applies, and only the first matching
                // branch acts on each update. A held trigger or arrow key therefore matches its
                // IsDown branch on every update, which keeps fast scanning going.
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__REWIND && 
                    (OrbitronGame.ButtonIsUp(Buttons.LeftTrigger) && OrbitronGame.KeyIsUp(Keys.Left)))
                {
                    // Releasing rewind stops its sound and refocuses PAUSE or PLAY from the state
                    // saved when rewind was first held. navigation_occurred makes the selection
                    // step below apply that state. Example: playing, hold left, release; PLAY is
                    // chosen and forward playback resumes.
                    OrbitronGame.mcAudioManager.Stop3DCue("SND_UI_ReplayFastRewind");

                    if (mReplayWasPausedBeforeNextSelection)
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PAUSE;
                    }
                    else
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                    }

                    navigation_occurred = true;
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__FAST_FORWARD && 
                    (OrbitronGame.ButtonIsUp(Buttons.RightTrigger) && OrbitronGame.KeyIsUp(Keys.Right)))
                {
                    OrbitronGame.mcAudioManager.Stop3DCue("SND_UI_ReplayFastForward");

                    if (mReplayWasPausedBeforeNextSelection)
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PAUSE;
                    }
                    else
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                    }

                    navigation_occurred = true;
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__CAMERA && 
                    (OrbitronGame.ButtonIsUp(Buttons.B) && OrbitronGame.KeyIsUp(Keys.Enter)))
                {
                    // A camera release only moves focus back, chosen from the current state
                    // because pressing B did not change it. navigation_occurred stays false, so no
                    // state changes and the camera is not cycled again.
                    if (mState == Actions.REPLAY_PAUSED)
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PAUSE;
                    }
                    else
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                    }
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__RESTART && 
                    (OrbitronGame.ButtonIsUp(Buttons.Y) && OrbitronGame.KeyIsUp(Keys.Up)))
                {
                    // A restart release always refocuses PLAY, matching the forward playback that
                    // RestartReplayFromBeginning started.
                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__TOGGLE_HUD && 
                    (OrbitronGame.ButtonIsUp(Buttons.X) && OrbitronGame.KeyIsUp(Keys.Back)))
                {
                    // Toggle HUD acts on release, not on press. Focus stays on TOGGLE_HUD while X
                    // or Backspace is held, and letting go sends the toggle through the selection
                    // step below.
                    navigation_occurred = true;
                }
                // If Left or Right buttons are DOWN, select Rewind/Fast Forward buttons
                else if ((OrbitronGame.ButtonIsDown(Buttons.LeftTrigger) || OrbitronGame.KeyIsDown(Keys.Left)))
                {
                    // The pre-scan state is saved only on the first held update. Later held
                    // updates find REWIND already focused and keep the saved value, since by then
                    // the state is fast reverse.
                    if (mCurrentReplayButtonSelected != eReplayButtons.REPLAY_BUTTON__REWIND)
                    {
                        mReplayWasPausedBeforeNextSelection = mState == Actions.REPLAY_PAUSED;
                    }

                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__REWIND;

                    navigation_occurred = true;
                }
                else if ((OrbitronGame.ButtonIsDown(Buttons.RightTrigger) || OrbitronGame.KeyIsDown(Keys.Right)))
                {
                    if (mCurrentReplayButtonSelected != eReplayButtons.REPLAY_BUTTON__FAST_FORWARD)
                    {
                        mReplayWasPausedBeforeNextSelection = mState == Actions.REPLAY_PAUSED;
                    }

                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__FAST_FORWARD;

                    navigation_occurred = true;
                }
                else if (OrbitronGame.ButtonWasJustPressed(Buttons.B) || OrbitronGame.KeyWasJustPressed(Keys.Enter))
                {
                    // This needs a fresh press, not a hold, so one press cycles the camera once.
                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__CAMERA;
                    navigation_occurred = true;
                }
                else if (OrbitronGame.ButtonIsDown(Buttons.X) || OrbitronGame.KeyIsDown(Keys.Back))
                {
                    // Focus only. No navigation until release.
                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__TOGGLE_HUD;
                }
                else if (OrbitronGame.ButtonWasJustPressed(Buttons.Y) || OrbitronGame.KeyWasJustPressed(Keys.Up))
                {
                    mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__RESTART;
                    navigation_occurred = true;
                }
                // If Down or Space were WasJustPressed, handle Pause/Play state
                else if (OrbitronGame.ButtonWasJustPressed(Buttons.A) || OrbitronGame.KeyWasJustPressed(Keys.Down) || OrbitronGame.KeyWasJustPressed(Keys.Space))
                {
                    // Play/pause key: during forward playback it focuses PAUSE, otherwise PLAY.
                    // The selection step below then forces the matching state, so from paused or
                    // either scan mode this starts forward playback.
                    if (mState == Actions.REPLAY_PLAYING_FORWARD)
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PAUSE;
                    }
                    else
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                    }

                    navigation_occurred = true;
                }
            }

            //---------------- Replay Selection ----------------
            if (navigation_occurred)
            {
                // Acts on the focused control. Fast forward and rewind step the frame on each
                // update and keep their looping sound running until the end or the start of the
                // recording is reached, where the sound stops.
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__FAST_FORWARD)
                {
                    StepForwardFast();
                    if (mCurrentFrameInBuffer != mLastValidRecordedFrame)
                    {
                        if (!OrbitronGame.mcAudioManager.IsPlaying("SND_UI_ReplayFastForward"))
                        {
                            OrbitronGame.mcAudioManager.Play3DCue("SND_UI_ReplayFastForward", OrbitronGame.GetAudioCameraObject());
                        }
                    }
                    else
                    {
                        OrbitronGame.mcAudioManager.Stop3DCue("SND_UI_ReplayFastForward");
                    }
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__REWIND)
                {
                    StepReverseFast();
                    if (mCurrentFrameInBuffer != REPLAY_BUFFER_FIRST_FRAME)
                    {
                        if (!OrbitronGame.mcAudioManager.IsPlaying("SND_UI_ReplayFastRewind"))
                        {
                            OrbitronGame.mcAudioManager.Play3DCue("SND_UI_ReplayFastRewind", OrbitronGame.GetAudioCameraObject());
                        }
                    }
                    else
                    {
                        OrbitronGame.mcAudioManager.Stop3DCue("SND_UI_ReplayFastRewind");
                    }
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__CAMERA)
                {
                    // Plays the menu sound and advances the game's replay camera once. The next
                    // GetReplayCam_ViewMatrix call uses the new choice.
                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());
                    OrbitronGame.IncrementNextReplayCamera();
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__RESTART)
                {
                    // First, stop the "GO" audio
                    OrbitronGame.mcAudioManager.Stop3DCue("Orbitron_Countdown");

                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());
                    RestartReplayFromBeginning();
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__TOGGLE_HUD)
                {
                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());
                    ToggleReplayHUD();

                    // After toggling, focus returns to PAUSE or PLAY by current state. This branch
                    // ends the chain, so the pause/play branches below do not run on this update
                    // and the state is unchanged.
                    if (mState == Actions.REPLAY_PAUSED)
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PAUSE;
                    }
                    else
                    {
                        mCurrentReplayButtonSelected = eReplayButtons.REPLAY_BUTTON__PLAY;
                    }
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__PAUSE)
                {
                    // Forcing the opposite state first turns TogglePlayPause into a fixed pause
                    // here, and into a fixed play in the branch below. The toggle supplies the
                    // matching audio stop or resume.
                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());
                    mState = Actions.REPLAY_PLAYING_FORWARD;
                    TogglePlayPause();
                }
                else if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__PLAY)
                {
                    OrbitronGame.mcAudioManager.Play3DCue("SND_UI_OptionNavigation", OrbitronGame.GetAudioCameraObject());
                    mState = Actions.REPLAY_PAUSED;
                    TogglePlayPause();
                }
            }

        }

        /// <summary>
        /// Nudges one debug camera offset per update from the numeric keypad. Because of the
        /// else-if chain, only the first held key in this order counts. Steps are per update and
        /// not scaled by game_time: 0.002 rad horizontally, 0.005 rad of tilt, and 1 unit
        /// vertically or in distance. Example: holding keypad 8 for 60 updates raises the custom
        /// cameras by 60.
        /// </summary>
        private void ProcessCameraMovementInput(GameTime game_time)
        {
            float horizontal_dist_move_speed = 0.002f;
            float vert_distance_move_speed = 1f;
            float distance_away_move_speed = 1f;
            float extra_tilt_camera_move_speed = 0.005f;

            if (OrbitronGame.KeyIsDown(Keys.NumPad4))
            {
                debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP -= horizontal_dist_move_speed;
            }
            else if (OrbitronGame.KeyIsDown(Keys.NumPad6))
            {
                debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP += horizontal_dist_move_speed;
            }

            else if (OrbitronGame.KeyIsDown(Keys.NumPad8))
            {
                debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP += vert_distance_move_speed;
            }
            else if (OrbitronGame.KeyIsDown(Keys.NumPad2))
            {
                debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP -= vert_distance_move_speed;
            }

            else if (OrbitronGame.KeyIsDown(Keys.Add))
            {
                debug_DISTANCE_AWAY_FROM_SHIP_OFFSET += distance_away_move_speed;
            }
            else if (OrbitronGame.KeyIsDown(Keys.Subtract))
            {
                debug_DISTANCE_AWAY_FROM_SHIP_OFFSET -= distance_away_move_speed;
            }

            else if (OrbitronGame.KeyIsDown(Keys.Divide))
            {
                debug_EXTRA_TILT_ROTATION += extra_tilt_camera_move_speed;
            }
            else if (OrbitronGame.KeyIsDown(Keys.Multiply))
            {
                debug_EXTRA_TILT_ROTATION -= extra_tilt_camera_move_speed;
            }
        }

        /// <summary>
        /// Builds the view matrix for the current replay frame and also writes
        /// OrbitronGame.mViewPosition and mViewRotation. The game camera returns the recorded
        /// matrix. The four custom cameras orbit the ring: the recorded ring offset plus a
        /// horizontal preset gives the angle, the game's distance offset plus a preset gives how
        /// far out, the ship's height plus a vertical preset gives Y, and a tilt preset pitches the
        /// view.
        /// </summary>
        public Matrix GetReplayCam_ViewMatrix()
        {
            // The recorded ship position is divided by 10 before use, and the spaceship distance
            // offset below gets the same division.
            Vector3 ship_pos = GetShipPos() / 10.0f;//10.0f is a 'magic number' for viewing etc.
            Matrix matrix = GetCamViewMatrix();
            Vector3 view_position_old = ship_pos;
            Vector3 camera_look_at = OrbitronGame.RING_POSITION;

            Matrix rotation;

            switch (OrbitronGame.GetReplayCamera())
            {
                case OrbitronGame.eReplayCameras.REPLAY_CAMERA_GAME_CAM:
                    // Game camera: the recorded matrix is returned unchanged, and mViewRotation
                    // points from the recorded view position to the scaled ship position.
                    rotation = GetCamViewMatrix();

                    OrbitronGame.mViewPosition = GetCamViewPosition();
                    OrbitronGame.mViewRotation = ship_pos - OrbitronGame.mViewPosition;

                    return rotation;

                // Presets: cameras 1 and 2 sit +0.04 rad around the ring and cameras 3 and 4 sit
                // at -0.04. Cameras 1 and 3 are 50 below the ship with tilt -0.55, and cameras 2
                // and 4 are 50 above with tilt +0.55. All four are 80 out, and the debug offsets
                // are added to each.
                case OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_1:
                    HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = (0.04f + debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP);
                    VERTICAL_DISTANCE_OFFSET_FROM_SHIP = (-50f + debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP);
                    DISTANCE_AWAY_FROM_SHIP_OFFSET = 80f + debug_DISTANCE_AWAY_FROM_SHIP_OFFSET;
                    EXTRA_TILT_ROTATION = -0.55f + debug_EXTRA_TILT_ROTATION;
                    break;

                case OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_2:
                    HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = (0.04f + debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP);
                    VERTICAL_DISTANCE_OFFSET_FROM_SHIP = (50 + debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP);
                    DISTANCE_AWAY_FROM_SHIP_OFFSET = 80f + debug_DISTANCE_AWAY_FROM_SHIP_OFFSET;
                    EXTRA_TILT_ROTATION = 0.55f + debug_EXTRA_TILT_ROTATION;
                    break;

                case OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_3:
                    HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = (-0.04f + debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP);
                    VERTICAL_DISTANCE_OFFSET_FROM_SHIP = (-50 + debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP);
                    DISTANCE_AWAY_FROM_SHIP_OFFSET = 80f + debug_DISTANCE_AWAY_FROM_SHIP_OFFSET;
                    EXTRA_TILT_ROTATION = -0.55f + debug_EXTRA_TILT_ROTATION;
                    break;

                case OrbitronGame.eReplayCameras.REPLAY_CAMERA_CAM_4:
                    HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP = (-0.04f + debug_HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP);
                    VERTICAL_DISTANCE_OFFSET_FROM_SHIP = (50 + debug_VERTICAL_DISTANCE_OFFSET_FROM_SHIP);
                    DISTANCE_AWAY_FROM_SHIP_OFFSET = 80f + debug_DISTANCE_AWAY_FROM_SHIP_OFFSET;
                    EXTRA_TILT_ROTATION = 0.55f + debug_EXTRA_TILT_ROTATION;
                    break;
            }

            // Angle around the ring: the recorded ship offset plus the horizontal preset, passed
            // through the game's wrapping helper. Example: camera 1 with a recorded offset of 1.20
            // gives 1.24 before wrapping.
            float chosen_rotation = GetShipObjectToRingPosOffset();

            // Apply horizontal offsetting ========================
            chosen_rotation += HORIZONTAL_DISTANCE_OFFSET_FROM_SHIP;
            chosen_rotation = OrbitronGame.HandlePositionOffsetAroundRingWrapping(chosen_rotation);
            
            // Apply distance away from ship offset (wraps around the ring) ========================
            float distance_away_from_ship = OrbitronGame.GetSpaceshipDistanceOffset();
            // This is the game's live distance value, not a recorded one. It is scaled by 10 like
            // the ship position and then pushed out by the preset. Example: 200 becomes 20, plus
            // 80 gives 100.
            distance_away_from_ship /= 10;
            distance_away_from_ship += DISTANCE_AWAY_FROM_SHIP_OFFSET;

            Matrix player_ship_object_to_world_matrix = OrbitronGame.GetRingWorld().SceneObject.RenderableMeshes[0].MeshToObject;
            // Combines the first ring mesh's mesh-to-object matrix with rotations by
            // chosen_rotation about X and then Y, applied in XNA's row-vector order.
            Matrix orig = player_ship_object_to_world_matrix * Matrix.CreateRotationX(chosen_rotation) * Matrix.CreateRotationY(chosen_rotation);

            // Places the camera at RING_POSITION plus RING_ROTATION_RIGHT turned by that matrix
            // and scaled by the distance.
            view_position_old = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, orig) * distance_away_from_ship;
            // Height ignores the ring placement and follows the ship: ship Y plus the vertical
            // preset. Example: ship Y 5 with camera 1 gives 5 - 50 = -45.
            view_position_old.Y = ((ship_pos.Y / 1.0f) + VERTICAL_DISTANCE_OFFSET_FROM_SHIP);

            // Stored before any shake is added, so the game's view position excludes the shake
            // offset.
            OrbitronGame.mViewPosition = view_position_old;

            // Apply rotation ========================
            float roll = EXTRA_TILT_ROTATION;
            // Tilt is a pitch about X. The yaw below then turns it to face the ship horizontally.
            Matrix tilt_rotation = Matrix.CreateRotationX(roll);
            Vector3 view_rotation = ship_pos - view_position_old;
            // atan2(X, Z) gives the yaw that turns Backward (0,0,1) about Y onto the horizontal
            // direction from the camera to the ship. Worked example: tilt -0.55 turns Backward
            // into about (0, 0.52, 0.85), looking up from 50 below the ship; +0.55 gives (0,
            // -0.52, 0.85), looking down from above.
            roll = (float)Math.Atan2(view_rotation.X, view_rotation.Z);
            tilt_rotation *= Matrix.CreateRotationY(roll);

            OrbitronGame.mViewRotation = view_rotation;
         
            // Apply player ring-impactshake (if any) ========================
            if (OrbitronGame.GetReplayCamera() != OrbitronGame.eReplayCameras.REPLAY_CAMERA_GAME_CAM)
            {
                // The shake offset moves the camera position. The look-at target is rebuilt from
                // that position below, so it moves along with it.
                tCameraShakeInfo camera_shake_info = OrbitronGame.GetCameraShakeInfo();
                if (camera_shake_info.mShaking == true)
                {
                    view_position_old += camera_shake_info.mShakeOffset;
                    camera_look_at += camera_shake_info.mShakeOffset;
                }
            }

            // Looks one unit along the tilted, yawed direction from the camera, with world up as
            // Up.
            camera_look_at = view_position_old + Vector3.Transform(Vector3.Backward, tilt_rotation);

            rotation = Matrix.CreateLookAt(view_position_old, camera_look_at, Vector3.Up);

            return rotation;
        }

        // ------------------------------------- 
        // ----- Select Texture/Color Methods -----
        // ------------------------------------- 
        private Texture2D Get_REWIND_Button()
        {
            // Keyboard users get the PC image, and the highlighted version shows only during fast
            // reverse. The first assignment is replaced in both branches.
            Texture2D button = mReplay_Rewind_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mReplay_Rewind_UNSELECTED_PC;
                if (mState == Actions.REPLAY_PLAYING_FAST_REVERSE)
                {
                    button = mReplay_Rewind_SELECTED_PC;
                }
            }
            else
            {
                button = mReplay_Rewind_UNSELECTED;
                if (mState == Actions.REPLAY_PLAYING_FAST_REVERSE)
                {
                    button = mReplay_Rewind_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_PAUSE_Button()
        {
            // Highlighted only while paused. DrawText also shows this image during scans, where it
            // stays unhighlighted.
            Texture2D button = mReplay_Pause_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mReplay_Pause_UNSELECTED_PC;
                if (mState == Actions.REPLAY_PAUSED)
                {
                    button = mReplay_Pause_SELECTED_PC;
                }
            }
            else
            {
                button = mReplay_Pause_UNSELECTED;
                if (mState == Actions.REPLAY_PAUSED)
                {
                    button = mReplay_Pause_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_PLAY_Button()
        {
            // Highlighted only during forward playback.
            Texture2D button = mReplay_Play_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mReplay_Play_UNSELECTED_PC;
                if (mState == Actions.REPLAY_PLAYING_FORWARD)
                {
                    button = mReplay_Play_SELECTED_PC;
                }
            }
            else
            {
                button = mReplay_Play_UNSELECTED;
                if (mState == Actions.REPLAY_PLAYING_FORWARD)
                {
                    button = mReplay_Play_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_FASTFORWARD_Button()
        {
            // Highlighted only while fast-forwarding.
            Texture2D button = mReplay_Forward_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mReplay_Forward_UNSELECTED_PC;
                if (mState == Actions.REPLAY_PLAYING_FAST_FORWARD)
                {
                    button = mReplay_Forward_SELECTED_PC;
                }
            }
            else
            {
                button = mReplay_Forward_UNSELECTED;
                if (mState == Actions.REPLAY_PLAYING_FAST_FORWARD)
                {
                    button = mReplay_Forward_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_CAMERA_Button()
        {
            // Unlike the transport buttons, the highlight follows focus rather than mState, so it
            // stays lit while B or Enter remains held after the press.
            Texture2D button = mReplay_Camera_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mReplay_Camera_UNSELECTED_PC;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__CAMERA)
                {
                    button = mReplay_Camera_SELECTED_PC;
                }
            }
            else
            {
                button = mReplay_Camera_UNSELECTED;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__CAMERA)
                {
                    button = mReplay_Camera_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_RESTART_Button()
        {
            // Highlighted while RESTART has focus, from the press until Y or Up is released.
            Texture2D button = mHide_RESTART_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mHide_RESTART_UNSELECTED_PC;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__RESTART)
                {
                    button = mHide_RESTART_SELECTED_PC;
                }
            }
            else
            {
                button = mHide_RESTART_UNSELECTED;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__RESTART)
                {
                    button = mHide_RESTART_SELECTED;
                }
            }

            return button;
        }

        private Texture2D Get_HIDE_Button()
        {
            // Highlighted while TOGGLE_HUD has focus, that is, while X or Backspace is held.
            Texture2D button = mHide_HUD_UNSELECTED;
            if (OrbitronGame.mUserIsEnteringGameWithKeyboard)
            {
                button = mHide_HUD_UNSELECTED_PC;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__TOGGLE_HUD)
                {
                    button = mHide_HUD_SELECTED_PC;
                }
            }
            else
            {
                button = mHide_HUD_UNSELECTED;
                if (mCurrentReplayButtonSelected == eReplayButtons.REPLAY_BUTTON__TOGGLE_HUD)
                {
                    button = mHide_HUD_SELECTED;
                }
            }

            return button;
        }

        // ------------------------------------- 
        // ----- Accessor/Mutator Methods -----
        // ------------------------------------- 
        public int GetPoints()
        {
            // Like most getters below, this reads through GetBufferIndex, so at the last recorded
            // frame it returns the newest written slot. These are recorded values, unlike the live
            // values DrawText shows.
            return mReplayData[GetBufferIndex()].mPoints;
        }

        public int GetMultiplier()
        {
            return mReplayData[GetBufferIndex()].mMultiplier;
        }

        public bool IsMotionBlurActive()
        {
            return mReplayData[GetBufferIndex()].mMotionBlurActive;
        }

        public TimeSpan GetGameModeTimer()
        {
            return mReplayData[GetBufferIndex()].mGameModeTimer;
        }

        public Vector3 GetShipPos()
        {
            return mReplayData[GetBufferIndex()].mShip_Pos;
        }

        public bool GetIsPlayerDead()
        {
            return mReplayData[GetBufferIndex()].mShip_IsDead;
        }

        public float GetShipSpeedIncreasePerFrame()
        {
            return mReplayData[GetBufferIndex()].mShip_SpeedIncreasePerFrame;
        }

        public Matrix GetShipRot()
        {
            return mReplayData[GetBufferIndex()].mShip_Rot;
        }

        public Matrix GetCamViewMatrix()
        {
            // GetReplayCam_ViewMatrix returns this unchanged for the game camera.
            return mReplayData[GetBufferIndex()].mCam_ViewMatrix;
        }

        public Vector3 GetCamViewPosition()
        {
            return mReplayData[GetBufferIndex()].mCam_ViewPosition;
        }

        public float GetShipObjectToRingPosOffset()
        {
            // Ring angle that the custom replay cameras start from.
            return mReplayData[GetBufferIndex()].mShip_ObjectToRingPosOffset;
        }

        public bool GetShipIsMovingLeft()
        {
            return mReplayData[GetBufferIndex()].mShip_IsMovingLeft;
        }

        public int GetSpaceshipProjectileFiringIndex()
        {
            // Returns -1 when the frame has not moved since the last step, so a paused or clamped
            // frame does not report the same shot again. Otherwise it returns the recorded index.
            if (mCurrentFrameInBuffer != mPreviousFrameInBuffer)
            {
                return mReplayData[GetBufferIndex()].mShipProjectile_FiringIndex;
            }
            
            return -1;
        }

        public bool GetIsSpaceshipPowerShotFiring()
        {
            // Uses the same frame-change guard as the firing index: false when the frame did not
            // move.
            if (mCurrentFrameInBuffer == mPreviousFrameInBuffer)
            {
                return false;
            }
            
            return mReplayData[GetBufferIndex()].mShipProjectile_IsFiringPowerShot;
        }

        /// <summary>
        /// Reads the slot at mCurrentFrameInBuffer directly, not through GetBufferIndex; that slot
        /// is where RecordParticleEvent put events raised since the previous Record call. It
        /// returns -1, the free-entry marker, when the frame has not moved, so a paused frame does
        /// not report the effect again.
        /// </summary>
        public int GetParticleEventType(int index)
        {
            if (mCurrentFrameInBuffer != mPreviousFrameInBuffer)
            {
                return mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[index].mParticleEvent_Type;
            }

            return -1;
        }

        public Vector3 GetParticleEventPosition(int index)
        {
            // Reads the same direct slot as GetParticleEventType but has no frame-change guard.
            return mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[index].mParticleEvent_Pos;
        }

        public Color GetParticleEventColor(int index)
        {
            return mReplayData[mCurrentFrameInBuffer].mParticleEffectsData[index].mParticleEvent_Color;
        }

        public string GetAudioEvent(int index)
        {
            // Direct slot and no frame-change guard, like the particle position and colour
            // getters.
            return mReplayData[mCurrentFrameInBuffer].mAudioEventInfo[index].mAudioEvent_String;
        }

        public ObjectVisibility GetBoostgateVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mBoostgateData[index].mBoostgate_Visibility;
        }

        public Vector3 GetBoostgatePos(int index)
        {
            return mReplayData[GetBufferIndex()].mBoostgateData[index].mBoostgate_Pos;
        }

        public Matrix GetBoostgateRot(int index)
        {
            return mReplayData[GetBufferIndex()].mBoostgateData[index].mBoostgate_Rot;
        }

        public ObjectVisibility GetShipShieldVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mShipShieldData.mShipShield_Visibility;
        }

        public Vector3 GetShipShieldPos(int index)
        {
            return mReplayData[GetBufferIndex()].mShipShieldData.mShipShield_Pos;
        }

        public Matrix GetShipShieldRot(int index)
        {
            return mReplayData[GetBufferIndex()].mShipShieldData.mShipShield_Rot;
        }

        public ObjectVisibility GetReconVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mReconData[index].mVisibility;
        }

        public Vector3 GetReconPos(int index)
        {
            return mReplayData[GetBufferIndex()].mReconData[index].mRecon_Pos;
        }

        public Matrix GetReconRot(int index)
        {
            return mReplayData[GetBufferIndex()].mReconData[index].mRecon_Rot;
        }

        public ObjectVisibility GetAtomVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mAtomData[index].mVisibility;
        }

        public Vector3 GetAtomPos(int index)
        {
            return mReplayData[GetBufferIndex()].mAtomData[index].mAtom_Pos;
        }

        public Matrix GetAtomRot(int index)
        {
            return mReplayData[GetBufferIndex()].mAtomData[index].mAtom_Rot;
        }

        public ObjectVisibility GetQuarkVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mQuarkData[index].mVisibility;
        }

        public Vector3 GetQuarkPos(int index)
        {
            return mReplayData[GetBufferIndex()].mQuarkData[index].mQuark_Pos;
        }

        public Matrix GetQuarkRot(int index)
        {
            return mReplayData[GetBufferIndex()].mQuarkData[index].mQuark_Rot;
        }

        public ObjectVisibility GetFighterVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mFighterData[index].mVisibility;
        }

        public Vector3 GetFighterPos(int index)
        {
            return mReplayData[GetBufferIndex()].mFighterData[index].mFighter_Pos;
        }

        public Matrix GetFighterRot(int index)
        {
            return mReplayData[GetBufferIndex()].mFighterData[index].mFighter_Rot;
        }

        public ObjectVisibility GetScannerVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mScannerData[index].mVisibility;
        }

        public Vector3 GetScannerPos(int index)
        {
            return mReplayData[GetBufferIndex()].mScannerData[index].mScanner_Pos;
        }

        public Matrix GetScannerRot(int index)
        {
            return mReplayData[GetBufferIndex()].mScannerData[index].mScanner_Rot;
        }

        public ObjectVisibility GetScannerProjectileVisibility(int index, int projectile_index)
        {
            // Rebuilds the flat index used in Record, ordered by scanner first. Example: with 4
            // projectiles per scanner, projectile 2 of scanner 1 is slot 6.
            projectile_index = index * ReplayData.NUM_PROJECTILES_PER_SCANNER + projectile_index;

            return mReplayData[GetBufferIndex()].mScannerProjectileData[projectile_index].mVisibility;
        }

        public Vector3 GetScannerProjectilePos(int index, int projectile_index)
        {
            projectile_index = index * ReplayData.NUM_PROJECTILES_PER_SCANNER + projectile_index;

            return mReplayData[GetBufferIndex()].mScannerProjectileData[projectile_index].mScannerProjectile_Pos;
        }

        public Matrix GetScannerProjectileRot(int index, int projectile_index)
        {
            projectile_index = index * ReplayData.NUM_PROJECTILES_PER_SCANNER + projectile_index;

            return mReplayData[GetBufferIndex()].mScannerProjectileData[projectile_index].mScannerProjectile_Rot;
        }

        public ObjectVisibility GetCarrierVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mCarrierData[index].mVisibility;
        }

        public Vector3 GetCarrierPos(int index)
        {
            return mReplayData[GetBufferIndex()].mCarrierData[index].mCarrier_Pos;
        }

        public Matrix GetCarrierRot(int index)
        {
            return mReplayData[GetBufferIndex()].mCarrierData[index].mCarrier_Rot;
        }

        public ObjectVisibility GetScoutVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mScoutData[index].mVisibility;
        }

        public Vector3 GetScoutPos(int index)
        {
            return mReplayData[GetBufferIndex()].mScoutData[index].mScout_Pos;
        }

        public Matrix GetScoutRot(int index)
        {
            return mReplayData[GetBufferIndex()].mScoutData[index].mScout_Rot;
        }

        public ObjectVisibility GetPowerCellVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mPowerCellData[index].mVisibility;
        }

        public Vector3 GetPowerCellPos(int index)
        {
            return mReplayData[GetBufferIndex()].mPowerCellData[index].mPowerCell_Pos;
        }

        public Matrix GetPowerCellRot(int index)
        {
            return mReplayData[GetBufferIndex()].mPowerCellData[index].mPowerCell_Rot;
        }

        public ObjectVisibility GetMultiplierVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mMultiplierData[index].mVisibility;
        }

        public Vector3 GetMultiplierPos(int index)
        {
            return mReplayData[GetBufferIndex()].mMultiplierData[index].mMultiplier_Pos;
        }

        public Matrix GetMultiplierRot(int index)
        {
            return mReplayData[GetBufferIndex()].mMultiplierData[index].mMultiplier_Rot;
        }

        public ObjectVisibility GetSwordVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mSwordData[index].mVisibility;
        }

        public Vector3 GetSwordPos(int index)
        {
            return mReplayData[GetBufferIndex()].mSwordData[index].mSword_Pos;
        }

        public Matrix GetSwordRot(int index)
        {
            return mReplayData[GetBufferIndex()].mSwordData[index].mSword_Rot;
        }

        public ObjectVisibility GetDrillerVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mVisibility;
        }

        public Vector3 GetDrillerPos(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mDriller_Pos;
        }

        public Matrix GetDrillerRot(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mDriller_Rot;
        }

        public ObjectVisibility GetDrillerBeamVisibility(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mDrillerBeam_Visibility;
        }

        public Vector3 GetDrillerBeamPos(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mDrillerBeam_Pos;
        }

        public Matrix GetDrillerBeamRot(int index)
        {
            return mReplayData[GetBufferIndex()].mDrillerData[index].mDrillerBeam_Rot;
        }

        // Remembers whether the replay was paused before fast-forward/rewind was held
        private bool mReplayWasPausedBeforeNextSelection = true;
        
        // Text/string values
        private string mCurrentPointsAsString = "0";
        /// <summary>
        /// These start as "0", matching the zeroed cached values, so DrawText shows "0" until a
        /// live value changes.
        /// </summary>
        private string mCurrentMultiplierAsString = "0";
        private string mCurrentWaveAsString = "0";
        private string mCurrentPowerCellsAsString = "0";
    }
}
