/*
 * A projectile that flies around the ring from its launch angle and explodes in a blue blast after
 * it has covered one full revolution. LaunchPowerShot sets the start angle, height and direction
 * and makes it active. Each Update then advances it by a fixed step through UpdatePosition, and
 * UpdateParticles keeps its trail emitter beside the mesh. A power counter is kept apart from the
 * flight; it is capped at MAX_POWER_ATTAINABLE and never goes below zero. Disable uses the
 * particle system, so CreateParticles has to have run before GameStart or GameEnd call it.
 */
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;

namespace Orbitron
{
    class PowerShot : ObjectEntity
    {
        private const float MAX_DISTANCE_AROUND_RING_BEFORE_DEATH = MathHelper.TwoPi; // 1.0 revolution around the ring
        /// <summary>
        /// GameStart multiplies the ship's top speed by this; e.g. a top speed of 0.01 gives a step
        /// of 0.03 radians per update, so the death check passes after 210 steps (6.3 ≥ 2π).
        /// </summary>
        private const float PROJECTILE_MULTIPLIER_SPEED_GREATER_THAN_THE_SHIPS_MAX = 3.0f;
        /// <summary>
        /// IncrementPower stops at this value; it is public so callers can compare GetPower against
        /// it.
        /// </summary>
        public const int MAX_POWER_ATTAINABLE = 50;

        private bool mIsActive;
        private bool mIsMovingLeft;
        private float mVerticalPos;
        private float mLife_DistanceAroundRingCovered;
        /// <summary>
        /// This is set once per game in GameStart, not a constant. It is added each update both to
        /// the ring angle and to the distance covered.
        /// </summary>
        private float MAX_PROJECTILE_SPEED;

        private int mCurrentPower;
        /// <summary>
        /// Index into OrbitronGame.mLensFlares. SetLensFlareIndex stores it with an offset of 2,
        /// and it stays 0 until that is called.
        /// </summary>
        private int mLensFlareIndex;

        private PowerShotParticleSystem mcPowerShotParticleSystem;
        
        /// <summary>
        /// Loads the first mesh of the model, submits it hidden and resets all flight and power
        /// state. The particle system is not created here; CreateParticles has to be called
        /// separately.
        /// </summary>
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
            mObjectToRingPosOffset = 0.0f;
            mIsActive = false;
            mIsMovingLeft = false;
            mVerticalPos = 0.0f;
            mLife_DistanceAroundRingCovered = 0.0f;
            mInvincibileTimer = 0.0f;
            mCurrentPower = 0;
            mHorizontalMovementSpeed = 0.0f;
            mLensFlareIndex = 0;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            // In this class visibility is only ever set to None, so the shot is seen only through
            // its particles and lens flare.
            SceneObject.Visibility = ObjectVisibility.None;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            // Load any specific content here
        }

        public override void UnloadContent()
        {
            // The field stays null when CreateParticles ran without a particle system manager.
            if (mcPowerShotParticleSystem != null)
            {
                mcPowerShotParticleSystem.Destroy();
            }
        }

