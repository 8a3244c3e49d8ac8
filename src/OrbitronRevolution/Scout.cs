using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

namespace Orbitron
{
    //////////////////////////////////////////////////////////////////////////
    class Scout : ObjectEntity
    {
        ////////////////////////////////////////////////////////////////////////
        // CLASS SPECIFIC CONSTANTS
        private const float SCOUT_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING = 10;
        private const float SCOUT_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_PASSIVE = 20;

        private const float SCOUT_TOP_MOST_VERTICAL_MOVEMENT = 355;
        private const float SCOUT_BOTTOM_MOST_VERTICAL_MOVEMENT = -410;

        /// <summary>
        /// Counted down in UpdatePosition; while it is above zero the scout neither moves nor can
        /// die.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED = 1000; // milliseconds

        /// <summary>
        /// Window on the ring offset, in radians, in which a passive scout heading away from the
        /// ship turns back: about 4.3 to 11.5 degrees from the ship.
        /// </summary>
        private float MIN_DISTANCE_TO_SHIP_BEFORE_PASSIVE = 0.075f;
        private float MAX_DISTANCE_TO_SHIP_BEFORE_PASSIVE = 0.2f;

        ////////////////////////////////////////////////////////////////////////
        // CLASS SPECIFIC ENUMERATIONS
        /// <summary>
        /// When these values are added and modified, make sure to modify the code accordingly. <br/>
        /// Each enum stands for a specific state that this thing can be in, which affects its behavior.
        /// </summary>
        public enum Actions
        {
            SCOUT_INACTIVE_AND_WAITING = 0,
            SCOUT_PASSIVE,
            SCOUT_TURN_TOWARDS_PLAYER,
            SCOUT_CHASE_PLAYER,
            Count // This MUST BE ALWAYS the LAST enum so we can use this enumeration and easily know how many enums there are.
        }

        ////////////////////////////////////////////////////////////////////////
        // CLASS SPECIFIC VARIABLES
        /// <summary>
        /// Set this to which activity this process is taking.
        /// </summary>
        private Actions mState = Actions.SCOUT_INACTIVE_AND_WAITING;

        /// <summary>
        /// Set in GameStart from the ship's maximum speed, so they cannot be constants.
        /// </summary>
        private float SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING;
        private float SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_PASSIVE;

        private float mVerticalMovementSpeed;
        private float mNewVerticalPosToReach;
        private float mNewHorizontalPosToReach;
        private float mVerticalMovement;

        ////////////////////////////////////////////////////////////////////////
        // CLASS SPECIFIC PRIVATE METHODS
        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;

            // set up the model/worldmatrix/scene objects
            Model = orbitron_game.Content.Load<Model>(path);
            // Only the first mesh of the model is used for the scene object.
            ModelMesh = Model.Meshes[0];

            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;

            SetDefaultObjectVisibilityOptions();

            sceneinterface.ObjectManager.Submit(SceneObject);

            // set up using the values given to this function
            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // Enable overwrites this with the spawn position before the scout ever moves.
            mObjectToRingPosOffset = MathHelper.TwoPi - 0.4f;   // kind of a random number

            // set some things to their default values
            mState = Actions.SCOUT_INACTIVE_AND_WAITING;

            mSpin = 0.0f;
            mHorizontalMovementSpeed = 0;

            mScoutWasLeftOfShipOriginally = false;

            mVerticalMovementSpeed = 0;

            mInvincibileTimer = 0;

            // load the rest of the content for this
            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        /// <summary>
        /// No need to do anything
        /// </summary>
        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {

        }

        /// <summary>
        /// No need to do anything
        /// </summary>
        public override void UnloadContent()
        {

        }

        /// <summary>
        /// No particle system needed for this for now.
        /// </summary>
        public override void CreateParticles()
        {

        }

        /// <summary>
        /// This is called everytime a new game has started.
        /// </summary>
        /// <param name="game_time"></param>
        public override void GameStart(GameTime game_time)
        {
            // set default values
            SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING = OrbitronGame.GetShipMaxSpeed(game_time) / 2;
            // Both speeds are half the ship's maximum speed for the current game.
            SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_PASSIVE = OrbitronGame.GetShipMaxSpeed(game_time) / 2;

            // Disable only decrements the active enemy count when the state is not already
            // inactive, so calling it here leaves the count unchanged.
            Disable();
        }

