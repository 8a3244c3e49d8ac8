/*
 * An enemy that warps in at a spawn angle the game picks, drifts around the ring toward the
 * player's ship at a constant frame-scaled speed, and bobs between two height limits while
 * spinning. Enable runs SetupRecon and raises the game's active-enemy count. Disable hides it and
 * lowers the count only when it was active, so repeated Disable calls keep the count balanced.
 * While recording (live play), an active Recon computes its own motion, and for a spawn period it
 * only rotates without moving. During playback, visibility, position and rotation are instead
 * copied from the replay system by index.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework.Input;
using DPSF;
using DPSF.ParticleSystems;

namespace Orbitron
{
    class Recon : ObjectEntity
    {
        public enum Actions
        {
            RECON_INACTIVE_AND_WAITING,
            RECON_ACTIVE,

            /// <summary>
            /// Sentinel that counts the real states; it is not used as a state.
            /// </summary>
            Count, // Keep Last!
        };

        private const float RECON_SPIN_SPEED                       = (0.1f);
        /// <summary>
        /// This is the raw angle step per update, which SetupRecon scales by frame time.
        /// </summary>
        private const float RECON_HORIZONTAL_MOVEMENT_SPEED        = (0.0006f);
        private const float RECON_VERTICAL_MOVEMENT_SPEED          = (2.0f);
        private const float RECON_TOP_MOST_VERTICAL_MOVEMENT       = (355.0f); // This is the 0.0f point minus the height of the moon, so we will hit our desired Y-Value!
        private const float RECON_BOTTOM_MOST_VERTICAL_MOVEMENT    = (-410.0f); // This is the 0.0f point minus the height of the moon, so we will hit our desired Y-Value!
        /// <summary>
        /// Within this many units of either limit, the vertical speed scales down linearly toward
        /// zero.
        /// </summary>
        private const float BUFFER_DISTANCE_BEFORE_SLOWING_DOWN    = 10.0f;
        /// <summary>
        /// While this is positive the Recon cannot die, and UpdatePosition skips all movement and
        /// only counts the timer down.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED           = 1000.0f;

        private Actions mState;
        private float mSpin;
        private float mVerticalMovementSpeed;
        /// <summary>
        /// This is the limit the Recon is currently heading toward, either the top or the bottom
        /// constant.
        /// </summary>
        private float mNewVerticalPosToReach;
        /// <summary>
        /// The height offset added to Y in CalculatePosition.
        /// </summary>
        private float mVerticalMovement;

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
            mObjectToRingPosOffset = (5.88318539f); // Start in a neutral, but not-quite top-most position
            mState = Actions.RECON_INACTIVE_AND_WAITING;
            mSpin = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mVerticalMovementSpeed = 0.0f;
            mInvincibileTimer = 0.0f;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            // Unlike PowerShot, this calls CreateParticles itself, and here that method does
            // nothing.
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            // Disable hides the Recon, and SetupRecon makes it rendered again.
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            // Load any specific content here
        }

        public override void UnloadContent()
        {
            // Unload any specific content here
        }

        public override void CreateParticles()
        {
        }

        public override void GameStart(GameTime game_time)
        {
            // Disable only lowers the enemy count when the Recon was active, so this is safe at
            // any game start.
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
            // Only update our position if we aren't paused in some way!
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
            }
            else
            {
                // Only the recording branch checks state. During playback, inactive Recons are
                // also positioned from the replay.
                switch (mState)
                {
                    case Actions.RECON_INACTIVE_AND_WAITING:
                        {
                            // Not active, don't do anything!
                        } break;
                    case Actions.RECON_ACTIVE:
                        {
                            UpdateRecon(game_time, ringworld, index);
                        } break;
                }
            }
        }

        private void SetupRecon(GameTime game_time)
        {
            // Determine what position will give the player more breathing room.  Whatever they last had, 
            // but we want to give them breathing room, so let them get their bearings first.
            bool no_recons_for_some_time = false;
            // On wave 1, in guardian mode or when no other Recon is active, the spawn position is
            // asked for with the flag set to give breathing room.
            if (OrbitronGame.GetWave() == 1)
            {
                if (OrbitronGame.IsGuardianMode())
                {
                    no_recons_for_some_time = true;
                }
                else if (OrbitronGame.GetNumActiveRecons() == 0)
                {
                    no_recons_for_some_time = true;
                }
            }

            bool target_is_driller_instead_of_ship = OrbitronGame.IsGuardianMode();
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(no_recons_for_some_time, target_is_driller_instead_of_ship);

            mState = Actions.RECON_ACTIVE;
            // The starting height is drawn at random using the two vertical limits.
            mVerticalMovement = 0.0f + RNG.GetRandomFloat(RECON_TOP_MOST_VERTICAL_MOVEMENT, RECON_BOTTOM_MOST_VERTICAL_MOVEMENT);

            // Set our initial Y-Pos, so it doesn't flash at the start!
            Vector3 final_pos = Position;
            final_pos.Y = mVerticalMovement;
            Position = final_pos;

            mHorizontalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, RECON_HORIZONTAL_MOVEMENT_SPEED);
            // If the ship is left of the spawn point the speed is negated, so the Recon drifts
            // toward the ship; IsMovingLeft reads this sign.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset) == true)
            {
                mHorizontalMovementSpeed = (mHorizontalMovementSpeed * (-1.0f));
            }

            mVerticalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, RECON_VERTICAL_MOVEMENT_SPEED);
            
            // The Recon starts invincible and does not move until the timer runs out.
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            SetDefaultObjectVisibilityOptions();

            DoSpawnEffect();
        }

        private void DoSpawnEffect()
        {
            // CalculatePosition also advances the angle by one horizontal step, so the spawn
            // effect fires one step along from the spawn point.
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        private void UpdateRecon(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
        }

        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            // Grab the datas from the replays, if its not recording
            if (OrbitronGame.IsReplaySystemRecording())
            {
                // While invincible, only the timer advances; the position stays where
                // DoSpawnEffect put it, but rotation below still runs.
                if (mInvincibileTimer > 0.0f)
                {
                    UpdateInvincibleTimer(game_time);
                }
                else
                {
                    UpdateVerticalMovement(game_time);
                    CalculatePosition();
                }
                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // In playback, state comes from the replay system by this Recon's index instead of
                // being computed.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetReconVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetReconPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetReconRot(index);
            }

            SceneObject.CalculateBounds();
            UpdateAudio();
        }

        private void CalculatePosition()
        {
            // Each call moves the angle by one horizontal step; this is the only place horizontal
            // motion happens.
            mObjectToRingPosOffset += mHorizontalMovementSpeed;

            // Unlike PowerShot, this uses the fixed RING_ROTATION_MATRIX rather than the ring
            // mesh's transform.
            Matrix ROT = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 final_pos = OrbitronGame.RING_POSITION + (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, ROT) * mObjectToRingDistanceOffset);
            final_pos.Y += mVerticalMovement;
            Position = final_pos;
        }

        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];
            Matrix mat1 = Matrix.CreateTranslation(Position);
            Matrix mat2 = Matrix.CreateRotationX(-1.6f);

            // Spin it around to make it look more dynamic... more realistic
            if (mHorizontalMovementSpeed > 0) { mSpin += game_time.ElapsedGameTime.Milliseconds * OrbitronGame.GetFrameBasedTimer(game_time, RECON_SPIN_SPEED); }
            else { mSpin -= game_time.ElapsedGameTime.Milliseconds * OrbitronGame.GetFrameBasedTimer(game_time, RECON_SPIN_SPEED); }
            mat2 = mat2 * Matrix.CreateRotationY(MathHelper.ToRadians(mSpin));

            Matrix mat3 = mat2 * mat1;
            mesh.MeshToObject = mat3;
        }

        private void UpdateVerticalMovement(GameTime game_time)
        {
            float max_speed_this_frame = OrbitronGame.GetFrameBasedTimer(game_time, RECON_VERTICAL_MOVEMENT_SPEED);
            // When one frame's step is enough to reach the target, a new target is chosen: near
            // the top gives the bottom, near the bottom gives the top, and anywhere else is a coin
            // flip.
            if (Math.Abs(Position.Y - mNewVerticalPosToReach) <= max_speed_this_frame)
            {
                if (Position.Y >= RECON_TOP_MOST_VERTICAL_MOVEMENT - max_speed_this_frame) { mNewVerticalPosToReach = RECON_BOTTOM_MOST_VERTICAL_MOVEMENT; }
                else if (Position.Y <= RECON_BOTTOM_MOST_VERTICAL_MOVEMENT + max_speed_this_frame) { mNewVerticalPosToReach = RECON_TOP_MOST_VERTICAL_MOVEMENT; }
                else
                {
                    if (RNG.GetRandomFloat(0.0f, 1.0f) < 0.5f)
                    {
                        mNewVerticalPosToReach = RECON_BOTTOM_MOST_VERTICAL_MOVEMENT;
                    }
                    else
                    {
                        mNewVerticalPosToReach = RECON_TOP_MOST_VERTICAL_MOVEMENT;
                    }
                }
            }

            float reduced_move_speed = mVerticalMovementSpeed;
            float lerp_value = 1.0f;
            float distance_to_top = Math.Abs(Position.Y - RECON_TOP_MOST_VERTICAL_MOVEMENT);
            float distance_to_bottom = Math.Abs(Position.Y - RECON_BOTTOM_MOST_VERTICAL_MOVEMENT);
            // Example: 4 units from the top gives lerp 0.4, so the step is 0.4 times the full
            // vertical speed. At exactly a limit the step becomes zero.
            if (distance_to_top < BUFFER_DISTANCE_BEFORE_SLOWING_DOWN)
            {
                lerp_value = (distance_to_top / BUFFER_DISTANCE_BEFORE_SLOWING_DOWN);
            }
            else if (distance_to_bottom < BUFFER_DISTANCE_BEFORE_SLOWING_DOWN)
            {
                lerp_value = (distance_to_bottom / BUFFER_DISTANCE_BEFORE_SLOWING_DOWN);
            }

            reduced_move_speed = MathHelper.Lerp(0.0f, mVerticalMovementSpeed, lerp_value);

            // The step is taken from the current Position.Y, and the direction is chosen by
            // comparing mVerticalMovement with the target.
            if (mVerticalMovement > mNewVerticalPosToReach)
            {
                mVerticalMovement = Position.Y - reduced_move_speed;
            }
            else
            {
                mVerticalMovement = Position.Y + reduced_move_speed;
            }
        }

        public override void Enable(GameTime game_time)
        {
            SetupRecon(game_time);
            // Each Enable adds to the active-enemy count, and Disable removes it again only on the
            // move from active to inactive.
            OrbitronGame.IncrementNumActiveEnemies();
        }

        public override void Disable()
        {
            // The Recon is moved to the origin and every mesh offset is collapsed there before it
            // is hidden.
            Position = Vector3.Zero;
            for (int index = 0; index < SceneObject.RenderableMeshes.Count; index++)
            {
                RenderableMesh mesh = SceneObject.RenderableMeshes[index];
                Matrix mat1 = Matrix.CreateTranslation(Position);
                mesh.MeshToObject = mat1;
            }

            SceneObject.Visibility = ObjectVisibility.None;

            if (mState != Actions.RECON_INACTIVE_AND_WAITING)
            {
                mState = Actions.RECON_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }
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
            // The direction comes from the sign of the horizontal speed, so zero counts as moving
            // right.
            return (mHorizontalMovementSpeed < 0);
        }

        public override bool IsActive()
        {
            return (mState != Actions.RECON_INACTIVE_AND_WAITING);
        }
    }
}
