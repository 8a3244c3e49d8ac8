using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;


namespace Orbitron
{
    /// <summary>
    /// A ring enemy spawned in threes from an exploding atom. It drifts apart from the others for a
    /// short time and then keeps retargeting the spaceship.
    /// </summary>
    class Quark : ObjectEntity
    {
        //----------
        // Constants 
        //----------
        private const float QUARK_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_SPAWNED = 0.001f;
        private const float QUARK_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_SPAWNED = 0.0015f;

        private const float QUARK_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING = 0.0008f;
        private const float QUARK_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING = 0.002f;

        /// <summary>
        /// Milliseconds, used with TimeSpan.FromMilliseconds.
        /// </summary>
        private const double SPAWN_DURATION_BEFORE_CHASING = 460.0;



        //------------------------
        private const float QUARK_MIN_VERTICAL_MOVEMENT_SPEED_WHEN_SPAWNED = 8.0f;
        private const float QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_SPAWNED = 11.0f;

        private const float QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_TURNING_TOWARDS_PLAYER = 5.0f;

        private const float QUARK_MIN_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING = 8.0f;
        private const float QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING = 10.0f;

        private System.TimeSpan mSpawnDurationTimer = System.TimeSpan.Zero;


        private const float INVINCIBLE_TIME_WHEN_SPAWNED = 0.0f;



        //-----------------------
        // Enums for Quark States 
        //-----------------------
        public enum Actions
        {
            /// <summary>
            /// Keep QUARK_INACTIVE_AND_WAITING first at 0, because Disable tests "mState &gt;
            /// QUARK_INACTIVE_AND_WAITING". Count is a size marker, not a state.
            /// </summary>
            QUARK_INACTIVE_AND_WAITING = 0,
            QUARK_SPAWNED,
            QUARK_TURN_TOWARDS_PLAYER,
            QUARK_CHASE_PLAYER,

            Count
        }
        public Actions mState;




        //-----------
        // Variables
        //-----------
        private int mWhichOneOfThreeAreWeWhenSpawned = 0;
        private float mAtomRotationWhenSpawned = 0.0f;
        private float mVerticalMovementSpeed = 0.0f;

        // When the Quarks are spawning and turning towards the player, the newly calculated values 
        // for where to Horizontally and Vertically chase the player are stored here, as well as 
        // the current displayed Vertical movement...
        private float mNewVerticalPosToReach = 0.0f;
        private float mNewHorizontalPosToReach = 0.0f;
        private float mVerticalMovement = 0.0f;// This is the displayed Y offset position (above or below the Ring), and its incremented by mVerticalMovementSpeed...






        //--------------
        // Intialization 
        //--------------
        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            this.OrbitronGame = orbitron_game;


            // Load the Object's Model, Scene Object and Mesh...
            this.Model = orbitron_game.Content.Load<Model>(path);

            // Only the first mesh is used. The position, rotation and replay code all address
            // RenderableMeshes[0].
            ModelMesh = this.Model.Meshes[0];

            this.SceneObject = new SceneObject(ModelMesh);
            this.SceneObject.World = worldmatrix;

            // Set this Object's default Visibility...
            this.SetDefaultObjectVisibilityOptions();


            // Submit this object to the Object Manager's Submission Process...
            sceneinterface.ObjectManager.Submit(this.SceneObject);


            // Setup the Object's Distance from the ring, and position around the Ring...
            this.mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // Placeholder offset. SetupQuark_ForSpawnBehavior replaces it with the atom's offset.
            this.mObjectToRingPosOffset = 5.8831854f;

            // Setup this Object's Default states...
            this.mState = Quark.Actions.QUARK_INACTIVE_AND_WAITING;
            this.mWhichOneOfThreeAreWeWhenSpawned = 0;
            this.mAtomRotationWhenSpawned = 0.0f;
            this.mHorizontalMovementSpeed = 0.0f;
            this.mVerticalMovementSpeed = 0.0f;
            this.mInvincibileTimer = 0.0f;
            this.mSpawnDurationTimer = System.TimeSpan.Zero;


            // Load the Object's content ( audio etc )...
            LoadContent(orbitron_game, sceneinterface, worldmatrix);


