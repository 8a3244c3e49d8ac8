using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using DPSF;

namespace Orbitron
{
    class Scanner : ObjectEntity
    {
        public enum Actions
        {
            SCANNER_INACTIVE_AND_WAITING,
			SCANNER_FLY_AROUND_RING,

            Count
        }

        // Constants
        const int DURATION_BEFORE_SCANNER_FIRES = 1; //1 second

        const float SCANNER_SPIN_SPEED = 0.1f;
        const float SCANNER_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING = 0.0035f;
        const float SCANNER_TOP_MOST_VERTICAL_MOVEMENT = 250f;
        const float SCANNER_BOTTOM_MOST_VERTICAL_MOVEMENT = -250f;
        const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000f; //1 Second
        const float HEALTH_MAX = 100f;
        const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE = 40f;
        const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT = 100f;

		// Objects
        public List<ScannerProjectile> mScannerProjectiles;

		// Variables
        TimeSpan mScannerFireTimer = TimeSpan.Zero;
        bool mShipFireRequested = false;
        float mHealth = HEALTH_MAX;
        Actions mState = Actions.SCANNER_INACTIVE_AND_WAITING;
        float mSpin = 0;

        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, 
                                        string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            this.OrbitronGame = orbitron_game;

            // Model and Skinning
            Model = orbitron_game.Content.Load<Model>(path); // Loads the first one it finds
            // Only the first mesh of the model is used.
            ModelMesh = Model.Meshes[0];

            // SceneObject
            //   Instead of using the OObject3D() (the deprecated, but easier/quicker to use) we'll use the
            //   new SceneObject() which is the new and improved way to manage renderable scene components.
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;

            SetDefaultObjectVisibilityOptions();

            // Assign the SceneObject to the SceneInterface. We need to pass the SceneOnject instead because it
            // will update the World Matrix of the Object with one passed in, but will let the SynapseModel stay
            // whatever it was when loaded from the content pipeline.
            sceneinterface.ObjectManager.Submit(SceneObject);

            // Set the ring offset
            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            mObjectToRingPosOffset = 5.8831854f;

            // Set the state
            mState = Actions.SCANNER_INACTIVE_AND_WAITING;

            // Set the spin
            mSpin = 0f;

            // Set the horizontal movement
            mHorizontalMovementSpeed = 0f;

            // Set the Invincible Timer
            mInvincibileTimer = 0f;