        /// <summary>
        /// No extra work is done to support replays for this thing
        /// </summary>
        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {

        }

        /// <summary>
        /// This is called everytime a new game is ending.
        /// </summary>
        public override void GameEnd()
        {
            // no more movement
            Disable();
        }

        /// <summary>
        /// During playback the state machine is skipped and UpdatePosition reads the stored
        /// transform; the inactive state falls through to default and does nothing.
        /// </summary>
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            if (!OrbitronGame.IsReplaySystemRecording()) {
                UpdatePosition(game_time, ringworld, index);
                return;
            }

            // Passive and chase states move the scout; the turning state only rotates it in place.
            switch (mState) {
                case Actions.SCOUT_PASSIVE: {
                        UpdateScout_PassiveBehavior(game_time, ringworld, index);
                    } break;

                case Actions.SCOUT_TURN_TOWARDS_PLAYER: {
                        UpdateScout_TurnTowardsPlayerBehavior(game_time, ringworld, index);
                    } break;

                case Actions.SCOUT_CHASE_PLAYER: {
                        UpdateScout_ChasePlayerBehavior(game_time, ringworld, index);
                    } break;

                default: {

                    } break;
            }
        }

        private void SetupScout_ForTurningTowardsPlayerBehavior()
        {
            mState = Actions.SCOUT_TURN_TOWARDS_PLAYER;

            // Skips the cue if it is already playing, so several scouts turning at once do not
            // stack the same sound.
            if (!OrbitronGame.mcAudioManager.IsPlaying("SND_Scout_Activation"))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_Scout_Activation", OrbitronGame.GetAudioCameraObject());
            }

