using System;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    /// <summary>
    /// Gate that travels around the ring. Disable resets its state, particles and sound, and Enable
    /// sets it up again.
    /// </summary>
    class Boostgate : ObjectEntity
    {
        public enum Actions
        {
            /// <summary>
            /// Inactive is 0 and is the state IsActive tests against. Count is the number of
            /// states, not a state.
            /// </summary>
            BOOSTGATE_INACTIVE_AND_WAITING = 0,
            BOOSTGATE_ACTIVE,

            Count
        };

        //------------------------------------------------------------------------------
        // Boostgate Stats
        //------------------------------------------------------------------------------
        private const float BOOSTGATE_1_INITIAL_POSITION_AROUND_RING_FOR_COUNTDOWN = 0.5f; // This is just a little bit ahead of where the ship spawns
        /// <summary>
        /// Offsets are angles in radians around the ring, since CalculatePosition feeds them to
        /// CreateRotationX and CreateRotationY.
        /// </summary>
        private const float BOOSTGATE_1_INITIAL_POSITION_AROUND_RING_FOR_GUARDIAN_OR_SURVIVAL = 1.9634955f;
        private const float BOOSTGATE_2_INITIAL_POSITION_AROUND_RING_FOR_GUARDIAN_OR_SURVIVAL = 5.105088f;
        /// <summary>
        /// Degrees per elapsed millisecond. At 16 ms a frame, the spin changes by 0.16 degrees.
        /// </summary>
        private const float BOOSTGATE_SPIN_SPEED = 0.01f;
        /// <summary>
        /// Radians per elapsed millisecond before GetFrameBasedTimer scales it. A 16 ms frame gives
        /// 0.00016.
        /// </summary>
        private const float BOOSTGATE_MOVEMENT_SPEED = 0.00001f;

        /// <summary>
        /// Loaded into mInvincibileTimer when the gate is set up. IsInvincible is true while the
        /// timer stays above 0.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000.0f;

        //------------------------------------------------------------------------------
        // Instance Variables (Unique To Each Instance)
        //------------------------------------------------------------------------------
        private Actions mState;
        /// <summary>
        /// Accumulated spin in degrees, which only ever decreases. It is converted to radians when
        /// used.
        /// </summary>
        public float mBoostgateCurrentSpin;
        /// <summary>
        /// Built by CalculateRotation or CalculateRotation_HoloArrow and read by
        /// UpdateHoloArrowOrientation.
        /// </summary>
        private Matrix mHoloArrow_Rotation = Matrix.Identity;

        //------------------------------------------------------------------------------
        // Particle Systems
        //------------------------------------------------------------------------------
        private BoostgateHoloGateParticleSystem mcBoostgateHoloGateParticleSystem;
        private BoostgateHoloArrowParticleSystem mcBoostgateHoloArrowParticleSystem;

        /// <summary>
        /// The gate starts inactive at the countdown offset. Enable is needed before it moves
        /// during recording.
        /// </summary>
        public override void Initialize(OrbitronGame orbitron_game, SynapseGaming.LightingSystem.Core.SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;

            // Load the model
            Model = orbitron_game.Content.Load<Model>(path);

            // Get a reference to the planet model mesh
            ModelMesh = Model.Meshes[0];

            // Create the scene object
            // This allows us to set the mesh, position the object, and submit it to the renderer (see Draw function)
            SceneObject = new SynapseGaming.LightingSystem.Rendering.SceneObject(ModelMesh);

            // Set the mesh world matrix
            SceneObject.World = worldmatrix;

            // Set Options Like Visibility
            SetDefaultObjectVisibilityOptions();

            // Submit the object to be drawn to the screen
            sceneinterface.ObjectManager.Submit(SceneObject);

            // Initialize variables
            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // SetupBoostgate overwrites this for Guardian and Survival.
            mObjectToRingPosOffset = BOOSTGATE_1_INITIAL_POSITION_AROUND_RING_FOR_COUNTDOWN;

            // Initialize instance variables
            mState = Actions.BOOSTGATE_INACTIVE_AND_WAITING;
            mInvincibileTimer = 0.0f;
            mHorizontalMovementSpeed = 0.0f;

            // Load Content
            LoadContent(orbitron_game, sceneinterface, worldmatrix);

            // Create particles
            CreateParticles();
        }

        /// <summary>
        /// Restores rendering after Disable set visibility to None.
        /// </summary>
        public override void SetDefaultObjectVisibilityOptions()
        {
            // Normally we would repoint the mesh's material to the original material here, 
            // but we are never changing anything, just turning the object on

            // Have the Renderer draw the object
            SceneObject.Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.Rendered;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SynapseGaming.LightingSystem.Core.SceneInterface sceneinterface, Matrix worldmatrix)
        {
        }

        /// <summary>
        /// The null checks cover the case where no particle manager existed and CreateParticles
        /// made nothing.
        /// </summary>
        public override void UnloadContent()
        {
            // Destroy the particle systems
            if (mcBoostgateHoloGateParticleSystem != null)
            {
                mcBoostgateHoloGateParticleSystem.Destroy();
            }
            if (mcBoostgateHoloArrowParticleSystem != null)
            {
                mcBoostgateHoloArrowParticleSystem.Destroy();
            }
        }

        public override void CreateParticles()
        {
            // Without a particle manager both systems stay null, and every particle helper here
            // checks for that.
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                mcBoostgateHoloGateParticleSystem = new BoostgateHoloGateParticleSystem(OrbitronGame);
                mcBoostgateHoloGateParticleSystem.DrawOrder = 100;
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcBoostgateHoloGateParticleSystem);

                mcBoostgateHoloArrowParticleSystem = new BoostgateHoloArrowParticleSystem(OrbitronGame);
                mcBoostgateHoloArrowParticleSystem.DrawOrder = 100; // Setting draw order
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcBoostgateHoloArrowParticleSystem);

                // This call is required to Auto Initialize Particle Systems and setup the Auto Memory Management system
                mcBoostgateHoloGateParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                mcBoostgateHoloGateParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;

                mcBoostgateHoloArrowParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                mcBoostgateHoloArrowParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
        }

        public override void GameStart(GameTime game_time)
        {
            // Nothing to do here
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            // Nothing to do here
        }

        public override void GameEnd()
        {
            // Note: At one point I added in OrbitronGame.GetNumActiveBoostgates() > 0 to this conditional
            //       AND the only condition was the check of that function.  This was done so that when the 
            //       remaining players in the game all died, one would drift off into space out of view for
            //       a short bit before respawning into another game.  This would cause this function to
            //       never set the state to inactive, thereby this boostgate never stopping in the game.
            // Note: Hear hear, just forcing it to remain inactive now.  Hopefully this doesn't cause that
            //       same thing to happens, this is being done because now the game ends while waiting
            //       for the game over screen to stabilize, so as to avoid odd occurances in non-countdown
            //       games.
            Disable();
        }

        public override void Update(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld, int index)
        {
            // While recording, only an active gate moves. During playback the gate always updates,
            // because its position and visibility come from the replay.
            if (OrbitronGame.IsReplaySystemRecording())
            {
                switch (mState)
                {
                    case Actions.BOOSTGATE_INACTIVE_AND_WAITING:
                        // Nothing to do here
                        break;

                    case Actions.BOOSTGATE_ACTIVE:
                        UpdateBoostgate(game_time, ringworld, index);
                        break;
                }
            }
            else
            {
                UpdateBoostgate(game_time, ringworld, index);
            }
        }

        private void SetupBoostgate()
        {
            // In countdown only the first gate gets a fixed start. A later one keeps the offset it
            // already had.
            if (OrbitronGame.IsCountdownGameMode())
            {
                // Difference is number of active boostgates
                if (OrbitronGame.GetNumActiveBoostgates() == 0)
                {
                    mObjectToRingPosOffset = BOOSTGATE_1_INITIAL_POSITION_AROUND_RING_FOR_COUNTDOWN;
                }
            }
            else
            {
                // Guardian and Survival place the first and second gate at two fixed offsets.
                if (OrbitronGame.GetNumActiveBoostgates() == 0)
                {
                    mObjectToRingPosOffset = BOOSTGATE_1_INITIAL_POSITION_AROUND_RING_FOR_GUARDIAN_OR_SURVIVAL;
                }
                else
                {
                    mObjectToRingPosOffset = BOOSTGATE_2_INITIAL_POSITION_AROUND_RING_FOR_GUARDIAN_OR_SURVIVAL;
                }
            }

            bool target_is_driller_instead_of_ship = false;
            mObjectToRingPosOffset = OrbitronGame.GetNewPositionIfCloseToShip(mObjectToRingPosOffset, target_is_driller_instead_of_ship);

            // The state changes only after the active-gate count above was read, so that count was
            // taken while this gate was still inactive.
            mState = Actions.BOOSTGATE_ACTIVE;
            // Fresh spawns start invincible.
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            SetDefaultObjectVisibilityOptions();
        }

        private void UpdatePosition(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld, int index)
        {
            // Recording computes the transform from ring motion. Playback copies the position,
            // rotation and visibility recorded for this index.
            if (OrbitronGame.IsReplaySystemRecording())
            {
                CalculatePosition(game_time, ringworld);
                CalculateRotation(game_time, ringworld);
            }
            else
            {
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetBoostgateVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetBoostgatePos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetBoostgateRot(index);
            }

            // Update bounds
            SceneObject.CalculateBounds();

            // Update the holo gate orientation before the holo arrow in case we are in replay recording, the arrow relies on it
            UpdateHoloGatePosition();
            UpdateHoloGateOrientation();

            // Update the holo arrow orientation
            UpdateHoloArrowPosition();
            // During playback this rebuilds the arrow rotation from the replayed position.
            UpdateHoloArrowOrientation(game_time, ringworld);

            // Update AudioObject's Position/Velocity for 3D Sounds
            UpdateAudio();
        }

        private void CalculatePosition(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
            // The ring's current rotation, so the gate travels with the rotating ring.
            Matrix ring_to_ringrotation = ringworld.RenderableMeshes[0].MeshToObject;

            // Update the Spin Controller
            float spin_speed_modifier = game_time.ElapsedGameTime.Milliseconds * BOOSTGATE_MOVEMENT_SPEED;

            // Move along the ring by modifying the mObjectToRingPosOffset
            mObjectToRingPosOffset += OrbitronGame.GetFrameBasedTimer(game_time, spin_speed_modifier);

            // Calculate the boostgate's position by rotating it's position matrix around
            Matrix boostgate_to_ringrotation = ring_to_ringrotation * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            // The point is RING_POSITION plus the rotated right vector times
            // mObjectToRingDistanceOffset.
            Vector3 boostgate_position = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, boostgate_to_ringrotation) * mObjectToRingDistanceOffset;
            Position = boostgate_position;
        }

        private void CalculateRotation(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
            // Get the RenderableMesh that will be modified
            SynapseGaming.LightingSystem.Rendering.RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[0];

            // Create translation
            // Note: This should be done here instead of in the CreateMatrix function because if I set the matrix at any other time
            //       than right before the draw function, drawn objects will flicker to some extent.  This only happens sometimes.
            //       If that happens, it looks like each time an object is hit by a ray, an object will flicker to the position
            //       of that ray.  For example, if objects were at 0,10,100 and a ray hit at 0,20,100, the object would flicker
            //       to 0,20,100.  This does not happen in this game entirely, but I felt it looked worth getting rid of after
            //       developing the Boss's code and noticing how prominant the error was in normal games also.  Update:  Even
            //       setting the objects world almost directly before the draw call can cause this error.
            Matrix trans_matrix = Matrix.CreateTranslation(Position);

            // Create rotation about z-axis
            Matrix proj_global_to_objectrotation = Matrix.CreateRotationZ(-1.6f);

            // Set Boostgate HoloArrow Rotation
            mHoloArrow_Rotation = proj_global_to_objectrotation;

            // Calculate Spin Modifier
            mBoostgateCurrentSpin -= game_time.ElapsedGameTime.Milliseconds * BOOSTGATE_SPIN_SPEED;
            // Spin is applied after the fixed -1.6 radian Z tilt and before the yaw toward the
            // ring.
            proj_global_to_objectrotation *= Matrix.CreateRotationX(MathHelper.ToRadians(mBoostgateCurrentSpin));

            // Calculate new distance between ship and ring
            Vector3 distance_between = OrbitronGame.RING_POSITION - Position;
            // Atan2(X, Z) gives the yaw about Y that faces the ring centre from the gate.
            float angle_towards_ring_position = (float)Math.Atan2(distance_between.X, distance_between.Z);

            // Rotate to face us
            proj_global_to_objectrotation *= Matrix.CreateRotationY(angle_towards_ring_position);

            // Rotate Holo Arrow Same Direction
            mHoloArrow_Rotation *= Matrix.CreateRotationY(angle_towards_ring_position);

            // Please see note above, this place sets the renderable_mesh matrix as the LAST thing this 
            // function does for this object
            renderable_mesh.MeshToObject = proj_global_to_objectrotation * trans_matrix;

            // Finish Recording Holo Arrow Rotation
            mHoloArrow_Rotation *= trans_matrix;
        }

        /// <summary>
        /// Arrow-only version of CalculateRotation without the spin, used when the gate transform
        /// comes from the replay.
        /// </summary>
        private void CalculateRotation_HoloArrow(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
            SynapseGaming.LightingSystem.Rendering.RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[0];

            // Create translation
            Matrix trans_matrix = Matrix.CreateTranslation(Position);

            // Create rotation about z-axis
            Matrix proj_global_to_objectrotation = Matrix.CreateRotationZ(-1.6f);

            // Set Boostgate HoloArrow Rotation
            mHoloArrow_Rotation = proj_global_to_objectrotation;

            // Calculate new distance between ship and ring
            Vector3 distance_between = OrbitronGame.RING_POSITION - Position;
            float angle_towards_ring_position = (float)Math.Atan2(distance_between.X, distance_between.Z);

            // Rotate Holo Arrow Same Direction
            mHoloArrow_Rotation *= Matrix.CreateRotationY(angle_towards_ring_position);

            // Finish Recording Holo Arrow Rotation
            mHoloArrow_Rotation *= trans_matrix;
        }

        //-------------------------------------------------------------------
        // Boostgate Help Functions
        //-------------------------------------------------------------------

        private void UpdateBoostgate(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);

            // The timer only counts down while it is positive.
            if (mInvincibileTimer > 0.0f)
            {
                UpdateInvincibleTimer(game_time);
            }
        }

        //-------------------------------------------------------------------
        // Boostgate Specific Functions
        //-------------------------------------------------------------------
        public override void Enable(GameTime game_time)
        {
            SetupBoostgate();
        }

        public override void Disable()
        {
            // State is set first so IsActive reports false during the rest of the teardown.
            mState = Actions.BOOSTGATE_INACTIVE_AND_WAITING;

            //Have the Renderer cull the object
            Position = Vector3.Zero;
            // Every mesh is reset to a plain translation at the origin, which drops its rotation.
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                SynapseGaming.LightingSystem.Rendering.RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[i];
                Matrix trans_matrix = Matrix.CreateTranslation(Position);
                renderable_mesh.MeshToObject = trans_matrix;
            }
            SceneObject.Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.None;

            // Clear the particle systems
            // Note: We don't need to destroy them, as boostgates only disable when the level has completed so they will be reused
            if (mState != Actions.BOOSTGATE_INACTIVE_AND_WAITING)
            {
                mState = Actions.BOOSTGATE_INACTIVE_AND_WAITING;
            }

            // Stop any looping sounds
            OrbitronGame.mcAudioManager.Stop3DCue("SND_Boostgate_Amb");

            // Move the particle systems away and clear them
            Vector3 particle_position = Vector3.Zero;
            // Emitters are moved to (0, 10000, 0) and then emptied.
            particle_position.Y = 10000.0f;
            if (mcBoostgateHoloGateParticleSystem != null)
            {
                mcBoostgateHoloGateParticleSystem.Emitter.PositionData.Position = particle_position;
                mcBoostgateHoloGateParticleSystem.RemoveAllParticles();
            }
            if (mcBoostgateHoloArrowParticleSystem != null)
            {
                mcBoostgateHoloArrowParticleSystem.Emitter.PositionData.Position = particle_position;
                mcBoostgateHoloArrowParticleSystem.RemoveAllParticles();
            }
        }

        public override void PlayerRespawns(GameTime game_time)
        {
            // Only an active gate is nudged.
            if (mState != Actions.BOOSTGATE_ACTIVE)
            {
                return;
            }

            Vector3 spaceship_position = OrbitronGame.GetSpaceshipPos();
            float distance_from = Vector3.Distance(spaceship_position, Position);
            // Within three gate radii of the respawned ship, the gate steps back 0.15 radians and
            // the offset is wrapped around the ring.
            if (distance_from < (OrbitronGame.RADIUS_BOOSTGATE*3))
            {
                mObjectToRingPosOffset -= 0.15f;
                mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);
            }
        }

        // Note: See the note above GameEnd()
        //       This has been changed from having a parameter and checking against OrbitronGame.GetNumActiveBoostgates()
        //       but now is just forced to false.  The odd situation is no longer possible in our game.
        //       If creating a new game type, read the note in GameEnd() and change as needed.
        //
        // No game type in this game ever allows a boostgate to disable so long as it was active, so having the
        // function report as such will be correct all of the time
        public override bool IsValidTimeToDie()
        {
            return false;
        }

        public override bool IsMovingLeft()
        {
            // Boostgates never report moving left, so we will always return false
            return false;
        }

        public override bool IsActive()
        {
            return (bool)(mState != Actions.BOOSTGATE_INACTIVE_AND_WAITING);
        }

        public bool IsInvincible()
        {
            return (bool)(mInvincibileTimer > 0.0f);
        }

        private void UpdateHoloGatePosition()
        {
            if (mcBoostgateHoloGateParticleSystem != null)
            {
                // Emitter positions are the scene position divided by 10, so a gate at (1000, 0,
                // 5000) gives (100, 0, 500).
                mcBoostgateHoloGateParticleSystem.Emitter.PositionData.Position = Position / 10.0f;
            }
        }

        private void UpdateHoloGateOrientation()
        {
            if (mcBoostgateHoloGateParticleSystem != null)
            {
                // Calculate rotation offset by 90 degrees for holo-gate orientation
                float holo_rotation_deg = 90.0f;
                Matrix holo_rot_mat = Matrix.CreateRotationX(MathHelper.ToRadians(holo_rotation_deg));
                // Extra quarter turn about X on top of the gate's own orientation.
                Quaternion holo_rot_quat = Quaternion.CreateFromRotationMatrix(holo_rot_mat);

                // Calculate standard orientation
                Matrix orient_matrix = SceneObject.RenderableMeshes[0].MeshToObject;
                // CreateFromRotationMatrix uses only the rotation part of MeshToObject, so its
                // translation does not affect the result.
                Quaternion orient_quaternion = Quaternion.CreateFromRotationMatrix(orient_matrix);

                // Now rotate it
                orient_quaternion *= holo_rot_quat;

                // Set Particle System Orientation
                mcBoostgateHoloGateParticleSystem.Emitter.OrientationData.Orientation = orient_quaternion;
            }
        }
        
        private void UpdateHoloArrowPosition()
        {
            if (mcBoostgateHoloArrowParticleSystem != null)
            {
                mcBoostgateHoloArrowParticleSystem.Emitter.PositionData.Position = Position / 10.0f;
            }
        }

        private void UpdateHoloArrowOrientation(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
            if (mcBoostgateHoloArrowParticleSystem != null)
            {
                // While recording, CalculateRotation has already built mHoloArrow_Rotation this
                // frame.
                if (!OrbitronGame.IsReplaySystemRecording())
                {
                    CalculateRotation_HoloArrow(game_time, ringworld);
                }

                // Calculate rotation offset by 90 degrees for holo-gate orientation
                float holo_rotation_deg = 90.0f;
                Matrix holo_rot_mat = Matrix.CreateRotationX(MathHelper.ToRadians(holo_rotation_deg));
                Quaternion holo_rot_quat = Quaternion.CreateFromRotationMatrix(holo_rot_mat);

                // Calculate standard orientation
                Matrix orient_matrix = mHoloArrow_Rotation;
                Quaternion orient_quaternion = Quaternion.CreateFromRotationMatrix(orient_matrix);

                // Now rotate it
                orient_quaternion *= holo_rot_quat;

                // Set Particle System Orientation
                mcBoostgateHoloArrowParticleSystem.Emitter.OrientationData.Orientation = orient_quaternion;
            }
        }
    }
}
