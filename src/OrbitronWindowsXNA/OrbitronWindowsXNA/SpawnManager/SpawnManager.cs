/*
 * Spawns the enemies for each wave once, after the wave manager has set the wave up. WaveStart
 * raises a flag. While the manager is active, each update checks the flag and, once the wave is
 * ready, enables one enemy per requested entry by its type code, then clears the flag. GameStart
 * activates the manager, and GameEnd puts it back to inactive.
 */
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    public class SpawnManager
    {
		public enum Actions { 
			SPAWNMANAGER_INACTIVE,
			SPAWNMANAGER_ACTIVE,

			Count
		}

		#region Properties
		private OrbitronGame orbitron_game;
        public OrbitronGame OrbitronGame
        {
			get { 
				return orbitron_game; 
			}
            set
            {
				orbitron_game = value; 
            }
        }

		#endregion Properties

		#region Members
		private Actions mState;

		/// <summary>
		/// Set by WaveStart and cleared after spawning. If the wave is not set up yet, it stays set
		/// and spawning is retried every frame.
		/// </summary>
		public bool	mEnableWaveObjects;
		#endregion

		#region Update
		public void Initialize(OrbitronGame orbitron_game)
        {
			this.OrbitronGame	= orbitron_game;

			// Starts inactive, so Update does nothing before GameStart.
			mState=Actions.SPAWNMANAGER_INACTIVE;

			Init();
        }

		private void Init()
		{
			mEnableWaveObjects = false;
		}

		public void Update(GameTime game_time)
		{
			// The Count member is not a state, and it falls through the switch like INACTIVE.
			switch(mState)
			{
				case Actions.SPAWNMANAGER_INACTIVE: break;

				case Actions.SPAWNMANAGER_ACTIVE:
					UpdateSpawnManager(game_time);
					break;
			}	
		}

		public void UpdateSpawnManager(GameTime game_time)
		{	
			if (this.OrbitronGame.IsGameOver())
			{
				return;
			}

			if (mEnableWaveObjects && this.OrbitronGame.mWaveManager.IsWaveSetup())
			{
				// Each of the first num_objects_requested entries in mWaveObjects is a type code.
				int num_objects_requested=this.OrbitronGame.mWaveManager.GetNumWaveObjects();
				for(int i=0;i<num_objects_requested;i++)
				{
					// Codes 0 through 7 each enable one enemy of a different kind. Any other code
					// spawns nothing.
					if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 0)
					{
						this.OrbitronGame.EnableNextRecon(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 1)
					{
						this.OrbitronGame.EnableNextAtom(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 2)
					{
						this.OrbitronGame.EnableNextCarrier(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 3)
					{
						this.OrbitronGame.EnableNextFighter(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 4)
					{
						this.OrbitronGame.EnableNextScanner(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 5)
					{
						this.OrbitronGame.EnableNextScout(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 6)
					{
						this.OrbitronGame.EnableNextSword(game_time);
					}
					else if (this.OrbitronGame.mWaveManager.mWaveObjects[i] == 7)
					{
						this.OrbitronGame.EnableNextBoostgate(game_time);
					}
				}

				// Cleared only after the whole list is processed, so each wave spawns exactly
				// once.
				mEnableWaveObjects = false;
			}

		}
        #endregion



		public void GameStart(GameTime game_time)
        {
			// GameStart also clears the spawn flag, so a WaveStart must follow it before anything
			// spawns.
			mState = Actions.SPAWNMANAGER_ACTIVE;

			Init();
        }

		public void HandleGameOver_SettingUpForReplay(GameTime game_time)
		{
		}

		public void GameEnd()
		{
			mState = Actions.SPAWNMANAGER_INACTIVE;
		}

		public void WaveStart(GameTime game_time)
        {
			// Spawning itself waits for the next active Update.
			mEnableWaveObjects = true;
        }
		
		public void WaveEnd(GameTime game_time)
        {
        }

		#region Draw
		public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
		{
		}

		#endregion

	}
}
