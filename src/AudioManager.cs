/*
 * Drives the game's XACT sound: it loads an audio engine with its wave and sound banks, starts
 * positional cues on request, and each frame repositions them, recycles finished ones and fades
 * looping ambient sounds by distance. Play3DCue wraps each cue with its emitter and start time in
 * a pooled Cue3D kept in activeCues. UpdateAllActiveAudio later re-applies 3D position from that
 * emitter and, once the cue has stopped, disposes it and returns the wrapper to cuePool. During
 * play, when ten or more cues are tracked, the earliest-started cue that is not exempt is stopped
 * before a new one starts, and started cue names may be passed to the game's replay recorder.
 * Ambient loops for ring sectors, powershots, drillers and fighters follow the nearest object in
 * range, and their category volume falls linearly with distance. Until Initialize loads the
 * engine, Update and Play3DCue do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Linq;
using SynapseGaming.LightingSystem.Core;

namespace Orbitron
{
    // --------------------------------------------------------------------------------------------------------
    /// <summary>
    /// AudioManager
    /// </summary>        
    public class AudioManager
    {
        /// <summary>
        /// Set in Initialize and read by nearly every method for game state, mode checks, object
        /// positions and user preferences, so Initialize must run before Update or any Play call.
        /// </summary>
        private OrbitronGame orbitron_game;
        public OrbitronGame OrbitronGame { get { return orbitron_game; } set { orbitron_game = value; } }

        /// <summary>
        /// The XACT audio manager.
        /// </summary>
        private AudioEngine mcAudioManager;
        /// <summary>
        /// Created from mcAudioManager in Initialize; if any of the three loads throws, all three
        /// are set to null together.
        /// </summary>
        private WaveBank mWaveBank;
        /// <summary>
        /// Source of every Cue that Play3DCue creates; a new Cue is fetched per play, and only the
        /// Cue3D wrapper is reused.
        /// </summary>
        private SoundBank mSoundBank;

        /// <summary>
        /// Raised by one in Play3DCue whenever the active count exceeds it, and lowered by one in
        /// Stop3DCue; GetHighWaterMarkForAudioCues reports it.
        /// </summary>
        private int activeCues_highWaterMark = 0;

        /// <summary>
        /// Total game time in milliseconds, refreshed by Initialize and Update; Play3DCue stamps it
        /// on each new cue so StopOldestCueIfMaxedOut can find the earliest-started one.
        /// </summary>
        private float mCurrentGameTime = 0;

        // Available Categories:
        public AudioCategory mCategory_Global;
        /// <summary>
        /// Each category is looked up by name in Initialize and stays null when the engine failed
        /// to load; SetVolume returns early in that case, so a null category is not reached through
        /// it.
        /// </summary>
        public AudioCategory mCategory_Default;
        public AudioCategory mCategory_Music;
        public AudioCategory mCategory_AmbientLoops;
        public AudioCategory mCategory_Fighters;
        public AudioCategory mCategory_Drillers;
        public AudioCategory mCategory_Swords;
        public AudioCategory mCategory_Powershots;
        public AudioCategory mCategory_ShipThrust;
        public AudioCategory mCategory_Boostgates;
        public AudioCategory mCategory_Sectors;

        /// <summary>
        /// The same listener is used for every cue in Apply3D, so callers move the point of hearing
        /// by changing this object.
        /// </summary>
        public AudioListener Listener { get { return listener; } }
        private AudioListener listener = new AudioListener();
        /// <summary>
        /// A single scratch emitter shared by all cues: Apply3D overwrites all four of its vectors
        /// from a cue's IAudioEmitter right before applying it.
        /// </summary>
        private AudioEmitter emitter = new AudioEmitter();
        /// <summary>
        /// Cues that have been started and not yet found stopped by UpdateAllActiveAudio; stopped
        /// cues stay here until that next pass.
        /// </summary>
        private List<Cue3D> activeCues = new List<Cue3D>();
        /// <summary>
        /// Spare Cue3D wrappers whose cues were disposed; Play3DCue pops from here before
        /// allocating a new one.
        /// </summary>
        private Stack<Cue3D> cuePool = new Stack<Cue3D>();

        /// <summary>
        /// Index of the ring sector whose lens flare was last switched on by the sector ambience,
        /// or -1 before any has been.
        /// </summary>
        private int mLastLensFlareToGoActive = -1;

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// AudioManager - Constructor
        /// </summary>        
        public AudioManager(Game game)
        {

        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes the audio engine to enable 3-D audio.
        /// </summary>
        public void Initialize(OrbitronGame orbitron_game, GameTime game_time)
        {
            // Both values are stored before the engine loads so cues started before the first
            // Update already have a game object and a timestamp.
            this.OrbitronGame = orbitron_game;
            this.mCurrentGameTime = (float)game_time.TotalGameTime.TotalMilliseconds;

            try
            {
                // The paths are relative to the working directory.
                var baseDirectory = @"Content";

                // The engine settings file must load first because both banks are constructed
                // against this engine.
                mcAudioManager = new AudioEngine(baseDirectory + @"\Audio\cat.xgs");
                mWaveBank = new WaveBank(mcAudioManager, baseDirectory + @"\Audio\Wave Bank.xwb");
                mSoundBank = new SoundBank(mcAudioManager, baseDirectory + @"\Audio\Sound Bank.xsb");
            }
            catch 
            {
                // Any failure disables audio as a whole: methods that test mcAudioManager then
                // return early instead of throwing.
                mcAudioManager = null;
                mWaveBank = null;
                mSoundBank = null;    
            }

            if (mcAudioManager != null)
            {
                // Categories are fetched only with a live engine; the names must match categories
                // defined in the loaded settings file.
                mCategory_Global = mcAudioManager.GetCategory("Global");
                mCategory_Default = mcAudioManager.GetCategory("Default");
                mCategory_Music = mcAudioManager.GetCategory("Music");
                mCategory_AmbientLoops = mcAudioManager.GetCategory("AmbientLoops");
                mCategory_Fighters = mcAudioManager.GetCategory("Fighters");
                mCategory_Drillers = mcAudioManager.GetCategory("Drillers");
                mCategory_Swords = mcAudioManager.GetCategory("Swords");
                mCategory_Powershots = mcAudioManager.GetCategory("Powershots");
                mCategory_ShipThrust = mcAudioManager.GetCategory("ShipThrust");
                mCategory_Boostgates = mcAudioManager.GetCategory("Boostgates");
                mCategory_Sectors = mcAudioManager.GetCategory("Sectors");
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Cleans up the audio engine when it is being disposed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Banks are released before the engine they were created from.
            if (disposing)
            {
                if (this.mSoundBank != null) 
                {
                    this.mSoundBank.Dispose(); 
                } 

                if (this.mWaveBank != null) 
                {
                    this.mWaveBank.Dispose(); 
                } 

                if (this.mcAudioManager != null) 
                {
                    this.mcAudioManager.Dispose(); 
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Update:
        /// </summary>        
        public void Update(GameTime game_time)
        {
            // Without an engine there are no cues to manage, so neither cue cleanup nor ambient
            // updates run.
            if (this.mcAudioManager == null)
            {
                return;
            }

            // Game time is converted to milliseconds here so new cues started this frame are
            // stamped with the current time.
            this.mCurrentGameTime = (float)game_time.TotalGameTime.TotalMilliseconds;

            // Finished cues are cleared and their wrappers pooled before the ambient pass may
            // start new cues from that pool.
            this.UpdateAllActiveAudio(game_time);
            UpdateGamesAmbientAudio(game_time);
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateAllActiveAudio() :-
        /// </summary>        
        private void UpdateAllActiveAudio(GameTime game_time)
        {
            // The index advances only when a cue is kept, because RemoveAt shifts the next entry
            // into slot i; for example with [stopped, playing], the stopped one is removed and the
            // playing one, now at 0, is checked without skipping it.
            for (int i = 0; i < activeCues.Count; )
            {
                Cue3D cue3D = activeCues[i];

                if (cue3D.Cue.IsStopped)
                {
                    // The Cue is disposed, but its Cue3D wrapper goes back to cuePool for
                    // Play3DCue to refill.
                    cue3D.Cue.Dispose();
                    cuePool.Push(cue3D);

                    activeCues.RemoveAt(i);
                }
                else
                {
                    // Position is re-read from the emitter every frame so moving sources are heard
                    // moving.
                    Apply3D(cue3D);
                    ++i;
                }
            }

            // Update the XACT audio manager.
            this.mcAudioManager.Update();
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Play3DCue() :-
        /// </summary>        
        public Cue Play3DCue(string cueName, IAudioEmitter emitter)
        {
            // Callers get null when audio failed to load or the name is empty, so a returned Cue
            // must be null-checked.
            if (this.mcAudioManager == null)
            {
                return null;
            } 

            if (cueName == "")
            {
                return null;
            }

            // Room is made before the new cue is added so that the new cue itself cannot be chosen
            // as the oldest.
            this.StopOldestCueIfMaxedOut();

            Cue3D cue3D;

            if (cuePool.Count > 0)
            {
                cue3D = cuePool.Pop();
            }
            else
            {
                cue3D = new Cue3D();
            }

            // Cue, emitter and timestamp are all overwritten, so any values left in a pooled
            // wrapper do not carry over.
            cue3D.Cue = mSoundBank.GetCue(cueName); 
            cue3D.Emitter = emitter;
            cue3D.CurrentGameTime = this.mCurrentGameTime;

            // 3D settings are applied before Play so the cue starts at the emitter's position
            // rather than the default.
            Apply3D(cue3D);

            cue3D.Cue.Play();
            activeCues.Add(cue3D);

            // For example, with a mark of 4 and a fifth cue added, the count of 5 exceeds it and
            // the mark becomes 5.
            if (activeCues.Count > activeCues_highWaterMark)
            {
                activeCues_highWaterMark++;
            }

            // Recording happens only after the cue has actually been started.
            this.RecordAudioEvent(cueName);

            return cue3D.Cue;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// RecordAudioEvent() :-
        /// </summary>        
        private void RecordAudioEvent(string cueName)
        {
            // A cue name reaches the replay recorder only when all of these hold: regular gameplay
            // state, neither Guardian nor Survival mode, the recorder running, and the name not on
            // the recording exemption list.
            if (this.OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
            {
                return;
            }
            if (this.OrbitronGame.IsGuardianMode() || this.OrbitronGame.IsSurvivalMode())
            {
                return;
            }
            if (this.OrbitronGame.IsReplaySystemRecording() == false)
            {
                return;
            }
            if (this.AudioCueIsExemptFromBeingRecorded(cueName) != true)
            {
                this.OrbitronGame.RecordAudioEvent(cueName);
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// StopOldestCueIfMaxedOut() :-
        /// </summary>        
        private void StopOldestCueIfMaxedOut()
        {
            // The cue cap applies only during gameplay; menus and other states may hold any number
            // of cues.
            if (this.OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
            {
                return;
            }
            // Exempt cues still count toward the ten, so a new cue can push the list past ten when
            // nothing is eligible to stop.
            if (activeCues.Count >= 10)
            {
                Cue3D cue3D;
                int i = 0;
                int index_of_cue_to_kill = -1;
                // Start times are game-time milliseconds, so a smaller value means the cue started
                // earlier.
                float elapsed_game_time_oldest = 0.0f;

                for (i = 0; i < activeCues.Count; ++i)
                {
                    cue3D = activeCues[i];

                    // The int index is compared as a float; it is still -1 exactly until a
                    // candidate is chosen.
                    if (index_of_cue_to_kill == -1.0f)
                    {
                        // The first cue that is not exempt seeds the candidate; later cues replace
                        // it only when their start time is strictly earlier, so ties keep the
                        // earlier list position. For example, [A exempt t=100, B t=400, C t=250]
                        // seeds B, then C replaces it, so C is stopped.
                        if (this.AudioCueIsExemptFromStopping(cue3D.Cue.Name) == false)
                        {
                            elapsed_game_time_oldest = cue3D.CurrentGameTime;
                            index_of_cue_to_kill = i;
                        }
                    }
                    else if (cue3D.CurrentGameTime < elapsed_game_time_oldest)
                    {
                        elapsed_game_time_oldest = cue3D.CurrentGameTime;
                        index_of_cue_to_kill = i;
                    }
                }

                // -1 here means every tracked cue was exempt, so nothing is stopped.
                if (index_of_cue_to_kill != -1)
                {
                    cue3D = activeCues[index_of_cue_to_kill];

                    if (cue3D.Cue.IsPlaying)
                    {
                        // The cue is stopped by name, which stops the first non-stopped cue with
                        // that name in list order; it stays in activeCues until the next Update
                        // removes it.
                        this.Stop3DCue(cue3D.Cue.Name);
                    }
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// AudioCueIsExemptFromStopping :-
        /// </summary>        
        public bool AudioCueIsExemptFromStopping(string cueName)
        {
            // Exact, case-sensitive comparisons keep these looping and announcer cues from being
            // cut by StopOldestCueIfMaxedOut.
            if (cueName == "SND_PlayerShip_ForwardThrustSustained")
            {
                return true;
            }

            if (cueName == "SND_Fighter_Thust")
            {
                return true;
            }

            if (cueName == "SND_ProtonPowerShot_Amb")
            {
                return true;
            }

            if (cueName == "SND_TheRing_SectorPortAmb")
            {
                return true;
            }

            if (cueName == "Orbitron_Countdown")
            {
                return true;
            }

            if (cueName == "Orbitron_Guardian")
            {
                return true;
            }

            if (cueName == "SND_Driller_SpinUp")
            {
                return true;
            }

            if (cueName == "SND_Driller_Firing")
            {
                return true;
            }

            // Any name containing VO_ at any position is also exempt, matching the test
            // StopAllVoiceOverAudio uses.
            if (cueName.Contains("VO_"))
            {
                return true;
            }

            return false;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// AudioCueIsExemptFromBeingRecorded :-
        /// </summary>        
        private bool AudioCueIsExemptFromBeingRecorded(string cueName)
        {
            // These names are never handed to the replay recorder, even when every other recording
            // condition in RecordAudioEvent holds.
            if (cueName == "Orbitron_Countdown")
            {
                return true;
            }

            if (cueName == "Orbitron_Guardian")
            {
                return true;
            }

            if (cueName == "MilestoneAchieved")
            {
                return true;
            }

            return false;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// StopAllVoiceOverAudio :-
        /// </summary>        
        public void StopAllVoiceOverAudio()
        {
            // Matching cues stop at once without a release tail; they are left in activeCues for
            // UpdateAllActiveAudio to dispose and pool.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if (cue3D.Cue.IsPlaying)
                {
                    if (cue3D.Cue.Name.Contains("VO_"))
                    {
                        cue3D.Cue.Stop(AudioStopOptions.Immediate);
                    }
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// StopAllNonAmbientAudio :-
        /// </summary>        
        public void StopAllNonAmbientAudio()
        {
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Apply3D :-
        /// </summary>        
        private void Apply3D(Cue3D cue3D)
        {
            // All four vectors must be copied each time because the shared emitter still holds the
            // previous cue's values.
            emitter.Position = cue3D.Emitter.Position;
            emitter.Forward = cue3D.Emitter.Forward;
            emitter.Up = cue3D.Emitter.Up;
            emitter.Velocity = cue3D.Emitter.Velocity;

            cue3D.Cue.Apply3D(listener, emitter);
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Stop3DCue :-
        /// </summary>        
        public void Stop3DCue(string cueName)
        {
            // Only the first non-stopped cue with this name is stopped; another instance with the
            // same name needs another call.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if ((cue3D.Cue.IsStopped == false) && (cue3D.Cue.Name == cueName))
                {
                    // Immediate stop skips any release tail, so the cue reports stopped in time
                    // for the next UpdateAllActiveAudio pass to dispose it.
                    cue3D.Cue.Stop(AudioStopOptions.Immediate);

                    activeCues_highWaterMark--;

                    return;
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// IsPlaying :-
        /// </summary>        
        public bool IsPlaying(string cueName)
        {
            // Only tracked cues are searched, and a matching name that is no longer playing does
            // not count.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if ((cue3D.Cue.IsPlaying == true) && (cue3D.Cue.Name == cueName))
                {
                    return true;
                }
            }

            return false;
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// StopAllAudio() :-
        /// </summary>        
        public void StopAllAudio()
        {
            // Stopping goes through Stop3DCue by name, which still covers duplicates: with [X, X],
            // i=0 stops the first X; at i=1 the second X is playing, Stop3DCue skips the already
            // stopped first one and stops the second.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if (cue3D.Cue.IsPlaying)
                {
                    Stop3DCue(cue3D.Cue.Name);
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// PauseAllAudio() :-
        /// </summary>        
        public void PauseAllAudio()
        {
            // Only cues that report playing are paused.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if (cue3D.Cue.IsPlaying)
                {
                    cue3D.Cue.Pause();
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// ResumeAllAudio() :-
        /// </summary>        
        public void ResumeAllAudio()
        {
            // Resume is sent only to cues that report IsPlaying.
            for (int i = 0; i < activeCues.Count; ++i)
            {
                Cue3D cue3D = activeCues[i];

                if (cue3D.Cue.IsPlaying)
                {
                    cue3D.Cue.Resume();
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// SetVolume :-
        /// </summary>        
        public void SetVolume(AudioCategory category, float volume)
        {
            if (mcAudioManager == null)
            {
                return;
            }

            // Negative values are raised to zero below before the category receives the volume.
            MathHelper.Clamp(volume + 0.01f, 0, 1);

            if (volume < 0)
            {
                volume = 0;
            }

            category.SetVolume(volume);
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateGamesAmbientAudio(GameTime game_time) - Used to update the games constant ambient sounds:
        /// </summary>        
        private void UpdateGamesAmbientAudio(GameTime game_time)
        {
            #region Main Menu Audio:

            // On the main menu, the sector ambience is driven from a point circling the ring
            // instead of the ship, and all in-game ambience is skipped.
            if (this.OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU)
            {
                Vector3 ring_to_you_pos = Vector3.Zero;
                // The ring's rotation is combined with rotations about X and then Y by the same
                // camera-to-ring offset angle.
                Matrix ring_to_you_matrix = (this.OrbitronGame.RING_ROTATION_MATRIX) *
                                            (Matrix.CreateRotationX(this.OrbitronGame.mCamToRingPosOffset)) *
                                            (Matrix.CreateRotationY(this.OrbitronGame.mCamToRingPosOffset));

                // The ring's right axis, turned by that matrix, is pushed 700 units out from the
                // ring position.
                ring_to_you_pos = this.OrbitronGame.RING_POSITION +
                                  (Vector3.Transform(this.OrbitronGame.RING_ROTATION_RIGHT, ring_to_you_matrix) * 700f);
                // The whole point, ring position included, is scaled by ten before the distance
                // test against sector positions.
                ring_to_you_pos *= 10f;

                UpdateGamesAmbientAudio_RingSectors(ring_to_you_pos);

                return;
            }
            #endregion

            // Returning early in any of these cases leaves every ambient category at the last
            // volume it was given.
            if (this.OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
            {
                return;
            }

            if (this.OrbitronGame.IsShipBeingBoostgated() == true)
            {
                return;
            }

            if (this.OrbitronGame.IsNagScreenActive() == true)
            {
                return;
            }

            #region Main In-Game Audio:

            Vector3 ship_pos = this.OrbitronGame.GetSpaceshipPos();

            // Sector and powershot ambience run in every game mode; driller ambience runs only in
            // Guardian mode, and fighter ambience only until the game is over.
            UpdateGamesAmbientAudio_RingSectors(ship_pos);
            UpdateGamesAmbientAudio_Powershots(ship_pos);

            if (this.OrbitronGame.IsGuardianMode() == true)
            {
                UpdateGamesAmbientAudio_Drillers(ship_pos);
            }

            #endregion

            if (!this.OrbitronGame.IsGameOver())
            {
                UpdateGamesAmbientAudio_Fighters(ship_pos);
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateGamesAmbientAudio_RingSectors(Vector3 ship_pos) - Used to update the games ambient audio for the ring sectors:
        /// </summary>        
        private void UpdateGamesAmbientAudio_RingSectors(Vector3 ship_pos)
        {
            float closest_distance = 0;
            int closest_sector = -1;
            // A sector is heard within 4000 units in play, or 3440 on the main menu.
            var range_distance = 4000f;

            if (this.OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU)
            {
                range_distance = 3440;
            }

            // Four ring sectors are checked; inactive sectors are skipped entirely.
            for (var i = 0; i < 4; i++)
            {
                if (this.OrbitronGame.IsRingSectorActive(i))
                {
                    Vector3 sector_entrance_object_pos = this.OrbitronGame.GetSectorsAmbientAudioPosition(i);

                    var distance = Vector3.Distance(ship_pos, sector_entrance_object_pos);
                    if (distance < range_distance)
                    {
                        // A closest_distance of zero doubles as the none-found marker, so the
                        // first in-range sector always sets it and later ones replace it only when
                        // nearer.
                        if ((closest_distance == 0) || (distance < closest_distance))
                        {
                            closest_distance = distance;
                            closest_sector = i;
                        }
                    }
                }
            }

            // A positive distance means a sector in range was found, so closest_sector is a valid
            // index here.
            if (closest_distance > 0)
            {
                PlayAmbientAudio(
                    this.mCategory_Sectors,
                    closest_distance,
                    range_distance,
                    "SND_TheRing_SectorPortAmb",
                    this.OrbitronGame.GetRingSector(closest_sector));

                // The sector is remembered so its lens flare can be switched off once no sector is
                // in range.
                this.mLastLensFlareToGoActive = closest_sector;
                this.OrbitronGame.SetLensFlareActiveState_ForSectors(closest_sector, true);
            }
            else
            {
                // The loop is silenced through its category volume rather than stopped, so the cue
                // keeps running and can fade back in.
                this.OrbitronGame.mcAudioManager.SetVolume(this.mCategory_Sectors, 0);

                if (this.mLastLensFlareToGoActive != -1)
                {
                    this.OrbitronGame.SetLensFlareActiveState_ForSectors(this.mLastLensFlareToGoActive, false);
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateGamesAmbientAudio_Fighters(Vector3 ship_pos) - Used to update the games ambient audio for the fighters:
        /// </summary>        
        private void UpdateGamesAmbientAudio_Fighters(Vector3 ship_pos)
        {
            float closest_distance = 0;
            int closest_fighter = -1;

            for (int i = 0; i < 6; i++)
            {
                bool is_fighter_active = false;

                // While recording, fighter activity comes from the live game; otherwise it comes
                // from the replay system, where any visibility other than None counts as active.
                if (this.OrbitronGame.IsReplaySystemRecording() == true)
                {
                    is_fighter_active = this.OrbitronGame.GetIsFighterActive(i);
                }
                else
                {
                    is_fighter_active = !(this.OrbitronGame.mReplaySystem.GetFighterVisibility(i) == ObjectVisibility.None);
                }

                if (is_fighter_active == true)
                {
                    Vector3 fighter_pos = this.OrbitronGame.GetFighterPos(i);

                    float distance = Vector3.Distance(ship_pos, fighter_pos);

                    // Fighters are heard within 3000 units, and only the nearest one sets the
                    // volume.
                    if (distance < 3000f)
                    {
                        if ((closest_distance == 0) || (distance < closest_distance))
                        {
                            closest_distance = distance;
                            closest_fighter = i;
                        }
                    }
                }
            }

            if (closest_distance > 0)
            {
                // The fighter loop starts on the nearest fighter's emitter; while that cue plays
                // it keeps following that emitter even if another fighter becomes nearest.
                PlayAmbientAudio(this.mCategory_Fighters, closest_distance, 3000f, "SND_Fighter_Thust", this.OrbitronGame.GetFighter(closest_fighter));
            }
            else
            {
                // With no fighter in range, only the category volume drops to zero.
                this.OrbitronGame.mcAudioManager.SetVolume(this.mCategory_Fighters, 0);
            }              
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateGamesAmbientAudio_Drillers(Vector3 ship_pos) - Used to update the games ambient audio for the drillers:
        /// </summary>        
        private void UpdateGamesAmbientAudio_Drillers(Vector3 ship_pos)
        {
            float closest_distance = 0;
            int closest_driller = -1;

            // Four drillers are checked, and one is heard within 3000 units.
            for (int i = 0; i < 4; i++)
            {
                if (this.OrbitronGame.GetIsDrillerActive(i) == true)
                {
                    Vector3 driller_pos = this.OrbitronGame.GetDrillerPos(i);

                    var distance = Vector3.Distance(ship_pos, driller_pos);
                    if (distance < 3000f)
                    {
                        if ((closest_distance == 0) || (distance < closest_distance))
                        {
                            closest_distance = distance;
                            closest_driller = i;
                        }
                    }
                }
            }

            if (closest_distance > 0)
            {
                PlayAmbientAudio(this.mCategory_Drillers, closest_distance, 3000f, "SND_Driller_Firing", this.OrbitronGame.GetDriller(closest_driller));
            }
            else
            {
                this.OrbitronGame.mcAudioManager.SetVolume(this.mCategory_Drillers, 0);    
            }              
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// UpdateGamesAmbientAudio_Powershots(Vector3 ship_pos) - Used to update the games ambient audio for the powershots:
        /// </summary>        
        private void UpdateGamesAmbientAudio_Powershots(Vector3 ship_pos)
        {
            float closest_distance = 0;
            int closest_powershot = -1;

            // The powershot count is asked from the game on every iteration, and powershots are
            // heard within 6000 units.
            for (int i = 0; i < this.OrbitronGame.GetMaxPowershots(); i++)
            {
                bool is_powershot_active = false;

                // As with fighters, live activity is used while recording and replay visibility
                // otherwise.
                if (this.OrbitronGame.IsReplaySystemRecording() == true)
                {
                    is_powershot_active = this.OrbitronGame.GetIsPowershotActive(i);
                }
                else
                {
                    is_powershot_active = !(this.OrbitronGame.GetPowershotVisibility(i) == ObjectVisibility.None);
                }

                if (is_powershot_active == true)
                {
                    Vector3 powershot_pos = this.OrbitronGame.GetPowershotPos(i);

                    float distance = Vector3.Distance(ship_pos, powershot_pos);

                    if (distance < 6000f)
                    {
                        if ((closest_distance == 0) || (distance < closest_distance))
                        {
                            closest_distance = distance;
                            closest_powershot = i;
                        }
                    }
                }
            }

            if (closest_distance > 0)
            {
                // The loop is started only if it is not already playing, so the first emitter it
                // was given stays in use until the cue stops.
                PlayAmbientAudio(this.mCategory_Powershots, closest_distance, 6000f, "SND_ProtonPowerShot_Amb", this.OrbitronGame.GetPowershot(closest_powershot));
            }
            else
            {
                this.OrbitronGame.mcAudioManager.SetVolume(this.mCategory_Powershots, 0);
            }              
        }

        // -------------------------------------------------------------------------------------
        /// <summary>
        /// GetNumActiveAudioCues() :-
        /// </summary>
        public int GetNumActiveAudioCues()
        {
            // Includes cues that have stopped but have not yet been removed by
            // UpdateAllActiveAudio.
            return activeCues.Count;
        }

        // -------------------------------------------------------------------------------------
        /// <summary>
        /// GetHighWaterMarkForAudioCues() :
        /// </summary>
        public int GetHighWaterMarkForAudioCues()
        {
            return this.activeCues_highWaterMark;
        }
 
        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// PlayAmbientAudio(AudioCategory category, float ship_distance_to_object, float range_distance, string audio_to_play, IAudioEmitter object_emitter) :-
        /// </summary>        
        private void PlayAmbientAudio(AudioCategory category, float ship_distance_to_object, float range_distance, string audio_to_play, IAudioEmitter object_emitter)
        {
            // With effects volume set to zero, the call returns before touching the category or
            // starting the cue.
            if (this.OrbitronGame.GetUserPreferences_EffectsVolume() == 0)
            {
                return;
            }

            // Volume falls linearly from full at the object to zero at the range edge: range 3000
            // and distance 750 give ratio 2250 / 3000 = 0.75, and with an effects preference of
            // 0.8 the Lerp yields 0.6.
            float distance = range_distance - ship_distance_to_object;
            float ratio = distance / range_distance;

            float new_volume = MathHelper.Lerp(0.0f, this.OrbitronGame.GetUserPreferences_EffectsVolume(), ratio);

            this.SetVolume(category, new_volume);

            // The cue is started only when no cue of that name is playing, so each ambient loop
            // has one instance driven by its category volume.
            if (!this.OrbitronGame.mcAudioManager.IsPlaying(audio_to_play))
            {
                this.Play3DCue(audio_to_play, object_emitter);
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// PlayGameOverSFX() :-
        /// </summary>        
        public void PlayGameOverSFX()
        {
            if (this.mcAudioManager != null)
            {
                // Multiplier audio is stopped before the game-over voice-over plays.
                this.OrbitronGame.StopAllMultiplierAudio();

                this.Play3DCue("VO_GameOver_A03", this.OrbitronGame.GetAudioCameraObject());
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// PlayWarpInSFX() :-
        /// </summary>        
        public void PlayWarpInSFX()
        {
            if (this.mcAudioManager != null)
            {
                // Only one warp-in sound plays at a time, so simultaneous warp-ins do not stack.
                if (!this.OrbitronGame.mcAudioManager.IsPlaying("SND_GenericEnemy_WarpIn"))
                {
                    this.Play3DCue("SND_GenericEnemy_WarpIn", this.OrbitronGame.GetAudioCameraObject());
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary> PlayPlayerShipDestroyedSFX
        /// </summary>        
        public void PlayPlayerShipDestroyedSFX()
        {
            if (this.mcAudioManager != null)
            {
                // Each call plays the destruction sound and triggers the death effect at the
                // ship's current position.
                this.Play3DCue("SND_PlayerShip_Destroyed", this.OrbitronGame.GetAudioCameraObject());
                this.OrbitronGame.Do_ShipDeath_Effect(this.OrbitronGame.GetSpaceshipPos());
            }
        }

        // --------------------------------------------------------------------------------------------------------
        /// <summary> PlayPlayerShipCollidedWhileInvincibleSFX
        /// </summary>        
        public void PlayPlayerShipCollidedWhileInvincibleSFX()
        {
            if (this.mcAudioManager != null)
            {
                // The sound is skipped while a destruction sound is already playing, but the
                // invincible collision effect is shown on every call.
                if (!this.IsPlaying("SND_PlayerShip_Destroyed"))
                {
                    this.Play3DCue("SND_PlayerShip_Destroyed", this.OrbitronGame.GetAudioCameraObject());
                }

                this.OrbitronGame.Do_ShipDeath_Effect_WhileInvincible(this.OrbitronGame.GetSpaceshipPos());
            }
        }

        // --------------------------------------------------------------------------------------------------------
        private class Cue3D
        {
            /// <summary>
            /// A new Cue is fetched for each play; it is disposed once stopped, while this wrapper
            /// is reused.
            /// </summary>
            public Cue Cue;
            /// <summary>
            /// Read in every Apply3D call, so the cue follows whatever position this object
            /// reports.
            /// </summary>
            public IAudioEmitter Emitter;
            /// <summary>
            /// Game-time milliseconds when the cue started, compared by StopOldestCueIfMaxedOut to
            /// find the earliest-started cue.
            /// </summary>
            public float CurrentGameTime;
        }
    }

    // --------------------------------------------------------------------------------------------------------
    /// <summary>
    /// IAudioEmitter 
    /// </summary>
    // --------------------------------------------------------------------------------------------------------
    public interface IAudioEmitter
    {
        /// <summary>
        /// All four vectors are copied into the shared XNA emitter on each Apply3D call, once at
        /// start and then every frame while the cue plays.
        /// </summary>
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
