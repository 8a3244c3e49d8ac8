/*
 * Runs one sword enemy as a two-state machine. Enable picks a spawn angle and a random horizontal
 * speed, negated when the spaceship is reported left of the sword, sets spawn invincibility and
 * full health, and plays a warp-in effect. While the replay system records, an active sword
 * advances its ring angle by that fixed step each update, except while invincible. It also
 * rebuilds a spinning transform that faces the ring centre and updates its bounds and audio. When
 * not recording, visibility, position and rotation are read back from the replay system by index
 * instead. Disable hides and zeroes the sword, returns it to waiting and mutes the sword audio
 * category.
 */
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using System;


namespace Orbitron
{
    class Sword : ObjectEntity
    {
        public enum Actions
        {
            SWORD_INACTIVE_AND_WAITING = 0,
            SWORD_ACTIVE,
            /// <summary>
            /// Count equals 2, the number of real states.
            /// </summary>
            Count
        }
        /// <summary>
        /// Degrees of spin per millisecond of frame time.
        /// </summary>
        const float SWORD_SPIN_SPEED = 0.08f;
        /// <summary>
        /// Range for the random ring-angle step; GetFrameBasedTimer scales it once, at spawn.
        /// </summary>
        const float SWORD_MIN_HORIZONTAL_MOVEMENT_SPEED = 0.00008f;
        const float SWORD_MAX_HORIZONTAL_MOVEMENT_SPEED = 0.0001f;
        const float SWORD_TOP_MOST_VERTICAL_MOVEMENT = 355.0f;
        const float SWORD_BOTTOM_MOST_VERTICAL_MOVEMENT = -410.0f;
        /// <summary>
        /// Set at spawn; while positive the sword holds its ring angle and IsValidTimeToDie returns
        /// false.
        /// </summary>
        const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000.0f;
        const float HEALTH_MAX = 100.0f;
        /// <summary>
        /// Equals HEALTH_MAX, so one powershot takes health from 100 to 0.
        /// </summary>
        const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT = 100.0f;
        Sword.Actions mState;
        /// <summary>
        /// Accumulated spin in degrees; it is never wrapped, only converted to radians when used.
        /// </summary>
        float mSpin;
        float mHealth = HEALTH_MAX;

        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, String path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;
            Model = orbitron_game.Content.Load<Model>(path);
            ModelMesh = Model.Meshes[0];
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;
            SetDefaultObjectVisibilityOptions();
            sceneinterface.ObjectManager.Submit(SceneObject);

            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            mObjectToRingPosOffset = 0.0f;
            mState = Sword.Actions.SWORD_INACTIVE_AND_WAITING;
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
        public override void UnloadContent()
        {
        }
        public override void CreateParticles()
        {

        }
        public override void GameStart(GameTime game_time)
        {
            Disable();
        }
        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }
        public override void GameEnd()
        {
            Disable();
        }
        /// <summary>
        /// When recording, only an active sword updates. When not recording, UpdatePosition runs in
        /// either state and takes its playback branch.
        /// </summary>
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                switch (mState)
                {
                    case Actions.SWORD_INACTIVE_AND_WAITING:
                        {
                            break;
                        }
                    case Actions.SWORD_ACTIVE:
                        {
                            UpdateSword(game_time, ringworld, index);
                            break;
                        }
                }
            }

            else
            {
                UpdatePosition(game_time, ringworld, index);
            }
        }

        void SetupSword(GameTime game_time)
        {
            bool extra_close_to_target = false;
            bool is_guardian_mode = OrbitronGame.IsGuardianMode();
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(extra_close_to_target, is_guardian_mode);
            mState = Actions.SWORD_ACTIVE;

            // Because the step is scaled only here, every later update applies the same step
            // whatever its frame time.
            float min_speed = OrbitronGame.GetFrameBasedTimer(game_time, SWORD_MIN_HORIZONTAL_MOVEMENT_SPEED);
            float max_speed = OrbitronGame.GetFrameBasedTimer(game_time, SWORD_MAX_HORIZONTAL_MOVEMENT_SPEED);
            mHorizontalMovementSpeed = RNG.GetRandomFloat(min_speed, max_speed);

            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                mHorizontalMovementSpeed *= -1.0f;
            }

            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            mHealth = HEALTH_MAX;

            SetDefaultObjectVisibilityOptions();

            // DoSpawnEffect calls CalculatePosition, which applies one speed step before the
            // warp-in effect is placed.
            DoSpawnEffect();
        }
        void DoSpawnEffect()
        {
            CalculatePosition();

            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }
        void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                // While invincible, only the timer ticks and the angle is held, but rotation still
                // updates, so a spawning sword spins in place.
                if (mInvincibileTimer > 0.0f)
                {
                    UpdateInvincibleTimer(game_time);
                }
                else
                {
                    CalculatePosition();
                }
                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // Playback overrides all computed state with this index's recorded visibility,
                // position and rotation.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetSwordVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetSwordPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetSwordRot(index);
            }

            SceneObject.CalculateBounds();

            // Update volume and pan for enemy sound effects.
            UpdateAudio();
        }
        /// <summary>
        /// Sets only Position, using the fixed RING_ROTATION_MATRIX rather than the ring object
        /// passed to Update; CalculateRotation builds the mesh transform.
        /// </summary>
        void CalculatePosition()
        {
            mObjectToRingPosOffset += mHorizontalMovementSpeed;
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];

            Matrix ring_world_matrix = OrbitronGame.RING_ROTATION_MATRIX;

            Matrix rotation =
                ring_world_matrix *
                    Matrix.CreateRotationX(mObjectToRingPosOffset) *
                    Matrix.CreateRotationY(mObjectToRingPosOffset);

            Vector3 Pos = OrbitronGame.RING_POSITION +
            Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, rotation) * mObjectToRingDistanceOffset;
            Position = Pos;

        }
        void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];
            Matrix ring_world_matrix =
                Matrix.CreateTranslation(Position);

            Matrix object_to_ring_rotation = Matrix.CreateRotationX(0.0f); // Force from tilting in guanriam mode.

            Vector3 vecFacing = OrbitronGame.RING_POSITION - Position;
            float horiz_spin = (float)Math.Atan2(vecFacing.X, vecFacing.Z);
            horiz_spin += 1.6f;

            float spin_speed = SWORD_SPIN_SPEED;



            // A 16 ms frame adds 1.28 degrees, about 281 frames per full turn; positive speed
            // spins the negative way.
            if (mHorizontalMovementSpeed > 0.0f)
            {
                mSpin -= game_time.ElapsedGameTime.Milliseconds * spin_speed;
            }
            else
            {
                mSpin += game_time.ElapsedGameTime.Milliseconds * spin_speed;
            }
            object_to_ring_rotation *=
                Matrix.CreateRotationX(MathHelper.ToRadians(mSpin));

            // The yaw toward the ring centre, plus 1.6 rad, is applied after the spin, and the
            // translation to Position comes last.
            object_to_ring_rotation *= Matrix.CreateRotationY(horiz_spin);

            Matrix rotation =
                 object_to_ring_rotation;
            mesh.MeshToObject = rotation * ring_world_matrix;
        }
        void UpdateSword(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
        }
        public void ReduceHealth(GameTime game_time, bool is_powershot)
        {
            // Other hits leave health unchanged.
            if (is_powershot)
            {
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT;
            }

        }
        public float GetHealth()
        {
            return mHealth;
        }
        public override void Enable(GameTime game_time)
        {
            SetupSword(game_time);
        }
        public override void Disable()
        {
            // With Position zeroed first, every mesh transform becomes a translation to the
            // origin, that is, identity.
            Position = Vector3.Zero;
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh mesh = SceneObject.RenderableMeshes[i];
                Matrix world_matrix = Matrix.CreateTranslation(Position);
                mesh.MeshToObject = world_matrix;
            }

            SceneObject.Visibility = ObjectVisibility.None;
            if (mState != Sword.Actions.SWORD_INACTIVE_AND_WAITING)
            {
                mState = Actions.SWORD_INACTIVE_AND_WAITING;
            }

            // Mutes the whole sword audio category.
            OrbitronGame.mcAudioManager.SetVolume(OrbitronGame.mcAudioManager.mCategory_Swords, 0.0f);
        }
        public override bool IsValidTimeToDie()
        {
            if (mInvincibileTimer > 0.0f)
            {
                return false;
            }
            return true;
        }
        public override bool IsMovingLeft()
        {
            // Negative speed means leftward, as chosen in SetupSword.
            return (mHorizontalMovementSpeed < 0.0f);
        }
        public override bool IsActive()
        {
            return (mState != Sword.Actions.SWORD_INACTIVE_AND_WAITING);
        }
    }
}
