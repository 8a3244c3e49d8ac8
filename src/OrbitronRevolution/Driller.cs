#region File Description
//-----------------------------------------------------------------------------
// Class to manage the Driller enemy.
//-----------------------------------------------------------------------------
#endregion


#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using DPSF;
using DPSF.ParticleSystems;
#endregion


namespace Orbitron
{
    /// <summary>
    /// Driller enemy: it warps in on one ring sector, spins up for a few seconds, then drains that
    /// sector's health each frame while a beam spins with it, until it is shot down or the sector
    /// dies. Its position and facing are computed from the ring's transform and written into the
    /// mesh transforms, not into SceneObject.World.
    /// </summary>
    class Driller : ObjectEntity
    {
        #region Declarations


        /// <summary>
        /// Lifecycle states: waiting, then spinning up, then drilling, then back to waiting when
        /// disabled; Count is the number of real states (three).
        /// </summary>
        public enum Actions
        {
            DRILLER_INACTIVE_AND_WAITING,
            DRILLER_SPINNING_UP,
            DRILLER_DRILLING,

            Count
        }

        /// <summary>
        /// Both spin-up times are in seconds: the spin-up sound may start after 2 s and drilling
        /// begins after 4 s.
        /// </summary>
        const int SPIN_RAMP_UP_TIME_BEFORE_DRILLING = 4;
        const int SPIN_RAMP_UP_TIME_AUDIO_START = 2;
        const float HEALTH_MAX = 100.0f;
        const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE = 10.0f;
        const float HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT = HEALTH_MAX;
        /// <summary>
        /// Sector damage applied once per Update call while drilling, so the drain depends on frame
        /// rate: at 0.026 per frame, 100 health lasts about 3846 frames, if the sector loses
        /// exactly this amount.
        /// </summary>
        const float DAMAGE_TO_RING = 0.026f;
        /// <summary>
        /// Spin speeds are in degrees per millisecond of elapsed time, because mSpin is later
        /// turned into radians with ToRadians.
        /// </summary>
        const float MAX_DRILLER_SPIN_SPEED = 0.4f;
        const float MAX_SPIN_SPEED_WHILE_RAMING_UP = 0.0015625f;
        const float DRILLER_VERTICAL_MOVEMENT_SPEED = 2.0f;
        const float INVINCIBLE_TIME_WHEN_SPAWNED = 1500.0f;
        const float DRILLER_BEAM_SPIN_SPEED = 0.15f;
        /// <summary>
        /// Distance toward the ring from the driller to the point it aims at and where sparks are
        /// emitted.
        /// </summary>
        const float DISTANCE_FROM_DRILLER_TO_ITS_TARGET = 850.0f;

        public Actions mState;
        /// <summary>
        /// Ring sector being drilled; SetSector only accepts 0 to 3.
        /// </summary>
        public int mSector;
        private TimeSpan mSpinRampUpTimer = TimeSpan.Zero;
        /// <summary>
        /// Accumulated spin angle in degrees; it only decreases, and Disable sets it back to zero.
        /// </summary>
        private float mSpin;
        private float mSpinSpeedWhileRampingUp;
        private float mHealth = HEALTH_MAX;
        private float mNewVerticalPosToReach;
        /// <summary>
        /// Vertical offset added to the computed Y position, and the point that the vertical
        /// movement code moves toward or away from.
        /// </summary>
        private float mVerticalMovement;
        private SectorSparksParticleSystem mcSectorSparksParticleSystem;

        // Driller's beam
        private Model mDrillerBeam_Model;
        private ModelMesh mDrillerBeam_ModelMesh;
        public SceneObject SceneObject_mDrillerBeam;
        private float mDrillerBeam_Spin;
        public Vector3 Position_DrillBeam = Vector3.Zero;

        #endregion Declarations


        #region Initialization


        /// <summary>
        /// Loads the driller mesh and submits it, resets all state to waiting, then creates the
        /// beam and the particle system. The beam must exist before Disable or the beam update
        /// methods run, because they use it without a null check.
        /// </summary>
        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;

            Model = orbitron_game.Content.Load<Model>(path);
            ModelMesh = Model.Meshes[0];
            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;
            SetDefaultObjectVisibilityOptions();
            sceneinterface.ObjectManager.Submit(SceneObject);

            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // A fixed angle around the ring that is kept until SetHorizPosOffsetBasedOnSector
            // replaces it.
            mObjectToRingPosOffset = 5.8831854f;

