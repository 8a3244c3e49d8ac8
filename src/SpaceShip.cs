using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Orbitron
{
    class SpaceShip : ObjectEntity
    {
        //### CONSTS ################################
        const bool USE_NEW_TRAIL_SYSTEM = false;

        //### LOAD TIME CONSTS ################################
        const float INVINCIBLE_TIME_WHEN_SPAWNED = 2500f;// milliseconds

        const float SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME = 1.0f;
        const float SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME_FOR_BANKING = 0.35f;
        const float SHIP_VERTICAL_SPEED_DECREASE_PER_FRAME = 1.75f;
        const float SHIP_MAX_VERTICAL_SPEED = 16f;
        const float SHIP_MAX_VERTICAL_SPEED_FOR_BANKING = 18f;
        const float SHIP_TOP_MOST_VERTICAL_POS = 460f;
        const float SHIP_BOTTOM_MOST_VERTICAL_POS = -460f;

        const float SHIP_SPEED_INCREASE_PER_FRAME = 0.0003f;
        const float SHIP_SPEED_DECREASE_PER_FRAME = 0.0003f;
        const float SHIP_MAX_NORMAL_SPEED = 0.0045f;
        const float SHIP_BANKING_SPEED = 3.6f;

        const float BOOSTGATE_SHIP_SPEED_BOOST = 0.03f;
        const float BOOSTGATE_MAX_ACTIVE_TIME = 1500f;
        const float BOOSTGATE_INVINCIBLE_TIME_AFTER_BOOST = 2000f;// milliseconds = 2 seconds

        const int MAX_SHIP_PROJECTILES = 16;// max concurrent projectiles

        public const int MAX_POWER_SHOTS = 2;// max concurrent
        const int DEFAULT_POWER_WHEN_GAME_STARTS__RETAIL = 10;
        const int DEFAULT_POWER_WHEN_GAME_STARTS__TRIAL = 25;

        const float SHIP_REVERSE_ANIMATION_AMOUNT = 1.6f;
        const float SHIP_REVERSE_ANIMATION_SPEED = 0.35f;

        const float SHIP_ANGLE_WHEN_DEAD_SPEED = 0.2f;

        //### TRUBO CONSTS ################################
        const float TURBO_MULTIPLIER = 2.0f;
        const float TURBO_SPEED_HORIZONTAL_MULTIPLIER = 1.5f;
        const float TURBO_SPEED_VERTICAL_MULTIPLIER = 1.5f;
        const int TURBO_NUM_POWER_CELLS_PER_USAGE = 1;

        const int MILLISECOND = 66;
        const int MILLISECONDS_PER_SECOND = 60 * 66;
        const int NUM_CELLS_PER_SECOND = 4;
        const int TURBO_TIME_REQUIRED_PER_POWER_CELL_USAGE = MILLISECONDS_PER_SECOND / NUM_CELLS_PER_SECOND;// milliseconds
        public float SHIP_THRUST_AND_FIRE_OFFSET_FROM_CENTER__NORMAL = 5f;
        float SHIP_THRUST_AND_FIRE_OFFSET_FROM_CENTER__TURBO = 2f;

        //### MATERIAL ################################
        public SceneObject mSpaceShip_Red;
        public SceneObject mSpaceShip_Blue;

        public Model mSpaceShip_RedModel;
        public Model mSpaceShip_BlueModel;


        //### PARTICLE SYSTEMS ################################
        string mShipFireAudioName = "";

        //### DYNAMIC DATA ################################
        public List<ShipProjectile> mProjectiles;
        public List<PowerShot> mPowerShots;
        public float mVerticalMovement;
        public float mShipReverseAnimation = -1.6f;
        public int mShipProjectile_FiringIndex = -1;// This index is quried from OrbitronGame
        bool mIsMovingLeft;
        bool mIsMovingUp;
        public float mShipVerticalSpeedIncreasePerFrame;
        float mShipVerticalSpeedIncreasePerFrame_ForBanking;

        public float mShipSpeedIncreasePerFrame;
        float mInitial_ObjectToRingDistanceOffset;

        Vector3 mEnginePositionForTrail = Vector3.Zero;
        Vector3 mEnginePositionForLensFlare = Vector3.Zero;

        bool mNeedToDisableMotionBlur;
        public float mBoostgateActiveTime;
        float BOOSTGATE_TIME_AFTER_BOOST_UNTIL_FADE_TO_WHITE = 200f;
        float BOOSTGATE_TIME_AFTER_BOOST_UNTIL_AUTO_BOMB = 300f;

        float mBoostGateBombTimer;

        float mShipThrustAndFireOffsetFromCenter;

        public int mDefaultPowerWhenGameStarts;

        float mShipAngleWhenDead;

        // ### SHIELD ################################
        public ShipShield mShipShield;

        // ### FIRE ################################
        bool mShipFireRequested;
        bool mPowerShotRequested;

        public int mWaveBombRequestType;
        bool mBoostGateBombRequested;

        public bool mShipProjectile_IsFiringPowerShot;

        //### TRUBO ################################
        TimeSpan mTurboActiveTimer = TimeSpan.FromSeconds(0);
        public int mTotalNumPowerCellsPickedUp;
        public bool mShipIsInTopOrBottomBuffer;

        //### PARTICLE SYSTEMS ################################
        PrirodorTrailParticleSystem mcThrustParticleSystem;

        //### TRUBO ################################
        bool mTurboActive;
        public bool mHasUsedTurboThisGame;

        //*************************************************
        // Public

        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;
            Model = null;
            ModelMesh = null;

            mSpaceShip_RedModel = orbitron_game.Content.Load<Model>("Models/ShipRed");
            ModelMesh model_mesh = mSpaceShip_RedModel.Meshes[0];
            mSpaceShip_Red = new SceneObject(model_mesh);

            mSpaceShip_BlueModel = orbitron_game.Content.Load<Model>("Models/ShipBlue");
            model_mesh = mSpaceShip_BlueModel.Meshes[0];
            mSpaceShip_Blue = new SceneObject(model_mesh);

            mShipFireAudioName = "SND_PlayerShip_Fire01";

            mSpaceShip_Red.World = worldmatrix;
            mSpaceShip_Blue.World = worldmatrix;
            sceneinterface.ObjectManager.Submit(mSpaceShip_Red);
            sceneinterface.ObjectManager.Submit(mSpaceShip_Blue);

            SceneObject = mSpaceShip_Red;// DEFAULT
            Model = mSpaceShip_RedModel;
            SetDefaultObjectVisibilityOptions();

            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            mInitial_ObjectToRingDistanceOffset = mObjectToRingDistanceOffset;// record off

            mHorizontalMovementSpeed = 0f;
            mInvincibileTimer = 0f;

            mEnginePositionForTrail = Vector3.Zero;
            mEnginePositionForLensFlare = Vector3.Zero;

            mDefaultPowerWhenGameStarts = 0;

            mHasUsedTurboThisGame = false;

            mShipIsInTopOrBottomBuffer = false;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);

            //Setup Particles
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.RenderedAll;

            SetBlueShipVisibility(true);
            SetRedShipVisibility(true);
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            mProjectiles = new List<ShipProjectile>();
            for (int i = 0; i < MAX_SHIP_PROJECTILES; i++)
            {
                ShipProjectile temp_laser = new ShipProjectile();
                temp_laser.Initialize(orbitron_game, sceneinterface, "Models/missile", OrbitronGame.msWorldMatrix, mObjectToRingDistanceOffset);
                mProjectiles.Add(temp_laser);
            }

            mPowerShots = new List<PowerShot>();
            for (int i = 0; i < MAX_POWER_SHOTS; i++)
            {
                PowerShot temp_powershot = new PowerShot();
                temp_powershot.Initialize(orbitron_game, sceneinterface, "Models/missile", OrbitronGame.msWorldMatrix, mObjectToRingDistanceOffset);
                temp_powershot.SetLensFlareIndex(i);
                temp_powershot.SetLensFlareState();
                mPowerShots.Add(temp_powershot);
            }

            mShipShield = new ShipShield();
            mShipShield.Initialize(orbitron_game, sceneinterface, "Models/ShipShield", OrbitronGame.msWorldMatrix, mObjectToRingDistanceOffset);
        }

        public override void UnloadContent()
        {
            if (mcThrustParticleSystem != null)
            {
                mcThrustParticleSystem.Destroy();
            }

            mProjectiles.Clear();
            mPowerShots.Clear();

            mShipShield = null;
        }

        public override void CreateParticles()
        {
#if !XBOX
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                mcThrustParticleSystem = new PrirodorTrailParticleSystem(OrbitronGame);
                mcThrustParticleSystem.DrawOrder = 201;
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcThrustParticleSystem);
                mcThrustParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                mcThrustParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = DPSF.AutoMemoryManagerModes.DisableAutoMemoryManager;

                for (int i = 0; i < MAX_SHIP_PROJECTILES; i++)
                {
                    mProjectiles[i].CreateParticles();
                }

                for (int i = 0; i < MAX_POWER_SHOTS; i++)
                {
                    mPowerShots[i].CreateParticles();
                }
            }