            // Create the particles for all the 3s...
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





        //-------------------------
        // Gameplay State Handling 
        //-------------------------
        public override void GameStart(GameTime game_time)
        {
            // Initialize the fields of each QUARK
            // (to deactive (hidden from view) and waiting or not started)...
            Disable();
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {

        }

        public override void GameEnd()
        {
            // Disable the Quarks
            Disable();
        }










        //--------
        // UPDATE
        //--------
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // Outside recording, the replay is playing back, so the state machine is skipped and
            // UpdatePosition copies the stored visibility, position and rotation instead of
            // simulating.
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
                return;
            }



            // Handle the current state of each QUARK...

            switch (mState)
            {
                case Actions.QUARK_SPAWNED:
                    {
                        UpdateQuark_SpawnBehavior(game_time, ringworld, index);
                        break;
                    }

                case Actions.QUARK_TURN_TOWARDS_PLAYER:
                    {
                        UpdateQuark_TurnTowardsPlayerBehavior(game_time, ringworld, index);
                        break;
                    }

                case Actions.QUARK_CHASE_PLAYER:
                    {
                        UpdateQuark_ChasePlayerBehavior(game_time, ringworld, index);
                        break;
                    }

                case Actions.QUARK_INACTIVE_AND_WAITING:
                    {
                        break;
                    }
            }
        }







        //--------
        // Spawns
        //--------
        public void SpawnQuark(int which_one_of_three, Vector3 atoms_pos, float atoms_ring_offset_pos, GameTime game_time, float atom_rotation)
        {
            // Update this quark's state with the important information on how the atom exploded...
            this.mWhichOneOfThreeAreWeWhenSpawned = which_one_of_three;
            this.mAtomRotationWhenSpawned = atom_rotation;

            if (this.mAtomRotationWhenSpawned < 0.0f)
            {
                // Maps a negative angle into 0..360 with a single addition. For example, -30
                // becomes 330. Values below -360 stay negative.
                this.mAtomRotationWhenSpawned = 360.0f + this.mAtomRotationWhenSpawned;
            }


            // Activate this Quark...
            Enable(game_time);


            // Set this Quark spawning in...
            this.SetupQuark_ForSpawnBehavior(atoms_pos, atoms_ring_offset_pos, game_time, atom_rotation);
        }

        private void SetupQuark_ForSpawnBehavior(Vector3 atoms_pos, float atoms_ring_offset_pos, GameTime game_time, float atom_rotation)
        {
            this.mState = Actions.QUARK_SPAWNED;



            ////////////////
            // SET POSITION
            ////////////////
            this.Position = atoms_pos;


            // Update the object's mesh with its new position...
            int index = 0;
            for (index = 0; index < SceneObject.RenderableMeshes.Count; index++)
            {
                RenderableMesh renderablemesh = SceneObject.RenderableMeshes[index];

                // Create the new mesh object with position and rotation...
                Matrix translationmatrix = Matrix.CreateTranslation(Position);
                // The mesh carries only a translation until the first CalculateRotation call adds
                // its rotation.
                renderablemesh.MeshToObject = translationmatrix;
            }




            ////////////////////////
            // INITIAL HORIZONTAL MOVEMENT SPEED
            ////////////////////////
            this.mObjectToRingPosOffset = atoms_ring_offset_pos;

            // From the spawn position, have the quark fly towards the left or right randomly by a small distance...
            if (RNG.GetRandomFloat(0.0f, 1.0f) < 0.5)
            {
                mNewHorizontalPosToReach = atoms_ring_offset_pos + RNG.GetRandomFloat(0.09817477f, 0.19634955f);
            }
            else
            {
                mNewHorizontalPosToReach = atoms_ring_offset_pos - RNG.GetRandomFloat(0.09817477f, 0.19634955f);
            }
            // Adding or subtracting the step can leave the valid ring range, so the target is
            // wrapped.
            mNewHorizontalPosToReach = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mNewHorizontalPosToReach);

