/*
 * Drives one enemy carrier that circles the ring. Initialize loads its model and submits it to the
 * scene in the inactive state. Enable places it at a game-chosen angle with a random height, speed
 * and direction. Update then either advances that angle while the replay system records, or copies
 * visibility, position and rotation from the replay at the given index. The ring angle gives the
 * world position, and the mesh transform carries both the spin and the translation. Enable and
 * Disable keep the game's active-enemy count in step with mState, and after each spawn a 1000 ms
 * invincibility window freezes the angle and makes IsValidTimeToDie return false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


namespace Orbitron
{
    class Carrier : ObjectEntity
    {
        private enum Actions : int
        {
            CARRIER_INACTIVE_AND_WAITING,
            CARRIER_FLY_AROUND_RING,
            Count
        };

        /// <summary>
        /// Only CARRIER_FLY_AROUND_RING moves the carrier while recording; IsActive and Disable
        /// treat every other value as inactive.
        /// </summary>
        private Actions mState;

        /// <summary>
        /// Degrees of spin per elapsed millisecond; a 16 ms frame turns the carrier 16 * 0.05 = 0.8
        /// degrees.
        /// </summary>
        private const float CARRIER_SPIN_SPEED = 0.05f;

        /// <summary>
        /// Per-frame change of the ring angle; both limits go through GetFrameBasedTimer at spawn,
        /// and a random speed is then picked between them.
        /// </summary>
        private const float CARRIER_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING = 0.0005f;
        private const float CARRIER_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING = 0.0015f;

        /// <summary>
        /// Limits for the random height picked at spawn; CalculatePosition keeps that Y while only
        /// the ring angle changes.
        /// </summary>
        private const float CARRIER_TOP_MOST_VERTICAL_MOVEMENT = 355.0f;
        private const float CARRIER_BOTTOM_MOST_VERTICAL_MOVEMENT = -410.0f;

        /// <summary>
        /// Loaded into mInvincibileTimer at spawn; while the timer is above zero the carrier
        /// neither moves around the ring nor can die.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000; //ms

        /// <summary>
        /// Accumulated spin in degrees, converted with ToRadians in CalculateRotation; whether it
        /// grows or shrinks follows the sign of the movement speed.
        /// </summary>
        private float mSpin;

        private const float HEALTH_MAX = 100.0f;

        private float mHealth = HEALTH_MAX;
        /// <summary>
        /// Starting from HEALTH_MAX, four projectile hits (4 * 25) or one powershot bring health to
        /// zero; nothing clamps it, so it can go below zero.
        /// </summary>
        private const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE = 25.0f;
        private const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT = 100.0f;

        //------------------------------------------------------------------------------------

        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            //reference parent game
            OrbitronGame = orbitron_game;

            //load the 3D model
            Model = orbitron_game.Content.Load<Model>(path);
            // Only the first mesh builds the scene object, and the later transforms all address
            // RenderableMeshes[0].
            ModelMesh = Model.Meshes[0];
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;

            SetDefaultObjectVisibilityOptions();

            // Disable hides the object but never removes it from the object manager.
            sceneinterface.ObjectManager.Submit(SceneObject);

            // object-to-ring offset
            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // Starting angle of 2π − 0.4, about 5.88 radians; Enable replaces it with a spawn
            // position from the game.
            mObjectToRingPosOffset = (float)Math.PI * 2 - (0.4f * 1);

            // Starting inactive lets the Disable called from GameStart skip the enemy-count
            // decrement.
            mState = Actions.CARRIER_INACTIVE_AND_WAITING; ;

            mSpin = 0.0f;

            mHorizontalMovementSpeed = 0.0f;

            mInvincibileTimer = 0.0f;

            // Runs after the fields are set; both calls have empty bodies in this class.
            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            CreateParticles();
        }

        //------------------------------------------------------------------------------------

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        //------------------------------------------------------------------------------------

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        }

        //------------------------------------------------------------------------------------

        public override void UnloadContent() { }

        //------------------------------------------------------------------------------------

        public override void CreateParticles() { }

        //------------------------------------------------------------------------------------

        public override void GameStart(GameTime game_time)
        {
            // Hides the carrier at game start; the active-enemy count is decremented only if the
            // carrier was flying.
            Disable();
        }

        //------------------------------------------------------------------------------------

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        //------------------------------------------------------------------------------------

        public override void GameEnd()
        {
            Disable();
        }

        //------------------------------------------------------------------------------------

        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // Not recording means playback, so UpdatePosition runs in every state and takes all
            // its data from the replay.
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
            }
            else
            {
                // While recording, only a flying carrier is updated; an inactive one keeps the
                // hidden, zeroed state that Disable left.
                switch (mState)
                {
                    default:
                        break;
                    case Actions.CARRIER_INACTIVE_AND_WAITING:
                        break;
                    case Actions.CARRIER_FLY_AROUND_RING:
                        UpdateCarrier_FlyingAroundRingBehavior(game_time, ringworld, index);
                        break;
                }
            }
        }

        //------------------------------------------------------------------------------------

        private void SetupCarrier_ForFlyingAroundRingBehavior(GameTime game_time)
        {
            mState = Actions.CARRIER_FLY_AROUND_RING;

            bool extra_close_to_target = false;
            bool guardian_mode_enabled = OrbitronGame.IsGuardianMode();
            // The game picks the spawn angle, which is wrapped below before it is used.
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(extra_close_to_target, guardian_mode_enabled);

            // Random height between the two vertical limits; only Y of Position changes here, and
            // CalculatePosition sets X and Z later.
            float y = 0.0f + RNG.GetRandomFloat(CARRIER_TOP_MOST_VERTICAL_MOVEMENT, CARRIER_BOTTOM_MOST_VERTICAL_MOVEMENT);//y offset, for now use static default starting position
            Vector3 new_posiiton = Position;
            new_posiiton.Y = y;
            Position = new_posiiton;

            //Handle Wrapping
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);

            // Both per-frame limits are scaled by the frame time before the random speed is drawn
            // between them.
            float min_speed = OrbitronGame.GetFrameBasedTimer(game_time, CARRIER_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING);
            float max_speed = OrbitronGame.GetFrameBasedTimer(game_time, CARRIER_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_FLYING_AROUND_RING);
            mHorizontalMovementSpeed = RNG.GetRandomFloat(min_speed, max_speed);
            // When the game reports the ship as left of the carrier, the speed becomes negative;
            // IsMovingLeft then returns true and CalculateRotation reverses the spin.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                mHorizontalMovementSpeed = mHorizontalMovementSpeed * (-1);
            }

            // Reset on every spawn, so a carrier enabled again starts with full health and
            // protection.
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            mHealth = HEALTH_MAX;

            SetDefaultObjectVisibilityOptions();

            // Called last so the warp effect appears at the new angle and height.
            DoSpawnEffect();
        }

        //------------------------------------------------------------------------------------

        private void DoSpawnEffect()
        {
            // Position is recomputed first; otherwise the effect would appear at the X and Z of
            // Vector3.Zero that Disable left.
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        //------------------------------------------------------------------------------------

        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                // During invincibility the angle is frozen and the position is not recomputed, but
                // the timer counts down and the spin still advances.
                if (mInvincibileTimer > 0.0f)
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
            else //otherwise retrieve from the replay
            {
                // Playback path: visibility, position and mesh transform are read from the replay
                // for this carrier's index, and nothing is computed locally.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetCarrierVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetCarrierPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetCarrierRot(index);
            }

            // Bounds are refreshed after either path because the mesh transform may have changed.
            SceneObject.CalculateBounds();

            UpdateAudio();
        }

        //------------------------------------------------------------------------------------

        private void CalculatePosition()
        {
            RenderableMesh r = SceneObject.RenderableMeshes[0];

            // Applies the ring's rotation, then the same angle about X and Y; the ring's right
            // vector is transformed by this matrix and scaled by mObjectToRingDistanceOffset to
            // give the offset from RING_POSITION.
            Matrix a = (OrbitronGame.RING_ROTATION_MATRIX *
                        Matrix.CreateRotationX(mObjectToRingPosOffset) *
                        Matrix.CreateRotationY(mObjectToRingPosOffset));

            Vector3 new_position = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, a) * mObjectToRingDistanceOffset;
            // Keeps the spawn height instead of the transformed Y.
            new_position.Y = this.Position.Y;

            Position = new_position;
        }

        //------------------------------------------------------------------------------------

        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh r = SceneObject.RenderableMeshes[0];

            Matrix z = Matrix.CreateTranslation(Position);

            // A fixed tilt of -1.6 radians about X comes first, then the spin about Y.
            Matrix rotX = Matrix.CreateRotationX(-1.6f);
            if (mHorizontalMovementSpeed < 0)
            {
                // For a carrier moving left, a 20 ms frame lowers mSpin by 1 degree.
                mSpin -= game_time.ElapsedGameTime.Milliseconds * CARRIER_SPIN_SPEED;
            }
            else
            {
                mSpin += game_time.ElapsedGameTime.Milliseconds * CARRIER_SPIN_SPEED;
            }
            
            rotX = rotX * Matrix.CreateRotationY(MathHelper.ToRadians(mSpin));
            Matrix rot = rotX;

            // Rotation first, then translation to Position, so the mesh transform alone places the
            // carrier in the world.
            r.MeshToObject = rot * z;
        }
        
        //------------------------------------------------------------------------------------

        private void UpdateHorizontalMovement()
        {
            mObjectToRingPosOffset += mHorizontalMovementSpeed;
            // The game wraps the angle after every step, so it keeps wrapping around the ring.
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);
        }

        //------------------------------------------------------------------------------------

        public override void Enable(GameTime game_time)
        {
            SetupCarrier_ForFlyingAroundRingBehavior(game_time);
            // Each Enable adds one active enemy, and Disable removes it once.
            OrbitronGame.IncrementNumActiveEnemies();
        }

        //------------------------------------------------------------------------------------

        public override void Disable()
        {
            // Disable object motion
            Position = Vector3.Zero;
            // Every mesh gets a pure translation to the origin, which drops the spin.
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh r = SceneObject.RenderableMeshes[i];
                Matrix z = Matrix.CreateTranslation(Position);
                r.MeshToObject = z;
            }

            // Make this object invisible to the renderer
            SceneObject.Visibility = ObjectVisibility.None;

            // Decrements only when leaving the flying state, so repeated calls, such as GameStart
            // followed by GameEnd, do not decrement twice.
            if (mState != Actions.CARRIER_INACTIVE_AND_WAITING)
            {
                mState = Actions.CARRIER_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }
        }

        //------------------------------------------------------------------------------------

        private void UpdateCarrier_FlyingAroundRingBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
        }

        //------------------------------------------------------------------------------------

        public override bool IsValidTimeToDie()
        {
            // Once the timer reaches zero or below, the carrier may die.
            if (mInvincibileTimer > 0)
            {
                return false;
            }

            return true;
        }

        //------------------------------------------------------------------------------------

        public override bool IsMovingLeft()
        {
            // A zero speed counts as moving right.
            if (mHorizontalMovementSpeed < 0)
            {
                return true;
            }

            return false;
        }

        //------------------------------------------------------------------------------------

        public override bool IsActive()
        {
            return (mState != Actions.CARRIER_INACTIVE_AND_WAITING);
        }

        //------------------------------------------------------------------------------------

        public void ReduceHealth(GameTime game_time, bool is_powershot)
        {
            // Health only goes down here; GetHealth reports it, and this method does no zero
            // check.
            if (is_powershot)
            {
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT;
            }
            else
            {
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE;
            }
        }

        //------------------------------------------------------------------------------------

        public float GetHealth()
        {
            return mHealth;
        }
    }
}
