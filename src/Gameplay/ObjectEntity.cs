using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    //===============================================
    // * ObjectEntity
    // *
    // * Base of every entity around the ring: its model and scene object,
    // * its place around the ring, its timers, and its 3D audio emitter.
    //===============================================
    public abstract class ObjectEntity : IAudioEmitter
    {
        public OrbitronGame OrbitronGame;
        public Model Model;
        public ModelMesh ModelMesh;
        public SceneObject SceneObject;

        public float mObjectToRingPosOffset;
        public float mObjectToRingDistanceOffset;
        public float mInvincibileTimer;
        public float mHorizontalMovementSpeed;

        private Vector3 mLastAudioPosition;
        private Vector3 mForward = Vector3.Forward;
        private Vector3 mVelocity;

        public Vector3 Position { get; set; }
        public Vector3 Forward { get { return mForward; } }
        public Vector3 Up { get { return Vector3.Up; } }
        public Vector3 Velocity { get { return mVelocity; } }

        public abstract void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset);
        public abstract void SetDefaultObjectVisibilityOptions();
        public abstract void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix);
        public abstract void UnloadContent();
        public abstract void CreateParticles();
        public abstract void GameStart(GameTime game_time);
        public abstract void HandleGameOver_SettingUpForReplay(GameTime game_time);
        public abstract void GameEnd();
        public abstract void Update(GameTime game_time, SceneObject ringworld, int index);
        public abstract void Enable(GameTime game_time);
        public abstract void Disable();
        public abstract bool IsValidTimeToDie();
        public abstract bool IsMovingLeft();
        public abstract bool IsActive();

        // * PlayerRespawns - ObjectEntity Class
        // *
        // * Called on every entity when the player respawns; nothing to do by default
        // *
        public virtual void PlayerRespawns(GameTime game_time)
        {
        }

        // * UpdateAudio - ObjectEntity Class
        // *
        // * Updates the emitter's velocity (units per second) and heading from the last position
        // *
        protected void UpdateAudio()
        {
            Vector3 moved = Position - mLastAudioPosition;
            mLastAudioPosition = Position;

            mVelocity = moved * OrbitronGame.FRAMES_PER_SECOND;
            if (moved != Vector3.Zero)
            {
                mForward = Vector3.Normalize(moved);
            }
        }

        // * UpdateInvincibleTimer - ObjectEntity Class
        // *
        // * Counts the invincibility down by the elapsed milliseconds, to 0
        // *
        protected void UpdateInvincibleTimer(GameTime game_time)
        {
            mInvincibileTimer -= (float)game_time.ElapsedGameTime.TotalMilliseconds;
            if (mInvincibileTimer < 0.0f)
            {
                mInvincibileTimer = 0.0f;
            }
        }
    }
}
