/*
 * Drives one projectile that orbits the ring at a fixed radius and height, along with the particle
 * trail behind it. LaunchProjectile sets the start angle, height, direction and a lifetime in
 * milliseconds that grows with spaceship speed. Each Update then counts the lifetime down,
 * rebuilds the mesh transform and advances the angle. UpdateParticles places and aims the trail
 * emitter from the pose that Update last wrote. A collision method or an expired lifetime leads to
 * Disable, which starts a one-second countdown after which the trail particles are cleared.
 */
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using DPSF;
using System;

namespace Orbitron
{
    class ShipProjectile : ObjectEntity
    {
        /// <summary>
        /// True only from LaunchProjectile until the next Disable; while false, Update only runs
        /// the trail-removal countdown and UpdateParticles does nothing.
        /// </summary>
        bool mIsActive = false;
        bool mIsMovingLeft = false;
        /// <summary>
        /// Disable arms this to one second; it ticks down only while inactive, and the trail is
        /// cleared once it drops below zero.
        /// </summary>
        TimeSpan mTimeBeforeRemovingParticles = TimeSpan.Zero;
        /// <summary>
        /// Base lifetime in milliseconds, before the bonus from spaceship speed is added.
        /// </summary>
        const int MIN_PROJECTILE_LIFE_DURATION = 600;
        /// <summary>
        /// Ring-angle step per update, scaled by GetFrameBasedTimer before it is added or
        /// subtracted.
        /// </summary>
        const float MAX_PROJECTILE_SPEED = 0.015f;
        const float TIME_BEFORE_REMOVING_PARTICLES = 1.0f;
        float mVerticalPos;
        /// <summary>
        /// Remaining lifetime in milliseconds; collision methods zero it so that the next update
        /// disables the projectile.
        /// </summary>
        int mLifeDuration;

        /// <summary>
        /// Set only by CreateParticles, and only when the game's particle manager exists, so every
        /// use checks for null.
        /// </summary>
        TrailParticleSystem mcProjectileTrailParticleSystem;


        /// <summary>
        /// Loads the model, submits a hidden scene object and resets all motion and timer state so
        /// the projectile starts inactive.
        /// </summary>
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
            
