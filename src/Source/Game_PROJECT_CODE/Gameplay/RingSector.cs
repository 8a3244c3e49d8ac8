using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

 //===============================================
 // * RingSector
 // *
 // * Class managing the ring sectors for the game
 //===============================================
namespace Orbitron
{
    /// <summary>
    /// Holds one ring sector's health and also acts as an audio emitter placed at its ambient sound
    /// position.
    /// </summary>
    public class RingSector : IAudioEmitter
    {
        public const int MAX_SECTOR_HEALTH = 100;

        /// <summary>
        /// -1 means no sector is assigned. IsActive stays false until SetSectorIndex gives an index
        /// of 0 or more.
        /// </summary>
        private int mSectorIndex = -1;
        OrbitronGame orbitron_game;

        private Vector3 position = Vector3.Zero;
        private Vector3 forward = Vector3.Zero;
        private Vector3 up = Vector3.Up;
        private Vector3 velocity = Vector3.Zero;
        private float mHealth = 0f;

        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }

        // * Initialize - RingSector Class
        // *
        // * Initializes any variables or textures on an object entity level here
        // *
        public void Initialize(OrbitronGame orbitron_game)
        {
            //Set the game reference
            this.OrbitronGame = orbitron_game;
            Init();
        } //end Initialize

        // * Init - RingSector Class
        // *
        // * Initializes any variables
        // *
        public void Init()
        {
            // Full health is 100.
            mHealth = MAX_SECTOR_HEALTH;
        } //end Init

        // * SetSector - RingSector Class
        // *
        // * Sets the sector num for this sector
        // *
        public void SetSectorIndex(int sector_idx)
        {
            mSectorIndex = sector_idx;
        } //end SetSector

        // * Update - RingSector Class
        // *
        // * Called to update any entities
        // *
        public void Update(GameTime game_time)
        {
        } //end Update

        // * UpdateSectorAudio - RingSector Class
        // *
        // * Updates the sectors Audio
        // *
        public void UpdateSectorAudio()
        {
            if (IsActive())
            {
                // Points the emitter from the sector toward the view position. This is skipped for
                // an inactive sector, which also avoids normalizing a zero vector for an unplaced
                // one.
                Forward = OrbitronGame.mViewPosition - Position;
                Forward = Vector3.Normalize(Forward);
            }
        } //end UpdateSectorAudio

        // * LoadContent - RingSector Class
        // *
        // * Loads any content that this object entity will need
        // *
        public void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        } //end LoadContent

        // * UnloadContent - RingSector Class
        // *
        // * Forces this entity to unload its content
        // *
        public void UnloadContent()
        {
        } //end UnloadContent

        // * GetHealth - RingSector Class
        // *
        // * Returns the health of this sector
        // *
        public float GetHealth()
        {
            return mHealth;
        } //end GetHealth

        // * SetHealth - RingSector Class
        // *
        // * Sets the health value of this sector to the new value
        // *
        public void SetHealth(float health)
        {
            mHealth = health;
        } //end SetHealth

        // * SetAmbientAudioPosition - RingSector Class
        // *
        // * Sets the ambient sound position for this sector
        // *
        public void SetAmbientAudioPosition(Vector3 pos)
        {
            Position = pos;
        } //end SetAmbientAudioPosition

        // * GetAmbientAudioPosition - RingSector Class
        // *
        // * Returns the ambient sound position for this sector
        // *
        public Vector3 GetAmbientAudioPosition()
        {
            return Position;
        } //end GetAmbientAudioPosition

        // * ApplyDamageToSector - RingSector Class
        // *
        // * Damages a sector
        // *
        public bool ApplyDamageToSector(float damage)
        {
            // Returns true only for the hit that takes health from above zero to zero or below.
            // Destruction effects run once, and later hits keep the health at 0.
            float newHealth = mHealth - damage;
            if (newHealth <= 0)
            {
                newHealth = 0f;
                if (mHealth > 0)
                {
                    SetHealth(0f);
                    Vector3 drillerPos = OrbitronGame.GetDrillerPos(mSectorIndex);
                    //Play the sound for this sector port destruction
                    OrbitronGame.mcAudioManager.Play3DCue("SND_TheRing_SectorPortDestroyed", OrbitronGame.GetAudioCameraObject());

                    OrbitronGame.PlayAudio_SectorDestroyed(mSectorIndex);
                    // The /= changes the local copy, so the blast is placed at one tenth of the
                    // driller position. For example, (500, 0, -300) becomes (50, 0, -30).
                    OrbitronGame.Do_BlastWave_FullEffect(drillerPos /= 10);
                    float magnitude = 5.0f;
                    float cameraShakeInMilliSecs = 0.75f;
                    OrbitronGame.DoCameraShake(magnitude, cameraShakeInMilliSecs);
                    float gamepadVibrationLeft = 1.0f, gamepadVibrationRight = 0.6f, duration = 0.6f;
                    OrbitronGame.SetGamePadVibration(duration, gamepadVibrationLeft, gamepadVibrationRight);
                    return true;
                }
            }
            SetHealth(newHealth);

            // Plays only when the new health lies strictly between 99 and 100. A hit of 0.5 from
            // full gives 99.5 and plays, the next gives 99.0 and does not. A first hit of 1 or
            // more never plays it.
            if (newHealth > MAX_SECTOR_HEALTH - 1 && newHealth < MAX_SECTOR_HEALTH) //Avoid playing the sound twice because the damage of the power cell is a float
            {
                OrbitronGame.PlayAudio_SectorUnderAttack(mSectorIndex);
            }

            return false;
        } //end ApplyDamageToSector

        // * GameStart - RingSector Class
        // *
        // * Called when the game is starting
        // *
        public void GameStart(GameTime game_time)
        {
            //Do nothing?
        } //end GameStart

        // * GameOver - RingSector Class
        // *
        // * Called when the game is over for the user to see
        // *
        public void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
            //Do nothing?
        } //end HandleGameOver_SettingUpForReplay

        // * GameEnd - RingSector Class
        // *
        // * Called when the player presses an exit support type button to exit the current game state
        // *
        public void GameEnd()
        {
            //Do nothing?
        } //end GameEnd

        // * IsActive - RingSector Class
        // *
        // * Returns true if this ring sector entity is active, false otherwise
        // *
        public bool IsActive()
        {
            // A sector counts as active only when it has an index and health above zero.
            if (mSectorIndex < 0 || mHealth <= 0f)
            {
                return false;
            }
            return true;
        } //end IsActive

        // * DrawText - RingSector Class
        // *
        // * Draws the text for this entity
        // *
        public void DrawText(GraphicsDeviceManager graphics, SpriteBatch sprite_batch, SpriteFont font)
        {
            if (!IsActive())
            {
                return; //can skip this entity as its not active
            }
        } //end DrawText
    } //end RingSector
} //end Orbitron Namespace
