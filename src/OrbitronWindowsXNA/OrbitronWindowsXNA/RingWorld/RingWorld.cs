/*
 * Represents the ring the game is played on. It submits the ring model to the lighting scene, owns
 * one RingSector per sector, and runs two hologram particle emitters. Sector damage goes through
 * ApplyDamageToSector, and when a sector dies the ring checks whether enough sectors are dead to
 * end the game. GameStart reinitializes the existing sectors in place rather than rebuilding them,
 * so the audio positions set on first creation persist.
 */
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using System.Collections.Generic;

namespace Orbitron
{
    /// <summary>
    /// The ring always reports that it cannot die, is not moving left, and is active.
    /// </summary>
    class RingWorld : ObjectEntity
    {
		///////////////////////////////////////////
		// Fields

		private DPSF.ParticleSystems.ShipSelectParticleSystem mHoloBay1ParticleSystem = null;
		/// <summary>
		/// Both hologram systems are created together in CreateParticles, so they are either both
		/// null or both set.
		/// </summary>
		private DPSF.ParticleSystems.ShipSelectParticleSystem mHoloBay2ParticleSystem = null;

		/// <summary>
		/// Built once with MAX_SECTORS entries. Later initializations reuse the same objects.
		/// </summary>
		public List<RingSector> mRingSectors; // indexed by sector ID

		///////////////////////////////////////////
		// Functions

		public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
		{
			this.OrbitronGame = orbitron_game;

			// Load the default model (highest LOD mesh)
			this.Model = orbitron_game.Content.Load<Model>(path);

			// Initialize the visuals
			foreach (ModelMesh mesh in Model.Meshes)
			{
				if (mesh != null)
				{
					// Every mesh is submitted as static scene geometry at the given world matrix.
					sceneinterface.ObjectManager.SubmitStaticSceneObject(mesh, worldmatrix, ObjectVisibility.All);
				}
			}

			// Only the first mesh backs this entity's SceneObject and the transform used by the
			// hologram emitters.
			this.ModelMesh = Model.Meshes[0];

			this.SceneObject = new SceneObject(ModelMesh);			

			this.SceneObject.World = worldmatrix;

			SetDefaultObjectVisibilityOptions();

			mObjectToRingDistanceOffset = object_to_ring_distance_offset;
			mObjectToRingPosOffset = 0.0f;

			this.Position = new Vector3(0, 0, 0);

			// The mesh-to-object transform is a translation to the origin, which UpdateParticles
			// folds into the emitter orientation.
			this.SceneObject.RenderableMeshes[0].MeshToObject = Matrix.CreateTranslation(this.Position);

			// Sectors and particles are set up after the model, so they can use the completed
			// entity.
			LoadContent(orbitron_game, sceneinterface, worldmatrix);

			InitializeRingSectors();

			CreateParticles();


			mInvincibileTimer = 0.0f;
		}

		public override void SetDefaultObjectVisibilityOptions()
		{
			this.SceneObject.Visibility = ObjectVisibility.All;
		}

		public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
		{
			for (int count = 0; count < OrbitronGame.MAX_SECTORS; count++)
			{
			}
		}


		public override void UnloadContent()
		{
			// Requires InitializeRingSectors to have run, since it indexes mRingSectors directly.
			for (int count = 0; count < OrbitronGame.MAX_SECTORS; count++)
			{
				this.mRingSectors[count].UnloadContent();
			}

			if (mHoloBay1ParticleSystem != null) { mHoloBay1ParticleSystem.Destroy(); }
			if (mHoloBay2ParticleSystem != null) { mHoloBay2ParticleSystem.Destroy(); }
		}

		public override void Enable(GameTime game_time)
		{
		}

		public override void Disable()
		{
		}