            // New Horizontal speed between a min and max amount...
            float min_horizontal_movement_speed_when_spawned = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            float max_horizontal_movement_speed_when_spawned = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            this.mHorizontalMovementSpeed = RNG.GetRandomFloat(min_horizontal_movement_speed_when_spawned, max_horizontal_movement_speed_when_spawned);

            // Always move towards the player when spawned...
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), this.mObjectToRingPosOffset))
            {
                this.mHorizontalMovementSpeed = -this.mHorizontalMovementSpeed;
            }




            ////////////////////////
            // INITIAL VERTICAL MOVEMENT SPEED
            ////////////////////////
            this.mVerticalMovement = Position.Y;

            // Get the Vertical position in which this Quark will head towards...
            this.mNewVerticalPosToReach = this.mVerticalMovement + RNG.GetRandomFloat(200.0f, 250.0f); // The heights displayed graphically are pretty random...

            // Randomly go with the flow on vertical waves...
            if (RNG.GetRandomFloat(0.0f, 1.0f) < 0.5f)
            {
                // This negates the whole target, including the starting height. For example, Y =
                // 10 plus a roll of 220 gives 230, and flipping gives -230.
                this.mNewVerticalPosToReach *= -1.0f;
            }


            // New Vertical speed between a min and max amount....
            min_horizontal_movement_speed_when_spawned = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MIN_VERTICAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            max_horizontal_movement_speed_when_spawned = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            this.mVerticalMovementSpeed = RNG.GetRandomFloat(min_horizontal_movement_speed_when_spawned, max_horizontal_movement_speed_when_spawned);










            //NOTE: The following is DEBUG fun only, for what happens when the atoms explode relative to a 3-points start to the game...


            // Set what direction the Quark's go in initially...
            float horizontal_movement_speed = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            float vertical_movement_speed = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_SPAWNED);
            // This overrides the random horizontal and vertical spawn speeds chosen above. Quark 0
            // goes left and down, quark 1 straight up with no sideways drift, and any other value
            // goes right and down, all at the maximum spawn speeds.
            if (mWhichOneOfThreeAreWeWhenSpawned == 0)
            {
                this.mHorizontalMovementSpeed = -horizontal_movement_speed;
                this.mVerticalMovementSpeed = -vertical_movement_speed;
            }
            else if (mWhichOneOfThreeAreWeWhenSpawned == 1)
            {
                // There is no horizontal movement for the middle Quark...
                this.mHorizontalMovementSpeed = 0.0f;
                this.mVerticalMovementSpeed = vertical_movement_speed;
            }
            else
            {
                this.mHorizontalMovementSpeed = horizontal_movement_speed;
                this.mVerticalMovementSpeed = -vertical_movement_speed;
            }



            // Set the Quarks default timer for becoming invincible for a few seconds after spawning...
            this.mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;

            // Always ensure the Quark is visible when spawned...
            SetDefaultObjectVisibilityOptions();


            // Reset the Quarks Spawn Duration Timer before chasing...
            this.mSpawnDurationTimer = System.TimeSpan.Zero; // This timer is reset according to the state...


            // Set the effect off with the Quarks...
            DoSpawnEffect();
        }

        private void DoSpawnEffect()
        {
            // Calculate this Quarks position before sending it on spawn-effect-processes around the ring...
            CalculatePosition();



            // Warp the Quark in...!
            this.OrbitronGame.Do_WarpIn_SpawnEffect(this.Position);
        }

        /// <summary>
        /// The chase setup called at the end overwrites both mState and mVerticalMovementSpeed, so
        /// when this returns the quark is already in QUARK_CHASE_PLAYER.
        /// </summary>
        private void SetupQuark_ForTurningTowardsPlayerBehavior(GameTime game_time)
        {
            this.mState = Actions.QUARK_TURN_TOWARDS_PLAYER;


            ////////////////////////
            // VERTICAL MOVEMENT SPEED
            ////////////////////////
            // New Vertical speed between a min and MAX amount...
            float max_vertical_movement_speed_when_turning_towards_player = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_TURNING_TOWARDS_PLAYER);
            this.mVerticalMovementSpeed = max_vertical_movement_speed_when_turning_towards_player;


            // Set the Quark cruising towards the player...
            SetupQuark_ForChasePlayerBehavior(game_time);
        }

        private void SetupQuark_ForChasePlayerBehavior(GameTime game_time)
        {
            this.mState = Actions.QUARK_CHASE_PLAYER;


            ////////////////////////
            // HORIZONTAL MOVEMENT SPEED
            ////////////////////////

            // Get the Horizontal position in where this Quark will head towards...
            float chase_pos = OrbitronGame.GetSpaceshipHorizontalPosOffset();
            // The target is the spaceship's offset at the moment of setup. It is only refreshed
            // when the chase setup runs again.
            this.mNewHorizontalPosToReach = chase_pos;
            this.mNewHorizontalPosToReach = OrbitronGame.HandlePositionOffsetAroundRingWrapping(this.mNewHorizontalPosToReach);

            // Horizontal Speed towards the player...
            float min_horizontal_movement_speed_when_chasing = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MIN_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING);
            float max_horizontal_movement_speed_when_chasing = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_HORIZONTAL_MOVEMENT_SPEED_WHEN_CHASING);
            // In the chase state the sign of this speed does not steer the movement, because
            // UpdateHorizontalMovement takes its absolute value. The sign only feeds IsMovingLeft
            // and the facing flip in CalculateRotation.
            this.mHorizontalMovementSpeed = RNG.GetRandomFloat(min_horizontal_movement_speed_when_chasing, max_horizontal_movement_speed_when_chasing);

            // Always move towards the player...
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), this.mObjectToRingPosOffset))
            {
                this.mHorizontalMovementSpeed = -this.mHorizontalMovementSpeed;
            }




            ////////////////////////
            // VERTICAL MOVEMENT SPEED
            ////////////////////////

            // Get the Vertical position in which this Quark will head towards...
            this.mNewVerticalPosToReach = OrbitronGame.GetSpaceshipVerticalPos();


            // New Vertical speed between a min and max amount...
            float min_vertical_movement_speed_when_chasing = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MIN_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING);
            float max_vertical_movement_speed_when_chasing = OrbitronGame.GetFrameBasedTimer(game_time, QUARK_MAX_VERTICAL_MOVEMENT_SPEED_WHEN_CHASING);
            this.mVerticalMovementSpeed = RNG.GetRandomFloat(min_vertical_movement_speed_when_chasing, max_vertical_movement_speed_when_chasing);
        }







        //-----------------
        // POSITION UPDATE 
        //-----------------
        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            // Update our position variable...
            if (OrbitronGame.IsReplaySystemRecording())
            {
                UpdateHorizontalMovement();
                UpdateVerticalMovement();
                CalculatePosition();


                // Do Rotations...
                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // The index must match the slot the replay system recorded this quark under.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetQuarkVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetQuarkPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetQuarkRot(index);
            }



            // Update bounds of each quark...
            this.SceneObject.CalculateBounds(); // We need this to do Polygon collision of the weapons...


            // Entity audio...
            UpdateAudio();
        }

        private void CalculatePosition()
        {
            RenderableMesh renderablemesh = SceneObject.RenderableMeshes[0];

            // The same ring offset drives both the X and Y tilt. The height offset is added
            // afterwards, so vertical movement is not rotated with the ring.
            Matrix quark_tilt = OrbitronGame.RING_ROTATION_MATRIX *
                                         Matrix.CreateRotationX(this.mObjectToRingPosOffset) *
                                         Matrix.CreateRotationY(this.mObjectToRingPosOffset);
            Vector3 new_pos = OrbitronGame.RING_POSITION +
                              (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, quark_tilt) * mObjectToRingDistanceOffset);

            new_pos.Y = new_pos.Y + mVerticalMovement;

            this.Position = new_pos;
        }


        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh renderablemesh = SceneObject.RenderableMeshes[0];
            Matrix translationmatrix = Matrix.CreateTranslation(Position);
            Matrix quark_rot = Matrix.CreateRotationX(-1.6f);

            // While spawned, each of the three quarks gets its own X tilt in place of the default
            // -1.6.
            if (this.mState == Actions.QUARK_SPAWNED)
            {
                float x_rot = 0.0f;
                if (this.mWhichOneOfThreeAreWeWhenSpawned == 0)
                {
                    x_rot = 5.3f;
                }
                else if (this.mWhichOneOfThreeAreWeWhenSpawned == 1)
                {
                    x_rot = 3.2f;
                }
                else
                {
                    x_rot = 0.85f;
                }
                quark_rot = Matrix.CreateRotationX(x_rot);
            }


            // Y rotation of the Quark based on the Ring's position...
            Vector3 dir_pos_from_ring = OrbitronGame.RING_POSITION - Position;
            // Heading is taken from the X/Z direction to the ring centre, so the model keeps
            // facing along the ring as it moves around it.
            float y_rot = (float)System.Math.Atan2((double)dir_pos_from_ring.X, (double)dir_pos_from_ring.Z);
            y_rot = y_rot + 1.6f;
            quark_rot *= Matrix.CreateRotationY(y_rot);

            // Check we aren't the main wandering Quark...
            if (this.mState != Quark.Actions.QUARK_SPAWNED)
            {
                // A positive speed turns the model around by a further 3.2 radians, so it faces
                // its direction of travel.
                if (this.mHorizontalMovementSpeed > 0.0f)
                {
                    quark_rot *= Matrix.CreateRotationY(3.2f);
                }
            }
            Matrix newmatrix = quark_rot;

            renderablemesh.MeshToObject = newmatrix * translationmatrix;
        }




        //-----------
        // MOVEMENTS 
        //-----------
        private void UpdateHorizontalMovement()
        {
            // Ensure the rings position is valid...
            mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);



            // Check if we are spawned in...
            if (mState == Actions.QUARK_SPAWNED)
            {
                // If we are, simply go in the direction set by mHorizontalMovementSpeed...
                mObjectToRingPosOffset = mObjectToRingPosOffset + mHorizontalMovementSpeed;
                return;
            }





            // We are chasing towards the player, so check we can move...
            if (System.Math.Abs(mObjectToRingPosOffset - mNewHorizontalPosToReach) <= mHorizontalMovementSpeed)
            {
                return;
            }




            // We are able to do horizontal movements...
            float chase_t = mHorizontalMovementSpeed;


            // From 0->1 turning towards the player...
            float dist_away = System.Math.Abs(mObjectToRingPosOffset - mNewHorizontalPosToReach);
            // Eases in over the last 0.02 of offset. For example, a distance of 0.01 gives t =
            // 0.5, so the quark moves at half speed. The Abs below is needed because the
            // interpolated speed can be negative.
            if (dist_away < 0.02f)
            {
                float quark_turn_t = dist_away / 0.02f;
                chase_t = MathHelper.Lerp(0.0f, mHorizontalMovementSpeed, quark_turn_t);
            }



            // Go left or right, towards the player...
            chase_t = System.Math.Abs(chase_t);

            if (OrbitronGame.IsObject1LeftOfObject2(mNewHorizontalPosToReach, this.mObjectToRingPosOffset) == true)
            {
                this.mObjectToRingPosOffset = this.mObjectToRingPosOffset - chase_t;
            }
            else
            {
                this.mObjectToRingPosOffset = this.mObjectToRingPosOffset + chase_t;
            }
        }


        private void UpdateVerticalMovement()
        {
            // Check if we are spawned in...
            if (mState == Actions.QUARK_SPAWNED)
            {
                // If we are, simply go in the direction set by mVerticalMovementSpeed...
                this.mVerticalMovement = Position.Y + mVerticalMovementSpeed;
                return;
            }





            // We are chasing towards the player...

            // We are able to do vertical movements...
            float chase_t = mVerticalMovementSpeed;


            // From 0->1 turning towards the player...
            float dist_away = System.Math.Abs(Position.Y - mNewVerticalPosToReach);
            // Eases in over the last 40 units. For example, a distance of 10 gives t = 0.25, so
            // the quark moves at a quarter of mVerticalMovementSpeed.
            if (dist_away < 40.0f)
            {
                float quark_turn_t = dist_away / 40.0f;
                chase_t = MathHelper.Lerp(0.0f, mVerticalMovementSpeed, quark_turn_t);
            }




            // Keep going towards the target...
            if (this.mVerticalMovement > mNewVerticalPosToReach)
            {
                mVerticalMovement = Position.Y - chase_t;
            }
            else
            {
                this.mVerticalMovement = Position.Y + chase_t;
            }
        }





        //--------
        // ENABLE 
        //--------
        public override void Enable(GameTime game_time)
        {
            // Update the number of active Quarks... 
            this.OrbitronGame.IncrementNumActiveEnemies();
        }







        //---------
        // DISABLE 
        //---------
        public override void Disable()
        {
            // Reset the Quarks position...
            Position = Vector3.Zero;


            // Update the object's mesh with its new position...
            for (int index = 0; index < SceneObject.RenderableMeshes.Count; index++)
            {
                RenderableMesh renderablemesh = SceneObject.RenderableMeshes[index];

                // Create the new mesh object with position and rotation...
                Matrix translationmatrix = Matrix.CreateTranslation(Position);
                renderablemesh.MeshToObject = translationmatrix;
            }


            // Hide it...
            SceneObject.Visibility = ObjectVisibility.None;


            // Set it to be inactive...
            if (mState > Actions.QUARK_INACTIVE_AND_WAITING)
            {
                mState = Actions.QUARK_INACTIVE_AND_WAITING;

                // Finally, update the active quark total...
                this.OrbitronGame.DecrementNumActiveEnemies();
            }

        }






        //-------
        // Spawn
        //-------
        private void UpdateQuark_SpawnBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            // Update movements...
            UpdatePosition(game_time, ringworld, index);


            // Update Spawn timer...
            this.mSpawnDurationTimer = this.mSpawnDurationTimer + game_time.ElapsedGameTime;
            // The comparison is strict, so the chase starts on the first frame after 460 ms have
            // elapsed. The timer is reset before the switch so it starts from zero on the next
            // spawn.
            if (this.mSpawnDurationTimer > System.TimeSpan.FromMilliseconds(SPAWN_DURATION_BEFORE_CHASING))
            {
                // Reset the Quarks Spawn Duration Timer before chasing...
                this.mSpawnDurationTimer = System.TimeSpan.Zero;


                // Start the Quark chasing the player...
                SetupQuark_ForTurningTowardsPlayerBehavior(game_time);
            }


            // Update Invincible timer...
            UpdateInvincibleTimer(game_time);
        }





        //--------------------
        // State - chase-player
        //--------------------
        private void UpdateQuark_TurnTowardsPlayerBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            // Get the Vertical position in which this Quark will head towards...
            mNewVerticalPosToReach = OrbitronGame.GetSpaceshipVerticalPos();


            // Update movements...
            UpdatePosition(game_time, ringworld, index);


            // Start the Quark chasing the player...
            SetupQuark_ForChasePlayerBehavior(game_time);
        }



        private void UpdateQuark_ChasePlayerBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            // Update movements...
            UpdatePosition(game_time, ringworld, index);





            // if we reach within half a second of the players position, get on another approach path...
            // or if we reach close to the players height, get on a new approach path...
            if ((System.Math.Abs(mObjectToRingPosOffset - mNewHorizontalPosToReach) <= 0.5f) ||
                (System.Math.Abs(Position.Y - mNewVerticalPosToReach) <= 0.5f))
            {
                SetupQuark_ForChasePlayerBehavior(game_time);
            }




            // Update Invincible timer...
            UpdateInvincibleTimer(game_time);
        }




        //-----------
        // Functions
        //-----------
        public override bool IsValidTimeToDie()
        {
            // Only a strictly positive timer blocks death.
            if (mInvincibileTimer > 0.0f)
            {
                return false;
            }

            return true;
        }


        public override bool IsMovingLeft()
        {
            // A zero speed, as the middle quark has while spawning, counts as not moving left.
            if (this.mHorizontalMovementSpeed < 0.0f)
            {
                return true;
            }

            return false;
        }

        public override bool IsActive()
        {
            // Every state other than inactive counts as active, including the spawn drift.
            if (this.mState != Actions.QUARK_INACTIVE_AND_WAITING)
            {
                return true;
            }

            return false;
        }

    }
}
