/*
 * Drives one enemy fighter that circles the ring within a fixed height band. Enable places it at a
 * spawn angle and a random height. It picks a travel direction from where the ship is and starts a
 * spawn invincibility period. Disable hides it, parks it at the origin, and keeps the game's
 * active-enemy count balanced through the mState guard. Each Update either advances the ring angle
 * and height itself while the replay system records, or copies this index's recorded visibility,
 * position and rotation during playback. Initialize creates a trail particle system when the game
 * has a particle manager, and Disable clears it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

namespace Orbitron
{
    class Fighter : ObjectEntity
    {
        // CONSTANTS
        public enum Actions
        {
            FIGHTER_INACTIVE_AND_WAITING = 0,
            FIGHTER_FLY_AROUND_RING,
            Count
        };

        /// <summary>
        /// Added to mSpin for each elapsed millisecond and read as degrees in CalculateRotation, so
        /// a 16 ms frame adds 0.8 degrees, or 50 degrees per second.
        /// </summary>
        private const float FIGHTER_SPIN_SPEED = 0.05f;
        /// <summary>
        /// Added to the ship's max speed in GameStart, so the fighter's ring-angle step per update
        /// exceeds the ship's by this much.
        /// </summary>
        private const float FIGHER_ADDITIONAL_SPEED_GREATER_THAN_THE_SHIPS_MAX = 0.0005f;

        /// <summary>
        /// Bounds on the fighter's Y, used both for the random spawn height and as the clamps in
        /// UpdateVerticalMovement.
        /// </summary>
        private const float FIGHTER_TOP_MOST_VERTICAL_MOVEMENT = 355.0f;
        private const float FIGHTER_BOTTOM_MOST_VERTICAL_MOVEMENT = -410.0f;
        private const float FIGHER_VERTICAL_MOVEMENT_WHEN_SHIP_IN_VIEW = 2.5f;
        /// <summary>
        /// Vertical tracking only runs while the straight-line distance to the ship is below this.
        /// </summary>
        private const float FIGHER_DISTANCE_CONSIDERED_CLOSE_TO_SHIP = 1000.0f;

        /// <summary>
        /// Loaded into mInvincibileTimer at spawn; while that timer is above zero the fighter holds
        /// its ring position and IsValidTimeToDie returns false.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000.0f;

        private Actions mState = Actions.FIGHTER_INACTIVE_AND_WAITING;
        private float mSpin = 0.0f;
        /// <summary>
        /// Despite its constant-style name, this is set in GameStart from the ship's max speed and
        /// copied into mHorizontalMovementSpeed at each spawn; it stays zero until GameStart runs.
        /// </summary>
        private float FIGHTER_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING = 0.0f;

        private DPSF.ParticleSystems.FighterTrailParticleSystem mcProjectileTrailParticleSystem_1 = null;

        #region Initialize and Load
        /// <summary>
        /// Builds the scene object from the first mesh of the loaded model, submits it to the scene
        /// and resets the movement state to inactive; the object is rendered from here until
        /// GameStart calls Disable.
        /// </summary>
        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            this.OrbitronGame = orbitron_game;

            Model = orbitron_game.Content.Load<Model>(path);
            ModelMesh = Model.Meshes[0];
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;

            SetDefaultObjectVisibilityOptions();
            
            sceneinterface.ObjectManager.Submit(SceneObject);

            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            mObjectToRingPosOffset = 5.8831854f;
            mState = Actions.FIGHTER_INACTIVE_AND_WAITING;
            mSpin = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mInvincibileTimer = 0.0f;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        }

        /// <summary>
        /// The trail is null when the game had no particle manager, so it is only destroyed if
        /// CreateParticles made one.
        /// </summary>
        public override void UnloadContent()
        {
            if (mcProjectileTrailParticleSystem_1 != null)
            {
                mcProjectileTrailParticleSystem_1.Destroy();
            }
        }
        #endregion

        /// <summary>
        /// Without a particle manager mcProjectileTrailParticleSystem_1 stays null, and
        /// UpdateParticles, UnloadContent and Disable all check for that.
        /// </summary>
        public override void CreateParticles()
        {
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                mcProjectileTrailParticleSystem_1 = new DPSF.ParticleSystems.FighterTrailParticleSystem(OrbitronGame);
                mcProjectileTrailParticleSystem_1.DrawOrder = 15;
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcProjectileTrailParticleSystem_1);
                mcProjectileTrailParticleSystem_1.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                mcProjectileTrailParticleSystem_1.AutoMemoryManagerSettings.MemoryManagementMode = DPSF.AutoMemoryManagerModes.Disabled;
            }
        }

        public override void GameStart(GameTime game_time)
        {   
            // The ship's max speed is sampled once here, so the fighter's speed is fixed for the
            // whole game; for example, a max of 0.01 gives 0.0105 per update.
            FIGHTER_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING = OrbitronGame.GetShipMaxSpeed(game_time) + FIGHER_ADDITIONAL_SPEED_GREATER_THAN_THE_SHIPS_MAX;

            // Every game starts with the fighter hidden and inactive, and Enable must be called to
            // spawn it.
            Disable();
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        public override void GameEnd()
        {
            Disable();
        }

        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // While recording, an inactive fighter does no work, not even a bounds or audio
            // update; during playback UpdatePosition runs whatever mState is, so replay data
            // drives every fighter.
            if (OrbitronGame.IsReplaySystemRecording())
            {
                switch (mState)
                {
                    case Actions.FIGHTER_INACTIVE_AND_WAITING:
                        break;
                    case Actions.FIGHTER_FLY_AROUND_RING:
                        UpdateMagnet_FlyingAroundRingBehavior(game_time, ringworld, index);
                        break;
                    default: break;
                }
            }
            else
            {
                UpdatePosition(game_time, ringworld, index);
            }
        }

        #region MagnetBehaviors
        private void SetupMagnet_ForFlyingAroundRingBehavior()
        {
            mState = Actions.FIGHTER_FLY_AROUND_RING;

            bool extra_close_to_target = false;
            bool is_guardian_mode = OrbitronGame.IsGuardianMode();

            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(extra_close_to_target, is_guardian_mode);

            // The spawn Y is drawn using the two vertical movement limits as bounds, the same band
            // UpdateVerticalMovement later clamps to.
            float random_height = 0.0f + RNG.GetRandomFloat(FIGHTER_TOP_MOST_VERTICAL_MOVEMENT, FIGHTER_BOTTOM_MOST_VERTICAL_MOVEMENT);
            Vector3 position = Position;
            position.Y = random_height;
            Position = position;

            // The spawn angle is wrapped into the ring's range before it is compared with the
            // ship's offset below.
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);

            mHorizontalMovementSpeed = FIGHTER_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING;
            // The speed is negated when the ship's offset is reported left of the fighter's, which
            // makes IsMovingLeft true and sends the fighter toward the ship's side.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                mHorizontalMovementSpeed *= -1.0f;
            }

            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            SetDefaultObjectVisibilityOptions();
            DoSpawnEffect();
        }

        private void DoSpawnEffect()
        {
            // Position is computed from the new angle first, so the warp effect plays where the
            // fighter will appear rather than at its parked origin.
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                // During invincibility the fighter neither moves around the ring nor tracks
                // height, but the rotation below still spins it.
                if (mInvincibileTimer > 0.0f)
                {
                    UpdateInvincibleTimer(game_time);
                }
                else
                {
                    UpdateHorizontalMovement();
                    UpdateVerticalMovement();
                    CalculatePosition();
                }

                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // Playback overwrites visibility, position and mesh rotation with the values
                // recorded for this fighter's index and skips all movement logic.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetFighterVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetFighterPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetFighterRot(index); 
            }

            // Bounds are recalculated after either branch, so the scene object's bounds follow the
            // new transform.
            SceneObject.CalculateBounds();
            UpdateAudio();
        }

        private void CalculatePosition()
        {
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];

            // Rotates the ring's right vector by the ring's own rotation, then by the angle offset
            // about X and Y, and scales it by the ring distance to get a point on the fighter's
            // orbit.
            Matrix trans_matrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 trans_offset = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, trans_matrix) * mObjectToRingDistanceOffset;
            // Y comes from the current Position and not from the orbit point, so only the spawn
            // and UpdateVerticalMovement control height.
            trans_offset.Y = Position.Y;
            Position = trans_offset;
        }

        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];

            Matrix translate_it = Matrix.CreateTranslation(Position);
            Matrix rotate_it = Matrix.CreateRotationX(0.0f);

            Vector3 direction_vector3 = OrbitronGame.RING_POSITION - Position;
            // This yaw turns the mesh to face the ring centre, using the X and Z parts of the
            // direction toward it.
            float spotAngle = (float)Math.Atan2(direction_vector3.X, direction_vector3.Z);

            spotAngle += 0.0f;

            // mSpin grows without bound; a 20 ms frame adds 1 degree, which is converted to
            // radians for the roll about X.
            mSpin += game_time.ElapsedGameTime.Milliseconds * FIGHTER_SPIN_SPEED;
            float interpolated_spin = MathHelper.ToRadians(mSpin);
            rotate_it *= Matrix.CreateRotationX(interpolated_spin);

            // For leftward travel, an extra rotation of 3.2 radians about Z, close to a half turn,
            // is applied before the yaw.
            if (mHorizontalMovementSpeed < 0.0f)
            {
                rotate_it *= Matrix.CreateRotationZ(-3.2f);
            }
            rotate_it *= Matrix.CreateRotationY(spotAngle);

            Matrix world = rotate_it;
            // Because the order is roll, optional flip, yaw, then translation, the mesh spins in
            // its own frame before it is placed at Position.
            mesh.MeshToObject = world * translate_it;
        }

        public void UpdateParticles()
        {
            // Nothing happens until the trail exists and has been initialized.
            if ((mcProjectileTrailParticleSystem_1 == null) || (mcProjectileTrailParticleSystem_1.IsInitialized == false))
            {
                return;
            }

            // The emitter starts at the mesh's world translation and is nudged 0.1 units along the
            // mesh's local up or down axis, depending on the direction of travel.
            Matrix parent_world = SceneObject.RenderableMeshes[0].World;
            Vector3 parent_translation = parent_world.Translation;
            Matrix parent_transform = SceneObject.RenderableMeshes[0].MeshToObject;
            Vector3 parent_up = parent_transform.Up;

            Vector3 parent_down = SceneObject.RenderableMeshes[0].MeshToObject.Down;
            Vector3 emitter_position = parent_translation;
            if (IsMovingLeft())
            {
                emitter_position = emitter_position - (parent_down * 0.1f);
            }
            else
            {
                emitter_position = emitter_position + (parent_up * 0.1f);
            }
            mcProjectileTrailParticleSystem_1.Emitter.PositionData.Position = emitter_position;

            RenderableMesh mesh = SceneObject.RenderableMeshes[0];

            Matrix rotate_it = Matrix.CreateRotationX(0.0f);

            Vector3 direction_vector3 = OrbitronGame.RING_POSITION - Position;
            float spotAngle = (float)Math.Atan2(direction_vector3.X, direction_vector3.Z);

            // The emitter's orientation uses only the yaw toward the ring, not the spin, so trail
            // quads do not roll with the fighter.
            rotate_it *= Matrix.CreateRotationY(spotAngle);

            Quaternion orientation = Quaternion.CreateFromRotationMatrix(rotate_it);
            mcProjectileTrailParticleSystem_1.Emitter.OrientationData.Orientation = orientation;

            float particle_wave_offset = 6.0f;
            if (IsMovingLeft())
            {
                particle_wave_offset *= -1.0f;
            }
            Vector3 emitter_wave = rotate_it.Forward * particle_wave_offset;
        }
        #endregion

        #region Movement
        private void UpdateHorizontalMovement()
        {
            // Wrapping right after the signed step keeps the offset in range when the fighter
            // crosses the ring's seam.
            mObjectToRingPosOffset += mHorizontalMovementSpeed;
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);
        }

        private void UpdateVerticalMovement()
        {
            bool is_fighter_left_of_ship = OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset);
            // This returns when the speed's sign disagrees with the one the spawn setup would pick
            // from the current left/right test, for example after the fighter has passed the ship
            // and is flying away.
            if ((is_fighter_left_of_ship == true && mHorizontalMovementSpeed > 0.0f) || (is_fighter_left_of_ship == false && mHorizontalMovementSpeed < 0.0f))
            {
                // Fighters don't move up or down if they are not in view of the spaceship.
                return;
            }

            Vector3 ship_position = OrbitronGame.GetSpaceshipPos();
            Vector3 fighter_position = Position;

            float distance_between_fighter_and_ship = Vector3.Distance(ship_position, fighter_position);
            // Within range the fighter steps 2.5 toward the ship's Y and is clamped to the band;
            // at Y 354 with the ship above, it reaches 356.5 and is clamped to 355.
            if (distance_between_fighter_and_ship < FIGHER_DISTANCE_CONSIDERED_CLOSE_TO_SHIP)
            {
                if (ship_position.Y > fighter_position.Y)
                {
                    fighter_position.Y += FIGHER_VERTICAL_MOVEMENT_WHEN_SHIP_IN_VIEW;
                    if (fighter_position.Y > FIGHTER_TOP_MOST_VERTICAL_MOVEMENT)
                    {
                        fighter_position.Y = FIGHTER_TOP_MOST_VERTICAL_MOVEMENT;
                    }
                }
                else
                {
                    fighter_position.Y -= FIGHER_VERTICAL_MOVEMENT_WHEN_SHIP_IN_VIEW;
                    if (fighter_position.Y < FIGHTER_BOTTOM_MOST_VERTICAL_MOVEMENT)
                    {
                        fighter_position.Y = FIGHTER_BOTTOM_MOST_VERTICAL_MOVEMENT;
                    }
                }

                Position = fighter_position;
            }
        }
        #endregion

        #region Main Enable and Disable
        public override void Enable(GameTime game_time)
        {
            // Spawn setup sets mState to the flying state, and that is the condition Disable
            // checks before decrementing the counter incremented here.
            SetupMagnet_ForFlyingAroundRingBehavior();
            OrbitronGame.IncrementNumActiveEnemies();
        }

        public override void Disable()
        {
            // Every mesh is parked at the origin and the object hidden, so an inactive fighter
            // shows no stale transform.
            Position = Vector3.Zero;
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh mesh = SceneObject.RenderableMeshes[i];
                Matrix world = Matrix.CreateTranslation(Position);
                mesh.MeshToObject = world;
            }

            SceneObject.Visibility = ObjectVisibility.None;

            // The guard lets Disable run more than once, since GameStart and GameEnd both call it,
            // while decrementing the active-enemy count only for a fighter that Enable activated.
            if (mState != Actions.FIGHTER_INACTIVE_AND_WAITING)
            {
                mState = Actions.FIGHTER_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }


            if (mcProjectileTrailParticleSystem_1 != null)
            {
                // Resetting the emitter and dropping live particles keeps the old trail from
                // showing at the next spawn.
                mcProjectileTrailParticleSystem_1.Emitter.PositionData.Position = Vector3.Zero;
                mcProjectileTrailParticleSystem_1.RemoveAllParticles();
            }

            // This mutes the whole fighter audio category, not only this fighter.
            OrbitronGame.mcAudioManager.SetVolume(OrbitronGame.mcAudioManager.mCategory_Fighters, 0.0f);
        }
        #endregion

        #region Update
        // Fighter-specific update functions
        private void UpdateMagnet_FlyingAroundRingBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
        }
        #endregion

        public override bool IsValidTimeToDie()
        {
            if (mInvincibileTimer > 0.0f)
            {
                return false; 
            }

            return true;
        }

        /// <summary>
        /// Leftward means a negative speed, and the same test chooses the model flip and the trail
        /// emitter offset.
        /// </summary>
        public override bool IsMovingLeft()
        {
            return (mHorizontalMovementSpeed < 0.0f);
        }

        public override bool IsActive()
        {
            return (mState != Actions.FIGHTER_INACTIVE_AND_WAITING);
        }
    }
}