		private void InitializeRingSectors()
		{
			int count = 0;
			// Re-entry path used by GameStart. Each sector is reset and re-indexed, and its
			// ambient audio position is left as it was.
			if (this.mRingSectors != null)
			{
				for (count = 0; count < OrbitronGame.MAX_SECTORS; count++)
				{
					mRingSectors[count].Initialize(OrbitronGame);
					mRingSectors[count].SetSectorIndex(count);
				}

				return;
			}

			// The four sector sounds sit at the corners of a square 4200 units out on the X/Z
			// plane.
			Vector3 horiz_pos0 = new Vector3(4200f, 0f, -4200f);
			Vector3 horiz_pos1 = new Vector3(-4200f, 0f, -4200f);
			Vector3 horiz_pos2 = new Vector3(-4200f, 0f, 4200f);
			Vector3 horiz_pos3 = new Vector3(4200f, 0f, 4200f);

			this.mRingSectors = new List<RingSector>();

			for (count = 0; count < OrbitronGame.MAX_SECTORS; count++)
			{
				RingSector ring_sector = new RingSector();

				ring_sector.Initialize(OrbitronGame);
				ring_sector.SetSectorIndex(count);

				if (count == OrbitronGame.RING_SECTOR_A)
				{
					ring_sector.SetAmbientAudioPosition(horiz_pos0);
				}
				else if (count == OrbitronGame.RING_SECTOR_B)
				{
					ring_sector.SetAmbientAudioPosition(horiz_pos1);
				}
				else if (count == OrbitronGame.RING_SECTOR_C)
				{
					ring_sector.SetAmbientAudioPosition(horiz_pos2);
				}
				else
				{
					// Any sector other than A, B or C gets the fourth corner.
					ring_sector.SetAmbientAudioPosition(horiz_pos3);
				}

				mRingSectors.Add(ring_sector);
			}
		}

		public override void CreateParticles()
		{
			// Without a particle manager no holograms are created, and UpdateParticles and
			// UnloadContent then do nothing for them.
			if (OrbitronGame.mcParticleSystemManager != null)
			{
				// Hologram
				mHoloBay1ParticleSystem = new ShipSelectParticleSystem(OrbitronGame);
				// Both systems use the same draw order of 100.
				mHoloBay1ParticleSystem.DrawOrder = 100;
				OrbitronGame.mcParticleSystemManager.AddParticleSystem(mHoloBay1ParticleSystem);

				mHoloBay2ParticleSystem = new ShipSelectParticleSystem(OrbitronGame);
				mHoloBay2ParticleSystem.DrawOrder = 100;
				OrbitronGame.mcParticleSystemManager.AddParticleSystem(mHoloBay2ParticleSystem);


				// Initialize the particle system
				mHoloBay1ParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
				// Automatic memory management is disabled for each system right after
				// AutoInitialize, before the texture is set.
				mHoloBay1ParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
				mHoloBay1ParticleSystem.SetTexture("Textures/HoloBay1_CM");



				// Initialize the particle system
				mHoloBay2ParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
				mHoloBay2ParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
				mHoloBay2ParticleSystem.SetTexture("Textures/HoloBay2_CM");
			}
		}

		public override void GameStart(GameTime gameTime)
		{
			this.InitializeRingSectors();
		}

		public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
		{
			// Motion blur is turned off only in the timed modes.
			if (OrbitronGame.IsCountdownGameMode() || OrbitronGame.IsSurvivalMode())
			{
				OrbitronGame.DisableMotionBlurOnRing();
			}
		}

		public override void GameEnd()
		{
			for (int i = 0; i < OrbitronGame.MAX_SECTORS; i++)
			{
				mRingSectors[i].GameEnd();
			}
		}

		public override void Update(GameTime gameTime, SceneObject ringworld, int index)
		{
			// The frame's parameters are unused. Each frame only refreshes the ring's own audio
			// and then each sector's audio.
			UpdateAudio();
			this.UpdateSectorAudio();


		}

		public void UpdateSectorAudio()
		{
			for (int i = 0; i < OrbitronGame.MAX_SECTORS; i++)
			{
				mRingSectors[i].UpdateSectorAudio();
			}
		}