#endif
        }

        public override void GameStart(GameTime game_time)
        {
            SetDefaultObjectVisibilityOptions();
            HideTheOtherShip();

            // Damn projectiles
            for (int i = 0; i < mProjectiles.Count; i++)
            {
                mProjectiles[i].GameStart(game_time);
            }

            // Damn power shots
            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].GameStart(game_time);
            }

            // Enable free ammo
            mDefaultPowerWhenGameStarts = DEFAULT_POWER_WHEN_GAME_STARTS__RETAIL;
            // Give free ammo during trial mode
            if (OrbitronGame.IsTrialMode())
            {
                mDefaultPowerWhenGameStarts = DEFAULT_POWER_WHEN_GAME_STARTS__TRIAL;
            }

            for (int i = 0; i < mDefaultPowerWhenGameStarts; i++)
            {
                mPowerShots[0].IncrementPower();
            }

            mHasUsedTurboThisGame = false;

            // Dumb but what evers
            PlayerRespawns(game_time);

            mTotalNumPowerCellsPickedUp = 0;

            mShipThrustAndFireOffsetFromCenter = SHIP_THRUST_AND_FIRE_OFFSET_FROM_CENTER__NORMAL;

            if (IsChosenShipRed())
            {
                mcThrustParticleSystem.TrailStartColor = Color.Red;
                mcThrustParticleSystem.TrailEndColor = Color.Yellow;
            }
            else
            {
                mcThrustParticleSystem.TrailStartColor = Color.Blue;
                mcThrustParticleSystem.TrailEndColor = Color.Green;
            }

            mShipIsInTopOrBottomBuffer = false;

            OrbitronGame.SetLensFlareActiveState_ForShipsEngine(true);
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            // Damn power shots
            DisableAllPowerShots();

            // No more boost gate active
            DisableShipBeingBoosted();
        }

        public void ReplayFromTheBeginning()
        {
            mcThrustParticleSystem.mShouldHideEffect = true;
        }

        public override void GameEnd()
        {
            Disable();
            mShipShield.Disable();

            for (int i = 0; i < mProjectiles.Count; i++)
            {
                mProjectiles[i].GameEnd();
            }

            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].GameEnd();
            }

            OrbitronGame.gBOOSTGATE_CAMERA_2 = false;// This way the boost gate for this didn't get screwed up
        }

        //=============================================
        /// <summary>
        /// Update is called when the game is active and the EntityManager.Update is called
        /// </summary>
        /// <param name="game_time">an object retreived from the EntityManager</param>
        //=============================================
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            mShipProjectile_FiringIndex = -1;
            mShipProjectile_IsFiringPowerShot = false;

            if (OrbitronGame.mPlayerIsDead == true)
            {
                mObjectToRingDistanceOffset += 5f;
            }

            UpdatePosition(game_time, ringworld);

            for (int i = 0; i < mProjectiles.Count; i++)
            {
                mProjectiles[i].Update(game_time, ringworld, i);
            }

            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].Update(game_time, ringworld, i);
            }

            UpdateInvincibleTimer(game_time);

            mShipShield.SetPosition(Position);
            mShipShield.SetInvincibileTimer(mInvincibileTimer);

            mShipShield.Update(game_time, ringworld, index);

            // No need to calculate such protty stuff if we are replaying
            if (OrbitronGame.IsReplaySystemRecording() == false)
            {
                return;
            }

            // Turbo system is second because we are dependent upon the boost system
            UpdateTurbo(game_time);
            UpdateBoost(game_time);

            if (OrbitronGame.mPlayerIsDead == true)
            {
                mShipAngleWhenDead += OrbitronGame.GetFrameBasedTimer(game_time, SHIP_ANGLE_WHEN_DEAD_SPEED);

                if (mIsMovingUp == true)
                {
                    mVerticalMovement += OrbitronGame.GetFrameBasedTimer(game_time, 0.6f);
                }
                else
                {
                    mVerticalMovement -= OrbitronGame.GetFrameBasedTimer(game_time, 0.6f);
                }
            }

            if (mIsMovingLeft == true)
            {
                mShipReverseAnimation += SHIP_REVERSE_ANIMATION_SPEED;
                if (mShipReverseAnimation > SHIP_REVERSE_ANIMATION_AMOUNT)
                {
                    mShipReverseAnimation = SHIP_REVERSE_ANIMATION_AMOUNT;
                }
            }
            else
            {
                mShipReverseAnimation -= SHIP_REVERSE_ANIMATION_SPEED;
                if (mShipReverseAnimation < -SHIP_REVERSE_ANIMATION_AMOUNT)
                {
                    mShipReverseAnimation = -SHIP_REVERSE_ANIMATION_AMOUNT;
                }
            }
        }

        void UpdatePosition(GameTime game_time, SceneObject ringworld)
        {
            if (OrbitronGame.IsReplaySystemRecording() == true)
            {
                CalculatePosition(ringworld);
                CalculateRotation(game_time, ringworld);

                if (mShipFireRequested == true)
                {
                    mShipFireRequested = false;
                    int fire_index = -1;
                    HandleShipFireRequest(mObjectToRingPosOffset, Position.Y, mIsMovingLeft, fire_index);
                }

                if (mPowerShotRequested == true)
                {
                    mPowerShotRequested = false;
                    int fire_index = -1;
                    HandlePowerShotRequest(mObjectToRingPosOffset, Position.Y, mIsMovingLeft, fire_index);
                }

                // Bad form... but better to just release everything in a row
                if (mWaveBombRequestType != 0)
                {
                    HandleWaveBombRequest(game_time);
                    mWaveBombRequestType = 0;
                }

                if (mBoostGateBombRequested == true)
                {
                    mBoostGateBombRequested = false;
                    HandleBoostGateBombRequest(game_time);
                    OrbitronGame.DisableMotionBlurOnRing();
                }
            }
            else
            {
                Position = OrbitronGame.GetSpaceshipPos();
                CalculateEngineFlarePosition();
                CalculateTrailPosition();

                Matrix ship_rot = OrbitronGame.mReplaySystem.GetShipRot();
                for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
                {
                    SceneObject.RenderableMeshes[i].MeshToObject = ship_rot;
                }

                int fire_index = OrbitronGame.mReplaySystem.GetSpaceshipProjectileFiringIndex();
                if (fire_index != -1)
                {
                    HandleShipFireRequest(OrbitronGame.mReplaySystem.GetShipObjectToRingPosOffset(), Position.Y,
                                          OrbitronGame.mReplaySystem.GetShipIsMovingLeft(), fire_index);
                }

                if (OrbitronGame.mReplaySystem.GetIsSpaceshipPowerShotFiring() == true)
                {
                    fire_index = 0;
                    HandlePowerShotRequest(OrbitronGame.mReplaySystem.GetShipObjectToRingPosOffset(), Position.Y,
                                           OrbitronGame.mReplaySystem.GetShipIsMovingLeft(), fire_index);
                }
            }

            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                SceneObject.CalculateBounds();// We need bounding spheres for the lens light dot to work properly
            }

            UpdateAudio();
        }

        void CalculatePosition(SceneObject ringworld)
        {
            Matrix m = OrbitronGame.RING_ROTATION_MATRIX;
            Vector3 pos = Vector3.Zero;

            Matrix rotation = m * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            pos = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, rotation) * mObjectToRingDistanceOffset;
            pos.Y += mVerticalMovement;

            Position = pos;
            CalculateEngineFlarePosition();
            CalculateTrailPosition();
        }

        void CalculateEngineFlarePosition()
        {
            if (OrbitronGame.IsPlayerDead() == true)
            {
                mEnginePositionForLensFlare = Vector3.Zero;
                return;
            }

            // HACK TO DEAL WITH PLAYBACK
            float obj_to_ring_offset = mObjectToRingPosOffset;
            float obj_y_pos = Position.Y;
            bool obj_is_moving_left = IsMovingLeft();
            if (OrbitronGame.IsReplaySystemRecording() == false)
            {
                obj_to_ring_offset = OrbitronGame.mReplaySystem.GetShipObjectToRingPosOffset();
                obj_y_pos = OrbitronGame.mReplaySystem.GetShipPos().Y;
                obj_is_moving_left = OrbitronGame.mReplaySystem.GetShipIsMovingLeft();
            }

            float horiz_offset = 0f;
            float horiz_offset_amount = 0.01f;
            if (obj_is_moving_left == true)
            {
                horiz_offset = obj_to_ring_offset + horiz_offset_amount;
            }
            else
            {
                horiz_offset = obj_to_ring_offset - horiz_offset_amount;
            }

            Matrix rotation = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(horiz_offset) * Matrix.CreateRotationY(horiz_offset);
            Vector3 engine_lesn_flare = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, rotation) * mObjectToRingDistanceOffset;
            engine_lesn_flare.Y = obj_y_pos;
            mEnginePositionForLensFlare = engine_lesn_flare;
        }

        void CalculateTrailPosition()
        {
            mEnginePositionForTrail = Position;
        }

        void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            //Rotate to face the right direction

            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh temp_mesh = SceneObject.RenderableMeshes[i];

                Matrix translation = Matrix.CreateTranslation(Position);

                Matrix rotation_x = Matrix.CreateRotationX(-SHIP_REVERSE_ANIMATION_AMOUNT);

                Vector3 direction = OrbitronGame.RING_POSITION - Position;
