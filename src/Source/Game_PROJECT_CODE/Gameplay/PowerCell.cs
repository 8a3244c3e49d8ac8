using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
 //===============================================
 // * PowerCell
 //
 // * State management
 // *Movement
 //===============================================
namespace Orbitron
{
    /// <summary>
    /// A power cell spawns at a point on the ring, drifts around and up or down, flashes during its
    /// last second, and self-destructs after MAX_LIFETIME. While the replay system records, it
    /// simulates itself. Otherwise it copies its state from the replay data.
    /// </summary>
    class PowerCell : ObjectEntity
    {
        //definitions
        private const float MAX_LIFETIME = 5f; //Time in seconds
        /// <summary>
        /// Elapsed lifetime at which flashing begins. With a 5 s lifetime this leaves a 1 s
        /// flashing window.
        /// </summary>
        private const float TIME_REMAINING_BEFORE_POWER_CELL_STARTS_FLASHES = 4f; //Time in seconds
        /// <summary>
        /// Visibility toggles every 100 ms, which gives about ten toggles (five on/off cycles) in
        /// the 1 s window.
        /// </summary>
        private const float POWER_CELL_FLASH_TIME_INTERVAL = 100f; //Time in milliseconds

        //definitions
        private const float POWERCELL_SPIN_SPEED = 0.1f;
        /// <summary>
        /// Added to the ring angle offset mObjectToRingPosOffset on each update, after passing
        /// through GetFrameBasedTimer.
        /// </summary>
        private const float POWERCELL_MIN_HORIZ_MOVEMENT_SPEED = 0.0005f;
        private const float POWERCELL_MAX_HORIZ_MOVEMENT_SPEED = 0.0007f;
        private const float POWERCELL_MIN_VERT_MOVEMENT_SPEED = 1f;
        private const float POWERCELL_MAX_VERT_MOVEMENT_SPEED = 1.5f;
        /// <summary>
        /// Vertical movement is clamped to the range -410 to 355.
        /// </summary>
        private const float POWERCELL_TOP_MOST_VERTICAL_POSITION = 355f;
        private const float POWERCELL_BOTTOM_MOST_VERTICAL_POSITION = -410f;

        /// <summary>
        /// Within this distance of the ship, the cell is pulled toward it both vertically and
        /// around the ring.
        /// </summary>
        private const float MIN_DISTANCE_TO_ENGAGE_SUCKAGE = 200f;
        private const float SUCKAGE_HORIZ_SPEED_WHEN_CLOSE_TO_SHIP = 5f * 0.001f;
        private const float SUCKAGE_VERT_SPEED_WHEN_CLOSE_TO_SHIP = 20f;

        //data
        private Actions mState = Actions.POWERCELL_INACTIVE_AND_WAITING;
        private float mSpin = 0;
        private float mVerticalMovementSpeed = 0f;
        private float mPowerCellFlashTimer = 0f;
        private TimeSpan mLifetimeTimer = TimeSpan.Zero;
        private bool mPowerCellHidden = true;

        //action enums
        public enum Actions
        {
            POWERCELL_INACTIVE_AND_WAITING = 0,
            POWERCELL_SPAWNED,

            /// <summary>
            /// Count must stay last so it equals the number of real states.
            /// </summary>
            Count //Must be the last value in the enum.  This finds the number of objects in this enum
        } //end Actions Enum

        // * Initialize - PowerCell Class
        // *
        // * Initializes any variables or textures on an object entity level here
        // *
        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, String path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            //Set the game reference
            OrbitronGame = orbitron_game;

            //Set the model and its mesh
            Model = orbitron_game.Content.Load<Model>(path);
            // Only the first mesh of the model is used.
            ModelMesh = Model.Meshes[0];

            //Add the scene object for the model
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;
            SetDefaultObjectVisibilityOptions();

            //Submit the scene object to the scene interface for rendering
            sceneinterface.ObjectManager.Submit(SceneObject);

            //Initialize the rest of the objects variables
            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            mObjectToRingPosOffset = 5.8831854f;
            mState = Actions.POWERCELL_INACTIVE_AND_WAITING;

            //Per class values
            mSpin = 0f;
            mHorizontalMovementSpeed = 0f;
            mInvincibileTimer = 0f;

            //Load any content that this object will need
            LoadContent(orbitron_game, sceneinterface, worldmatrix);

            //Create any particle emitters needed for this object
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        // * LoadContent - PowerCell Class
        // *
        // * Loads any content that this object entity will need
        // *
        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        } //end LoadContent

        // * UnloadContent - PowerCell Class
        // *
        // * Forces this entity to unload its content
        // *
        public override void UnloadContent()
        {
        } //end UnloadContent

        // * CreateParticles - PowerCell Class
        // *
        // * Initializes any particle emitters for this object
        // *
        public override void CreateParticles()
        {
        } //end CreateParticles

