using DPSF;
using SynapseGaming.LightingSystem.Core;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    class ScannerProjectile : ObjectEntity
    {
        // Projectile Stats
        // Relative To Level Based Difficult Absolutes
        // Projectiles Move Very Fast Without Difficulty Taken Into Acccount
        private const int MIN_PROJECTILE_LIFE_DURATION = 500;
        private const float SCANNER_PROJECTILE_SPIN_SPEED = 2.0f;

        // Constant Horizontal Movement (Limited to a range= a lot of spread)
        private const float MIN_HORIZ_SPEED = 0.001f;
        private const float MAX_HORIZ_SPEED = 0.005f;
        private const float MIN_VERT_SPEED = 10.0f;
        private const float MAX_VERT_SPEED = 20.0f;

        // Variables
        private bool mIsActive;
        private bool mIsMovingLeft;
        private float mVerticalPos;
        private float mVerticalMovement;
        private float mHorizontalMovement;
        private int mLifeDuration; // While not necessarily higher than 2000, it is safer to use an int type here
        private float mSpin;

        // Unique index values per instance
        private int mProjectileIndex;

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
            mObjectToRingPosOffset = 0.0f;

            mIsActive = false;
            mIsMovingLeft = false;
            mVerticalPos = 0.0f;
            mVerticalMovement = 0.0f;
            mHorizontalMovement = 0.0f;
            mLifeDuration = 0;
            mInvincibileTimer = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mSpin = 0.0f;
            // Stays -1 until SetProjectileIndex is called, and replay lookups use this value as
            // their key.
            mProjectileIndex = -1;

            // Load Content
            LoadContent(orbitron_game, sceneinterface, worldmatrix);

            // Create particles
            CreateParticles();
        }

        public void SetProjectileIndex(int index)
        {
            mProjectileIndex = index;
        }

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

        public override void UnloadContent()
        {
        }

        public override void CreateParticles()
        {
        }

        public override void GameStart(GameTime game_time)
        {
            // Projectiles always start a game inactive and hidden, and only LaunchProjectile turns
            // them on.
            mIsActive = false;
            Disable();
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            // Nothing to do here
        }

        public override void GameEnd()
        {
            // See note for Boostgate::GameEnd()
            Disable();
        }

        public override void Update(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
        }

        //-------------------------------------------------------------------
        // ScannerProjectile Help Functions
        //-------------------------------------------------------------------

        // Updates Position, Rotation, Bounds and Audio
        private void UpdatePosition(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld, int index)
        {
            // While recording, the projectile simulates itself; otherwise every field shown is
            // read back from the replay system, keyed by the caller's index and mProjectileIndex.
            if (OrbitronGame.IsReplaySystemRecording())
            {
                if (mIsActive)
                {
                    // While the invincible timer runs, position and lifetime are frozen but
                    // rotation still spins. A CollisionWithShip call in this window only takes
                    // effect once the timer has run out.
                    if (mInvincibileTimer > 0.0f)
                    {
                        UpdateInvincibleTimer(game_time);
                    }
                    else
                    {
                        // Position is built from the offset of the previous frame, and UpdateAI
                        // then advances the offset, so a horizontal step shows up one frame later.
                        CalculatePosition();
                        UpdateAI(game_time, ringworld);
                    }

                    CalculateRotation(game_time, ringworld);

                    // Update bounds
                    SceneObject.CalculateBounds();

                    // Update AudioObject's Position/Velocity for 3D Sounds
                    UpdateAudio();
                }
            }
            else
            {
                // Playback never touches mIsActive, mLifeDuration or the offsets, so after
                // playback those fields keep whatever the last recorded simulation left in them.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetScannerProjectileVisibility(index, mProjectileIndex);
                Position = OrbitronGame.mReplaySystem.GetScannerProjectilePos(index, mProjectileIndex);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetScannerProjectileRot(index, mProjectileIndex);

                // Bounds and audio are skipped for frames where the recording marks the projectile
                // hidden.
                if (SceneObject.Visibility != SynapseGaming.LightingSystem.Core.ObjectVisibility.None)
                {
                    // Update bounds
                    SceneObject.CalculateBounds();

                    // Update AudioObject's Position/Velocity for 3D Sounds
                    UpdateAudio();
                }
            }
        }

        private void CalculatePosition()
        {
            SynapseGaming.LightingSystem.Rendering.RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[0];
            // The horizontal offset is used as an angle about both X and Y on top of the ring
            // rotation. The result rotates the ring's right vector, which is then scaled out by
            // the distance offset.
            Matrix proj_to_ringrotation = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 proj_position = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, proj_to_ringrotation) * mObjectToRingDistanceOffset;

            // Modify Projectile's Vertical Offset
            mVerticalPos += mVerticalMovement;

            // Modify Projectile's Height, if necessary
            proj_position.Y += mVerticalPos;
            Position = proj_position;
        }

        private void CalculateRotation(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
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

            // Create rotation about x-axis
            Matrix proj_global_to_objectrotation = Matrix.CreateRotationX(-1.6f);

            // Spin the projectile
            mSpin -= game_time.ElapsedGameTime.Milliseconds * SCANNER_PROJECTILE_SPIN_SPEED;
            // This uses degrees and works from the millisecond part of the frame time. A 16 ms
            // frame lowers mSpin by 32 degrees. mSpin is never wrapped.
            proj_global_to_objectrotation *= Matrix.CreateRotationX(MathHelper.ToRadians(mSpin));

            Matrix bullet_facing_ship_mat = proj_global_to_objectrotation;

            // Please see note above, this place sets the renderable_mesh matrix as the LAST thing this 
            // function does for this object
            renderable_mesh.MeshToObject = bullet_facing_ship_mat * trans_matrix;
        }

        private void UpdateAI(GameTime game_time, SynapseGaming.LightingSystem.Rendering.SceneObject ringworld)
        {
            if(!mIsActive)
            {
                return;
            }

            // TimeSpan.Milliseconds is only the 0 to 999 component, not the total elapsed
            // milliseconds.
            mLifeDuration -= game_time.ElapsedGameTime.Milliseconds;
            // Zero counts as expired, so both Disable and CollisionWithShip, which set it to 0,
            // end the projectile on the next update that reaches here.
            if (mLifeDuration <= 0)
            {
                Disable();
                return;
            }

            // This angle is what CalculatePosition reads on the next frame.
            mObjectToRingPosOffset += mHorizontalMovement;
        }

        //-------------------------------------------------------------------
        // ScannerProjectile Specific Functions
        //-------------------------------------------------------------------
        public override void Enable(GameTime game_time)
        {
            // Do Nothing Here
        }

        public override void Disable()
        {
            // Setting this to false is not only a state change, but it also disables this from the Update function
            mIsActive = false;
            mLifeDuration = 0;

            //Have the Renderer cull the object
            Position = Vector3.Zero;
            // Every renderable mesh is reset to a plain translation at the origin before the
            // object is hidden, so a later launch starts from a known matrix.
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                SynapseGaming.LightingSystem.Rendering.RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[i];
                Matrix trans_matrix = Matrix.CreateTranslation(Position);
                renderable_mesh.MeshToObject = trans_matrix;
            }
            SceneObject.Visibility = SynapseGaming.LightingSystem.Core.ObjectVisibility.None;
        }

        public void CollisionWithShip()
        {
            // This does not hide the projectile at once; it waits for the next UpdateAI call to
            // see the expired lifetime.
            mLifeDuration = 0;
        }

        // Making a public function for this type of interaction for the SAKE of INTEGRITY ^_^
        public void LaunchProjectile(float projectile_to_ring_pos, float scanner_vertical_pos, bool scanner_is_moving_left, GameTime game_time)
        {
            // Initialize new horizontal offset around ring pos
            mObjectToRingPosOffset = projectile_to_ring_pos;

            // Initialize new vertical pos
            mVerticalPos = scanner_vertical_pos;

            // Calculate lifespan based upon factor that triggers, in which the projectile should always hit the ship unless the ship is faster
            // Always add a min life duration to make sure the projectile doesn't only last the size of 1 frame
            float LIFE_DURATION_MODIFIER = 100000.0f;
            // Life is 500 ms plus speed times 300000, truncated to int. For example, a speed of
            // 0.005 gives 500 + 1500 = 2000 ms.
            LIFE_DURATION_MODIFIER = 300000.0f;
            float spaceship_speed = OrbitronGame.GetSpaceshipSpeed() * LIFE_DURATION_MODIFIER;
            mLifeDuration = MIN_PROJECTILE_LIFE_DURATION + (int)spaceship_speed;

            // Initialize horizontal movement = should always be some amount in a generic clockwise direction
            // Init Min And Max
            float min_modified_horiz_speed = OrbitronGame.GetFrameBasedTimer(game_time, MIN_HORIZ_SPEED);
            float max_modified_horiz_speed = OrbitronGame.GetFrameBasedTimer(game_time, MAX_HORIZ_SPEED);
            // Both speed ranges go through GetFrameBasedTimer before a random value is picked, so
            // the per-frame step depends on game_time.
            mHorizontalMovement = RNG.GetRandomFloat(min_modified_horiz_speed, max_modified_horiz_speed);
            float min_modified_vert_speed = OrbitronGame.GetFrameBasedTimer(game_time, MIN_VERT_SPEED);
            float max_modified_vert_speed = OrbitronGame.GetFrameBasedTimer(game_time, MAX_VERT_SPEED);
            mVerticalMovement = RNG.GetRandomFloat(min_modified_vert_speed, max_modified_vert_speed);

            // Re-account for rotations
            if(OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                // The base speed is positive, and it is negated when the ship lies to the left, so
                // the projectile heads toward the ship's side.
                mHorizontalMovement = mHorizontalMovement * -1.0f;
            }

            // When the ship is below the scanner, the vertical step is negated so the projectile
            // falls toward it.
            if (OrbitronGame.GetSpaceshipVerticalPos() < scanner_vertical_pos)
            {
                mVerticalMovement = mVerticalMovement * -1.0f;
            }

            // Initialize whether or not it is moving left (depends upon whether the horizontal movement initialized is negative)
            mIsMovingLeft = (mHorizontalMovement < 0.0f);

            // Initialize Activeness
            mIsActive = true;

            // Set Visible
            SetDefaultObjectVisibilityOptions();
        }

        public override bool IsValidTimeToDie()
        {
            // This always returns false, so the projectile never asks to be removed and is only
            // hidden through Disable.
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