#if XBOX
                float final_angle2 = (float)Math.Atan2(direction.X, direction.Z);
#else
                float final_angle2 = (float)Math.Atan2(direction.X, direction.Z);
#endif
                final_angle2 += mShipReverseAnimation;
                if (OrbitronGame.mPlayerIsDead == true)
                {
                    final_angle2 += mShipAngleWhenDead;
                }

                float banking_percentage = Math.Abs(mShipVerticalSpeedIncreasePerFrame_ForBanking / SHIP_MAX_VERTICAL_SPEED_FOR_BANKING);
                float ship_banking_speed = MathHelper.Lerp(0, SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME_FOR_BANKING, banking_percentage);
                float final_angle = ship_banking_speed * SHIP_BANKING_SPEED;

                if ((mIsMovingLeft == false && mShipVerticalSpeedIncreasePerFrame_ForBanking > 0f) ||
                   (mIsMovingLeft == true && mShipVerticalSpeedIncreasePerFrame_ForBanking <= 0f))
                {
                    final_angle = -final_angle;
                }

                Matrix rotation_z = Matrix.CreateRotationZ(final_angle);
                Matrix rotation_y = Matrix.CreateRotationY(final_angle2);

                rotation_x *= rotation_z;
                rotation_x *= rotation_y;

                temp_mesh.MeshToObject = rotation_x * translation;
            }
        }

        public void UpdateParticles()
        {
            if (OrbitronGame.mGameState != OrbitronGame.Actions.GAMESTATE_GAME)
            {
                // No more particle updating just kill everything
                return;
            }

            if (mcThrustParticleSystem == null || mcThrustParticleSystem.IsInitialized == false)
            {
                return;
            }

            for (int i = 0; i < mProjectiles.Count; i++)
            {
                mProjectiles[i].UpdateParticles();
            }

            if (OrbitronGame.IsShipBeingBoostgated())
            {
                return;
            }

            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].UpdateParticles();
            }

            mcThrustParticleSystem.Emitter.PositionData.Position = mEnginePositionForLensFlare / 10f;
        }

        public Vector3 GetEnginePositionForLensFlare()
        {
            return mEnginePositionForLensFlare;
        }

        #region Retail Logic Stuff 
        public override void Enable(GameTime game_time)
        {
        }
        #endregion

        public override void Disable()
        {
            mShipSpeedIncreasePerFrame = 0f;
            mObjectToRingPosOffset = 0f;

            mBoostgateActiveTime = 0f;
            mBoostGateBombTimer = 0f;

            Position = Vector3.Zero;
            for (int i = 0; i < SceneObject.RenderableMeshes.Count; i++)
            {
                RenderableMesh temp_mesh = SceneObject.RenderableMeshes[i];

                Matrix translation = Matrix.CreateTranslation(Position);
                temp_mesh.MeshToObject = translation;
            }
            SceneObject.Visibility = ObjectVisibility.Never;

            if (mcThrustParticleSystem != null)
            {
                mcThrustParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
                mcThrustParticleSystem.RemoveAllParticles();
            }

            for (int i = 0; i < mProjectiles.Count; i++)
            {
                mProjectiles[i].Disable();
            }

            // Power Shots
            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].Disable();
            }

            OrbitronGame.SetLensFlareActiveState_ForShipsEngine(false);
        }

        //*************************************************
        // Movement

        public void HandleShipMovingUp(GameTime game_time)
        {
            if (OrbitronGame.IsReplaySystemRecording() == false)
            {
                return;
            }

            if (OrbitronGame.IsSurvivalMode() && OrbitronGame.IsGameOver())
            {
                return;
            }

            float SHIP_VERTICAL_SPEED_INCREASE = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME);
            float SHIP_MAX_SPEED = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_VERTICAL_SPEED);

            if (mTurboActive == true)
            {
                float turbo_speed_multiplier = OrbitronGame.GetFrameBasedTimer(game_time, TURBO_SPEED_HORIZONTAL_MULTIPLIER);
                SHIP_VERTICAL_SPEED_INCREASE *= turbo_speed_multiplier;

                float max_speed_multiplier = SHIP_MAX_SPEED * TURBO_MULTIPLIER;
                SHIP_MAX_SPEED = OrbitronGame.GetFrameBasedTimer(game_time, max_speed_multiplier);
            }

            if (mIsMovingUp == false)
            {
                mShipVerticalSpeedIncreasePerFrame = -(mShipVerticalSpeedIncreasePerFrame / 2f);
            }
            mIsMovingUp = true;

            float ship_y = SceneObject.RenderableMeshes[0].MeshToObject.Translation.Y;
            float ship_incr = mShipVerticalSpeedIncreasePerFrame * (SHIP_VERTICAL_SPEED_INCREASE * 20f);

            if (ship_y < (SHIP_TOP_MOST_VERTICAL_POS - ship_incr))
            {
                mShipVerticalSpeedIncreasePerFrame += SHIP_VERTICAL_SPEED_INCREASE;

                if (mShipVerticalSpeedIncreasePerFrame > SHIP_MAX_SPEED)
                {
                    mShipVerticalSpeedIncreasePerFrame = SHIP_MAX_SPEED;
                }

                if (mShipIsInTopOrBottomBuffer == false)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking += SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME_FOR_BANKING;
                    float max_speed_for_banking = SHIP_MAX_VERTICAL_SPEED_FOR_BANKING;
                    if (mShipVerticalSpeedIncreasePerFrame_ForBanking > max_speed_for_banking)
                    {
                        mShipVerticalSpeedIncreasePerFrame_ForBanking = max_speed_for_banking;
                    }
                }

                mVerticalMovement += mShipVerticalSpeedIncreasePerFrame;
            }
            else
            {
                HandleShipNoLongerMovingUpOrDown(game_time);
                mShipIsInTopOrBottomBuffer = true;
            }
        }

        public void HandleShipMovingDown(GameTime game_time)
        {
            if (OrbitronGame.IsReplaySystemRecording() == false)
            {
                return;
            }

            if (OrbitronGame.IsSurvivalMode() && OrbitronGame.IsGameOver())
            {
                return;
            }

            float SHIP_VERTICAL_SPEED_INCREASE = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME);
            float SHIP_MAX_SPEED = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_VERTICAL_SPEED);

            if (mTurboActive == true)
            {
                float turbo_speed_multiplier = OrbitronGame.GetFrameBasedTimer(game_time, TURBO_SPEED_HORIZONTAL_MULTIPLIER);
                SHIP_VERTICAL_SPEED_INCREASE *= turbo_speed_multiplier;

                float max_speed_multiplier = SHIP_MAX_SPEED * TURBO_MULTIPLIER;
                SHIP_MAX_SPEED = OrbitronGame.GetFrameBasedTimer(game_time, max_speed_multiplier);
            }

            if (mIsMovingUp == true)
            {
                mShipVerticalSpeedIncreasePerFrame = -(mShipVerticalSpeedIncreasePerFrame / 2f);
            }
            mIsMovingUp = false;

            float ship_y = SceneObject.RenderableMeshes[0].MeshToObject.Translation.Y;
            float ship_incr = mShipVerticalSpeedIncreasePerFrame * (SHIP_VERTICAL_SPEED_INCREASE * 20f);

            if (ship_y > (int)(SHIP_BOTTOM_MOST_VERTICAL_POS + ship_incr))
            {
                mShipVerticalSpeedIncreasePerFrame += SHIP_VERTICAL_SPEED_INCREASE;

                if (mShipVerticalSpeedIncreasePerFrame > SHIP_MAX_SPEED)
                {
                    mShipVerticalSpeedIncreasePerFrame = SHIP_MAX_SPEED;
                }

                // No speed reset if in the top or bottom buffer
                if (mShipIsInTopOrBottomBuffer == false)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking -= SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME_FOR_BANKING;
                    float max_speed_for_banking = -SHIP_MAX_VERTICAL_SPEED_FOR_BANKING;
                    if (mShipVerticalSpeedIncreasePerFrame_ForBanking < max_speed_for_banking)
                    {
                        mShipVerticalSpeedIncreasePerFrame_ForBanking = max_speed_for_banking;
                    }
                }

                mVerticalMovement -= mShipVerticalSpeedIncreasePerFrame;
            }
            else
            {
                HandleShipNoLongerMovingUpOrDown(game_time);
                mShipIsInTopOrBottomBuffer = true;
            }
        }

        public void HandleShipNoLongerMovingUpOrDown(GameTime game_time)
        {
            if (OrbitronGame.IsReplaySystemRecording() == false)
            {
                return;
            }

            float mod_shv_speed_decrease = SHIP_MAX_VERTICAL_SPEED;
            if (mTurboActive == true)
            {
                mod_shv_speed_decrease /= 2f;
            }
            float percentage = (mShipVerticalSpeedIncreasePerFrame / OrbitronGame.GetFrameBasedTimer(game_time, mod_shv_speed_decrease));
            float speed_decrease = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_VERTICAL_SPEED_INCREASE_PER_FRAME);
            float speed_decreased = MathHelper.Lerp(0, speed_decrease, percentage);

            if (mShipVerticalSpeedIncreasePerFrame > 0f)
            {
                mShipVerticalSpeedIncreasePerFrame -= speed_decreased;

                if (mShipVerticalSpeedIncreasePerFrame < 0f)
                {
                    mShipVerticalSpeedIncreasePerFrame = 0f;
                }

                if (mIsMovingUp == true)
                {
                    mVerticalMovement += mShipVerticalSpeedIncreasePerFrame;
                }
                else
                {
                    mVerticalMovement -= mShipVerticalSpeedIncreasePerFrame;
                }
            }

            // Bank the plane
            speed_decreased *= 2f;
            if (mIsMovingUp == true)
            {
                if (mShipVerticalSpeedIncreasePerFrame_ForBanking > 0f)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking -= speed_decreased;
                }
                if (mShipVerticalSpeedIncreasePerFrame_ForBanking < 0f)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking = 0f;
                }
            }
            else
            {
                if (mShipVerticalSpeedIncreasePerFrame_ForBanking < 0f)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking += speed_decreased;
                }
                if (mShipVerticalSpeedIncreasePerFrame_ForBanking > 0f)
                {
                    mShipVerticalSpeedIncreasePerFrame_ForBanking = 0f;
                }
            }
        }

        public void HandleShipThrustLeft(GameTime game_time)
        {
            float SHIP_SPEED_INCREASE = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_SPEED_INCREASE_PER_FRAME);
            float turbo_speed_multiplier_decrease = OrbitronGame.GetFrameBasedTimer(game_time, TURBO_SPEED_HORIZONTAL_MULTIPLIER);
            if (mIsMovingLeft == false)
            {
                if (mTurboActive == true)
                {
                    mShipSpeedIncreasePerFrame = -(SHIP_SPEED_INCREASE * turbo_speed_multiplier_decrease);
                }
                else
                {
                    mShipSpeedIncreasePerFrame = -(mShipSpeedIncreasePerFrame / 2f);
                }
            }

            float ship_speed_increase = SHIP_SPEED_INCREASE;
            float ship_max_speed = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_NORMAL_SPEED);
            if (mTurboActive == true)
            {
                ship_speed_increase = SHIP_SPEED_INCREASE * turbo_speed_multiplier_decrease;
                ship_max_speed *= TURBO_MULTIPLIER;
            }

            mIsMovingLeft = true;
            mShipSpeedIncreasePerFrame += ship_speed_increase;
            if (mShipSpeedIncreasePerFrame > ship_max_speed)
            {
                mShipSpeedIncreasePerFrame = ship_max_speed;
            }
            mObjectToRingPosOffset -= mShipSpeedIncreasePerFrame;
        }

        public void HandleShipThrustRight(GameTime game_time)
        {
            float SHIP_SPEED_INCREASE = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_SPEED_INCREASE_PER_FRAME);
            float turbo_speed_multiplier_decrease = OrbitronGame.GetFrameBasedTimer(game_time, TURBO_SPEED_HORIZONTAL_MULTIPLIER);
            if (mIsMovingLeft == true)
            {
                if (mTurboActive == true)
                {
                    mShipSpeedIncreasePerFrame = -(SHIP_SPEED_INCREASE * turbo_speed_multiplier_decrease);
                }
                else
                {
                    mShipSpeedIncreasePerFrame = -(mShipSpeedIncreasePerFrame / 2f);
                }
            }

            float ship_speed_increase = SHIP_SPEED_INCREASE;
            float ship_max_speed = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_NORMAL_SPEED);
            if (mTurboActive == true)
            {
                ship_speed_increase = SHIP_SPEED_INCREASE * turbo_speed_multiplier_decrease;
                ship_max_speed *= TURBO_MULTIPLIER;
            }

            mIsMovingLeft = false;
            mShipSpeedIncreasePerFrame += ship_speed_increase;
            if (mShipSpeedIncreasePerFrame > ship_max_speed)
            {
                mShipSpeedIncreasePerFrame = ship_max_speed;
            }
            mObjectToRingPosOffset += mShipSpeedIncreasePerFrame;
        }

        public void HandleShipNoLongerMovingLeftOrRight(GameTime game_time)
        {
            float ship_speed_max = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_NORMAL_SPEED);
            if (mTurboActive == true)
            {
                ship_speed_max *= TURBO_MULTIPLIER;
            }

            float ship_speed_decrease = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_SPEED_DECREASE_PER_FRAME);
            float percentage = (mShipSpeedIncreasePerFrame / ship_speed_max);
            float speed = MathHelper.Lerp(0, ship_speed_decrease, percentage);

            mShipSpeedIncreasePerFrame -= speed;
            if (mShipSpeedIncreasePerFrame < 0f)
            {
                mShipSpeedIncreasePerFrame = 0f;
            }

            if (mIsMovingLeft == true)
            {
                mObjectToRingPosOffset -= mShipSpeedIncreasePerFrame;
            }
            else
            {
                mObjectToRingPosOffset += mShipSpeedIncreasePerFrame;
            }
        }

        //*************************************************
        // ATTACK

        public void ShipFireRequested()
        {
            if (mBoostgateActiveTime <= 0f)
            {
                mShipFireRequested = true;
            }
        }

        public void PowerShotRequested()
        {
            if (mBoostgateActiveTime <= 0f)
            {
                mPowerShotRequested = true;
            }
        }

        public void WaveBombRequested(int request_type)
        {
            // Bomb is only legit if we have boost gate power
            if (request_type != 2 && mBoostgateActiveTime > 0f)
            {
                mWaveBombRequestType = 0;
            }

            mWaveBombRequestType = request_type;
        }

        public void HandleShipFireRequest(float projectile_to_ring_pos, float ship_y_pos, bool is_moving_left, int projectile_index)
        {
            // Center up sprite with ship

            float obj_to_ring_positional_offset = 0f;
            if (is_moving_left == true)
            {
                obj_to_ring_positional_offset -= 0.022f;
            }
            else
            {
                obj_to_ring_positional_offset += 0.022f;
            }

            projectile_to_ring_pos += obj_to_ring_positional_offset;

            if (projectile_index == -1)
            {
                for (int i = 0; i < mProjectiles.Count; i++)
                {
                    if (mProjectiles[i].IsActive() == false)
                    {
                        projectile_index = i;
                        break;
                    }
                }
            }

            if (projectile_index != -1 && projectile_index < MAX_SHIP_PROJECTILES)
            {
                if (OrbitronGame.IsReplaySystemRecording() == true)
                {
                    if (OrbitronGame.mcAudioManager != null)
                    {
                        OrbitronGame.mcAudioManager.Stop3DCue(mShipFireAudioName);
                        OrbitronGame.mcAudioManager.Play3DCue(mShipFireAudioName, OrbitronGame.GetAudioCameraObject());
                    }
                }

                mProjectiles[projectile_index].LaunchProjectile(projectile_to_ring_pos, ship_y_pos, is_moving_left);
                mShipProjectile_FiringIndex = projectile_index;
            }
        }

        public void HandlePowerShotRequest(float powershot_to_ring_pos, float ship_y_pos, bool is_moving_left, int powershot_index)
        {
            // Center up sprite with ship
            if (powershot_index == -1)
            {
                for (int i = 0; i < mPowerShots.Count; i++)
                {
                    if (mPowerShots[i].GetPower() >= mPowerShots[i].GetMaxPowerAttainable())
                    {
                        powershot_index = i;
                        mPowerShots[i].ClearPower();
                        break;
                    }
                }
            }

            if (powershot_index != -1 && powershot_index < mPowerShots.Count)
            {
                float obj_to_ring_positional_offset = 0f;
                if (is_moving_left == true)
                {
                    obj_to_ring_positional_offset -= 0.022f * 1.2f;
                }
                else
                {
                    obj_to_ring_positional_offset += 0.022f * 1.2f;
                }
                powershot_to_ring_pos += obj_to_ring_positional_offset;

                mPowerShots[powershot_index].LaunchPowerShot(powershot_to_ring_pos, ship_y_pos, is_moving_left);

#if !XBOX
                float intensity = 5f;
                float time = 0.75f;
                OrbitronGame.DoCameraShake(intensity, time);

                float gamepad_vibration_time = 1f;
                float gamepad_vibration_left_motor_power_amount = 0.6f;
                float gamepad_vibration_right_motor_power_amount = 0.6f;
                OrbitronGame.SetGamePadVibration(gamepad_vibration_time, gamepad_vibration_left_motor_power_amount, gamepad_vibration_right_motor_power_amount);
#endif

                mShipProjectile_IsFiringPowerShot = true;
            }
            else
            {
                OrbitronGame.mcAudioManager.Stop3DCue("EmptyClip");
                OrbitronGame.mcAudioManager.Play3DCue("EmptyClip", OrbitronGame.GetAudioCameraObject());
            }
        }

        public void HandleWaveBombRequest(GameTime game_time)
        {
            // If this ship is using boost then its bomb is free
            int index = -1;
            if (mWaveBombRequestType != 2)
            {
                for (int i = 0; i < mPowerShots.Count; i++)
                {
                    if (mPowerShots[i].GetPower() >= mPowerShots[i].GetMaxPowerAttainable())
                    {
                        index = i;
                        mPowerShots[i].ClearPower();
                        break;
                    }
                }
            }

            if (mWaveBombRequestType == 2 || index != -1)
            {
                OrbitronGame.DoFadeToWhite(800f, -1);// Needs to happen here or will continue titling the boost gate we just hit

                Vector3 wavebomb_effect_pos = Position / 10;
                OrbitronGame.Do_WaveBomb_FullEffect(wavebomb_effect_pos);

                if (OrbitronGame.mcAudioManager.IsPlaying("SND_Carrier_Explosion") == false)
                {
                    OrbitronGame.mcAudioManager.Play3DCue("SND_Carrier_Explosion", OrbitronGame.GetAudioCameraObject());
                }

                float destroy_range = OrbitronGame.gScreenSize_Width * 2f;
                OrbitronGame.DestroyAllActiveEnemies(false, destroy_range, Position, mObjectToRingPosOffset, true, true, game_time);

#if !XBOX
                float intensity = 5f;
                float time = 0.75f;
                OrbitronGame.DoCameraShake(intensity, time);

                float gamepad_vibration_time = 1f;
                float gamepad_vibration_left_motor_power_amount = 0.6f;
                float gamepad_vibration_right_motor_power_amount = 0.6f;
                OrbitronGame.SetGamePadVibration(gamepad_vibration_time, gamepad_vibration_left_motor_power_amount, gamepad_vibration_right_motor_power_amount);
#endif
            }
            else
            {
                OrbitronGame.mcAudioManager.Stop3DCue("EmptyClip");
                OrbitronGame.mcAudioManager.Play3DCue("EmptyClip", OrbitronGame.GetAudioCameraObject());
            }
        }

        void HandleBoostGateBombRequest(GameTime game_time)
        {
            Vector3 wavebomb_effect_pos = Position / 10;
            OrbitronGame.Do_BoostGateBomb_Effect(wavebomb_effect_pos);

            if (OrbitronGame.mcAudioManager.IsPlaying("SND_Carrier_Explosion") == false)
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_Carrier_Explosion", OrbitronGame.GetAudioCameraObject());
            }

            float destroy_range = OrbitronGame.gScreenSize_Width / 2f;
            OrbitronGame.DestroyAllActiveEnemies(false, destroy_range, Position, mObjectToRingPosOffset, true, true, game_time);


            float intensity = 3f;
            float time = 0.5f;
            OrbitronGame.DoCameraShake(intensity, time);

            float gamepad_vibration_time = 0.5f;
            float gamepad_vibration_left_motor_power_amount = 0.6f;
            float gamepad_vibration_right_motor_power_amount = 0.6f;
            OrbitronGame.SetGamePadVibration(gamepad_vibration_time, gamepad_vibration_left_motor_power_amount, gamepad_vibration_right_motor_power_amount);
        }

        //*************************************************
        // Common Functions

        public float GetShipTopMostVerticalPos()
        {
            return SHIP_TOP_MOST_VERTICAL_POS;
        }

        public float GetShipBottomMostVerticalPos()
        {
            return SHIP_BOTTOM_MOST_VERTICAL_POS;
        }

        public float GetShipMaxSpeed(GameTime game_time)
        {
            float ship_max_speed = OrbitronGame.GetFrameBasedTimer(game_time, SHIP_MAX_NORMAL_SPEED);

            if (mTurboActive == true)
            {
                ship_max_speed *= TURBO_MULTIPLIER;
            }

            return ship_max_speed;
        }

        public bool GetIsPowershotActive(int index)
        {
            return mPowerShots[index].IsActive();
        }

        public ObjectVisibility GetPowershotVisibility(int index)
        {
            return mPowerShots[index].SceneObject.Visibility;
        }

        public Vector3 GetPowershotPos(int index)
        {
            return mPowerShots[index].Position;
        }

        //*************************************************
        // Player Has Died

        public override void PlayerRespawns(GameTime game_time)
        {
            OrbitronGame.mPlayerIsDead = false;
            mObjectToRingDistanceOffset = mInitial_ObjectToRingDistanceOffset;
            mVerticalMovement = 0f;
            mIsMovingUp = false;
            mShipVerticalSpeedIncreasePerFrame = 0f;
            mShipVerticalSpeedIncreasePerFrame_ForBanking = 0f;
            mShipSpeedIncreasePerFrame = 0f;
            mShipAngleWhenDead = 0f;
            mShipReverseAnimation = -1.6f;
            mObjectToRingPosOffset = 6.2231855f;
            mIsMovingLeft = false;
            CalculatePosition(OrbitronGame.GetRingWorld().SceneObject);
            if (mcThrustParticleSystem != null && mcThrustParticleSystem.IsInitialized == true)
            {
                mcThrustParticleSystem.RemoveAllParticles();
                mcThrustParticleSystem.mShouldHideEffect = true;
            }

            //Give the player invincibility
            EnableShipInvincibility(INVINCIBLE_TIME_WHEN_SPAWNED);
        }

        //*************************************************
        // Boost Gate

        public void StartBoost(GameTime game_time)
        {
            OrbitronGame.gBOOSTGATE_CAMERA_2 = false;

            // Stop the turbo system
            mTurboActive = false;
            // No more fancy particles either
            mcThrustParticleSystem.ReduceParticleLifetime(false);

            OrbitronGame.SetCameraFOVToReach(OrbitronGame.CAMERA_FOV__BOOSTGATE);

            // This is dumb too
            if (OrbitronGame.IsGameOver() == false)
            {
                // And this is dumb... but it works
                OrbitronGame.mcAudioManager.Stop3DCue("SND_Boostgate_Travel");
                OrbitronGame.mcAudioManager.Play3DCue("SND_Boostgate_Travel", OrbitronGame.GetAudioCameraObject());
            }

            // Hack: Do the power up stuff
            mBoostgateActiveTime = BOOSTGATE_MAX_ACTIVE_TIME;
            mShipSpeedIncreasePerFrame = BOOSTGATE_SHIP_SPEED_BOOST;
            for (int i = 0; i < MAX_SHIP_PROJECTILES; i++)
            {
                mProjectiles[i].Disable();
            }
        }

        public void UpdateBoost(GameTime game_time)
        {
            // Increase ship speed if boost active
            if (mBoostgateActiveTime > 0f)
            {
                mBoostgateActiveTime -= game_time.ElapsedGameTime.Milliseconds;

                float speed_multiplier = OrbitronGame.GetFrameBasedTimer(game_time, BOOSTGATE_SHIP_SPEED_BOOST);
                if (mIsMovingLeft == true)
                {
                    mObjectToRingPosOffset -= speed_multiplier;

                    OrbitronGame.mCamToRingPosOffset -= speed_multiplier;
                    OrbitronGame.mReverseCamOffsetPosToReach -= speed_multiplier;
                }
                else
                {
                    mObjectToRingPosOffset += speed_multiplier;

                    OrbitronGame.mCamToRingPosOffset += speed_multiplier;
                    OrbitronGame.mReverseCamOffsetPosToReach += speed_multiplier;
                }

                if (mBoostgateActiveTime < 0f)
                {
                    DisableShipBeingBoosted();

                    // Give Invincibility Period
                    EnableShipInvincibility(BOOSTGATE_INVINCIBLE_TIME_AFTER_BOOST);

                    mNeedToDisableMotionBlur = true;
                    OrbitronGame.SetCameraFOVToReach(OrbitronGame.CAMERA_FOV__DEFAULT);
                }
            }

            if (mNeedToDisableMotionBlur == true)
            {
                mBoostGateBombTimer += game_time.ElapsedGameTime.Milliseconds;

                if (mBoostGateBombTimer > BOOSTGATE_TIME_AFTER_BOOST_UNTIL_FADE_TO_WHITE && OrbitronGame.IsFadeToBlackSystemActive() == false)
                {
                    OrbitronGame.DoFadeToWhite(800f, -1);
                }

                if (mBoostGateBombTimer > BOOSTGATE_TIME_AFTER_BOOST_UNTIL_AUTO_BOMB)
                {
                    mBoostGateBombRequested = true;
                    mBoostGateBombTimer = -999f;
                    OrbitronGame.gBOOSTGATE_CAMERA_2 = false;
                }

                // Once the ship is at max speed
                if (mShipSpeedIncreasePerFrame <= GetShipMaxSpeed(game_time) || OrbitronGame.IsGameOver() == true)
                {
                    mNeedToDisableMotionBlur = false;
                }
            }
        }

        //*************************************************
        // Turbo System

        public void UpdateTurbo(GameTime game_time)
        {
            // Don't even bother
            if (mBoostgateActiveTime > 0f)
            {
                return;
            }

            // Is data player requesting turbo
            int num_power_cells_banked = GetPowerCellsBanked(0) + GetPowerCellsBanked(1);
            GamePadState gamepad_state = GamePad.GetState(OrbitronGame.GetPlayerIndex());

            bool is_holding_turbo = false;
            if (gamepad_state.Triggers.Right > 0.5f || gamepad_state.Triggers.Left > 0.5f ||
                OrbitronGame.KeyIsDown(Microsoft.Xna.Framework.Input.Keys.RightShift) == true ||
                OrbitronGame.KeyIsDown(Microsoft.Xna.Framework.Input.Keys.LeftShift) == true)
            {
                if (OrbitronGame.IsPlayerDead() == false)
                {
                    is_holding_turbo = true;
                }
            }

            // Detect if the turbo should be activated
            if (mTurboActive == false)
            {
                // Yes we are activating the turbo
                if (is_holding_turbo == true && num_power_cells_banked >= TURBO_NUM_POWER_CELLS_PER_USAGE)
                {
                    // do not stop sound either!
                    mTurboActive = true;
                    mHasUsedTurboThisGame = true;

                    OrbitronGame.mcAudioManager.Stop3DCue("SND_PlayerShip_ForwardThrustWindDown");
                    OrbitronGame.mcAudioManager.Stop3DCue("SND_PlayerShip_ForwardThrustRampUp");
                    OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_ForwardThrustRampUp", OrbitronGame.GetAudioCameraObject());

                    OrbitronGame.SetCameraFOVToReach(OrbitronGame.CAMERA_FOV__SHIP_TURBO);

#if !XBOX
                    float gamepad_vibration_time = 0.3f;
                    float gamepad_vibration_left_motor_power_amount = 0.3f;
                    float gamepad_vibration_right_motor_power_amount = 0.3f;
                    OrbitronGame.SetGamePadVibration(gamepad_vibration_time, gamepad_vibration_left_motor_power_amount, gamepad_vibration_right_motor_power_amount);
#endif

                    // For now
                    mShipThrustAndFireOffsetFromCenter = SHIP_THRUST_AND_FIRE_OFFSET_FROM_CENTER__TURBO;

                    mcThrustParticleSystem.ReduceParticleLifetime(true);
                }
            }
            else
            {
                mTurboActiveTimer = mTurboActiveTimer.Add(game_time.ElapsedGameTime);

                if (mTurboActiveTimer.TotalMilliseconds > OrbitronGame.GetFrameBasedTimer(game_time, TURBO_TIME_REQUIRED_PER_POWER_CELL_USAGE))
                {
                    mTurboActiveTimer = TimeSpan.FromSeconds(0);
                    UsePowerCellsToMaintainTurbo(game_time);

                    num_power_cells_banked = GetPowerCellsBanked(0) + GetPowerCellsBanked(1);
                    if (num_power_cells_banked == 0)
                    {
                        DisengageTurbo();
                    }
                }


                if (is_holding_turbo == false)
                {
                    DisengageTurbo();
                }
            }
        }

        public bool IsTurboActive()
        {
            return mTurboActive;
        }
        void DisengageTurbo()
        {
            if (mTurboActive == true)
            {
                mTurboActive = false;

                OrbitronGame.mcAudioManager.Stop3DCue("SND_PlayerShip_ForwardThrustRampUp");
                OrbitronGame.mcAudioManager.Stop3DCue("SND_PlayerShip_ForwardThrustWindDown");
                OrbitronGame.mcAudioManager.Play3DCue("SND_PlayerShip_ForwardThrustWindDown", OrbitronGame.GetAudioCameraObject());

                OrbitronGame.SetCameraFOVToReach(OrbitronGame.CAMERA_FOV__DEFAULT);

                mShipThrustAndFireOffsetFromCenter = SHIP_THRUST_AND_FIRE_OFFSET_FROM_CENTER__NORMAL;

                mcThrustParticleSystem.ReduceParticleLifetime(false);
            }
        }

        void UsePowerCellsToMaintainTurbo(GameTime game_time)
        {
            // check shot 2 first
            if (GetPowerCellsBanked(0) >= GetPowerCellsBanked(1) || GetPowerCellsBanked(0) == 0)
            {
                if (GetPowerCellsBanked(1) > 0)
                {
                    if (GetPowerCellsBanked(1) >= TURBO_NUM_POWER_CELLS_PER_USAGE)
                    {
                        mPowerShots[1].DecrementPower(TURBO_NUM_POWER_CELLS_PER_USAGE);
                    }
                    else
                    {
                        int num_more_needed = TURBO_NUM_POWER_CELLS_PER_USAGE - GetPowerCellsBanked(1);
                        mPowerShots[1].ClearPower();
                        mPowerShots[0].DecrementPower(num_more_needed);
                    }
                    return;
                }
            }

            // check shot 1
            if (GetPowerCellsBanked(0) >= TURBO_NUM_POWER_CELLS_PER_USAGE)
            {
                mPowerShots[0].DecrementPower(TURBO_NUM_POWER_CELLS_PER_USAGE);
            }
            else
            {
                int num_more_needed = TURBO_NUM_POWER_CELLS_PER_USAGE - GetPowerCellsBanked(0);
                mPowerShots[0].ClearPower();
                mPowerShots[1].DecrementPower(num_more_needed);
            }
        }

        //*************************************************
        // Boost Gate

        public bool IsShipBeingBoostgated()
        {
            return (mBoostgateActiveTime > 0f);
        }

        public float GetBoostgateTimer()
        {
            return mBoostgateActiveTime;
        }

        //*************************************************
        // Keep these here like this
        public override bool IsValidTimeToDie()
        {
            if (OrbitronGame.mPlayerIsDead == true)
            {
                return false;
            }

            if (IsShipBeingBoostgated())
            {
                return false;
            }

            if (mInvincibileTimer > 0f || OrbitronGame.IsDebugMenu_ShipInvinciblity())
            {
                return false;
            }

            if (OrbitronGame.IsGameOver())
            {
                return false;
            }

            return true;
        }

        void EnableShipInvincibility(float time)
        {
            mInvincibileTimer = time;
        }

        //=============================================
        /// <summary>
        /// Accessor
        /// </summary>
        public override bool IsMovingLeft()
        {
            return mIsMovingLeft;
        }

        //=============================================
        /// <summary>
        /// Accessor
        /// </summary>
        public bool IsMovingUp()
        {
            return mIsMovingUp;
        }

        public override bool IsActive()
        {
            return (OrbitronGame.mPlayerIsDead == false);
        }

        public void DEBUG_MaxOutPowerShot()
        {
            for (int i = 0; i < mPowerShots[0].GetMaxPowerAttainable(); i++)
            {
                IncrementPowerCellsPickedUp();
            }
        }

        public void IncrementPowerCellsPickedUp()
        {
            mTotalNumPowerCellsPickedUp++;

            if (mPowerShots[0].GetPower() >= mPowerShots[0].GetMaxPowerAttainable() &&
                mPowerShots[1].GetPower() >= mPowerShots[0].GetMaxPowerAttainable())
            {
                // Cannot hold no mo :(
                return;
            }

            // Get the shot that can hold power if any
            int index = -1;
            if (mPowerShots[0].GetPower() == 0 && mPowerShots[1].GetPower() == 0)
            {
                index = 0;
            }
            else if (mPowerShots[0].GetPower() != 0 && mPowerShots[0].GetPower() < mPowerShots[0].GetMaxPowerAttainable())
            {
                index = 0;
            }
            else if (mPowerShots[1].GetPower() >= mPowerShots[0].GetMaxPowerAttainable())
            {
                index = 0;
            }
            else
            {
                index = 1;
            }

            if (index != -1)
            {
                mPowerShots[index].IncrementPower();
                if (mPowerShots[index].GetPower() >= mPowerShots[index].GetMaxPowerAttainable())
                {
                    OrbitronGame.mcAudioManager.Stop3DCue("PowerUpGained");
                    OrbitronGame.mcAudioManager.Play3DCue("PowerUpGained", OrbitronGame.GetAudioCameraObject());
                }
            }
        }

        public int GetPowerCellsBanked(int index)
        {
            if (index >= 0 && index < mPowerShots.Count)
            {
                return mPowerShots[index].GetPower();
            }
            else
            {
                return 0;
            }
        }

        public int GetMaxPowerAttainable(int index)
        {
            if (index >= 0 && index < mPowerShots.Count)
            {
                return mPowerShots[index].GetMaxPowerAttainable();
            }
            else
            {
                return 0;
            }
        }

        public IAudioEmitter GetPowershot(int index)
        {
            return mPowerShots[index];
        }

        public int GetMaxPowershots()
        {
            return mPowerShots.Count;
        }

        public bool GetIsPowerShotActive(int index)
        {
            if (index < 0 || index >= mPowerShots.Count)
            {
                return false;
            }
            else
            {
                return mPowerShots[index].IsActive();
            }
        }

        public Vector3 GetPowerShotPos(int index)
        {
            Vector3 positon = Vector3.Zero;
            if (index >= 0 && index < mPowerShots.Count)
            {
                positon = mPowerShots[index].Position;
            }

            return positon;
        }

        public float GetPowerShotHorizPos(int index)
        {
            float positon = 0f;
            if (index >= 0 && index < mPowerShots.Count)
            {
                positon = mPowerShots[index].mObjectToRingPosOffset;
            }

            return positon;
        }

        public bool GetPowerShotIsMovingLeft(int index)
        {
            bool is_moving_left = false;
            if (index >= 0 && index < mPowerShots.Count)
            {
                is_moving_left = mPowerShots[index].IsMovingLeft();
            }

            return is_moving_left;
        }

        public float GetPowerShotDistanceCovered(int index)
        {
            float distance = 0f;
            if (index >= 0 && index < mPowerShots.Count)
            {
                distance = mPowerShots[index].GetPowerShotDistanceCovered();
            }

            return distance;
        }

        public void DisableAllPowerShots()
        {
            for (int i = 0; i < mPowerShots.Count; i++)
            {
                mPowerShots[i].Disable();
            }
        }

        public void SetShipToUse_Red()
        {
            SceneObject = mSpaceShip_Red;
            Model = mSpaceShip_RedModel;
            mShipFireAudioName = "SND_PlayerShip_Fire01";

            OrbitronGame.ClearSceneObjectEntities();
            OrbitronGame.AddShipToExcludeFromMotionBlur(mSpaceShip_Red, mSpaceShip_RedModel);
        }

        public void SetShipToUse_Blue()
        {
            SceneObject = mSpaceShip_Blue;
            Model = mSpaceShip_BlueModel;
            mShipFireAudioName = "SND_PlayerShip_Fire02";

            OrbitronGame.ClearSceneObjectEntities();
            OrbitronGame.AddShipToExcludeFromMotionBlur(mSpaceShip_Blue, mSpaceShip_BlueModel);
        }

        public void SetRedShipVisibility(bool visibility)
        {
            if (visibility == true)
            {
                mSpaceShip_Red.Visibility = ObjectVisibility.RenderedAll;
            }
            else
            {
                mSpaceShip_Red.Visibility = ObjectVisibility.Never;
            }
        }

        public void SetBlueShipVisibility(bool visibility)
        {
            if (visibility == true)
            {
                mSpaceShip_Blue.Visibility = ObjectVisibility.RenderedAll;
            }
            else
            {
                mSpaceShip_Blue.Visibility = ObjectVisibility.Never;
            }
        }

        //=============================================
        /// <summary>
        /// Used for setting where the ship should be sitting in the 'HighScoreBoard'
        /// </summary>
        /// <param name="is_red_ship"></param>
        /// <param name="pos"></param>
        //=============================================
        public void ForceSpaceShipPosAndRot(bool is_red_ship, Vector3 pos, float flip_rotation)
        {
            SceneObject temp_spaceship = mSpaceShip_Red;

            if (is_red_ship == false)
            {
                temp_spaceship = mSpaceShip_Blue;
            }

            temp_spaceship.Visibility = ObjectVisibility.RenderedWithoutShadow;

            Position = pos;

            // Handle this logic explicitly
            for (int i = 0; i < temp_spaceship.RenderableMeshes.Count; i++)
            {
                RenderableMesh temp_mesh = temp_spaceship.RenderableMeshes[i];

                Matrix translation = Matrix.CreateTranslation(Position);

                Matrix rotation_x = Matrix.CreateRotationX(-SHIP_REVERSE_ANIMATION_AMOUNT);
                rotation_x *= Matrix.CreateRotationZ(flip_rotation);
                float final_angle = MathHelper.PiOver2;
                rotation_x *= Matrix.CreateRotationY(final_angle);
                temp_mesh.MeshToObject = rotation_x * translation;
            }

            temp_spaceship.CalculateBounds();
        }

        //=============================================
        /// <summary>
        /// Used for hiding the uneeded spaceship
        /// </summary>
        //=============================================
        void HideTheOtherShip()
        {
            if (SceneObject == mSpaceShip_Blue)
            {
                SetRedShipVisibility(false);
            }
            else
            {
                SetBlueShipVisibility(false);
            }
        }

        public bool IsChosenShipRed()
        {
            return (SceneObject == mSpaceShip_Red);
        }

        public void DisableShipBeingBoosted()
        {
            mBoostgateActiveTime = 0f;
            mBoostGateBombTimer = 0f;
        }

        public void PlayerDies()
        {
            DisengageTurbo();
        }

        public int GetCurrentPowerAvailable()
        {
            int power = 0;

            for (int i = 0; i < mPowerShots.Count; i++)
            {
                power += mPowerShots[i].GetPower();
            }

            return power;
        }
    }
}