            mIsActive = false;
            mIsMovingLeft = false;
            mVerticalPos = 0.0f;
            mLifeDuration = 0;
            mInvincibileTimer = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mTimeBeforeRemovingParticles = TimeSpan.Zero;
            LoadContent(orbitron_game, sceneinterface, worldmatrix);
        }
        public override void SetDefaultObjectVisibilityOptions()
        {
            // LaunchProjectile reapplies this, so the projectile mesh stays unrendered even in
            // flight and the trail is what shows.
            SceneObject.Visibility = ObjectVisibility.None;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        }
        public override void UnloadContent()
        {
            if (mcProjectileTrailParticleSystem != null)
            {
                mcProjectileTrailParticleSystem.Destroy();
            }
        }
        public override void CreateParticles()
        {
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                mcProjectileTrailParticleSystem = new TrailParticleSystem(OrbitronGame);
                mcProjectileTrailParticleSystem.DrawOrder = 10;
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcProjectileTrailParticleSystem);
                mcProjectileTrailParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);

                // With automatic memory management off and 200 particles preallocated, the trail
                // works from a fixed pool.
                mcProjectileTrailParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
                mcProjectileTrailParticleSystem.NumberOfParticlesAllocatedInMemory = 200;
            }
        }
        public override void GameStart(GameTime game_time)
        {
            // Disable arms the one-second countdown, so any trail particles still present are
            // cleared shortly after the game starts.
            mIsActive = false;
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
            UpdatePosition(game_time, ringworld);
        }
        void UpdatePosition(GameTime game_time, SceneObject ringworld)
        {
            // The countdown goes negative, is clamped to zero, and then goes negative again on
            // every later inactive frame, so the particles are cleared on each of those frames
            // too.
            if (mIsActive == false)
            {
                // Remove particles after delay to break off trail line segment.
                mTimeBeforeRemovingParticles -= game_time.ElapsedGameTime;
                if (mTimeBeforeRemovingParticles < TimeSpan.FromSeconds(0.0f))
                {
                    mTimeBeforeRemovingParticles = TimeSpan.Zero;
                    if (mcProjectileTrailParticleSystem != null)
                    {
                        mcProjectileTrailParticleSystem.RemoveAllParticles();
                    }
                }
                return;
            }

            // Uses the milliseconds component of the frame time; at about 16 ms per frame, the
            // base 600 ms lasts about 37 frames.
            mLifeDuration -= game_time.ElapsedGameTime.Milliseconds;
            if (mLifeDuration <= 0)
            {
                Disable();
                if (mcProjectileTrailParticleSystem != null)
                {
                    mcProjectileTrailParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
                }
                return;
            }

            Matrix ring_world_matrix = ringworld.RenderableMeshes[0].MeshToObject;
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];

            // Ring orientation followed by rotations about X and Y by the same angle; transforming
            // RING_ROTATION_RIGHT with it and scaling by the ring distance gives a point on the
            // orbit around RING_POSITION.
            Matrix rotation =
                ring_world_matrix *
                    Matrix.CreateRotationX(mObjectToRingPosOffset) *
                    Matrix.CreateRotationY(mObjectToRingPosOffset);

            Vector3 Pos = OrbitronGame.RING_POSITION +
            Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, rotation) * mObjectToRingDistanceOffset;
            Pos.Y += mVerticalPos;
            Position = Pos;

            Matrix PosMatrix = Matrix.CreateTranslation(Pos);
            // Tilts the mesh by -1.6 rad about X, then yaws it toward the ring centre using atan2
            // of the X and Z of the vector to RING_POSITION. An extra turn of about a quarter is
            // added in one direction for leftward travel and in the other for rightward travel.
            Matrix object_to_ring_rotation = Matrix.CreateRotationX(-1.6f);
            Vector3 vecFacing = OrbitronGame.RING_POSITION - Pos;
            float horiz_spin = (float)Math.Atan2(vecFacing.X, vecFacing.Z);
            if (mIsMovingLeft)
            {
                horiz_spin += 1.6f;
            }
            else
            {
                horiz_spin -= 1.6f;
            }
            object_to_ring_rotation *= Matrix.CreateRotationY(horiz_spin);

            Matrix rotation2 =
                 object_to_ring_rotation;
            mesh.MeshToObject = rotation2 * PosMatrix;


            SceneObject.CalculateBounds();

            // The angle moves after the transform is built, so the drawn pose is one step behind
            // the offset; leftward travel lowers the angle and rightward travel raises it.
            float projectile_speed = OrbitronGame.GetFrameBasedTimer(game_time, MAX_PROJECTILE_SPEED);
            if (mIsMovingLeft)
            {
                mObjectToRingPosOffset -= projectile_speed;
            }
            else
            {
                mObjectToRingPosOffset += projectile_speed;
            }

            // Update volume and pan for enemy sound effects.
            UpdateAudio();
        }
        public override void Enable(GameTime game_time)
        {
        }
        /// <summary>
        /// Emitted particles stay until the one-second countdown armed here runs out in Update.
        /// </summary>
        public override void Disable()
        {
            mIsActive = false;
            mLifeDuration = 0;
            mTimeBeforeRemovingParticles = TimeSpan.FromSeconds(TIME_BEFORE_REMOVING_PARTICLES);
            if (mcProjectileTrailParticleSystem != null)
            {
                mcProjectileTrailParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
            }
        }
        public void UpdateParticles()
        {
            if ((mcProjectileTrailParticleSystem == null) || (mcProjectileTrailParticleSystem.IsInitialized == false))
            {
                return;
            }

            if (mIsActive == false)
            {
                return;
            }

            // Reads the pose written by the last UpdatePosition, so calling this after Update
            // makes the emitter follow the current frame.
            Matrix object_world_matrix = SceneObject.RenderableMeshes[0].World;
            Vector3 Pos = object_world_matrix.Translation;
            Matrix mesh_to_object_matrix = SceneObject.RenderableMeshes[0].MeshToObject;
            Vector3 Up = mesh_to_object_matrix.Up;
            Vector3 Down = SceneObject.RenderableMeshes[0].MeshToObject.Down;

            Vector3 Offset = Pos;
            // Subtracting Down times 4 moves the emitter 4 units along the mesh's up axis, and
            // VelocityMax becomes six times that offset, 24 units along up.
            if (mIsMovingLeft)
            {
                Offset -= Down * 4.0f;
                mcProjectileTrailParticleSystem.InitialProperties.VelocityMax = -(Pos - Offset) * 6;
            }

            else
            {
                // The emitter goes 4 units along up, and VelocityMax is 6 × 4 = 24 units along up.
                Offset += Up * 4.0f;
                mcProjectileTrailParticleSystem.InitialProperties.VelocityMax = (Offset - Pos) * 6;
            }

            mcProjectileTrailParticleSystem.Emitter.PositionData.Position = Offset;

            RenderableMesh mesh = SceneObject.RenderableMeshes[0];
            // Emitter orientation is a yaw toward the ring centre only; the X rotation by zero is
            // an identity.
            Matrix object_to_ring_rotation = Matrix.CreateRotationX(0.0f);
            Vector3 vecFacing = OrbitronGame.RING_POSITION - Position;
            float horiz_spin = (float)Math.Atan2(vecFacing.X, vecFacing.Z);
            object_to_ring_rotation *= Matrix.CreateRotationY(horiz_spin);
            Quaternion quat = Quaternion.CreateFromRotationMatrix(object_to_ring_rotation);
            mcProjectileTrailParticleSystem.Emitter.OrientationData.Orientation = quat;
        }
        /// <summary>
        /// Each collision method zeroes the lifetime, so the next Update disables the projectile,
        /// and plays a hit effect at the contact point; the methods differ only in effect type and
        /// colour.
        /// </summary>
        public void CollisionWithDriller(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.DoFlyingSparksEffect(pos, Color.White);
        }
        public void CollisionWithRecon(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Brown);
        }
        public void CollisionWithFighter(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Beige);
        }
        public void CollisionWithScanner(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Beige);
        }
        public void CollisionWithCarrier(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.DoFlyingSparksEffect(pos, Color.White);
        }
        public void CollisionWithScout(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Green);
        }
        public void CollisionWithAtom(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Red);
        }
        public void CollisionWithQuark(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.Do_EnemyDeath_Effect(pos, Color.Red);
        }
        public void CollisionWithSword(Vector3 pos)
        {
            mLifeDuration = 0;
            OrbitronGame.DoFlyingSparksEffect(pos, Color.White);
        }

        public void LaunchProjectile(float projectile_to_ring_pos, float vertical_pos, bool ship_is_moving_left)
        {
            mObjectToRingPosOffset = projectile_to_ring_pos;
            mVerticalPos = vertical_pos;


            // With a spaceship speed of 0.002 the bonus is 200, giving 800 ms; the cast drops any
            // fraction.
            float spaceship_speed = OrbitronGame.GetSpaceshipSpeed();
            float speed_bonus = spaceship_speed * 100000;
            mLifeDuration = MIN_PROJECTILE_LIFE_DURATION + (int)speed_bonus;
            mIsMovingLeft = ship_is_moving_left;
            mIsActive = true;

            // Only the next Disable arms the countdown again.
            mTimeBeforeRemovingParticles = TimeSpan.Zero;

            SetDefaultObjectVisibilityOptions();
        }
        public override bool IsValidTimeToDie()
        {
            return false;
        }
        public override bool IsMovingLeft()
        {
            return mIsMovingLeft;
        }
        public override bool IsActive()
        {
            return mIsActive;
        }
    }

}
