/*
 * Draws the ship's shield model from the ship's position and the invincibility time left in
 * milliseconds, both supplied by the game. Each live Update spins the shield about Y at that
 * position. It is hidden when the timer runs out and blinks during the last half second. The
 * shield never counts the timer down itself, so it shows whatever the last SetInvincibileTimer
 * gave. In playback, Update copies the recorded visibility, position and rotation instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    //===============================================
    // * ShipShield
    // *
    // * The shield around the ship while it is invincible: it follows the ship,
    // * spins, and flashes as the invincibility runs out
    //===============================================
    class ShipShield
    {
        private const float SHIELD_SPIN_SPEED = 0.1f;
        private const float TIME_REMAINING_BEFORE_SHIELD_FLASHES = 500.0f; // Time in milliseconds
        private const float SHIELD_FLASH_TIME_INTERVAL = 100.0f; // Time in milliseconds

        private OrbitronGame mOrbitronGame;
        private float mInvincibileTimer;
        private float mSpin;

        public SceneObject SceneObject;
        public Vector3 Position { get; set; }

        public void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            mOrbitronGame = orbitron_game;

            Model model = orbitron_game.Content.Load<Model>(path);
            SceneObject = new SceneObject(model.Meshes[0]);
            SceneObject.World = worldmatrix;
            // The shield starts hidden; only a live Update with time left, or a replayed frame,
            // shows it.
            SceneObject.Visibility = ObjectVisibility.None;
            sceneinterface.ObjectManager.Submit(SceneObject);
        }

        public void SetPosition(Vector3 pos)
        {
            Position = pos;
        }

        public void SetInvincibileTimer(float timer)
        {
            mInvincibileTimer = timer;
        }

        public void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            if (!mOrbitronGame.IsReplaySystemRecording())
            {
                SceneObject.Visibility = mOrbitronGame.mReplaySystem.GetShipShieldVisibility(index);
                Position = mOrbitronGame.mReplaySystem.GetShipShieldPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = mOrbitronGame.mReplaySystem.GetShipShieldRot(index);
                return;
            }

            // Under 500 ms, the timer is cut into 100 ms bands and odd bands hide the shield. For
            // example, 450 is band 4, so it is shown; 350 is band 3, so it is hidden. The result
            // is 100 ms on, 100 ms off.
            bool flash_off = (mInvincibileTimer < TIME_REMAINING_BEFORE_SHIELD_FLASHES) &&
                             (((int)(mInvincibileTimer / SHIELD_FLASH_TIME_INTERVAL)) % 2 == 1);
            if (mInvincibileTimer <= 0.0f || flash_off)
            {
                SceneObject.Visibility = ObjectVisibility.None;
                return;
            }

            // The spin angle only builds up on frames where the shield is drawn.
            mSpin += game_time.ElapsedGameTime.Milliseconds * mOrbitronGame.GetFrameBasedTimer(game_time, SHIELD_SPIN_SPEED);
            SceneObject.RenderableMeshes[0].MeshToObject = Matrix.CreateRotationY(MathHelper.ToRadians(mSpin)) * Matrix.CreateTranslation(Position);
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        public void Disable()
        {
            // Zeroing the timer keeps later live Updates hiding the shield until a new timer is
            // set.
            mInvincibileTimer = 0.0f;
            SceneObject.Visibility = ObjectVisibility.None;
        }
    }
}
