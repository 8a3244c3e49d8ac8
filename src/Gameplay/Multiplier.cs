/*
 * Shows a short-lived marker model that SpawnMultiplier places at a given point, facing away from
 * the ring's centre. While it is live, each Update raises it by a frame-based step, turns it again
 * and adds the frame's time to its lifetime, then hides it once that passes two seconds. In
 * playback, Update copies the recorded visibility, position and rotation instead. It can never be
 * shot and Enable does nothing, so SpawnMultiplier is the only way to show it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    //===============================================
    // * Multiplier
    // *
    // * The multiplier model (x5, x10 ... x100) shown where a multiplier milestone
    // * is reached: it rises slowly, turned away from the ring, and goes after a short while
    //===============================================
    class Multiplier : ObjectEntity
    {
        private const float MAX_LIFETIME = 2.0f; // Time in seconds
        /// <summary>
        /// This is passed through GetFrameBasedTimer on each Update and added to Position.Y, so the
        /// model climbs straight up.
        /// </summary>
        private const float MULTIPLIER_RISE_SPEED = 1.0f;

        private bool mIsActive;
        /// <summary>
        /// This grows by ElapsedGameTime on each live Update. SpawnMultiplier resets it, so
        /// spawning again while the model is shown restarts the two seconds.
        /// </summary>
        private TimeSpan mLifetimeTimer = TimeSpan.Zero;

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
            mIsActive = false;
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

        public override void GameStart(GameTime game_time)
        {
            Disable();
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        public override void GameEnd()
        {
            Disable();
        }

        // * SpawnMultiplier - Multiplier Class
        // *
        // * Shows the model where the milestone was reached
        // *
        public void SpawnMultiplier(Vector3 origin_pos, float ring_offset_pos, GameTime game_time)
        {
            mIsActive = true;
            mLifetimeTimer = TimeSpan.Zero;
            mObjectToRingPosOffset = ring_offset_pos;
            Position = origin_pos;
            // The turn and translation are set here so the first frame is correct before any
            // Update runs.
            CalculateRotation();
            SetDefaultObjectVisibilityOptions();
        }

        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // Playback returns before the lifetime check, so only the recorded frames decide when
            // the model shows.
            if (!OrbitronGame.IsReplaySystemRecording())
            {
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetMultiplierVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetMultiplierPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetMultiplierRot(index);
                return;
            }

            if (!mIsActive)
            {
                return;
            }

            Vector3 pos = Position;
            pos.Y += OrbitronGame.GetFrameBasedTimer(game_time, MULTIPLIER_RISE_SPEED);
            Position = pos;
            CalculateRotation();

            mLifetimeTimer += game_time.ElapsedGameTime;
            // The test is strictly greater, so the model is hidden on the first Update where the
            // total passes two seconds.
            if (mLifetimeTimer > TimeSpan.FromSeconds(MAX_LIFETIME))
            {
                Disable();
            }
        }

        private void CalculateRotation()
        {
            // Face away from the ring's centre, out towards the camera
            Vector3 dir_from_ring = Position - OrbitronGame.RING_POSITION;
            // Atan2(X, Z) gives the yaw about Y towards the direction from the ring. For example,
            // a direction of (1, y, 0) gives π/2 and (0, y, 1) gives 0. Y is left out, so rising
            // does not change the facing.
            float y_rot = (float)Math.Atan2(dir_from_ring.X, dir_from_ring.Z);
            SceneObject.RenderableMeshes[0].MeshToObject = Matrix.CreateRotationY(y_rot) * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Enable is empty; the model appears only through SpawnMultiplier.
        /// </summary>
        public override void Enable(GameTime game_time)
        {
        }

        public override void Disable()
        {
            mIsActive = false;
            // The model is parked at the origin and hidden until the next SpawnMultiplier.
            Position = Vector3.Zero;
            SceneObject.RenderableMeshes[0].MeshToObject = Matrix.CreateTranslation(Position);
            SceneObject.Visibility = ObjectVisibility.None;
        }

        public override bool IsValidTimeToDie()
        {
            return false; // Not an enemy: it can't be shot
        }

        public override bool IsMovingLeft()
        {
            return false;
        }

        public override bool IsActive()
        {
            return mIsActive;
        }
    }
}