            // Set the scanner fire timer
            mScannerFireTimer = TimeSpan.Zero;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);

            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            // Create all of the Fire Projectiles
            mScannerProjectiles = new List<ScannerProjectile>();
            // The pool is fixed at MAX_SCANNER_PROJECTILES entries, and each projectile is told
            // its slot through SetProjectileIndex.
            for (int i = 0; i < OrbitronGame.MAX_SCANNER_PROJECTILES; i++)
            {
                ScannerProjectile scanner_projectile = new ScannerProjectile();
                // Each projectile gets the scanner's ring distance offset, so shots travel at the
                // same radius.
                scanner_projectile.Initialize(orbitron_game, sceneinterface, "Models/ScannerFire", this.OrbitronGame.msWorldMatrix, mObjectToRingDistanceOffset);
                scanner_projectile.SetProjectileIndex(i);
                mScannerProjectiles.Add(scanner_projectile);
            }
        }

        public override void UnloadContent()
        {
            mScannerProjectiles.Clear();
        }

        public override void CreateParticles()
        {

        }

        public override void GameStart(GameTime game_time)
        {
            // At game start the scanner goes back to hidden and waiting, and each projectile is
            // reset.
            Disable();

            // Handle Scanner Projectiles
            for (int i = 0; i < mScannerProjectiles.Count; i++)
                mScannerProjectiles[i].GameStart(game_time);
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        public override void GameEnd()
        {
            Disable();

            // Handle Scanner Projectiles
            for (int i = 0; i < mScannerProjectiles.Count; i++)
                mScannerProjectiles[i].GameEnd();
        }

        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // Recording and playback are separate paths. While the replay system records, the
            // scanner runs its own state machine. Otherwise UpdatePosition copies the recorded
            // pose, the behaviour states are skipped and no firing decisions are made. Projectiles
            // update in both modes.
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
                UpdateScannerProjectiles(game_time, ringworld, index);
                return;
            }

            // Update based upon what mode we're in
            switch (mState)
            {
                case Actions.SCANNER_FLY_AROUND_RING:
                    UpdateScanner_FlyingAroundRingBehavior(game_time, ringworld, index);
                    break;

                case Actions.SCANNER_INACTIVE_AND_WAITING:
                    break;
            }

            UpdateScannerProjectiles(game_time, ringworld, index);
        }

        private void SetupScanner_ForFlyingAroundRingBehavior(GameTime game_time)
        {
            // Set the mode
            mState = Actions.SCANNER_FLY_AROUND_RING;

            // Set the position based upon where the ship is currently
            bool extra_close_to_target = false;
            bool target_is_driller_instead_of_ship = OrbitronGame.IsGuardianMode();
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(extra_close_to_target, target_is_driller_instead_of_ship);
			// Only the height is random. It is written to Position.Y before DoSpawnEffect so that
			// CalculatePosition keeps it and the warp-in effect appears at the final spot.
			float vert_pos = RNG.GetRandomFloat(SCANNER_TOP_MOST_VERTICAL_MOVEMENT, SCANNER_BOTTOM_MOST_VERTICAL_MOVEMENT);
			Vector3 pos = Position;
			pos.Y = vert_pos;
			Position = pos;

            // Have to do this because it's offset by 180 degree and there must be some seam problem in there
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);

            // When showing up, always head towards the ship.
            mHorizontalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, SCANNER_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING);
            // The speed starts positive and is negated when the ship is left of the scanner, so
            // the scanner always heads towards the ship when it appears. IsMovingLeft and the spin
            // direction both read this sign.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
                mHorizontalMovementSpeed *= -1;

            // Setup the Invincible Timer.
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;

            // Setup the health
            mHealth = HEALTH_MAX;

            // Setup the visibility
            SetDefaultObjectVisibilityOptions();

            // Fly somewhere else inside the ring.
            DoSpawnEffect();
        }

        private void DoSpawnEffect()
        {
            CalculatePosition();

            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if(OrbitronGame.IsReplaySystemRecording())
            {
                // If we are in the invincibility mode, just update the invincability timer
                if (mInvincibileTimer > 0)
                {
                    UpdateInvincibleTimer(game_time);
                }
                else
                {
                    UpdateHorizontalMovement();
                    CalculatePosition();
                }

                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // Load the data from the Instanced Data
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetScannerVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetScannerPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetScannerRot(index);
                
            }

            // Bounds are recomputed after either path changes the mesh transform, so the scene's
            // bounds match the new pose.
            SceneObject.CalculateBounds();

            // Update the audio as needed
            UpdateAudio();
        }

        private void CalculatePosition()
        {
            // This is the Radius offset from the ring
            RenderableMesh renderableMesh = SceneObject.RenderableMeshes[0];

            Matrix rot_matrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 pos = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, rot_matrix) * mObjectToRingDistanceOffset;
            // The place on the ring comes from the offset angle alone. Y is carried over, so the
            // height chosen at spawn stays fixed while the scanner travels.
            pos.Y = Position.Y;
            Position = pos;
        }

        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh renderableMesh = SceneObject.RenderableMeshes[0];

            // This is the X component
            Matrix translationmatrix = Matrix.CreateTranslation(Position);
            Matrix xmatrix = Matrix.CreateRotationX(-1.6f);

            // Set the spin rotation
            if(mHorizontalMovementSpeed < 0)
                mSpin -= game_time.ElapsedGameTime.Milliseconds * SCANNER_SPIN_SPEED;
            else
                mSpin += game_time.ElapsedGameTime.Milliseconds * SCANNER_SPIN_SPEED;
            Matrix spinmatrix = Matrix.CreateRotationY(MathHelper.ToRadians(mSpin));
            // The fixed X tilt is applied first and the spin then turns the tilted model about Y.
            xmatrix = xmatrix * spinmatrix; 

            // Multiply them together and you have your final rotation.
            Matrix rotmatrix = xmatrix;
            // The translation comes last, so the model rotates about its own origin before it is
            // moved to Position.
            renderableMesh.MeshToObject = rotmatrix * translationmatrix;
        }

        private void UpdateHorizontalMovement()
        {
            // Figure out the new position based upon our movement
            mObjectToRingPosOffset += mHorizontalMovementSpeed;
            // The offset is wrapped after every step so it stays in the same wrapped range used by
            // CalculatePosition and the left/right checks.
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);
        }

		public override void Enable(GameTime game_time)
		{
			// Setup sets the state to flying before the count is incremented; Disable reads that
			// state to decide whether to decrement.
			SetupScanner_ForFlyingAroundRingBehavior(game_time);

            OrbitronGame.IncrementNumActiveEnemies();
		}

		public override void Disable()
        {
            // Every mesh is moved to the origin and the object is hidden, so an inactive scanner
            // leaves nothing visible.
            Position = Vector3.Zero;
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh renderableMesh = SceneObject.RenderableMeshes[i];
                Matrix translationmatrix = Matrix.CreateTranslation(Position);
                renderableMesh.MeshToObject = translationmatrix;
            }
            SceneObject.Visibility = ObjectVisibility.None;

            // Only an active scanner decrements the enemy count, so Disable can run more than once
            // (GameStart, GameEnd) and still decrement only once per activation.
            if (mState != Actions.SCANNER_INACTIVE_AND_WAITING)
            {
                mState = Actions.SCANNER_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }
        }

		private void UpdateScanner_FlyingAroundRingBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);

            // If we are in the invincibility mode, just wait it out
            if (mInvincibileTimer > 0)
            {
                // Holding the timer at zero means the first shot comes at least one in-range
                // second after invincibility ends.
                mScannerFireTimer = TimeSpan.Zero;
                return;
            }

            float distance_between_scanner_and_ship = Vector3.Distance(OrbitronGame.GetSpaceshipPos(), Position);

            // Do check here to see if we can fire
            if (distance_between_scanner_and_ship < 2700f)
            {
                mScannerFireTimer += game_time.ElapsedGameTime;
                // Strictly greater than one second, so the shot comes on a frame after the second
                // has passed. The timer restarts at zero and the excess is not carried over.
                if (mScannerFireTimer > TimeSpan.FromSeconds(DURATION_BEFORE_SCANNER_FIRES))
                {
                    mScannerFireTimer = TimeSpan.Zero;
                    mShipFireRequested = true;
                }

                // Is it okay to fire? We need to delay the firing otherwise it appears that the source and oldest are the same projectile
                if (mShipFireRequested)
                {
                    mShipFireRequested = false;

                    int projectile_index_to_use = -1;

                    // If we find an unused projectil, then fire.
                    float projectile_to_ring_pos = mObjectToRingPosOffset;

                    // Fire away!
                    HandleScannerFireRequest(projectile_to_ring_pos, Position.Y, IsMovingLeft(), projectile_index_to_use, game_time);
                }
            }
        }

        private void UpdateScannerProjectiles(GameTime game_time, SceneObject ringworld, int index)
        {
            // Update any case projectiles that are running around
            for (int i = 0; i < mScannerProjectiles.Count; i++)
                mScannerProjectiles[i].Update(game_time, ringworld, index);
        }
        /// <summary>
        /// These index-checked accessors return false, a zero vector or 0 for an out-of-range
        /// index.
        /// </summary>
        public bool IsScannerProjectileActive(int idx)
        {
	        if (idx >= 0 && idx < OrbitronGame.MAX_SCANNER_PROJECTILES)
    	        return mScannerProjectiles[idx].IsActive();
            else
                return false;
        }
        public Vector3 GetScannerProjectilePosition(int idx)
        {
	        if(idx >= 0 && idx < OrbitronGame.MAX_SCANNER_PROJECTILES)
                return mScannerProjectiles[idx].Position;
            else
                return Vector3.Zero;
        }
        public float GetScannerProjectileRingPosOffset(int idx)
        {
	        if(idx >= 0 && idx < OrbitronGame.MAX_SCANNER_PROJECTILES)
                return mScannerProjectiles[idx].mObjectToRingPosOffset;
            else
                return 0;
        }
	    public void DisableScannerProjectile(int idx)
        {
	        if(idx >= 0 && idx < OrbitronGame.MAX_SCANNER_PROJECTILES)
                mScannerProjectiles[idx].Disable();
        }
        public override bool IsValidTimeToDie()
        {
            // If we are in the invincibility mode, just wait it out
            if (mInvincibileTimer > 0)
                return false;
            return true;
        }
        public override bool IsMovingLeft()
        {
            return mHorizontalMovementSpeed < 0;
        }
        public override bool IsActive()
        {
            return mState != Actions.SCANNER_INACTIVE_AND_WAITING;
        }
	    public void HandleScannerFireRequest(float projectile_to_ring_pos, float scanner_vertical_pos, 
                                             bool scanner_is_moving_left, int projectile_index, GameTime game_time)
        {
            // Figure out a Scanner to Ring Offset
            float temp = 0f;
            projectile_to_ring_pos += temp;

            // Figure out the correct projectile to use
            if (projectile_index == -1)
            {
                for (int i = 0; i < mScannerProjectiles.Count; i++)
                {
                    if (!mScannerProjectiles[i].IsActive())
                    {
                        projectile_index = i;
                        break;
                    }
                }
            }
            // Only do the fire if we found one that was not already in use
            if (projectile_index != -1 && projectile_index < OrbitronGame.MAX_SCANNER_PROJECTILES)
            {
                // First, turn off the "winding up" sound effect and then
                // play the "fire" sound effect
                OrbitronGame.mcAudioManager.Stop3DCue("SND_Scanner_Firing");
                OrbitronGame.mcAudioManager.Play3DCue("SND_Scanner_Firing", OrbitronGame.GetAudioCameraObject());

                // Fire the Sucker!
                mScannerProjectiles[projectile_index].LaunchProjectile(projectile_to_ring_pos, scanner_vertical_pos,
                                                                     scanner_is_moving_left, game_time);
            }
        }
        public void ReduceHealth(GameTime game_time, bool is_powershot)
        {
            // Health starts at 100. A powershot removes it all in one hit, while normal
            // projectiles take three (100, 60, 20, -20). Health can go below zero and nothing here
            // checks for death.
            if (is_powershot)
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT;
            else
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE;
        }
        public float GetHealth()
        {
            return mHealth;
        }
        /// <summary>
        /// These replay accessors are unchecked. projectile_index must lie within the pool, or the
        /// List indexer throws.
        /// </summary>
        public ObjectVisibility GetScannerProjectileVisibility(int projectile_index)
        {
            return mScannerProjectiles[projectile_index].SceneObject.Visibility; // Returns no visibility unless it's active!
        }
        public void SetScannerProjectileVisibility(int projectile_index, ObjectVisibility visibility)
        {
            mScannerProjectiles[projectile_index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetScannerProjectilePos(int projectile_index)
        {
            return mScannerProjectiles[projectile_index].Position;
        }
        public void SetScannerProjectilePos(int projectile_index, Vector3 pos)
        {
            mScannerProjectiles[projectile_index].Position = pos;
        }
        public Matrix GetScannerProjectileRot(int projectile_index)
        {
            RenderableMesh renderableMesh = mScannerProjectiles[projectile_index].SceneObject.RenderableMeshes[0];
            return renderableMesh.MeshToObject;
        }
        public void SetScannerProjectileRot(int projectile_index, Matrix rot)
        {
            RenderableMesh renderableMesh = mScannerProjectiles[projectile_index].SceneObject.RenderableMeshes[0];
            renderableMesh.MeshToObject = rot;
        }

	 }
}