            mState = Actions.DRILLER_INACTIVE_AND_WAITING;
            mSpin = 0.0f;
            mDrillerBeam_Spin = 0.0f;
            mInvincibileTimer = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mSector = 0;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            CreateParticles();
        }


        /// <summary>
        /// Shows the body and beam and refreshes their bounds. Initialize calls this before
        /// LoadContent has created the beam, hence the null check.
        /// </summary>
        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.RenderedAndCastShadows;
            SceneObject.CalculateBounds();

            if (SceneObject_mDrillerBeam != null)
            {
                SceneObject_mDrillerBeam.Visibility = ObjectVisibility.RenderedAndCastShadows;
                SceneObject_mDrillerBeam.CalculateBounds();
            }
        }


        /// <summary>
        /// Creates the beam as its own scene object with the dynamic update type, since its mesh
        /// transform is rewritten every frame while drilling.
        /// </summary>
        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
            // Drill Beam
            mDrillerBeam_Model = orbitron_game.Content.Load<Model>("Models/DrillerBeam");
            mDrillerBeam_ModelMesh = mDrillerBeam_Model.Meshes[0];
            SceneObject_mDrillerBeam = new SceneObject(mDrillerBeam_ModelMesh);
            SceneObject_mDrillerBeam.UpdateType = UpdateType.Dynamic;
            SceneObject_mDrillerBeam.World = worldmatrix;
            SetDefaultObjectVisibilityOptions();
            sceneinterface.ObjectManager.Submit(SceneObject_mDrillerBeam);
            mDrillerBeam_Spin = 0.0f;
            Position_DrillBeam = Vector3.Zero;
        }


        /// <summary>
        /// Destroys the spark system but leaves the field set, so a later CreateParticles call will
        /// not build a new one.
        /// </summary>
        public override void UnloadContent()
        {
            if (mcSectorSparksParticleSystem != null)
                mcSectorSparksParticleSystem.Destroy();

            mDrillerBeam_Model = null;
        }
        

        /// <summary>
        /// Builds the spark system at most once, and only after the game's particle manager exists;
        /// it draws at order 310 and pauses emitters under memory pressure.
        /// </summary>
        public override void CreateParticles()
        {
            if (OrbitronGame.mcParticleSystemManager != null && mcSectorSparksParticleSystem == null)
            {
                mcSectorSparksParticleSystem = new SectorSparksParticleSystem(OrbitronGame);
                mcSectorSparksParticleSystem.DrawOrder = 310;
                OrbitronGame.mcParticleSystemManager.AddParticleSystem(mcSectorSparksParticleSystem);
                mcSectorSparksParticleSystem.AutoInitialize(OrbitronGame.GraphicsDevice, OrbitronGame.Content, OrbitronGame.mcSpriteBatch);
                mcSectorSparksParticleSystem.AutoMemoryManagerSettings.MemoryManagementMode = AutoMemoryManagerModes.PauseEmitters;
            }
        }


        #endregion Initialization


        #region Game


        /// <summary>
        /// The state is set to waiting before Disable, so Disable does not decrement the active
        /// enemy count for this reset.
        /// </summary>
        public override void GameStart(GameTime game_time)
        {
            mState = Actions.DRILLER_INACTIVE_AND_WAITING;
            Disable();
        }


        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }


        public override void GameEnd()
        {
            Disable();
        }


        #endregion


        #region Update and Draw


        /// <summary>
        /// During playback (replay not recording) the driller only copies recorded transforms for
        /// body and beam and returns, so the state machine, invincibility timer and sector damage
        /// do not run. While recording, a waiting driller is not moved at all and stays where
        /// Disable left it.
        /// </summary>
        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                UpdatePosition(game_time, ringworld, index);
                UpdatePosition_DrillBeam(game_time, ringworld, index);
                return;
            }

            if (mInvincibileTimer > 0.0f)
                UpdateInvincibleTimer(game_time);

            switch (mState)
            {
                default:
                    break;
                // During spin-up only the body is positioned; the beam methods are not called, so
                // the beam keeps its last transform.
                case Actions.DRILLER_SPINNING_UP:
                    SpinDrillerUp(game_time);
                    UpdatePosition(game_time, ringworld, index);
                    break;
                case Actions.DRILLER_DRILLING:
                    UpdateDrilling(game_time, ringworld, index);
                    break;
                case Actions.DRILLER_INACTIVE_AND_WAITING:
                    break;
            }
        }


        /// <summary>
        /// Starts a new attack: full health, a reset ramp timer and ramp speed, and spawn
        /// invincibility, then counts the driller as active. The sector and horizontal offset must
        /// already be set, because DoSpawnEffect places the warp-in effect at the position computed
        /// from them.
        /// </summary>
        public void SetupDrill()
        {
            mState = Actions.DRILLER_SPINNING_UP;
            mHealth = HEALTH_MAX;
            mSpinRampUpTimer = TimeSpan.Zero;
            mSpinSpeedWhileRampingUp = 0.0f;
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            SetDefaultObjectVisibilityOptions();
            OrbitronGame.IncrementNumActiveEnemies();

            DoSpawnEffect();

            // The check keeps several drillers spawning together from stacking the same warp-in
            // sound.
            if (!OrbitronGame.mcAudioManager.IsPlaying("SND_Driller_WarpIn"))
                OrbitronGame.mcAudioManager.Play3DCue("SND_Driller_WarpIn", OrbitronGame.GetAudioCameraObject());
        }


        private void DoSpawnEffect()
        {
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }


        /// <summary>
        /// Adds each frame's elapsed time to the ramp timer. Once it passes 2 s, the spin-up cue is
        /// started if it is not already playing. Once it passes 4 s, the driller switches to
        /// drilling, so the beam begins updating on the next frame.
        /// </summary>
        private void SpinDrillerUp(GameTime game_time)
        {
            mSpinRampUpTimer += game_time.ElapsedGameTime;

            if (mSpinRampUpTimer > TimeSpan.FromSeconds(SPIN_RAMP_UP_TIME_AUDIO_START) && !OrbitronGame.mcAudioManager.IsPlaying("SND_Driller_SpinUp"))
                // trigger this sound earlier
                OrbitronGame.mcAudioManager.Play3DCue("SND_Driller_SpinUp", this);

            if (mSpinRampUpTimer > TimeSpan.FromSeconds(SPIN_RAMP_UP_TIME_BEFORE_DRILLING))
            {
                SetDefaultObjectVisibilityOptions();
                mState = Actions.DRILLER_DRILLING;
            }
        }


        /// <summary>
        /// Recording path: move vertically, place on the ring, then orient. The order matters
        /// because CalculateRotation reads the Position just computed.
        /// </summary>
        private void UpdatePosition(GameTime game_time, SceneObject ringworld, int index)
        {
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetDrillerVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetDrillerPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetDrillerRot(index);
            }
            else
            {
                UpdateVerticalMovement(game_time);
                CalculatePosition();
                CalculateRotation(game_time, ringworld);
            }

            SceneObject.CalculateBounds();
            UpdateAudio();
        }


        /// <summary>
        /// Turns the ring's right vector by the ring rotation and by the horizontal offset, applied
        /// as both an X and a Y rotation. It then scales the result by the distance from the ring
        /// and adds it to the ring position. The vertical offset is added to Y afterwards, so it
        /// does not change the direction used for the pitch and yaw.
        /// </summary>
        private void CalculatePosition()
        {
            float mDistToRing = mObjectToRingDistanceOffset;
            RenderableMesh currModelMesh = SceneObject.RenderableMeshes[0];
            Matrix objectRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 pos = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, objectRotationMatrix) * mDistToRing;
            pos.Y += mVerticalMovement;

            Position = pos;
        }


        /// <summary>
        /// Builds the mesh transform as spin about Y, then pitch about X, then yaw about Y, then
        /// translation, in XNA's left-to-right row-vector order. The position is part of
        /// MeshToObject, so the result replaces the whole placement each frame.
        /// </summary>
        private void CalculateRotation(GameTime game_time, SceneObject ringworld)
        {
            float mDistToRing = mObjectToRingDistanceOffset;
            RenderableMesh currModelMesh = SceneObject.RenderableMeshes[0];
            Matrix objectWorldMatrix = Matrix.CreateTranslation(Position);

            // Update local rotation
            float currMaxSpeedUp = MAX_DRILLER_SPIN_SPEED;
            // During spin-up the speed limit grows by 0.0015625 each call. After 100 frames it is
            // 0.15625, so a 16 ms frame turns the driller by 2.5 degrees; while drilling, the same
            // frame turns it by 16 × 0.4 = 6.4 degrees.
            if (mState == Actions.DRILLER_SPINNING_UP)
            {
                mSpinSpeedWhileRampingUp += MAX_SPIN_SPEED_WHILE_RAMING_UP;
                currMaxSpeedUp = mSpinSpeedWhileRampingUp;
            }
            mSpin -= game_time.ElapsedGameTime.Milliseconds * currMaxSpeedUp;
            Matrix LocalRot = Matrix.CreateRotationY(MathHelper.ToRadians(mSpin));

            // Compute local Point At target
            Matrix objectRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            float distToFakeRing = DISTANCE_FROM_DRILLER_TO_ITS_TARGET;
            // A point 850 units further in along the same radial line. The direction from that
            // point to the driller is 850 units radially plus the vertical offset.
            Vector3 ringCenter = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, objectRotationMatrix) * (mDistToRing - distToFakeRing);

            Vector3 targetDirection = Position - ringCenter;
            targetDirection = Vector3.Normalize(targetDirection);

            // The normalized Y minus 1.6 is used directly as a pitch in radians. If the radial
            // direction has no Y part, an offset of 0 gives -1.6, and an offset of 410 gives 410 /
            // 943.7 ≈ 0.434, so the pitch is about -1.166.
            targetDirection.Y -= 1.6f;
            LocalRot *= Matrix.CreateRotationX(targetDirection.Y);

            Vector3 inverseDir = OrbitronGame.RING_POSITION - Position;
            // Yaw from the vector pointing at the ring position, so the driller faces the ring's
            // centre in the XZ plane.
            float yaw = (float)Math.Atan2(inverseDir.X, inverseDir.Z);

            yaw += 0.0f;
            LocalRot *= Matrix.CreateRotationY(yaw);

            Matrix lastRotWithx0 = LocalRot;

            currModelMesh.MeshToObject = lastRotWithx0 * objectWorldMatrix;
        }


        /// <summary>
        /// Same playback-or-compute split as UpdatePosition, for the beam. In playback every beam
        /// mesh gets the same recorded rotation.
        /// </summary>
        private void UpdatePosition_DrillBeam(GameTime game_time, SceneObject ringworld, int index)
        {
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                SceneObject_mDrillerBeam.Visibility = OrbitronGame.mReplaySystem.GetDrillerBeamVisibility(index);
                Position_DrillBeam = OrbitronGame.mReplaySystem.GetDrillerBeamPos(index);
                for (int i = 0; i < SceneObject_mDrillerBeam.RenderableMeshes.Count; ++i)
                    SceneObject_mDrillerBeam.RenderableMeshes[i].MeshToObject = OrbitronGame.mReplaySystem.GetDrillerBeamRot(index);
            }
            else
            {
                CalculatePosition_DrillBeam();
                CalculateRotation_DrillBeam(game_time, ringworld);
            }

            SceneObject_mDrillerBeam.CalculateBounds();
        }


        /// <summary>
        /// Skipped during spin-up, so the beam stays at its previous position, which is zero after
        /// LoadContent or Disable. Otherwise every iteration stores the same point, equal to the
        /// body's position.
        /// </summary>
        private void CalculatePosition_DrillBeam()
        {
            if (SceneObject_mDrillerBeam == null || mState == Actions.DRILLER_SPINNING_UP)
                return;

            for (int i = 0; i < SceneObject_mDrillerBeam.RenderableMeshes.Count; ++i)
            {
                float mDistToRing = mObjectToRingDistanceOffset;
                RenderableMesh currModelMesh = SceneObject_mDrillerBeam.RenderableMeshes[i];
                Matrix objectRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
                Vector3 pos = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, objectRotationMatrix) * mDistToRing;
                pos.Y += mVerticalMovement;

                Position_DrillBeam = pos;
            }
        }


        /// <summary>
        /// Same orientation math as CalculateRotation, but the spin speed is fixed: 0.15 degrees
        /// per ms, or 2.4 degrees for a 16 ms frame. The position comes from Position_DrillBeam.
        /// </summary>
        private void CalculateRotation_DrillBeam(GameTime game_time, SceneObject ringworld)
        {
            if (SceneObject_mDrillerBeam == null || mState == Actions.DRILLER_SPINNING_UP)
                return;

            for (int i = 0; i < SceneObject_mDrillerBeam.RenderableMeshes.Count; ++i)
            {
                float mDistToRing = mObjectToRingDistanceOffset;
                RenderableMesh currModelMesh = SceneObject_mDrillerBeam.RenderableMeshes[i];
                Matrix objectRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
                Matrix objectWorldMatrix = Matrix.CreateTranslation(Position_DrillBeam);

                // Update local rotation
                mDrillerBeam_Spin -= game_time.ElapsedGameTime.Milliseconds * DRILLER_BEAM_SPIN_SPEED;
                Matrix LocalRot = Matrix.CreateRotationY(MathHelper.ToRadians(mDrillerBeam_Spin));

                // Compute local Point At target
                float distToFakeRing = DISTANCE_FROM_DRILLER_TO_ITS_TARGET;
                Vector3 ringCenter = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, objectRotationMatrix) * (mDistToRing - distToFakeRing);

                Vector3 targetDirection = Position_DrillBeam - ringCenter;
                targetDirection = Vector3.Normalize(targetDirection);

                targetDirection.Y -= 1.6f;
                LocalRot *= Matrix.CreateRotationX(targetDirection.Y);

                Vector3 inverseDir = OrbitronGame.RING_POSITION - Position_DrillBeam;
                float yaw = (float)Math.Atan2(inverseDir.X, inverseDir.Z);

                yaw += 0.0f;
                LocalRot *= Matrix.CreateRotationY(yaw);

                Matrix lastRotWithx0 = LocalRot;

                currModelMesh.MeshToObject = lastRotWithx0 * objectWorldMatrix;
            }
        }


        /// <summary>
        /// While not drilling, the sparks are cleared only when the sector's health is above 100 -
        /// 10 / 2 = 95, so a damaged sector keeps its sparks after the driller leaves. While
        /// drilling, 10 particles are burst at the aim point on every call.
        /// </summary>
        public void UpdateParticles()
        {
            if ((mcSectorSparksParticleSystem == null) || (mcSectorSparksParticleSystem.IsInitialized == false))
                return;

            if (mState != Actions.DRILLER_DRILLING)
            {
                if (OrbitronGame.GetRingSectorHealth(mSector) > ((double)HEALTH_MAX - (double)HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE / 2.0))
                    mcSectorSparksParticleSystem.RemoveAllParticles();
            }
            else
            {
                Matrix objectRotationMatrix = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
                Vector3 position = OrbitronGame.RING_POSITION + Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, objectRotationMatrix) * (mObjectToRingDistanceOffset - DISTANCE_FROM_DRILLER_TO_ITS_TARGET);
                position.Y -= 10.0f;
                // After a 10-unit drop, the emitter position is divided by ten before it is handed
                // to the particle system.
                position /= 10.0f;

                mcSectorSparksParticleSystem.Enabled = true;
                mcSectorSparksParticleSystem.Emitter.BurstParticles = 10;
                mcSectorSparksParticleSystem.Emitter.PositionData.Position = position;
            }
        }


        /// <summary>
        /// Moves the body and beam, then damages the sector, but only in the main game state. If
        /// ApplyDamageToSector reports the sector dead, the warning cue stops and the driller
        /// disables itself.
        /// </summary>
        private void UpdateDrilling(GameTime game_time, SceneObject ringworld, int index)
        {
            UpdatePosition(game_time, ringworld, index);
            UpdatePosition_DrillBeam(game_time, ringworld, index);

            if (OrbitronGame.mGameState == OrbitronGame.Actions.GAMESTATE_GAME)
            {
                bool dead = OrbitronGame.ApplyDamageToSector(mSector, DAMAGE_TO_RING);

                if (dead)
                {
                    OrbitronGame.mcAudioManager.Stop3DCue("SectorAboutToDie");
                    Disable();
                }
                else if (OrbitronGame.GetRingSectorHealth(mSector) > 20.0f && OrbitronGame.GetRingSectorHealth(mSector) < 21.0f)
                    OrbitronGame.PlayAudio_SectorCritical(mSector);
            }
        }


        /// <summary>
        /// Only moves while drilling. When Position.Y is within 1 unit of the target, a new target
        /// of ±410 is chosen. The second coin flip inverts the first, so each sign stays equally
        /// likely.
        /// </summary>
        private void UpdateVerticalMovement(GameTime game_time)
        {
            if (mState != Actions.DRILLER_DRILLING)
                return;


            if (Math.Abs(Position.Y - mNewVerticalPosToReach) <= 1.0f)
            {
                if (RNG.GetRandomFloat(0.0f, 1.0f) < 0.5f)
                    mNewVerticalPosToReach = 410.0f;
                else
                    mNewVerticalPosToReach = -410.0f;

                if (RNG.GetRandomFloat(0.0f, 1.0f) < 0.5f)
                    mNewVerticalPosToReach *= -1;
            }

            float timer = OrbitronGame.GetFrameBasedTimer(game_time, DRILLER_VERTICAL_MOVEMENT_SPEED);

            // Steps the offset from the current Y by the frame-based amount, down if the offset is
            // above the target and up otherwise.
            if (mVerticalMovement > mNewVerticalPosToReach)
                mVerticalMovement = Position.Y - timer;
            else
                mVerticalMovement = Position.Y + timer;
        }


        /// <summary>
        /// A power shot removes all 100 health at once; a normal projectile removes 10, so it takes
        /// ten hits. Health is not clamped and the driller does not disable itself here; callers
        /// read GetHealth.
        /// </summary>
        public void ReduceHealth(GameTime game_time, bool is_powershot)
        {
            if (is_powershot)
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_POWERSHOT;
            else
                mHealth -= HEALTH_REDUCED_WHEN_HIT_BY_SHIP_PROJECTILE;
        }


        /// <summary>
        /// Only adjusts the active enemy count; it does not change state or visibility.
        /// </summary>
        public override void Enable(GameTime game_time)
        {
            OrbitronGame.IncrementNumActiveEnemies();
        }


        /// <summary>
        /// Hides the driller and beam and moves their mesh transforms to the origin. The active
        /// count is decremented only when leaving an active state, so repeated calls decrement
        /// once. The sector is still reported as the last driller to die on every call, including
        /// from GameStart and GameEnd.
        /// </summary>
        public override void Disable()
        {
            Position = Vector3.Zero;

            for (int i = 0; i < SceneObject.RenderableMeshes.Count; ++i)
            {
                RenderableMesh currModelMesh = SceneObject.RenderableMeshes[i];
                Matrix objectWorldMatrix = Matrix.CreateTranslation(Position);

                currModelMesh.MeshToObject = objectWorldMatrix;
            }

            for (int i = 0; i < SceneObject_mDrillerBeam.RenderableMeshes.Count; ++i)
            {
                RenderableMesh currModelMesh = SceneObject_mDrillerBeam.RenderableMeshes[i];
                Matrix objectWorldMatrix = Matrix.CreateTranslation(Position);

                currModelMesh.MeshToObject = objectWorldMatrix;
            }

            SceneObject.Visibility = ObjectVisibility.None;
            SceneObject_mDrillerBeam.Visibility = ObjectVisibility.None;
            SceneObject_mDrillerBeam.CalculateBounds();

            if (mState != Actions.DRILLER_INACTIVE_AND_WAITING)
            {
                mState = Actions.DRILLER_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }

            OrbitronGame.SetLastDrillerToDie(mSector);

            mSpin = 0.0f;
            mDrillerBeam_Spin = 0.0f;
            if (mcSectorSparksParticleSystem != null)
            {
                mcSectorSparksParticleSystem.Emitter.PositionData.Position = Vector3.Zero;
                mcSectorSparksParticleSystem.RemoveAllParticles();
            }
        }


        /// <summary>
        /// Out-of-range values are ignored and the previous sector is kept.
        /// </summary>
        public void SetSector(int sector)
        {
            if (sector >= 0 && sector < 4)
                mSector = sector;
        }


        public float GetHealth()
        {
            return mHealth;
        }


        public override void PlayerRespawns(GameTime game_time)
        {
        }


        /// <summary>
        /// A driller cannot die while its spawn invincibility timer is still positive.
        /// </summary>
        public override bool IsValidTimeToDie()
        {
            if (mInvincibileTimer > 0.0f)
                return false;

            return true;
        }


        public override bool IsMovingLeft()
        {
            return false;
        }


        public override bool IsActive()
        {
            return (mState != Actions.DRILLER_INACTIVE_AND_WAITING);
        }


        /// <summary>
        /// Puts each sector a quarter turn apart and adds π/4: sector 2 gets π + π/4 ≈ 3.927 rad.
        /// For any other mSector the previous offset is kept and still has π/4 added.
        /// </summary>
        public void SetHorizPosOffsetBasedOnSector()
        {
            if (mSector == 0)
                mObjectToRingPosOffset = 0.0f;
            else if (mSector == 1)
                mObjectToRingPosOffset = MathHelper.PiOver2;
            else if (mSector == 2)
                mObjectToRingPosOffset = MathHelper.Pi;
            else if (mSector == 3)
                mObjectToRingPosOffset = MathHelper.Pi + MathHelper.PiOver2;

            mObjectToRingPosOffset += MathHelper.PiOver4;
        }

        #endregion Update and Draw
    }
}