		public void UpdateParticles()
		{
			if (mHoloBay1ParticleSystem != null)
			{
				// Update the emitter
				Vector3 emitter_position = new Vector3(596.4f, 0.0f, -25.5f);
				// The two emitters are mirrored across X at Z = -25.5 and +25.5.
				mHoloBay1ParticleSystem.Emitter.PositionData.Position = emitter_position;


				float angle_to_rotate_1 = -90;
				Matrix rotmat_1 = Matrix.CreateRotationY(MathHelper.ToRadians(angle_to_rotate_1));
				Quaternion quat_1 = Quaternion.CreateFromRotationMatrix(rotmat_1);
				float angle_to_rotate_2 = 180;
				Matrix rotmat_2 = Matrix.CreateRotationZ(MathHelper.ToRadians(angle_to_rotate_2));
				Quaternion quat_2 = Quaternion.CreateFromRotationMatrix(rotmat_2);

				Matrix world_mat = this.SceneObject.RenderableMeshes[0].MeshToObject;
				Quaternion quat_3 = Quaternion.CreateFromRotationMatrix(world_mat);

				// Both emitters get the ring mesh rotation combined with a -90 degree Y turn and a
				// 180 degree Z turn. Quaternion products do not commute, so changing this order
				// changes the hologram's facing.
				quat_3 = quat_3 * quat_1 * quat_2;

				mHoloBay1ParticleSystem.Emitter.OrientationData.Orientation = quat_3;



				// Update the emitter
				emitter_position = new Vector3(596.4f, 0.0f, 25.5f);
				// Same orientation as the first bay, only at the mirrored position.
				mHoloBay2ParticleSystem.Emitter.PositionData.Position = emitter_position;

				angle_to_rotate_1 = -90;
				rotmat_1 = Matrix.CreateRotationY(MathHelper.ToRadians(angle_to_rotate_1));
				quat_1 = Quaternion.CreateFromRotationMatrix(rotmat_1);
				angle_to_rotate_2 = 180;
				rotmat_2 = Matrix.CreateRotationZ(MathHelper.ToRadians(angle_to_rotate_2));
				quat_2 = Quaternion.CreateFromRotationMatrix(rotmat_2);

				world_mat = this.SceneObject.RenderableMeshes[0].MeshToObject;
				quat_3 = Quaternion.CreateFromRotationMatrix(world_mat);

				quat_3 = quat_3 * quat_1 * quat_2;

				mHoloBay2ParticleSystem.Emitter.OrientationData.Orientation = quat_3;

			}
		}

		public bool ApplyDamageToSector(int sector, float damage)
		{
			// The sector decides from its own state whether this damage killed it.
			bool died = mRingSectors[sector].ApplyDamageToSector(damage);
			if (died)
			{
				// The game-over check runs only when a sector has just died.
				CheckForGameOver();
			}

			return died;
		}

		private void CheckForGameOver()
		{
			if (this.OrbitronGame.IsCountdownGameMode() || this.OrbitronGame.IsSurvivalMode())
			{
				return;
			}

			// Three dead sectors end the game in the standard modes, for example when a third
			// sector dies. Timed modes never end this way.
			int num_sectors_dead = GetNumSectorsDead();
			if (num_sectors_dead >= 3)
			{
				OrbitronGame.ForceGameOver();
			}
		}

		public override bool IsValidTimeToDie()
		{
			return false;
		}

		public override bool IsMovingLeft()
		{
			return false;
		}

		public override bool IsActive()
		{
			return true;
		}

		public int GetNumSectorsDead()
		{
			int total = 0;

			// Counts dead sectors through the game's IsRingSectorDead rather than reading
			// mRingSectors directly.
			for (int count = 0; count < OrbitronGame.MAX_SECTORS; count++)
			{
				if (OrbitronGame.IsRingSectorDead(count))
				{
					total++;
				}
			}

			return total;
		}

	}
}