        // * GameStart - PowerCell Class
        // *
        // * Called when the game is starting
        // *
        public override void GameStart(GameTime game_time)
        {
            Disable();
        } //end GameStart

        // * GameOver - PowerCell Class
        // *
        // * Called when the game is over for the user to see
        // *
        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            //Do Nothing
        } //end HandleGameOver_SettingUpForReplay

        // * GameEnd - PowerCell Class
        // *
        // * Called when the player presses an exit support type button to exit the current game state
        // *
        public override void GameEnd()
        {
            Disable();
        } //end GameEnd

        // * Update - PowerCell Class
        // *
        // * Called to update any entities
        // *
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // When not recording, the position comes from replay data whatever the state. When
            // recording, only a spawned cell updates, and an inactive cell stays where Disable
            // left it.
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
            }
            else
        { switch (mState)
            {
                case Actions.POWERCELL_SPAWNED:
                    UpdatePowerCell_SpawnBehavior(game_time, ringworld, index);
                    break;
            } //end switch statement
        }
        } //end Update

        // * SetupPowerCell_SpawnBehavior - PowerCell Class
        // *
        // * Sets up the spawn behavior
        // *
        private void SetupPowerCell_SpawnBehavior(Vector3 origin_pos, float attacker_pos_offset, float ring_offset_pos, GameTime game_time)
        {
            mState = Actions.POWERCELL_SPAWNED;

            Position = origin_pos;

            //Update this RenderableMesh
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; ++i)
            {
                RenderableMesh rendMesh = SceneObject.RenderableMeshes[i];
                // Places every mesh at the spawn point straight away, before the first
                // CalculateRotation adds spin.
                Matrix meshToWorld = Matrix.CreateTranslation(Position);

                //For culled meshes
                rendMesh.MeshToObject = meshToWorld;
            }

            mObjectToRingPosOffset = ring_offset_pos;

            //Set a random horizontal speed
            float random_speed_min = OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_MIN_HORIZ_MOVEMENT_SPEED);
            float random_speed_max = OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_MAX_HORIZ_MOVEMENT_SPEED);
            mHorizontalMovementSpeed = RNG.GetRandomFloat(random_speed_min, random_speed_max);

            //Set him to be moving to the right or left
            if (!OrbitronGame.IsObject1LeftOfObject2(attacker_pos_offset, mObjectToRingPosOffset))
            {
                mHorizontalMovementSpeed *= -1f;
            }

            //Set a random up or down speed
            random_speed_min = OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_MIN_VERT_MOVEMENT_SPEED);
            random_speed_max = OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_MAX_VERT_MOVEMENT_SPEED);
            mVerticalMovementSpeed = RNG.GetRandomFloat(random_speed_min, random_speed_max);
            // Up or down with equal odds.
            if (RNG.GetRandomFloat(0f, 1f) < .5f)
            {
                mVerticalMovementSpeed *= -1f;
            }

            //Init this object
            mLifetimeTimer = TimeSpan.Zero;
            mPowerCellFlashTimer = 0f;
            // Restarts the flash state and makes the cell visible, since a previous lifetime may
            // have ended while it was hidden.
            mPowerCellHidden = false;
            SetDefaultObjectVisibilityOptions();
        } //end SetupPowerCell_SpawnBehavior

        // * UpdatePosition - PowerCell Class
        // *
        // * Updates the position of the power cell
        // *
        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosIfCloseToShip(game_time);
                CalculatePosition();
                CalculateRotation(game_time, ringworld);
            }
            else
            {
                // Visibility, position and mesh transform are read by index, so each index must
                // match the one used while recording.
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetPowerCellVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetPowerCellPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetPowerCellRot(index);
            }

            // Bounds are recalculated after either path so culling uses the new transform.
            SceneObject.CalculateBounds();
            UpdateAudio();
        } //end UpdatePosition

        // * CalculatePosition
        // *
        // * Calculates the new position for the power cell
        // *
        private void CalculatePosition()
        {
            //Update the position
            mObjectToRingPosOffset += mHorizontalMovementSpeed;
            RenderableMesh ringRenderMesh = SceneObject.RenderableMeshes[0];
            // The same ring offset drives both the X and Y rotations, so one value places the cell
            // on the ring.
            Matrix ringRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 newPos = OrbitronGame.RING_POSITION + (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, ringRotationMatrix) * mObjectToRingDistanceOffset);

            // Y does not follow the ring rotation. It keeps its own vertical drift and is clamped
            // to 355 at the top and -410 at the bottom.
            newPos.Y = Position.Y + mVerticalMovementSpeed;
            if (newPos.Y > POWERCELL_TOP_MOST_VERTICAL_POSITION)
            {
                newPos.Y = POWERCELL_TOP_MOST_VERTICAL_POSITION;
            }
            else if (newPos.Y < POWERCELL_BOTTOM_MOST_VERTICAL_POSITION)
            {
                newPos.Y = POWERCELL_BOTTOM_MOST_VERTICAL_POSITION;
            }
            Position = newPos;
        } //end CalculatePosition

        // * CalculateRotation
        // *
        // * Calculates the new rotation  for the power cell
        // *
        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            RenderableMesh softwareMesh = SceneObject.RenderableMeshes[0];

            Matrix parentToWorld = Matrix.CreateTranslation(Position);
            Matrix invisibleSphereTrans = Matrix.CreateRotationX(-1.6f);
            // Spin direction follows the horizontal direction. mSpin is in degrees and is
            // converted to radians below.
            if (mHorizontalMovementSpeed > 0f)
            {
                mSpin += game_time.ElapsedGameTime.Milliseconds * OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_SPIN_SPEED);
            }
            else
            {
                mSpin -= game_time.ElapsedGameTime.Milliseconds * OrbitronGame.GetFrameBasedTimer(game_time, POWERCELL_SPIN_SPEED);
            }

            float theta = MathHelper.ToRadians(mSpin);
            invisibleSphereTrans *= Matrix.CreateRotationZ(theta);
            invisibleSphereTrans *= Matrix.CreateRotationY(theta);
            invisibleSphereTrans *= Matrix.CreateRotationX(theta);
            Matrix result = invisibleSphereTrans;

            // Rotates in place first, then translates to Position, following XNA's row-vector
            // order.
            softwareMesh.MeshToObject = result * parentToWorld;
        } //end CalculateRotation

        // * UpdatePosIfCloseToShip - PowerCell Class
        // *
        // * Updates the position of the power cell if its close to the player
        // *
        private void UpdatePosIfCloseToShip(GameTime game_time)
        {
            if (OrbitronGame.IsPlayerDead())
            {
                return; //Do not cause a player death by suckage
            }

            //Get the spaceships position
            Vector3 spaceshipPos = OrbitronGame.GetSpaceshipPos();
            float spaceshipHorizOffset = OrbitronGame.GetSpaceshipHorizontalPosOffset();
            // Both ring offsets are passed through the same wrap handling before they are
            // compared.
            spaceshipHorizOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(spaceshipHorizOffset);

            //Determine if the power cell needs to engage suckage
            float distToSpaceship = Vector3.Distance(spaceshipPos, Position);
            Vector3 thisPowerCellPos = Position;
            if (distToSpaceship < MIN_DISTANCE_TO_ENGAGE_SUCKAGE)
            {
                //Vertical
                float vertSpeed = OrbitronGame.GetFrameBasedTimer(game_time, SUCKAGE_VERT_SPEED_WHEN_CLOSE_TO_SHIP);
                // Moves only when the gap exceeds one step, so the cell does not overshoot and
                // jitter. For example, a gap of 8 with a step of 20 leaves it still.
                if (Math.Abs(thisPowerCellPos.Y - spaceshipPos.Y) > vertSpeed)
                {
                    if (spaceshipPos.Y > Position.Y)
                    {
                        thisPowerCellPos.Y += vertSpeed;
                    }
                    else
                    {
                        thisPowerCellPos.Y -= vertSpeed; ;
                    }
                    Position = thisPowerCellPos;
                }

                //Horizontal
                mObjectToRingPosOffset = OrbitronGame.HandlePositionOffsetAroundRingWrapping(mObjectToRingPosOffset);
                float horizSpeed = OrbitronGame.GetFrameBasedTimer(game_time, SUCKAGE_HORIZ_SPEED_WHEN_CLOSE_TO_SHIP);
                if (Math.Abs(spaceshipHorizOffset - mObjectToRingPosOffset) > horizSpeed)
                {
                    // Moves the ring offset by one step toward the ship, and only when the angular
                    // gap exceeds that step.
                    if (OrbitronGame.IsObject1LeftOfObject2(spaceshipHorizOffset, mObjectToRingPosOffset))
                    {
                        mObjectToRingPosOffset -= horizSpeed;
                    }
                    else
                    {
                        mObjectToRingPosOffset += horizSpeed;
                    }
                }
            } //end if


        } //end UpdatePosIfCloseToShip

        // * Enable - PowerCell Class
        // *
        // * Activates this object
        // *
        public override void Enable(GameTime game_time)
        {
           
        } //end Enable

        // * Disable - PowerCell Class
        // *
        // * Destroys this object, usually after it has gone off screen
        // *
        public override void Disable()
        {
            // A disabled cell is parked at the origin with its meshes moved there and is hidden.
            Position = Vector3.Zero;

            for (int i = 0; i < SceneObject.RenderableMeshes.Count; ++i)
            {
                RenderableMesh rendMesh = SceneObject.RenderableMeshes[i];
                Matrix meshToWorld = Matrix.CreateTranslation(Position);
                rendMesh.MeshToObject = meshToWorld;
            }

            SceneObject.Visibility = ObjectVisibility.None;
            if (mState != Actions.POWERCELL_INACTIVE_AND_WAITING)
            {
                mState = Actions.POWERCELL_INACTIVE_AND_WAITING;
            }
        } //end Disable

        // * UpdatePowerCell_SpawnBehavior
        // *
        // * Moves the spawned powercell in its respective direction
        // * And destroys it after awhile
        // *
        private void UpdatePowerCell_SpawnBehavior(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePowerCellFlashing(game_time);
            UpdatePosition(game_time, ringworld, index);
            UpdateInvincibleTimer(game_time);
            UpdateLifetime(game_time);
        } //end UpdatePowerCell_SpawnBehavior

        // * UpdateLifetime - PowerCell Class
        // *
        // * Updates this power cells lifetime
        // *
        private void UpdateLifetime(GameTime gameTime)
        {
            mLifetimeTimer += gameTime.ElapsedGameTime;
            if (mLifetimeTimer > TimeSpan.FromSeconds(MAX_LIFETIME))
            {
                //Play self destruct sound
                if (OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !OrbitronGame.mcAudioManager.IsPlaying("SND_PowerCells_SelfDestruct"))
                {
                    OrbitronGame.mcAudioManager.Play3DCue("SND_PowerCells_SelfDestruct", OrbitronGame.GetAudioCameraObject());
                }
                // Uses Position before Disable resets it to zero.
                OrbitronGame.Do_BlastWave_SpawnEffect(Position);
                Disable();
            }
        } //end UpdateLifetime

        // * PlayerRespawns - PowerCell Class
        // *
        // * Called when the player respawns
        // *
        public override void PlayerRespawns(GameTime game_time)
        {
            //Do Nothing?
        } //end PlayerRespawns

        // * IsValidTimeToDie - PowerCell Class
        // *
        // * Returns false if object is currently in invincible state, true otherwise
        // *
        public override bool IsValidTimeToDie()
        {
            // Positive while invincible. Dying is refused until the timer reaches 0 or below.
            if (mInvincibileTimer > 0f)
            {
                return false;
            }
            return true;
        } //end IsValidTimeToDie

        // * SpawnPowercell - PowerCell Class
        // *
        // * Activates this power cell
        // *
        public void SpawnPowerCell(Vector3 origin_pos, float attacker_pos_offset, float ring_offset_pos, GameTime game_time)
        {
            SetupPowerCell_SpawnBehavior(origin_pos, attacker_pos_offset, ring_offset_pos, game_time);
            // Set after setup, which zeroes the timer, so the first flash toggle waits a full
            // interval.
            mPowerCellFlashTimer = POWER_CELL_FLASH_TIME_INTERVAL;
        }

        // * UpdatePowerCellFlashing - PowerCell Class
        // *
        // * Makes the power cell flash when they are close to destruction
        // *
        private void UpdatePowerCellFlashing(GameTime game_time)
        {
            // No flashing during the first 4 s of life.
            if (mLifetimeTimer < TimeSpan.FromSeconds(TIME_REMAINING_BEFORE_POWER_CELL_STARTS_FLASHES))
            {
                return;
            }

            Vector3 newColor = Vector3.Zero;
            float milliseconds = game_time.ElapsedGameTime.Milliseconds;
            mPowerCellFlashTimer -= OrbitronGame.GetFrameBasedTimer(game_time, milliseconds);
            if (mPowerCellFlashTimer < 0)
            {
                if (!mPowerCellHidden)
                {
                    mPowerCellHidden = true;
                }
                else
                {
                    mPowerCellHidden = false;
                }
                mPowerCellFlashTimer = POWER_CELL_FLASH_TIME_INTERVAL;
            }

            // The mesh is hidden when mPowerCellHidden is false and shown when it is true.
            if (!mPowerCellHidden)
            {
                SceneObject.Visibility = ObjectVisibility.None;
            }
            else
            {
                SetDefaultObjectVisibilityOptions();
            }
        } //end UpdatePowerCellFlashing

        // * IsMovingLeft - PowerCell Class
        // *
        // * Returns true if this power cell entity is moving left
        // *
        public override bool IsMovingLeft()
        {
            // Zero speed counts as moving right.
            return mHorizontalMovementSpeed < 0;
        } //end IsMovingLeft

        // * IsActive - PowerCell Class
        // *
        // * Returns true if this powerup entity is active, false otherwise
        // *
        public override bool IsActive()
        {
            if (mState == Actions.POWERCELL_INACTIVE_AND_WAITING)
            {
                return false;
            }
            return true;
        } //end IsActive
    } //end PowerCell
} //end Orbitron Namespace