        public override void CreateParticles()
        {
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                mcPowerShotParticleSystem = new PowerShotParticleSystem(OrbitronGame);
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcPowerShotParticleSystem);
                mcPowerShotParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                // Turns off DPSF's automatic memory manager for this system.
                mcPowerShotParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.Disabled;
            }
        }

        public override void GameStart(GameTime game_time)
        {
            mIsActive = false;
            // The flight speed is fixed here for the whole game from the ship's current top speed.
            MAX_PROJECTILE_SPEED = (OrbitronGame.GetShipMaxSpeed(game_time) * PROJECTILE_MULTIPLIER_SPEED_GREATER_THAN_THE_SHIPS_MAX);
            ClearPower();
            Disable();

            // Set our particle system color to the same as the ship
            if (OrbitronGame.mcParticleSystemManager != null)
            {
                // Gives the trail the same blue as the death explosion in
                // TriggerWaveBombWhenPowershotDies.
                mcPowerShotParticleSystem.InitialProperties.StartColorMin = Color.Blue;
                mcPowerShotParticleSystem.InitialProperties.StartColorMax = Color.Blue;
            }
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
                if (!OrbitronGame.IsReplaySystemPaused())
                {
                    UpdatePosition(game_time, ringworld);
                }
            }
            else
            {
                UpdatePosition(game_time, ringworld);
            }

            // The flare is switched on or off from mIsActive every frame, and while it is on it
            // follows the shot's position.
            SetLensFlareState();

            if (OrbitronGame.mLensFlares[mLensFlareIndex].mIsActive)
            {
                OrbitronGame.mLensFlares[mLensFlareIndex].mLensFlarePos = Position;
            }
        }

        private void UpdatePosition(GameTime game_time, SceneObject ringworld)
        {
            // Power Shot inactive!
            if (mIsActive == false)
            {
                // While inactive, the particles are cleared every frame so no trail lingers after
                // the shot dies.
                if (mcPowerShotParticleSystem != null)
                {
                    mcPowerShotParticleSystem.RemoveAllParticles();
                }
                return;
            }

            // If it has gone all the way around back to where it started, then it dies
            if (mLife_DistanceAroundRingCovered >= MAX_DISTANCE_AROUND_RING_BEFORE_DEATH)
            {
                TriggerWaveBombWhenPowershotDies(game_time);
                Disable();
                mcPowerShotParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
                return;
            }

            // Calculate the mesh's position and rotation around the ring
            Matrix ring_mesh_to_object = ringworld.RenderableMeshes[0].MeshToObject;
            RenderableMesh mesh = SceneObject.RenderableMeshes[0];
            // The same angle feeds both the X and Y rotations, and it is applied after the ring
            // mesh's own transform, so the path follows the ring's orientation.
            Matrix ROT = ring_mesh_to_object * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            // Ring centre plus the rotated ring-right axis scaled by the distance offset;
            // mVerticalPos is then added to Y.
            Vector3 final_pos = OrbitronGame.RING_POSITION + (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, ROT) * mObjectToRingDistanceOffset);
            final_pos.Y += mVerticalPos;
            Position = final_pos;
            Matrix mat1 = Matrix.CreateTranslation(final_pos);
            Matrix mat2 = Matrix.CreateRotationX(-1.6f);
            Vector3 vec = OrbitronGame.RING_POSITION - final_pos;
            // The heading faces the ring centre and is then offset by 1.6 one way or the other, so
            // the two directions get mirrored headings.
            float angle = (float)(Math.Atan2(vec.X, vec.Z));

            // Move left or right
            if (mIsMovingLeft)
            {
                angle += 1.6f;
            }
            else
            {
                angle -= 1.6f;
            }
            mat2 = mat2 * Matrix.CreateRotationY(angle);
            // Rotation first and translation second, so the mesh turns about its own origin before
            // it is placed at final_pos.
            Matrix mat3 = mat2 * mat1;
            mesh.MeshToObject = mat3;

            UpdateAudio();

            // Bounds are recalculated after MeshToObject changes so that they match the new pose.
            SceneObject.CalculateBounds();

            if (mIsMovingLeft)
            {
                // Moving left lowers the angle and moving right raises it.
                mObjectToRingPosOffset -= (MAX_PROJECTILE_SPEED);
            }
            else
            {
                mObjectToRingPosOffset += (MAX_PROJECTILE_SPEED);
            }

            // This grows by the same positive step in either direction, so both directions die
            // after 2π.
            mLife_DistanceAroundRingCovered += MAX_PROJECTILE_SPEED;
        }

        public override void Enable(GameTime game_time)
        {
        }

        /// <summary>
        /// Clears flight state and also drops all power to zero.
        /// </summary>
        public override void Disable()
        {
            mIsActive = false;
            mLife_DistanceAroundRingCovered = 0.0f;
            mCurrentPower = 0;            

            if (mcPowerShotParticleSystem != null)
            {
                mcPowerShotParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
                mcPowerShotParticleSystem.RemoveAllParticles();
            }

            // The emitter ends up at Y = 10000, which replaces the zero set just above.
            Vector3 off_pos = Vector3.Zero;
            off_pos.Y = 10000.0f;
            mcPowerShotParticleSystem.Emitter.PositionData.Position = off_pos;
            mcPowerShotParticleSystem.RemoveAllParticles();

            SceneObject.Visibility = ObjectVisibility.None;

            // mIsActive is already false here, so the flare switches off at once.
            SetLensFlareState();

            // Stops the ambient cue that LaunchPowerShot started.
            OrbitronGame.mcAudioManager.Stop3DCue("SND_ProtonPowerShot_Amb");
        }

        /// <summary>
        /// The emitter is placed from the mesh's current world translation and MeshToObject axes.
        /// It returns early when the system is missing or not initialized, or when the shot is
        /// inactive.
        /// </summary>
        public void UpdateParticles()
        {
            if ((mcPowerShotParticleSystem == null) || (mcPowerShotParticleSystem.IsInitialized == false))
            {
                return;
            }

            if (mIsActive == false)
            {
                return;
            }

            Vector3 pos, up_vec, down_vec, emitter_pos;
            Matrix world_mat = SceneObject.RenderableMeshes[0].World;
            pos = world_mat.Translation;
            Matrix mesh_to_obj = SceneObject.RenderableMeshes[0].MeshToObject;
            up_vec = mesh_to_obj.Up;
            down_vec = SceneObject.RenderableMeshes[0].MeshToObject.Down;

            // Move our "spawn particles" area a little behind the ship
            emitter_pos = pos;

            // Matrix.Down is the negation of Up, so both branches give an emitter at pos + 0.5·Up
            // and a VelocityMax of 3·Up. The direction therefore comes from the mesh orientation
            // set in UpdatePosition.
            if (mIsMovingLeft)
            {
                emitter_pos -= down_vec * 0.5f;
                mcPowerShotParticleSystem.InitialProperties.VelocityMax = -(pos - emitter_pos) * 6.0f;
            }
            else
            {
                emitter_pos += up_vec * 0.5f;
                mcPowerShotParticleSystem.InitialProperties.VelocityMax = (emitter_pos - pos) * 6.0f;
            }

            mcPowerShotParticleSystem.Emitter.PositionData.Position = emitter_pos;
        }

        /// <summary>
        /// Sets the start angle and height, resets the distance covered and activates the shot.
        /// Power is left unchanged.
        /// </summary>
        public void LaunchPowerShot(float projectile_to_ring_pos, float vertical_pos, bool ship_is_moving_left)
        {
            mObjectToRingPosOffset = projectile_to_ring_pos;
            mVerticalPos = vertical_pos;
            mLife_DistanceAroundRingCovered = 0.0f;
            mIsMovingLeft = ship_is_moving_left;
            mIsActive = true;
            SetDefaultObjectVisibilityOptions();

            // Play our Firing and our flight cues
            if ((OrbitronGame.mcAudioManager != null) && (OrbitronGame.IsReplaySystemRecording() == true))
            {
                OrbitronGame.mcAudioManager.Play3DCue("SND_ProtonPowerShot_Firing", OrbitronGame.GetAudioCameraObject());
                OrbitronGame.mcAudioManager.Play3DCue("SND_ProtonPowerShot_Amb", this);
            }
        }

        public override bool IsValidTimeToDie()
        {
            // A power shot never reports that it can be killed.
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

        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch)
        {
        }

        public void IncrementPower()
        {
            if (mCurrentPower < MAX_POWER_ATTAINABLE)
            {
                mCurrentPower += 1;
            }
        }

        /// <summary>
        /// The result is clamped at zero; e.g. power 3 minus 5 gives 0. A negative amount raises
        /// power and is not capped by MAX_POWER_ATTAINABLE.
        /// </summary>
        public void DecrementPower(int by_how_much)
        {
            mCurrentPower -= by_how_much;
            if (mCurrentPower < 0)
            {
                mCurrentPower = 0;
            }
        }

        public int GetPower()
        {
            return mCurrentPower;
        }

        public void ClearPower()
        {
            mCurrentPower = 0;
        }

        public int GetMaxPowerAttainable()
        {
            return MAX_POWER_ATTAINABLE;
        }

        public float GetPowerShotDistanceCovered()
        {
            return mLife_DistanceAroundRingCovered;
        }

        public void SetLensFlareIndex(int lens_flare_idx)
        {
            // This is to account for the slow and power-shot!
            lens_flare_idx += 2;

            // e.g. a passed index of 0 is stored as 2.
            mLensFlareIndex = lens_flare_idx;
        }

        public void SetLensFlareState()
        {
            // mLensFlareIndex must be valid for mLensFlares, because it is indexed with no bounds
            // check.
            OrbitronGame.mLensFlares[mLensFlareIndex].mIsActive = mIsActive;
        }

        private void TriggerWaveBombWhenPowershotDies(GameTime game_time)
        {
            // The effects get Position divided by 10; e.g. (500, 20, 0) becomes (50, 2, 0).
            Vector3 emitter_pos = Position / 10.0f;
            OrbitronGame.mcAudioManager.Play3DCue("SND_GenericEnemy_Explosion03", OrbitronGame.GetAudioCameraObject());
            OrbitronGame.Do_BlastWave_EnemyKilled(emitter_pos, Color.Blue);
            OrbitronGame.DoExplosionEffect(emitter_pos, Color.Blue);
            OrbitronGame.DoExplosionDebrisEffect(emitter_pos, Color.Blue);
        }
    }
}
