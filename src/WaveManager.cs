/*
 * Decides what each wave contains, when a wave ends and where its enemies spawn, in three game
 * modes. GameStart activates the manager and resets it. WaveStart builds the list of object types
 * for the current wave from per-mode tables indexed by wave number minus one, and records that
 * wave's spawn distance. Update then ends the wave, either when no enemies remain (countdown) or
 * on a per-second clock that shortens once the field is cleared (guardian and survival). WaveEnd
 * advances the wave number up to a cap of 20 and asks the game to start the next wave, so
 * WaveStart and WaveEnd alternate through messages sent by the game. DrawText draws the wave label
 * and an animated wave-change banner.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Orbitron
{
	public class WaveManager
	{
		#region Declarations

		/// <summary>
		/// Update runs the wave logic only in the ACTIVE state; Count is the number of real states.
		/// </summary>
		public enum Actions
		{
			WAVEMANAGER_INACTIVE = 0,
			WAVEMANAGER_ACTIVE,

			Count
		};

		/// <summary>
		/// Hard cap on the per-wave object list; the largest table row (countdown waves 12 to 20)
		/// adds up to 56 entries, below this cap.
		/// </summary>
		private const int MAX_WAVE_OBJECTS = 100;

		private int mCurrentWave = 1;

		/// <summary>
		/// Holds one banner texture per wave for waves 1 to 15; later waves reuse the last one. The
		/// constant used for the size may be declared further down the class.
		/// </summary>
		private Texture2D[] mWaveHUD = new Texture2D[ MAX_WAVE_HUDS_SUPPORTED ];
		private float mWaveHUDScale;
		private float mWaveHUDTransparency;
		private const float SCALE_SPEED = 0.125f;
		private const float MIN_TRANSPARENCY = 0;
		private const float MAX_TRANSPARENCY = 255;
		private const float TRANSPARENCY_SPEED = 10.0f;
		/// <summary>
		/// Must match the number of WaveNHUD textures that LoadContent loads.
		/// </summary>
		private const int MAX_WAVE_HUDS_SUPPORTED = 15;
		private bool mShowWaveChange;

		public bool mWaveIsSetup;

		/// <summary>
		/// Each table has 20 rows, one per wave, so mCurrentWave - 1 is the row index. WaveEnd
		/// never lets mCurrentWave pass 20, which keeps that index in range. The setup loops use
		/// each object-type constant directly as a column index, so those constants must match the
		/// column order shown.
		/// </summary>
		private static readonly int[,] mWaveAndObjectCounts_CountdownMode = new int[,]
		{
			//	   drone, mine, bigmine, seeker, camper, bombcarrier, sword, boostgate
			{ 4, 0, 0, 0, 0, 0, 0, 0 },	// ** 1 ** 
			{ 4, 0, 0, 0, 0, 2, 0, 0 },
			{ 4, 0, 0, 0, 0, 3, 0, 0 },
			{ 6, 2, 0, 0, 0, 4, 0, 0 },
			{ 6, 2, 2, 0, 0, 4, 0, 0 },
			{ 8, 3, 2, 1, 0, 6, 0, 1 },
			{ 8, 3, 2, 2, 0, 7, 0, 1 },
			{ 10, 4, 3, 2, 0, 8, 1, 1 },
			{ 10, 4, 3, 4, 2, 9, 1, 1 },
			{ 12, 6, 4, 4, 2, 10, 1, 1 },	// ** 10 ** 
			{ 12, 6, 4, 6, 2, 11, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },	// ** used for waves 12 through 20 (to make 20 waves); same as wave 12 && wave 18
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },
			{ 16, 10, 6, 6, 4, 12, 1, 1 },	// ** 20 **
		};

		//	    spawndistance
		private static readonly int[,] mWaveInfo_CountdownMode = new int[,]
		{
			{ 22 },	// ** 1 ** 
			{ 22 },
			{ 35 },
			{ 35 },
			{ 45 },
			{ 45 },
			{ 45 },
			{ 60 },
			{ 60 },
			{ 85 },	// ** 10 ** 
			{ 85 },
			{ 100 },	// ** used for waves 12 through 20 (to make 20 waves); same as wave 12 && wave 18
			{ 100 },
			{ 100 },
			{ 100 },
			{ 100 },
			{ 100 },
			{ 100 },
			{ 100 },
			{ 100 },	// ** 20 ** 
		};

		/// <summary>
		/// Unlike the countdown table, every guardian row asks for two boostgates.
		/// </summary>
		private static readonly int[,] mWaveAndObjectCounts_GuardianMode = new int[,]
		{
			//	   drone, mine, bigmine, seeker, camper, bombcarrier, sword, boostgate
			{ 4, 0, 0, 0, 0, 0, 0, 2 },	// ** 1 ** 
			{ 4, 0, 0, 0, 0, 0, 0, 2 },
			{ 4, 0, 0, 0, 0, 2, 0, 2 },
			{ 4, 0, 0, 0, 0, 4, 0, 2 },
			{ 4, 2, 0, 0, 0, 4, 0, 2 },
			{ 4, 2, 0, 0, 0, 4, 0, 2 },
			{ 4, 2, 1, 2, 0, 4, 0, 2 },
			{ 5, 3, 1, 2, 0, 4, 1, 2 },
			{ 5, 3, 1, 3, 0, 4, 1, 2 },
			{ 5, 3, 2, 3, 0, 4, 1, 2 },	// ** 10 ** 
			{ 5, 3, 2, 3, 0, 4, 1, 2 },
			{ 5, 3, 1, 3, 0, 4, 1, 2 },
			{ 5, 4, 1, 3, 0, 4, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },
			{ 5, 4, 1, 4, 0, 5, 1, 2 },	// ** 20 **
		};

		//	    maxseconds, spawndistance
		private static readonly int[,] mWaveInfo_GuardianMode = new int[,]
		{
			{ 2, 60 },	// ** 1 ** 
			{ 11, 15 },
			{ 15, 15 },
			{ 15, 15 },
			{ 18, 15 },
			{ 18, 15 },
			{ 12, 15 },
			{ 12, 22 },
			{ 12, 22 },
			{ 12, 22 },	// ** 10 ** 
			{ 12, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },
			{ 10, 22 },	// ** 20 ** 
		};

		/// <summary>
		/// Holds the same counts as the countdown table, except that every wave asks for two
		/// boostgates.
		/// </summary>
		private static readonly int[,] mWaveAndObjectCounts_SurvivalMode = new int[,]
		{
			//	   drone, mine, bigmine, seeker, camper, bombcarrier, sword, boostgate
			{ 4, 0, 0, 0, 0, 0, 0, 2 },	// ** 1 ** 
			{ 4, 0, 0, 0, 0, 2, 0, 2 },
			{ 4, 0, 0, 0, 0, 3, 0, 2 },
			{ 6, 2, 0, 0, 0, 4, 0, 2 },
			{ 6, 2, 2, 0, 0, 4, 0, 2 },
			{ 8, 3, 2, 1, 0, 6, 0, 2 },
			{ 8, 3, 2, 2, 0, 7, 0, 2 },
			{ 10, 4, 3, 2, 0, 8, 1, 2 },
			{ 10, 4, 3, 4, 2, 9, 1, 2 },
			{ 12, 6, 4, 4, 2, 10, 1, 2 },	// ** 10 ** 
			{ 12, 6, 4, 6, 2, 11, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },	// ** used for waves 12 through 20 (to make 20 waves); same as wave 12 && wave 18
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },
			{ 16, 10, 6, 6, 4, 12, 1, 2 },	// ** 20 **
		};

		//	    maxseconds, spawndistance
		private static readonly int[,] mWaveInfo_SurvivalMode = new int[,]
		{
			{ 5, 22 },	// ** 1 ** 
			{ 10, 35 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },	// ** 5 ** 
			{ 10, 45 },
			{ 12, 45 },
			{ 12, 45 },
			{ 12, 45 },
			{ 12, 45 },	// ** 10 ** 
			{ 12, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },
			{ 10, 45 },	// ** 20 ** 
		};

		private OrbitronGame orbitron_game;

		private Actions mState;

		/// <summary>
		/// Only the first mNumWaveObjects entries belong to the current wave. InitWaveObjects
		/// resets the count but not the slots, so later slots can still hold types from an earlier,
		/// larger wave.
		/// </summary>
		public int[] mWaveObjects = new int[ MAX_WAVE_OBJECTS ];

		private int mElapsedSeconds;
		/// <summary>
		/// -1 means the wave is not shortened and its table time applies; any other value replaces
		/// the table's maximum seconds for the current wave.
		/// </summary>
		private int mShortenedMaxSeconds = -1;
		/// <summary>
		/// Gathers frame time until a whole second has passed; the timed modes then clear it and
		/// count one elapsed second, dropping any fraction beyond that second.
		/// </summary>
		private TimeSpan mSecondTracker = TimeSpan.FromSeconds( 0.0f );
		private int mNumWaveObjects;
		/// <summary>
		/// Set in degrees from the current mode's table at wave setup; GetEnemySpawnPosition
		/// converts it to radians.
		/// </summary>
		private float mSpawnDistanceNearTarget;

		#endregion


		public OrbitronGame OrbitronGame
		{
			get { return orbitron_game; }
			set { orbitron_game = value; }
		}


		#region Initialization

		public void Initialize( OrbitronGame orbitron_game )
		{
			this.OrbitronGame = orbitron_game;
			mState = Actions.WAVEMANAGER_INACTIVE;
			// Leaves the manager inactive; GameStart has to run before Update does anything.
			Init();
		}

		private void Init()
		{
			mCurrentWave = 1;

			// Fills every slot, not just the used ones, with the unused marker.
			InitWaveObjects();
			// Give null/empty objects an "unused" value
			for ( int i = 0; i < MAX_WAVE_OBJECTS; ++i )
				mWaveObjects[ i ] = OrbitronGame.MAX_WAVE_OBJECT_TYPE;

			mSpawnDistanceNearTarget = 0.0f;

			mShowWaveChange = false;
			mWaveHUDTransparency = MAX_TRANSPARENCY;
			mWaveHUDScale = 0.0f;

			mSecondTracker = TimeSpan.FromSeconds( 0.0f );
			mElapsedSeconds = 0;
			mShortenedMaxSeconds = -1;
		}

		private void InitWaveObjects()
		{
			mNumWaveObjects = 0;
			mWaveIsSetup = false;
		}

		#endregion


		#region Content Handling

		public void LoadContent()
		{
			// Loads Wave1HUD through Wave15HUD into slots 0 to 14, so slot i holds the banner for
			// wave i + 1.
			for ( int i = 0; i < MAX_WAVE_HUDS_SUPPORTED; ++i )
				mWaveHUD[ i ] = this.OrbitronGame.Content.Load<Texture2D>( "Textures/HUD/Waves/Wave" + ( i + 1 ) + "HUD" );
		}

		public void UnloadContent()
		{
			for ( int i = 0; i < MAX_WAVE_HUDS_SUPPORTED; ++i )
			{
				// Requires LoadContent to have filled every slot first; a null slot here would
				// throw.
				mWaveHUD[ i ].Dispose();
				mWaveHUD[ i ] = null;
			}
		}

		#endregion


		#region Updating

		public void Update( GameTime game_time )
		{
			switch ( mState )
			{
				case Actions.WAVEMANAGER_INACTIVE:
					break;

				case Actions.WAVEMANAGER_ACTIVE:
					UpdateWaveManager( game_time );
					break;
			}
		}

		private void UpdateWaveManager( GameTime game_time )
		{
			// Gameplay stops when game's over
			if ( this.OrbitronGame.IsGameOver() )
				return;

			if ( this.OrbitronGame.IsCountdownGameMode() )
				UpdateWaveManager_CountdownMode( game_time );
			else if ( this.OrbitronGame.IsGuardianMode() )
				UpdateWaveManager_GuardianMode( game_time );
			else if ( this.OrbitronGame.IsSurvivalMode() )
				UpdateWaveManager_SurvivalMode( game_time );
		}

		#region Wave Managing

		// * Note: Wave ends when all the enemies die
		private void UpdateWaveManager_CountdownMode( GameTime game_time )
		{
			// Wait until the SpawnManager has spawned
			if ( this.OrbitronGame.HasSpawnManagerSpawnedYet() == false )
				return;

			// Ends the wave as soon as no enemies are active, once the first spawn has taken
			// place.
			if ( this.OrbitronGame.GetNumActiveEnemies() < 1 )
				this.OrbitronGame.SendOutWaveEndMessage( game_time );
		}

		// A wave cleared early ends at its shortened time, in this game only
		private int GetWaveMaxSeconds( int[,] wave_info, int wave_arr_index )
		{
			// Reads column 0 (maximum seconds), so only the guardian and survival info tables fit
			// here; the countdown info table holds spawn distance in column 0.
			return ( mShortenedMaxSeconds > -1 ) ? mShortenedMaxSeconds : wave_info[ wave_arr_index, 0 ];
		}

		#region Guardian Mode Wave Managing

		// Waves are based on a maximum amount of time to play
		// (Waves will be shortened once all enemies have been killed)
		private void UpdateWaveManager_GuardianMode( GameTime game_time )
		{
			mSecondTracker += game_time.ElapsedGameTime;
			// TimeSpan.Seconds is the whole-second part, so this is true only after at least one
			// full second has built up.
			if ( mSecondTracker.Seconds > 0 )
			{
				mSecondTracker = TimeSpan.FromSeconds( 0.0f );
				++mElapsedSeconds;

				int wave_arr_index = mCurrentWave - 1;
				if ( this.OrbitronGame.GetNumActiveEnemies() < 1 )
				{
					bool extend_wave = true;
					// Wave 1 has a 2-second limit, so elapsed seconds below 3 block the shortening
					// check; the second-by-second clock then ends that wave at its table time.
					if ( wave_arr_index == 0 )
					{
						if ( mElapsedSeconds < GetWaveMaxSeconds( mWaveInfo_GuardianMode, wave_arr_index ) + 1 )
							extend_wave = false;
					}

					if ( extend_wave )
					{
						int remaining_seconds = GetWaveMaxSeconds( mWaveInfo_GuardianMode, wave_arr_index ) - mElapsedSeconds;
						// Only pulls the end closer. Example: wave 3 has 15 seconds; if it is
						// cleared at second 6, 9 seconds remain, so the end moves to second 11. On
						// later ticks 11 - 7 = 4 is not over 5, so 11 stays.
						if ( remaining_seconds > 5 )
						{
							// Reset wave seconds so it ends 5 more seconds into the future
							int new_wave_seconds = mElapsedSeconds + 5;
							mShortenedMaxSeconds = new_wave_seconds;
						}
					}
				}

				// Time to start the next wave
				int max_seconds = GetWaveMaxSeconds( mWaveInfo_GuardianMode, wave_arr_index );
				// Exact equality works because the clock steps by one each tick and a shortened
				// limit is always at or after the current second.
				if ( mElapsedSeconds == max_seconds )
				{
					this.OrbitronGame.SendOutWaveEndMessage( game_time );
					// Resets the clock and drops any shortening so the next wave starts on its own
					// table time.
					mElapsedSeconds = 0;
					mShortenedMaxSeconds = -1;
				}
			}
		}

		#endregion

		#region Mega Survival Wave Managing

		// Waves are based on a maximum amount of time to play
		// (Waves will be shortened once all enemies have been killed)
		private void UpdateWaveManager_SurvivalMode( GameTime game_time )
		{
			mSecondTracker += game_time.ElapsedGameTime;
			if ( mSecondTracker.Seconds > 0 )
			{
				mSecondTracker = TimeSpan.FromSeconds( 0.0f );
				++mElapsedSeconds;

				int wave_arr_index = mCurrentWave - 1;
				if ( this.OrbitronGame.GetNumActiveEnemies() < 1 )
				{
					// End this wave now
					int remaining_seconds = GetWaveMaxSeconds( mWaveInfo_SurvivalMode, wave_arr_index ) - mElapsedSeconds;
					// Example: wave 2 allows 10 seconds; if it is cleared at second 4, then 6 > 0,
					// the limit becomes 4, and the check below ends the wave in this same tick.
					if ( remaining_seconds > 0 )
					{
						// Reset wave max seconds so it ends at the current second
						int new_wave_seconds = mElapsedSeconds;
						mShortenedMaxSeconds = new_wave_seconds;
					}
				}

				// Time to start the next wave
				int max_seconds = GetWaveMaxSeconds( mWaveInfo_SurvivalMode, wave_arr_index );
				if ( mElapsedSeconds == max_seconds )
				{
					this.OrbitronGame.SendOutWaveEndMessage( game_time );
					mElapsedSeconds = 0;
					mShortenedMaxSeconds = -1;
				}
			}
		}

		#endregion

		#endregion


		public int GetCurrentWave()
		{
			return mCurrentWave;
		}


		/// <summary>
		/// Resets the wave to 1 and clears the timers and banner state each time a game starts.
		/// </summary>
		public void GameStart( GameTime game_time )
		{
			mState = Actions.WAVEMANAGER_ACTIVE;

			Init();
		}

		public void HandleGameOver_SettingUpForReplay( GameTime game_time )
		{
		}

		public void GameEnd()
		{
			mState = Actions.WAVEMANAGER_INACTIVE;
		}


		public void WaveStart( GameTime game_time )
		{
			// Builds the wave's object list before the wave-change banner is flagged to show.
			SetupWave( game_time );

			mShowWaveChange = true;
		}

		public void WaveEnd( GameTime game_time )
		{
			mWaveIsSetup = false;

			// After game over the wave number stays put and no further wave-start message goes
			// out.
			if ( this.OrbitronGame.IsGameOver() == false )
			{
				// Next wave
				if ( mCurrentWave < 20 )
					++mCurrentWave;

				this.OrbitronGame.SendOutWaveStartMessage( game_time );
			}
		}

		#endregion


		#region Drawing

		public void DrawText( GraphicsDeviceManager graphics, SpriteBatch sprite_batch )
		{
			if ( this.OrbitronGame.IsGameOver() )
				return;

			if ( this.OrbitronGame.IsGuardianMode() )
				return;

			if ( this.OrbitronGame.IsSurvivalMode() )
				return;

			// The text is drawn only when no listed mode applies, or in countdown mode while the
			// replay system is recording.
			if ( this.OrbitronGame.IsCountdownGameMode() && this.OrbitronGame.IsReplaySystemRecording() == false )
				return;

			if ( this.OrbitronGame.IsShowInGameHUD() )
			{
				Color color = Color.White;
				// Puts the label 53% of the way down the score border, truncated to a whole pixel.
				float ypos = (int)( 0 + ( this.OrbitronGame.GetScoreborderHeight() * 0.53f ) );

				Vector2 origin = new Vector2( this.OrbitronGame.SCREEN_WIDTH_CENTER, ypos );

				SpriteFont sprite_font_ref = this.OrbitronGame.mcFont_12;
				if ( this.OrbitronGame.ShouldUseHiDefAssets_ForText() )
					sprite_font_ref = this.OrbitronGame.mcFont_20;

				// "WAVE x"
				String wave_cur_str = "";
				// Waves 1 to 19 use prebuilt display strings; wave 20 builds its label at runtime.
				if ( mCurrentWave < 20 )
					wave_cur_str = OrbitronGame.mWaveDisplayStrings[ mCurrentWave - 1 ];
				else
					wave_cur_str = "WAVE " + mCurrentWave;
				Vector2 wave_cur_size = sprite_font_ref.MeasureString( wave_cur_str );
				// Halving the measured size centres the label horizontally; Y is then reset so
				// only X is shifted.
				origin -= wave_cur_size / 2.0f;
				origin.Y = ypos;
				sprite_batch.DrawString( sprite_font_ref, wave_cur_str, origin, color );
			}

			if ( this.OrbitronGame.IsCountdownGameMode() && mShowWaveChange )
			{
				// Each draw call lowers alpha by 10 from 255 and grows the scale by 0.125. After
				// 25 draws alpha is 5, so the 26th call resets the banner and draws nothing; the
				// last frame drawn is at scale 4.125.
				if ( mWaveHUDTransparency - TRANSPARENCY_SPEED < MIN_TRANSPARENCY )
				{
					mWaveHUDTransparency = MAX_TRANSPARENCY;
					mWaveHUDScale = 0.0f;
					mShowWaveChange = false;
					return;
				}

				Texture2D wave_hud = mWaveHUD[ 14 ];
				if ( mCurrentWave - 1 < MAX_WAVE_HUDS_SUPPORTED )
					wave_hud = mWaveHUD[ mCurrentWave - 1 ];

				float velX = 130.0f;
				float velY = 130.0f;
				// Waves 10 and above, except 11, double the horizontal drift used to offset the
				// banner as it grows.
				if ( ( mCurrentWave > 9 ) && ( mCurrentWave != 11 ) )
					velX *= 2.0f;

				mWaveHUDScale += SCALE_SPEED;
				mWaveHUDTransparency -= TRANSPARENCY_SPEED;

				int width = wave_hud.Width;
				int height = wave_hud.Height;
				float left_loc = this.OrbitronGame.SCREEN_WIDTH_CENTER - ( width / 2 );
				float top_loc = this.OrbitronGame.SCREEN_HEIGHT_CENTER - ( height / 2 );

				Color color = new Color( 255, 255, 255, (int)(byte)mWaveHUDTransparency );
				// Shifts the top-left corner up and left in step with the growing scale, by 130
				// pixels per unit of scale vertically and 130 or 260 horizontally.
				sprite_batch.Draw( wave_hud, new Vector2( left_loc - ( mWaveHUDScale * velX ), top_loc - ( mWaveHUDScale * velY ) ),
									null, color, 0, new Vector2( 0, 0 ), ( 1.0f + mWaveHUDScale ), SpriteEffects.None, 0 );
			}
		}

		#endregion


		#region Misc

		private void AddWaveObject( int type )
		{
			// Entries past the cap are dropped silently.
			if ( mNumWaveObjects >= MAX_WAVE_OBJECTS )
				return;

			mWaveObjects[ mNumWaveObjects ] = type;
			++mNumWaveObjects;
		}


		public bool IsWaveSetup()
		{
			return mWaveIsSetup;
		}

		public int GetNumWaveObjects()
		{
			return mNumWaveObjects;
		}

		// * (uses degrees, but converts to radians before returning)
		public float GetEnemySpawnPosition( bool extra_close_to_target, bool target_is_driller_instead_of_ship )
		{
			float base_pos = this.OrbitronGame.GetSpaceshipHorizontalPosOffset();
			// Aims at a driller only when the next sector under attack is within A to D and no
			// extra-close spawn is asked for; otherwise the ship's offset is used.
			if ( target_is_driller_instead_of_ship && extra_close_to_target == false )
			{
				int next_driller_under_attack = this.OrbitronGame.GetNextSectorUnderAttack();
				if ( next_driller_under_attack > OrbitronGame.RING_SECTOR_A - 1 && next_driller_under_attack < OrbitronGame.RING_SECTOR_D + 1 )
					base_pos = this.OrbitronGame.GetDrillerHorizPosOffset( next_driller_under_attack );
			}

			float deg_offset_to_backside = 10.0f * MathHelper.Pi / 180.0f;
			if ( 10.0f + mSpawnDistanceNearTarget > 360.0f )
				deg_offset_to_backside = 360.0f - deg_offset_to_backside;
			float spawnnear_dist_adjusted = mSpawnDistanceNearTarget;
			// An extra-close spawn with no active recons narrows the maximum spread to 5 degrees.
			if ( extra_close_to_target && this.OrbitronGame.GetNumActiveRecons() == 0 )
				spawnnear_dist_adjusted = 5.0f;
			// Example: a spawn distance of 22 gives about 0.384 radians as the upper bound passed
			// to the random draw.
			float deg_dist_max = spawnnear_dist_adjusted * ( MathHelper.Pi / 180.0f );
			float deg_pos = 0.0f;
			// An extra-close spawn always goes on the positive side of the target; otherwise a
			// coin flip picks the side.
			if ( RNG.GetRandomFloat( 0.0f, 1.0f ) < 0.5f || extra_close_to_target )
				deg_pos = base_pos + RNG.GetRandomFloat( deg_offset_to_backside, deg_dist_max );
			else
				deg_pos = base_pos - RNG.GetRandomFloat( deg_offset_to_backside, deg_dist_max );

			return deg_pos;
		}

		#endregion


		#region Setting Up Waves

		private void SetupWave( GameTime game_time )
		{
			// Clears the count before the mode setup refills the list, then flags the wave as
			// ready.
			InitWaveObjects();
			if ( this.OrbitronGame.IsCountdownGameMode() )
				SetupWave_CountdownMode( game_time );
			else if ( this.OrbitronGame.IsGuardianMode() )
				SetupWave_GuardianMode( game_time );
			else if ( this.OrbitronGame.IsSurvivalMode() )
				SetupWave_SurvivalMode( game_time );
			mWaveIsSetup = true;
		}

		private void SetupWave_CountdownMode( GameTime game_time )
		{
			// Player will hear/see enemy warp-in when preparing gameplay
			this.OrbitronGame.mcAudioManager.PlayWarpInSFX();

			int wave_arr_index = mCurrentWave - 1;

			// Set the distance from the target from which to spawn enemies
			mSpawnDistanceNearTarget = WaveManager.mWaveInfo_CountdownMode[ wave_arr_index, 0 ];

			for ( int type = OrbitronGame.WAVE_OBJECT_RECON; type < OrbitronGame.WAVE_OBJECT_BOOSTGATE + 1; type++ )
			{
				for ( int i = 0; i < WaveManager.mWaveAndObjectCounts_CountdownMode[ wave_arr_index, type ]; i++ )
				{
					// Skips the slot whose 1-based position equals the number of swords already
					// active. Example: a row asking for 1 sword while 1 is active skips i = 0, so
					// no new sword is added.
					if ( type == OrbitronGame.WAVE_OBJECT_SWORD &&
						this.OrbitronGame.GetNumActiveSwords() == ( i + 1 ) )
							continue;

					// Example: a row asking for 2 boostgates while 1 is active skips i = 0 and
					// adds only i = 1, so the total stays at 2.
					if ( type == OrbitronGame.WAVE_OBJECT_BOOSTGATE &&
						this.OrbitronGame.GetNumActiveBoostgates() == ( i + 1 ) )
							continue;

					AddWaveObject( type );
				}
			}
		}

		/// <summary>
		/// Unlike the other two modes, guardian setup plays no warp-in sound.
		/// </summary>
		private void SetupWave_GuardianMode( GameTime game_time )
		{
			int wave_arr_index = mCurrentWave - 1;
			mSpawnDistanceNearTarget = WaveManager.mWaveInfo_GuardianMode[ wave_arr_index, 1 ];

			for ( int type = OrbitronGame.WAVE_OBJECT_RECON; type < OrbitronGame.WAVE_OBJECT_BOOSTGATE + 1; type++ )
			{
				for ( int i = 0; i < WaveManager.mWaveAndObjectCounts_GuardianMode[ wave_arr_index, type ]; i++ )
				{
					if ( type == OrbitronGame.WAVE_OBJECT_SWORD &&
						this.OrbitronGame.GetNumActiveSwords() == ( i + 1 ) )
							continue;

					if ( type == OrbitronGame.WAVE_OBJECT_BOOSTGATE &&
						this.OrbitronGame.GetNumActiveBoostgates() == ( i + 1 ) )
							continue;

					AddWaveObject( type );
				}
			}
		}

		private void SetupWave_SurvivalMode( GameTime game_time )
		{
			// Player will hear/see enemy warp-in when preparing gameplay
			this.OrbitronGame.mcAudioManager.PlayWarpInSFX();

			int wave_arr_index = mCurrentWave - 1;
			// Reads column 1 because column 0 of the survival info table holds maximum seconds.
			mSpawnDistanceNearTarget = WaveManager.mWaveInfo_SurvivalMode[ wave_arr_index, 1 ];

			for ( int type = OrbitronGame.WAVE_OBJECT_RECON; type < OrbitronGame.WAVE_OBJECT_BOOSTGATE + 1; type++ )
			{
				for ( int i = 0; i < WaveManager.mWaveAndObjectCounts_SurvivalMode[ wave_arr_index, type ]; i++ )
				{
					if ( type == OrbitronGame.WAVE_OBJECT_SWORD &&
						this.OrbitronGame.GetNumActiveSwords() == ( i + 1 ) )
							continue;

					if ( type == OrbitronGame.WAVE_OBJECT_BOOSTGATE &&
						this.OrbitronGame.GetNumActiveBoostgates() == ( i + 1 ) )
							continue;

					AddWaveObject( type );
				}
			}
		}

		#endregion
	}
}
