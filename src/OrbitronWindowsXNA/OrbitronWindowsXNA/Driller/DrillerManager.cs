/*
 * Keeps one Driller per ring sector and decides when and where the next driller attack starts.
 * WaveStart picks a target sector and arms a countdown. Update drains that countdown and then
 * activates the chosen driller, and each frame it also drives every driller's movement and
 * particles. The two collision checks let the ship and its projectiles damage or disable active
 * drillers, and they report kills back through OrbitronGame. Call LoadContent before GameStart,
 * because every other method indexes into the driller list that LoadContent builds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;


namespace Orbitron
{
	/// <summary>
	/// Owns the drillers and their attack scheduling. The target sector, the countdown and the last
	/// sector to die persist across waves, and GameStart resets them.
	/// </summary>
	class DrillerManager
	{
		private enum Actions { 
			DRILLERS_,
			DRILLER_ACTIVE,

			Count
		}

		private const int MIN_TIME_BEFORE_SPAWNNING_NEXT_DRILL = 5;
		

		#region Variables

		#region Properties

		private OrbitronGame orbitron_game = null;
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
		#endregion Properties

		/// <summary>
		/// Collision radius shared by all drillers. It is read once from the first driller's
		/// bounding sphere, so every driller is assumed to use the same model size.
		/// </summary>
		float RADIUS_DRILLER;

		/// <summary>
		/// One entry per sector, and the list index equals the sector passed to SetSector. Null
		/// after UnloadContent.
		/// </summary>
		public List<Driller> mDrillers;

		/// <summary>
		/// Counts activations since GameStart. Zero still means no driller has attacked yet, which
		/// narrows the random pick in GetClosestUnattendedSectorToShip.
		/// </summary>
		private int mNumDrillsActivated;
		private int mNumDrillsKilled;

		#endregion Variables

		#region Init

        public void Initialize(OrbitronGame orbitron_game)
        {
			this.OrbitronGame = orbitron_game;

			// Clears the last-to-die sector so the first choice does not exclude any sector.
			mLastDrillerToDie = -1;
        }

		public void LoadContent(SceneInterface scene_interface, Matrix world_matrix, float ship_to_ring_distance_offset)
		{
			// Builds a fresh list on every load, with exactly MAX_DRILLERS drillers. Index 0 must
			// exist for the radius read below.
			mDrillers = new List<Driller>();
			for (int count = 0; count < OrbitronGame.MAX_DRILLERS; count++)
			{
				Driller driller = new Driller();

				driller.Initialize(OrbitronGame, scene_interface, "Models/Driller", world_matrix, ship_to_ring_distance_offset);
				// The loop index becomes the driller's sector, so driller N always attacks sector
				// N.
				driller.SetSector(count);
				driller.SetHorizPosOffsetBasedOnSector();

				mDrillers.Add(driller);
			}	

			RADIUS_DRILLER = mDrillers[0].SceneObject.ObjectBoundingSphere.Radius;
		}

		public void UnloadContent()
		{
			for (int count = 0; count < mDrillers.Count; count++)
			{
				mDrillers[count].UnloadContent();
			}
			// The list is dropped, so any later call other than LoadContent would throw until
			// content is loaded again.
			mDrillers.Clear();
			mDrillers = null;
		}
		#endregion Init

		#region Update
		public void Update(GameTime game_time, SceneObject ring_world)
		{
			// Drillers freeze once the game is over, and no new attack can start.
			if (OrbitronGame.IsGameOver())
			{
				return;
			}

			// See if time to spawn next Driller
			this.CheckForNextDrillToActivate(game_time);

			// Every driller is updated, including inactive ones, so each one can keep its own idle
			// state and effects.
			for (int x = 0; x < mDrillers.Count; x++)
			{
				// Update Driller's animation and position in space
				mDrillers[x].Update(game_time, ring_world, x);

				mDrillers[x].UpdateParticles();
			}
		}

		public void WaveStart(GameTime game_time)
		{
			// Timed game modes never schedule driller attacks.
			if (OrbitronGame.IsCountdownGameMode() || OrbitronGame.IsSurvivalMode())
			{
				return;
			}

			// The target is stored even on wave 1, so GetNextSectorUnderAttack reports it, but the
			// countdown stays disarmed there. A result of MAX_SECTORS means no sector is eligible
			// and fails the range check.
			int next_sector_to_launch = GetNextDrillToActivate();
			mNextDrillToBeActivated = next_sector_to_launch;

			// don't activate a new 'driller' attack if just starting the game
			if (OrbitronGame.GetWave() > 1 && mNextDrillToBeActivated >= OrbitronGame.RING_SECTOR_A && mNextDrillToBeActivated < OrbitronGame.MAX_SECTORS)
			{
				// Arms a three-second countdown that CheckForNextDrillToActivate drains. It also
				// clears the game's last-to-die record so the next choice does not avoid that
				// sector.
				OrbitronGame.mcAudioManager.PlayWarpInSFX();
				mTimeUntilNextDrill = TimeSpan.FromSeconds(3);
				OrbitronGame.SetLastDrillerToDie(-1);
			}
		}

		private void CheckForNextDrillToActivate(GameTime game_time)
		{
			// Runs every frame. While the countdown is disarmed at 999 minutes it never reaches
			// zero in practice.
			mTimeUntilNextDrill -= game_time.ElapsedGameTime;

			if (mTimeUntilNextDrill.TotalSeconds > 0)
			{
				return;
			}

			// Disarms the countdown right away so the same driller is activated only once per
			// WaveStart.
			mTimeUntilNextDrill = TimeSpan.FromMinutes(999);


			// The -1 "none" value and the MAX_SECTORS "no eligible sector" value both skip
			// activation.
			if (mNextDrillToBeActivated > -1 && 
				mNextDrillToBeActivated < OrbitronGame.MAX_SECTORS)
			{
				mDrillers[mNextDrillToBeActivated].SetupDrill();
				mNumDrillsActivated++;
			}
		}

		public int GetNextSectorUnderAttack()
		{
			return mNextDrillToBeActivated;
		}

		public void GameStart(GameTime game_time)
		{
			for (int x = 0; x < mDrillers.Count; x++)
			{	
				mDrillers[x].GameStart(game_time);
			}

			mNumDrillsActivated = 0;
			mNumDrillsKilled = 0;
			// Starts disarmed, so no driller spawns until a WaveStart arms it.
			mTimeUntilNextDrill = TimeSpan.FromMinutes(999);
			mLastDrillerToDie = -1;
		}
		public void HandleGameOver_SettingUpForReplay(GameTime game_time)
		{
		}

		public void GameEnd()
		{
			// Loops up to MAX_DRILLERS rather than the list size, which relies on LoadContent
			// having filled the list.
			for (int x = 0; x < OrbitronGame.MAX_DRILLERS; x++)
			{
				mDrillers[x].GameEnd();
			}
		}

		public bool CheckCollisions_AgainstShip(GameTime game_time, SpaceShip space_ship, Vector3 ship_pos)
		{
			for (int count = 0; count < mDrillers.Count; count++)
			{
				// Inactive drillers are skipped because their positions are not in play.
				if (mDrillers[count].mState == Driller.Actions.DRILLER_INACTIVE_AND_WAITING)
				{
					continue;
				}

				Vector3 asteroid_pos = mDrillers[count].Position;
				float dist = Vector3.Distance(ship_pos, asteroid_pos);
				// The ship counts as touching a driller when its position is within one driller
				// radius of the driller's center.
				if (dist < RADIUS_DRILLER)
				{
					// Contact during a phase when the driller cannot die still counts as a
					// collision, but it has no effect on either side.
					if (mDrillers[count].IsValidTimeToDie())
					{
						mDrillers[count].Disable();
						OrbitronGame.IncrementNumberOfDrillsKilled();

						// player dies
						if (OrbitronGame.IsValidTimeForShipToDie())
						{
							OrbitronGame.PlayerDies(game_time);
						}
						else
						{
							OrbitronGame.mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
						}
					}

					// we have encountered a collision
					return true;
				}
			}

			// No active driller was close enough.
			return false;
		}

		public bool CheckCollisions_AgainstProjectile(int projectile_index, Vector3 projectile_pos, SpaceShip space_ship, GameTime game_time, float collision_radius_multiplier, bool is_powershot)
		{
			for (int count = 0; count < mDrillers.Count; count++)
			{
				// Drillers that are inactive or cannot die at this moment let projectiles pass
				// through them.
				if (mDrillers[count].mState == Driller.Actions.DRILLER_INACTIVE_AND_WAITING || 
					!mDrillers[count].IsValidTimeToDie())
				{
					continue;
				}

				Vector3 driller_pos = mDrillers[count].Position;
				float dist = Vector3.Distance(projectile_pos, driller_pos);
				// The caller scales the hit radius. For example, a multiplier of 2 doubles the
				// reach of the shot.
				if (dist < RADIUS_DRILLER * collision_radius_multiplier)
				{
					// regular shots are reduced after each hit, powershots are not
					if (!is_powershot)
					{
						// Only regular shots are told about the hit. Powershots keep going and can
						// hit again.
						space_ship.mProjectiles[projectile_index].CollisionWithDriller(projectile_pos);						
					}

					// Reduce the health of the driller
					mDrillers[count].ReduceHealth(game_time, is_powershot);
					// A hit that leaves health above zero only plays the damage cue.
					if (mDrillers[count].GetHealth() <= 0)
					{
						// Play Explosion sound
						OrbitronGame.mcAudioManager.Stop3DCue("SND_Driller_Explosion");
						// The running explosion cue is stopped first so that back-to-back kills
						// restart the sound.
						OrbitronGame.mcAudioManager.Play3DCue("SND_Driller_Explosion", OrbitronGame.GetAudioCameraObject());

						OrbitronGame.Do_BlastWave_DrillerKilled(driller_pos);
						OrbitronGame.Do_EnemyDeath_Effect(driller_pos, Color.Brown);

						// Deactivate the driller
						mDrillers[count].Disable();
						OrbitronGame.IncrementNumberOfDrillsKilled();

						// Add points for destroying the drill
						OrbitronGame.AddPointsAndSpawnPowerCells(250, 3, driller_pos, space_ship.mObjectToRingPosOffset, mDrillers[count].mObjectToRingPosOffset, game_time);


						// A kill shakes the camera at intensity 0.75 for 5.0 and vibrates both
						// gamepad motors at 0.6 for 1.0.
						float time = 5.0f;
						float intensity = .75f;
						OrbitronGame.DoCameraShake(intensity, time);

						
						time = 1.0f;
						float left_motor = .600f;
						float right_motor = .600f;
						OrbitronGame.SetGamePadVibration(time, left_motor, right_motor);
								
					}
					else
					{
						// Play Damage sound
						OrbitronGame.mcAudioManager.Play3DCue("SND_Driller_Damage", OrbitronGame.GetAudioCameraObject());
					}

					// Set the collision index
					OrbitronGame.mShipProjectile_CollisionIndex = count;
					// we have encountered a collision
					return true;
				}
			}

			// Only the first driller hit is handled per call, because a hit returns right away.
			return false;
		}
		/// <summary>
		/// Just wraps GetClosestUnattendedSectorToShip. Despite the name, the result is a
		/// randomized pick among the nearer candidates, not always the closest one.
		/// </summary>
		private int GetNextDrillToActivate()
		{
			// get the next closest drill
			int sector = GetClosestUnattendedSectorToShip();

			return sector;
		}

		public void PlayerRespawns(GameTime game_time)
		{
			for (int x = 0; x < mDrillers.Count; x++)
			{
				// Only drillers already in play react to the respawn.
				if (mDrillers[x].mState != Driller.Actions.DRILLER_INACTIVE_AND_WAITING)
				{
					mDrillers[x].PlayerRespawns(game_time);
				}
			}

		}

		/// <summary>
		/// Returns the sector to attack next, or MAX_SECTORS if none qualifies. It sorts eligible
		/// drillers by angular distance from the ship and picks randomly among the nearest. The
		/// fixed size-4 arrays require at most four drillers.
		/// </summary>
		private int GetClosestUnattendedSectorToShip()
		{
			int sector;
			// In the first two waves, sector A is always chosen if it is free and still alive.
			if (this.OrbitronGame.GetWave() <= 2)
			{
				sector = OrbitronGame.RING_SECTOR_A;
				if (mDrillers[sector].mState == Driller.Actions.DRILLER_INACTIVE_AND_WAITING && !OrbitronGame.IsRingSectorDead(sector))
				{
					return sector;
				}
			}

			// Both the ship and the drillers are wrapped the same way before they are compared.
			float spaceship_pos_radians = OrbitronGame.GetSpaceshipHorizontalPosOffset();
			spaceship_pos_radians = OrbitronGame.HandlePositionOffsetAroundRingWrapping(spaceship_pos_radians);

			int closest_sector = OrbitronGame.MAX_SECTORS;
			// A value of -1 marks an ineligible driller. Each slot starts with the driller's own
			// index so the slot can be traced back after sorting.
			float[] asteroid_radians = new float[4];
			int[] asteroid_idx = new int[4];

			for (int count = 0; count < mDrillers.Count; count++)
			{
				asteroid_radians[count] = -1.0f;
				asteroid_idx[count] = count;

				if (mDrillers[count].mState == Driller.Actions.DRILLER_INACTIVE_AND_WAITING)
				{
					if (!OrbitronGame.IsRingSectorDead(count))
					{
						// The sector whose driller died last is skipped, unless it is the only
						// live sector left. That is the case when exactly MAX_SECTORS - 1 sectors
						// are dead.
						if (count != mLastDrillerToDie ||
							(count == mLastDrillerToDie && OrbitronGame.GetNumSectorsDead() == OrbitronGame.MAX_SECTORS - 1))
						{
							float radians = mDrillers[count].mObjectToRingPosOffset;
							float handled = OrbitronGame.HandlePositionOffsetAroundRingWrapping(radians);

							// The distance is a plain absolute difference of wrapped offsets, not
							// the shorter way around the ring, so it can exceed pi.
							float total = Math.Abs(spaceship_pos_radians - handled);
							asteroid_radians[count] = total;
						}
					}
					
				}
			}

			// Exchange sort that orders distances ascending and moves every -1 entry behind the
			// valid ones. For example, [-1, 2.0, 0.5, -1] with indexes [0,1,2,3] becomes [0.5,
			// 2.0, -1, -1] with [2,1,0,3].
			for (int x = 0; x < mDrillers.Count - 1; x++)
			{
				for (int y = x + 1; y < mDrillers.Count; y++)
				{
					if(x==y)
					{
						continue;
					}

					// When both entries are -1, or the left one is already smaller, they stay in
					// place.
					if ((asteroid_radians[x] != -1 && asteroid_radians[y] != -1 && asteroid_radians[x] > asteroid_radians[y]) ||
						(asteroid_radians[x] == -1 && asteroid_radians[y] != -1))
					{
						// swap
						float temp_w = asteroid_radians[x];
						asteroid_radians[x] = asteroid_radians[y];
						asteroid_radians[y] = temp_w;

						int temp_w2 = asteroid_idx[x];
						asteroid_idx[x] = asteroid_idx[y];
						asteroid_idx[y] = temp_w2;
					}
				}
			}

			// Before the first activation the random range ends at RING_SECTOR_A. After that it
			// ends at RING_SECTOR_B, which allows a farther candidate.
			int temp = OrbitronGame.MAX_SECTORS - 1;
			if (mNumDrillsActivated < 1)
			{
				temp = OrbitronGame.RING_SECTOR_A;
			}
			else
			{
				temp = OrbitronGame.RING_SECTOR_B;
			}

			int rand = RNG.GetRandomInt(0, temp);
			closest_sector = asteroid_idx[rand];
			// If the random slot is ineligible, the loop walks toward nearer slots. For example,
			// [0.5, -1, -1, -1] with a draw of 2 walks down to slot 0. If every slot is -1, it
			// ends with rand at -1 and the MAX_SECTORS sentinel.
			while (asteroid_radians[rand] == -1)
			{
				rand--;
				if (rand < 0)
				{
					closest_sector = OrbitronGame.MAX_SECTORS;
					break;
				}
				closest_sector = asteroid_idx[rand];
			}

			// A rand of -1 means no eligible driller was found.
			if (rand != -1)
			{
				float check_radians = (float)asteroid_radians[rand];
				float pi = (float)Math.PI;
				// A pick more than pi away is swapped for the next nearer candidate. For example,
				// sorted [0.5, 2.0, 3.5] with a draw of 2 returns the sector in slot 1.
				if (check_radians > pi && rand > 0)
				{
					rand--;

					closest_sector = asteroid_idx[rand];
				}
			}

			return closest_sector;
		}

		private float GetDrillerHorizPosOffset(int driller_idx)
		{
			// Out-of-range indexes, including the -1 and MAX_SECTORS sentinels, yield an offset of
			// 0.
			if(driller_idx >= OrbitronGame.RING_SECTOR_A && driller_idx < OrbitronGame.MAX_SECTORS)
			{
				return mDrillers[driller_idx].mObjectToRingPosOffset;
			}
			return 0;
		}

		public void SetLastDrillerToDie(int driller_idx)
		{
			mLastDrillerToDie = driller_idx;
		}

		public void IncrementNumberOfDrillsKilled()
		{
			mNumDrillsKilled++;
		}

		public int GetNumberOfDrillsKilled()
		{
			return mNumDrillsKilled;
		}
		#endregion Update

		#region Draw

		#endregion Draw

		#region Helpers

		#endregion Helpers






		/// <summary>
		/// -1 means no target. WaveStart sets it, and CheckForNextDrillToActivate and
		/// GetNextSectorUnderAttack read it.
		/// </summary>
		private int mNextDrillToBeActivated = -1;
		/// <summary>
		/// 999 minutes serves as the disarmed value. Only WaveStart sets a real delay.
		/// </summary>
		private TimeSpan mTimeUntilNextDrill = TimeSpan.FromMinutes(999);
		/// <summary>
		/// Sector to avoid in the next choice. It is cleared by Initialize, GameStart and
		/// SetLastDrillerToDie(-1).
		/// </summary>
		private int mLastDrillerToDie = -1; 
	}
}
