/*
 * Saves and loads the game's scores, options and achievements through an EasyStorage player save
 * device. InitializeEasyStorage adds the device as a game component and asks the player to choose
 * storage. Update then checks every frame: it runs the game's first full load once the device is
 * ready, and it does the end-of-game score save only after the screen has faded fully to black.
 * Each file lives in a folder whose name carries the save-data major and minor numbers, and the
 * score and options files also begin with that pair, which the loaders check before reading
 * further. Errors inside the load callbacks are caught and turned into a false result.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitron
{
    public class SaveLoadManager
    {
        // >>> Save Support
        private const string SAVE_FILE_NAME_FOR_SCORES = ("Scores.txt");
        private const string SAVE_FILE_NAME_FOR_OPTIONS = ("Options.txt");
        private const string SAVE_FILE_NAME_FOR_ACHIEVEMENTS = ("Milestones.txt");
        /// <summary>
        /// Combines the save-data major and minor numbers, so each version pair uses its own
        /// folder; for example, major 1 and minor 2 give "Orbitron Revolution Save 1_2".
        /// </summary>
        private string SAVE_FOLDER_NAME = "Orbitron Revolution Save " + OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR + "_" + OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR;
        /// <summary>
        /// Holds Components.Count as it was just after the save device was added, which is one more
        /// than the device's index in the collection, or -1 when no device has been recorded.
        /// </summary>
        private int mPlayerSaveDevice_ComponentIndex = -1;

        private OrbitronGame orbitron_game;
        /// <summary>
        /// Set by InitializeEasyStorage and cleared by Reset; the old device component is removed
        /// only while this is true.
        /// </summary>
        private bool mInitialized;
        private EasyStorage.IAsyncSaveDevice saveDevice;
        /// <summary>
        /// Set by HandleGameOver_SettingUpForReplay and cleared by Update once the deferred score
        /// save has run, or by Reset.
        /// </summary>
        public bool mSaveScoresDuringFadeToBlack;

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

        //--------------------------
        // Main
        //--------------------------
        public void Initialize( OrbitronGame orbitron_game )
        {
            // Clears the device reference and the stored index before Reset clears mInitialized,
            // so the next InitializeEasyStorage call adds a device without trying to remove an
            // earlier one.
            this.OrbitronGame = orbitron_game;
            saveDevice = null;
            mPlayerSaveDevice_ComponentIndex = -1;
            Reset();
        }

        /// <summary>
        /// Sets up the EasyStorage save device for the current player,
        /// replacing the one that was added before.
        /// </summary>
        public void InitializeEasyStorage()
        {
            // On a repeat call the previously added save device is taken out of the game
            // components before a new one is added, so two devices never stay registered at once.
            if ( mInitialized )
            {
                if( OrbitronGame.Components.Count > 0 )
                {
                    if( mPlayerSaveDevice_ComponentIndex >= 0 )
                    {
                        // The stored value is one past the device's position; for example, with 3
                        // components before the add the device sits at index 3, the stored value
                        // is 4, and 4 - 1 = 3 is removed. This relies on no earlier component
                        // having been added or removed since.
                        if( OrbitronGame.Components[mPlayerSaveDevice_ComponentIndex - 1] != null )
                        {
                            OrbitronGame.Components.RemoveAt( mPlayerSaveDevice_ComponentIndex - 1 );
                            mPlayerSaveDevice_ComponentIndex = -1;
                        }
                    }
                }
            }

            EasyStorage.EasyStorageSettings.SetSupportedLanguages( EasyStorage.Language.English );

            // The device is tied to the player index the game reports at this moment, so a
            // different player needs another call to this method.
            EasyStorage.PlayerSaveDevice save_device = new EasyStorage.PlayerSaveDevice( OrbitronGame.GetPlayerIndex() );

            OrbitronGame.Components.Add( save_device );
            // Recorded right after Add, so the new device is the last component and its index is
            // Count - 1.
            mPlayerSaveDevice_ComponentIndex = OrbitronGame.Components.Count;
            
            saveDevice = save_device;
            save_device.DeviceSelectorCanceled += ( s, e ) =>
            {
                // A storage device is required, so make the player choose one
                e.Response = EasyStorage.SaveDeviceEventResponse.Force;
            };
            save_device.DeviceDisconnected += ( s, e ) =>
            {
                // A storage device is required, so make the player choose one
                e.Response = EasyStorage.SaveDeviceEventResponse.Force;
            };
            // The prompt does not make the device ready straight away, so no load happens here;
            // Update waits for IsSaveDeviceReady before loading.
            save_device.PromptForDevice();

            saveDevice.SaveCompleted += new EasyStorage.SaveCompletedEventHandler(saveDevice_SaveCompleted);

            mInitialized = true;
        }

        public void Reset()
        {
            // Clearing mInitialized means the next InitializeEasyStorage call will not remove the
            // component it added before.
            mInitialized = false;
            mSaveScoresDuringFadeToBlack = false;
        }

        public void Update( GameTime game_time)
        {
            // The first load is polled for every frame until the save device is ready; the flag is
            // cleared only after LoadAllData returns, so this load runs once.
            if( OrbitronGame.mInitialLoadingOfGameOptionsRequired )
            {
                if( OrbitronGame.IsSaveDeviceReady() )
                {
                    OrbitronGame.LoadAllData();
                    OrbitronGame.mInitialLoadingOfGameOptionsRequired = false;
                }
            }

            if( mSaveScoresDuringFadeToBlack )
            {
                // The score write waits for the fade to be fully black, so the save happens behind
                // a black screen and not during play or the fade itself.
                if( OrbitronGame.IsFadeToBlackFullyBlack() )
                {
                    mSaveScoresDuringFadeToBlack = false;

                    // A non-auto save also writes the options file and any achievements waiting to
                    // be saved.
                    bool is_auto_save = false;
                    OrbitronGame.SaveScore( is_auto_save );
                    OrbitronGame.SetGameNeedsToSaveScores( false );
                }
            }
        }

        public void LoadContent()
        {			
        }

        public void UnloadContent()
        {
        }

        public void GameStart( GameTime game_time)
        {
            
        }

        public void HandleGameOver_SettingUpForReplay( GameTime game_time )
        {
            OrbitronGame.SetSleepDurationTime_ForMenus();

            // The score joins the in-memory list at once; writing it to the file is deferred to
            // Update.
            OrbitronGame.AddScoreToList();
            mSaveScoresDuringFadeToBlack = true;
        }

        public void GameEnd()
        {
            
        }

        public void DrawText( GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font )
        {
        }

        public bool IsSaveDeviceReady()
        {
            // False before InitializeEasyStorage has run, because saveDevice is still null then.
            return saveDevice != null && saveDevice.IsReady;
        }

        public bool IsStorageDeviceDisconnected()
        {
            return false;
        }
        public void SetStorageDeviceDisconnectedState( bool state )
        {
        }

        void saveDevice_SaveCompleted(object sender, EasyStorage.FileActionCompletedEventArgs args)
        {
        }

        public bool IsBusy()
        {
            // Needs InitializeEasyStorage to have run first; unlike IsSaveDeviceReady there is no
            // null check on saveDevice.
            return saveDevice.IsBusy;
        }

        public void SaveScore(bool is_auto_save)
        {
            // Auto saves, as used by LoadScores and DEBUG_DeleteScoreFile, write only the score
            // file; only player-triggered saves also write options and achievements.
            if( !is_auto_save )
            {
                SaveGameOptions();
            }

            // Save achievements whenever a game was saved.
            if(!is_auto_save)
            {
                // The pending flag is cleared after SaveAchievements returns, even if that method
                // wrote nothing because of trial mode.
                if( OrbitronGame.mAchievementsNeedToBeSaved )
                {
                    SaveAchievements();
                    OrbitronGame.mAchievementsNeedToBeSaved = false;
                }
            }

            if( IsStorageDeviceDisconnected() )
            {
                return;
            }

            // If the device is not ready, no score file is written and nothing reports that.
            if( IsSaveDeviceReady())
            {
                // The score file holds the major and minor version numbers followed by the
                // scoreboards' own data; LoadScores reads them back in that order.
                saveDevice.SaveAsync(SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_SCORES, stream =>
                {
                    using( System.IO.BinaryWriter writer = new System.IO.BinaryWriter( stream ) )
                    {
                        writer.Write( OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR );
                        writer.Write( OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR );
                        OrbitronGame.GetScoreboards().SaveScores( writer );
                    }
                 });
            }


        }
        /// <summary>
        /// Returns true whenever the device counts as connected: either the file was read, or fresh
        /// scores were created in its place.
        /// </summary>
        public bool LoadScores()
        {
            // if the storage device got disconnected by the user and the fail safe value was chosen
            if( IsStorageDeviceDisconnected() )
            {
                if( OrbitronGame.GetScores() == null )
                {
                    OrbitronGame.GetScoreboards().CreateScores();
                }
                return false;
            }


            bool success = false;
            // FileExists is called outside the try block, so only errors inside the load callback
            // are caught.
            if( IsSaveDeviceReady() && saveDevice.FileExists( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_SCORES ) )
            {
                // Load runs the callback before returning, and success is captured by the lambda,
                // so the check below sees its result.
                saveDevice.Load(SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_SCORES, stream =>
                {
                    try
                    {
                        using( System.IO.BinaryReader reader = new System.IO.BinaryReader( stream ) )
                        {
                            int major = reader.ReadInt32();
                            int minor = reader.ReadInt32();
                            // A file from another version pair is not read beyond its header and
                            // counts as a failed load.
                            if (major == OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR && minor == OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR)
                            {
                                OrbitronGame.GetScoreboards().CreateScores( reader );
                                success = true;
                            }
                        }
                    }
                    catch
                    {
                        // Any read error, such as a truncated file, leaves success false, so the
                        // fallback below replaces the scores.
                        success = false;
                    }
                });
            }

            // If it did not load then just save scores when the storage device is 
            // available because that is then guaranteed to create scores.
            if( success == false )
            {
                // For example, a file with the right major number but another minor number ends
                // here: fresh scores are created and an auto save writes them over the old file.
                // If the device is not ready, the auto save writes nothing, but the method still
                // returns true with the fresh in-memory scores.
                OrbitronGame.GetScoreboards().CreateScores();
                bool is_auto_save = true;
                SaveScore( is_auto_save );
                success = true;
            }

            return success;
        }
        public void DEBUG_DeleteScoreFile()
        {
            if( IsSaveDeviceReady() )
            {
                // After the file is deleted, default scores are created and written at once, so a
                // score file exists again.
                saveDevice.Delete( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_SCORES);
                OrbitronGame.GetScoreboards().CreateScores();
                bool is_auto_save = true;
                SaveScore( is_auto_save );
            }
        }

        public void SaveGameOptions()
        {
            bool signed_in = OrbitronGame.IsUserSignedInToLive();



            if( IsStorageDeviceDisconnected() )
            {
                return;
            }

            try
            {
                if( IsSaveDeviceReady() )
                {
                    // The options file is line-based: major, minor, music volume, effects volume,
                    // the survival unlock value, the three local scores, then the checksum, which
                    // is written with Write and has no line break after it. LoadGameOptions reads
                    // the lines in this exact order.
                    saveDevice.SaveAsync( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_OPTIONS, stream =>
                    {
                        using( System.IO.StreamWriter writer = new System.IO.StreamWriter( stream ) )
                        {
                            writer.WriteLine( OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR );
                            writer.WriteLine( OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR );
                            
                            writer.WriteLine( OrbitronGame.GetUserPreferences_MusicVolume() );
                            writer.WriteLine( OrbitronGame.GetUserPreferences_EffectsVolume() );

                            // Stores the unlock key only when survival mode is unlocked; 0 stands
                            // for locked, and on load any value other than the key counts as
                            // locked.
                            if( OrbitronGame.gSURVIVAL_MODE_UNLOCKED )
                            {
                                writer.WriteLine( OrbitronGame.gSURVIVAL_MODE_UNLOCKED_SAVE_KEY );
                            }
                            else
                            {
                                writer.WriteLine( 0 );
                            }


                            // encrypted the local high score
                            double calculated_local_score_checksum_value = 0;
                            // The checksum input is the sum of the three garbled scores, added up
                            // as a double so the total of three int values cannot overflow; for
                            // example, garbled values 10, 20 and 30 give 60, whose string "60" is
                            // passed to getChecksum.
                            int encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_COUNTDOWN);
                            calculated_local_score_checksum_value += encrypted_score;
                            encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_GUARDIAN);
                            calculated_local_score_checksum_value += encrypted_score;
                            encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_SURVIVAL);
                            calculated_local_score_checksum_value += encrypted_score;
                            // make checksum of encrypted local high score
                            string encrypted_checksum = "";
                            // When the game already marks the data as tampered, "." is written in
                            // place of the computed checksum.
                            if ( OrbitronGame.ENCRYPTION_HasFileBeenTamperedWith() )
                            {
                                encrypted_checksum = ".";
                            }
                            else
                            {
                                encrypted_checksum = OrbitronGame.getChecksum(calculated_local_score_checksum_value.ToString());
                            }

                            // write the local high scores
                            writer.WriteLine( OrbitronGame.mUsersLocalScore_COUNTDOWN);
                            writer.WriteLine( OrbitronGame.mUsersLocalScore_GUARDIAN );
                            writer.WriteLine( OrbitronGame.mUsersLocalScore_SURVIVAL );
                            // write the encrypted local high score's checksum
                            writer.Write( encrypted_checksum );
                        }
                    });
                }
                else
                {  
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true when the version matched and every line parsed, whatever the checksum check
        /// found; a missing file, an unready device or a version mismatch returns false.
        /// </summary>
        public bool LoadGameOptions()
        {
            // if the storage device got disconnected by the user and the fail safe value was chosen
            if( IsStorageDeviceDisconnected() )
            {
                return false;
            }


            bool success = false;
            if( IsSaveDeviceReady() )
            {
                try
                {
                    if( saveDevice.FileExists( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_OPTIONS ) )
                    {
                        saveDevice.Load( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_OPTIONS, stream =>
                        {
                            try
                            {
                                using( System.IO.StreamReader reader = new System.IO.StreamReader( stream ) )
                                {
                                    // A missing line makes ReadLine return null and Parse throw;
                                    // the catch below turns that into a false result.
                                    int major = Int32.Parse( reader.ReadLine() );
                                    int minor = Int32.Parse( reader.ReadLine() );
                                    if( major == OrbitronGame.METADATA_GAME_SAVE_DATA_MAJOR && minor == OrbitronGame.METADATA_GAME_SAVE_DATA_MINOR )
                                    {
                                        // Read everything first before any checking of the data was done.
                                        OrbitronGame.SetUserPreferences_MusicVolume( float.Parse( reader.ReadLine() ) );
                                        // Values are applied as soon as they are read, so if a
                                        // later line fails to parse, the volumes set here stay in
                                        // effect even though the method returns false.
                                        OrbitronGame.SetUserPreferences_EffectsVolume( float.Parse( reader.ReadLine() ) );

                                        // Set defaults before loading.
                                        OrbitronGame.gSURVIVAL_MODE_UNLOCKED = false;

                                        // Survival mode is reset to locked before this value is
                                        // compared, so a stored 0 or any value other than the
                                        // unlock key leaves it locked.
                                        int saved_survival_mode_unlocked_value = Int32.Parse( reader.ReadLine() );

                                        // Check Survival Mode is unlocked.
                                        if (saved_survival_mode_unlocked_value == OrbitronGame.gSURVIVAL_MODE_UNLOCKED_SAVE_KEY)
                                        {
                                            OrbitronGame.gSURVIVAL_MODE_UNLOCKED = true;
                                        }
                                        

                                        // Check local high score integrity.
                                        OrbitronGame.mUsersLocalScore_COUNTDOWN = Int32.Parse( reader.ReadLine());
                                        OrbitronGame.mUsersLocalScore_GUARDIAN = Int32.Parse( reader.ReadLine());
                                        OrbitronGame.mUsersLocalScore_SURVIVAL = Int32.Parse( reader.ReadLine());

                                        // Recomputes the checksum exactly as SaveGameOptions
                                        // builds it, from the scores just read.
                                        double calculated_local_score_checksum_value = 0;
                                        int encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_COUNTDOWN);
                                        calculated_local_score_checksum_value += encrypted_score;
                                        encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_GUARDIAN);
                                        calculated_local_score_checksum_value += encrypted_score;
                                        encrypted_score = OrbitronGame.GarbleScore(OrbitronGame.mUsersLocalScore_SURVIVAL);
                                        calculated_local_score_checksum_value += encrypted_score;
                                        

                                        // get official checksum
                                        string file_encrypted_checksum = reader.ReadLine();
                                        string calculated_encrypted_checksum = OrbitronGame.getChecksum(calculated_local_score_checksum_value.ToString());
                                        // A mismatch only sets the tampered flag; the scores read
                                        // above stay assigned, and the load still counts as a
                                        // success.
                                        if( file_encrypted_checksum != calculated_encrypted_checksum )
                                        {
                                            OrbitronGame.ENCRYPTION_SetFileBeenTamperedWith( true );
                                        }
                                        else
                                        {
                                            OrbitronGame.ENCRYPTION_SetFileBeenTamperedWith( false );
                                        }
                                        success=true;
                                    }
                                }
                            }
                            catch
                            {
                                success = false;
                            }

                        });
                    }
                    else
                    {
                    }
                }
                catch
                {
                    success=false;
                }
            }
            else
            {
                success=false;
            }

            return success;
        }

        public void SaveAchievements()
        {
            // In trial mode no achievements file is written.
            if( OrbitronGame.IsTrialMode() )
            {
                return;
            }

            if( IsStorageDeviceDisconnected() )
            {
                return;
            }

            // Write all of the save data out to the file.
            try
            {
                // Reads saveDevice.IsReady directly instead of calling IsSaveDeviceReady; any
                // exception here or in the write is swallowed by the empty catch.
                if( saveDevice.IsReady )
                {
                    // Uses Save rather than the SaveAsync call used for scores and options.
                    saveDevice.Save( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_ACHIEVEMENTS, stream =>
                    {
                        using( System.IO.StreamWriter writer = new System.IO.StreamWriter( stream ) )
                        {
                            OrbitronGame.mAchievementManager.SaveAchievements( writer);
                        }
                    } );
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Returns the achievement manager's own load result; a missing file or an unready device
        /// gives false.
        /// </summary>
        public bool LoadAchievements()
        {
            // if the storage device got disconnected by the user and the fail safe value was chosen
            if( IsStorageDeviceDisconnected() )
            {
                return false;
            }

            bool success = false;
            if( IsSaveDeviceReady() )
            {
                try
                {
                    if( saveDevice.FileExists( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_ACHIEVEMENTS ) )
                    {
                        saveDevice.Load( SAVE_FOLDER_NAME, SAVE_FILE_NAME_FOR_ACHIEVEMENTS, stream =>
                        {
                            try
                            {
                                using( System.IO.StreamReader reader = new System.IO.StreamReader( stream ) )
                                {
                                    // Whatever the achievement manager reports becomes the result,
                                    // unless reading throws, which the catch turns into false.
                                    success = OrbitronGame.mAchievementManager.LoadAchievements( reader);
                                }
                            }
                            catch
                            {
                                success=false;
                            }

                        } );
                    }
                    else
                    {
                    }
                }
                catch
                {
                    success = false;
                }
            }
            else
            {
                success=false;
            }

            return success;
        }
    }
}