            // Caps the turn at 500 ms; CalculateRotation ends it sooner by zeroing this once the
            // spin reaches 180 degrees.
            mScoutTurningTimer = 500; // milliseconds
            mSpin = 0; // specifically for this.        
        }
        private const float SCOUT_SPIN_SPEED = 0.5f;
        private const int SCOUT_MAX_SPIN_TIME = 500;
        private float mSpin;
        private float mScoutTurningTimer;

        private void SetupScout_ForChasePlayerBehavior(GameTime game_time)
        {
            mState = Actions.SCOUT_CHASE_PLAYER;
            mHorizontalMovementSpeed = SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING;

            // set it to approach the place where the ship is
            // randomly pick a speed
            float speed = RNG.GetRandomFloat(0, 1);
            // make it have to match framerate speeds
            mVerticalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, SCOUT_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING);

            UpdatePositionsToReach_ChaseBehavior();
        }
        /// <summary>
        /// The sign of mHorizontalMovementSpeed records facing (negative when the ship is to the
        /// left); UpdateHorizontalMovement steps by its absolute value and takes direction from the
        /// target.
        /// </summary>
        private void UpdatePositionsToReach_ChaseBehavior()
        {
            // now set it to move to where the ship is
            mNewHorizontalPosToReach = OrbitronGame.GetSpaceshipHorizontalPosOffset();
            mNewHorizontalPosToReach = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mNewHorizontalPosToReach);

            bool left = OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset);
            if (left)
            {
                if (mHorizontalMovementSpeed > 0)
                {
                    mHorizontalMovementSpeed *= -1;
                }
            }
            else
            {
                if (mHorizontalMovementSpeed < 0)
                {
                    mHorizontalMovementSpeed *= -1;
                }
            }

            // go to the ship's height
            mNewVerticalPosToReach = OrbitronGame.GetSpaceshipVerticalPos();

            UpdateAudio();
        }

        private bool mScoutWasLeftOfShipOriginally;
        private void SetupScout_ForPassiveBehavior(GameTime game_time)
        {
            mState = Actions.SCOUT_PASSIVE;
            mHorizontalMovementSpeed = SCOUT_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_PASSIVE;

            // The flag records the starting side: false when the ship is to the left, in which
            // case the scout heads left, toward and past the ship.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                mScoutWasLeftOfShipOriginally = false;
                mHorizontalMovementSpeed *= -1;
            }
            else
            {
                mScoutWasLeftOfShipOriginally = true;
            }
           
                        // randomly determine the height to move towards
            mVerticalMovement = 0 + RNG.GetRandomFloat(SCOUT_TOP_MOST_VERTICAL_MOVEMENT, SCOUT_BOTTOM_MOST_VERTICAL_MOVEMENT);
            // match frame rate speeds
            mVerticalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, SCOUT_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_PASSIVE);

            // now update the positions to reach so they're moving towards the correct positions
            UpdatePositionsToReach_PassiveBehavior(game_time);

            // but actually change its height to be at the chosen vertical movement
            Vector3 pos = Position;
            // Sets Y now so the spawn height takes effect at once; CalculatePosition in
            // DoSpawnEffect rebuilds Position from the ring offset with this same height added.
            pos.Y = mVerticalMovement;
            Position = pos;

            // its visibility changes too
            SetDefaultObjectVisibilityOptions();

            // Runs after the new ring offset and height are set, so the warp-in effect appears
            // where the scout actually is.
            DoSpawnEffect();
        }

        private void DoSpawnEffect()
        {
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        private void UpdatePositionsToReach_PassiveBehavior(GameTime game_time)
        {
            // The target is π/4 radians (45 degrees) beyond the ship in the direction of travel,
            // so a passive scout flies past the ship.
            float additional_movement = MathHelper.PiOver4;
            if (mHorizontalMovementSpeed < 0)
            {
                additional_movement *= -1;
            }

            // it's moving to away from the ship at 45 degrees
            mNewHorizontalPosToReach = OrbitronGame.GetSpaceshipHorizontalPosOffset() + additional_movement;
            mNewHorizontalPosToReach = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mNewHorizontalPosToReach);

            // don't do anything else if survival mode is active AND the game is over
            if (OrbitronGame.IsSurvivalMode() && OrbitronGame.IsGameOver()) { return; }

            // lastly, if it's close enough to the ship on the horizontal plane, make it swap around so it attacks the ship
            float difference = Math.Abs(mObjectToRingPosOffset - OrbitronGame.GetSpaceshipHorizontalPosOffset());
            if (difference < 0.1f)
            {
                // True only when the ship is now on the opposite side from where the scout
                // started, meaning the scout has crossed past it within 0.1 radians.
                if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset) && mScoutWasLeftOfShipOriginally || !OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset) && !mScoutWasLeftOfShipOriginally)
                {
                    // don't swap it around if it's really close to the ship .. it'll act real janky if it autoaligns so perfectly with the ship and is stuck there forever
                    float too_close = Math.Abs(mObjectToRingPosOffset - OrbitronGame.GetSpaceshipHorizontalPosOffset());
                    // Together with the check above, an attack only starts between 0.05 and 0.1
                    // radians from the ship.
                    if (too_close > 0.05f)
                    {
                        // if it's traveling the wrong way, make it turn the other way before any attacking
                        bool left = OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset);
                        // A scout heading away from the ship turns first; one already heading
                        // toward it chases straight away.
                        if (left && mHorizontalMovementSpeed > 0 || !left && mHorizontalMovementSpeed < 0)
                        {
                            SetupScout_ForTurningTowardsPlayerBehavior();
                        }
                        else
                        {
                            SetupScout_ForChasePlayerBehavior(game_time);
                        }


                    }
                }
            }
        }

        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                // For the first 1000 ms after Enable the scout holds its position while its
                // rotation still updates.
                if (mInvincibileTimer > 0)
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
                // During playback, visibility, position and mesh transform come from the replay
                // for this index instead of being simulated.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetScoutVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetScoutPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetScoutRot(index);
            }

            // Recomputed after either branch so the bounds match the transform just set.
            SceneObject.CalculateBounds();
        }

        private void CalculatePosition()
        {
            RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[0];
            //  the ship is not using straight Vector3 positions: it's being offset from the center using the rotation of the center of the ring world

            Matrix OBJECT_ROTATION_MATRIX = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);

            // The ring's right vector, turned by the ring rotation and by the scout's offset about
            // X and Y, scaled by the distance from the ring center, then raised by
            // mVerticalMovement.
            Vector3 pos = OrbitronGame.RING_POSITION + (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, OBJECT_ROTATION_MATRIX) * mObjectToRingDistanceOffset);
            pos.Y += mVerticalMovement;

            Position = pos;
        }

        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[0];

            Matrix translation_matrix = Matrix.CreateTranslation(Position);

            // add tilt facing the ship
            Matrix world_matrix = Matrix.CreateRotationX(-1.6f);
            // Yaw toward the ring center from Atan2(X, Z); 1.6 radians is about a quarter turn and
            // the 3.2 below about a half turn.
            Vector3 direction_to_ship = OrbitronGame.RING_POSITION - Position;
            float direction_to_ship_in_angles = (float)Math.Atan2(direction_to_ship.X, direction_to_ship.Z);
            direction_to_ship_in_angles += 1.6f;
            world_matrix *= Matrix.CreateRotationY(direction_to_ship_in_angles);

            // sometimes add turning
            if (mHorizontalMovementSpeed > 0)
            {
                world_matrix *= Matrix.CreateRotationY(3.2f);
            }

            if (mState == Actions.SCOUT_TURN_TOWARDS_PLAYER)
            {
                float frame_based_spin = OrbitronGame.GetFrameBasedTimer(game_time, SCOUT_SPIN_SPEED);

                // add spinning if the scout is turning around
                if (mHorizontalMovementSpeed > 0)
                {
                    // mSpin is in degrees: elapsed milliseconds times the frame-based rate. If
                    // that rate stays at 0.5, 180 degrees takes 360 ms, before the 500 ms timer
                    // runs out.
                    mSpin -= (game_time.ElapsedGameTime.Milliseconds * frame_based_spin);
                }
                else
                {
                    mSpin += (game_time.ElapsedGameTime.Milliseconds * frame_based_spin);
                }
                float angles_to_spin_by = MathHelper.ToRadians(mSpin);

                // Half a turn ends the turn by zeroing the timer; the next turning update then
                // switches to chase.
                if (Math.Abs(angles_to_spin_by) >= MathHelper.Pi)
                {
                    mScoutTurningTimer = 0;
                }

                world_matrix *= Matrix.CreateRotationY(angles_to_spin_by);
            }

            renderable_mesh.MeshToObject = world_matrix * translation_matrix;
        }

        private void UpdateHorizontalMovement()
        {
            // Wraps first so both offsets are compared in the same range.
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);

            if (Math.Abs(mObjectToRingPosOffset - mNewHorizontalPosToReach) <= mHorizontalMovementSpeed)
            {
                // do nothing, we have gone past (or at) the new position to reach
            }
            else
            {
                // modify the movement so it doesn't fly off the ring wrapping
                float changed_movement = mHorizontalMovementSpeed;
                float difference = Math.Abs(mObjectToRingPosOffset - mNewHorizontalPosToReach);
                // Within 0.02 radians the step shrinks linearly: at 0.01 away the scout moves at
                // half its normal speed.
                if (difference < 0.02f)
                {
                    float percent = difference / 0.02f;
                    changed_movement = MathHelper.Lerp(0.0f, mHorizontalMovementSpeed, percent);
                }
                // The speed may be negative because of the facing convention, so direction is
                // chosen below instead.
                changed_movement = Math.Abs(changed_movement);

                if (OrbitronGame.IsObject1LeftOfObject2(mNewHorizontalPosToReach, mObjectToRingPosOffset))
                {
                    mObjectToRingPosOffset -= changed_movement;
                }
                else
                {
                    mObjectToRingPosOffset += changed_movement;
                }
            }
        }

        private void UpdateVerticalMovement()
        {
            // if it's in the passive state, it doesn't need to move vertically
            if (mState == Actions.SCOUT_PASSIVE) { return; }

            // otherwise update the vertical movement so it's always aligned with the ship
            float changed_movement = mVerticalMovementSpeed;

            float difference = Math.Abs(Position.Y - mNewVerticalPosToReach);

            // Direction comes from mVerticalMovement but the step starts from Position.Y, and the
            // result is clamped so it never passes the target. Example: Y 100, target 95 and speed
            // 10 give 90, which is clamped to 95.
            if (mVerticalMovement > mNewVerticalPosToReach)
            {
                mVerticalMovement = Position.Y - changed_movement;
                if (mVerticalMovement < mNewVerticalPosToReach)
                {
                    mVerticalMovement = mNewVerticalPosToReach;
                }
            }
            else
            {
                mVerticalMovement = Position.Y + changed_movement;
                if (mVerticalMovement > mNewVerticalPosToReach)
                {
                    mVerticalMovement = mNewVerticalPosToReach;
                }
            }
        }
        
        public override void Enable(GameTime game_time)
        {
            // always set it up to start off at the left
            bool align_object_with_ship = false;

            // determine the scout's spawn position relative to the ship
            bool is_guardian_mode = OrbitronGame.IsGuardianMode();
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(align_object_with_ship, is_guardian_mode);

            SetupScout_ForPassiveBehavior(game_time);
            // Set after the passive setup, so the scout cannot die for the next 1000 ms whatever
            // state that setup left.
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;

            // Paired with the decrement in Disable, which only runs when the state is not
            // inactive.
            OrbitronGame.IncrementNumActiveEnemies();
        }

        public override void Disable()
        {
            // just treat it like it's dead and invisible
            Position = Vector3.Zero;
            // Every mesh is moved to the origin and the object is hidden, so an inactive scout
            // neither shows nor keeps its old transform.
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh renderable_mesh = SceneObject.RenderableMeshes[i];

                Matrix world_matrix = Matrix.CreateTranslation(Position);

                renderable_mesh.MeshToObject = world_matrix;
            }

            SceneObject.Visibility = ObjectVisibility.None;

            // The guard stops the active enemy count from being decremented twice when Disable
            // runs on an idle scout, as from both GameStart and GameEnd.
            if (mState != Actions.SCOUT_INACTIVE_AND_WAITING)
            {
                mState = Actions.SCOUT_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }

            mVerticalMovement = 0;

            mNewVerticalPosToReach = 0;
            mNewHorizontalPosToReach = 0;
        }

        private void UpdateScout_TurnTowardsPlayerBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            // turn the scout around chase the ship if it's heading the wrong way
            bool is_object_1_left_of_object_2 = OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset);
            // If the scout is already heading toward the ship, it chases at once without waiting
            // for the timer.
            if (is_object_1_left_of_object_2 && mHorizontalMovementSpeed < 0 || !is_object_1_left_of_object_2 && mHorizontalMovementSpeed > 0)
            {
                SetupScout_ForChasePlayerBehavior(game_time);
            }

            mScoutTurningTimer -= game_time.ElapsedGameTime.Milliseconds;
            if (mScoutTurningTimer <= 0)
            {
                SetupScout_ForChasePlayerBehavior(game_time);
            }

            // Only rotation is updated while turning; the scout does not move along the ring.
            CalculateRotation(game_time, ringworld);
        }

        private void UpdateScout_ChasePlayerBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
            // The target is refreshed after moving, so each frame the scout heads for the ship's
            // latest offset and height.
            UpdatePositionsToReach_ChaseBehavior();
        }

        private void UpdateScout_PassiveBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
            UpdatePositionsToReach_PassiveBehavior(game_time);

            // After game over a passive scout never turns back to attack.
            if (OrbitronGame.IsGameOver()) { return; }
            
            // also set it back to the chase player state if it's close enough to the ship on the horizontal plane,
            // though just based on current positions instead of future positions
            float ship_pos = OrbitronGame.GetSpaceshipHorizontalPosOffset();
            ship_pos = OrbitronGame.HandlePositionOffsetAroundRingWrapping(ship_pos);
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);

            float difference = Math.Abs(ship_pos - mObjectToRingPosOffset);
            if (difference > MIN_DISTANCE_TO_SHIP_BEFORE_PASSIVE && difference < MAX_DISTANCE_TO_SHIP_BEFORE_PASSIVE)
            {
                // Turns back only when moving away from the ship; IsMovingLeft compares the target
                // with the current offset, not the speed sign.
                if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset) && !IsMovingLeft() || !OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset) && IsMovingLeft())
                {
                    SetupScout_ForTurningTowardsPlayerBehavior();
                }
            }
            
        }

        public override bool IsValidTimeToDie()
        {
            if (mInvincibileTimer > 0)
            {
                return false;
            }

            return true;
        }

        public override bool IsMovingLeft()
        {
            return OrbitronGame.IsObject1LeftOfObject2(mNewHorizontalPosToReach, mObjectToRingPosOffset);
        }

        public override bool IsActive()
        {
            if (mState == Actions.SCOUT_INACTIVE_AND_WAITING)
            {
                return false;
            }

            return true;
        }
    }
}
