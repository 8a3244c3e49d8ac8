/*
 * Builds a burst of flat textured-quad particles that grow and fade at the emitter's position.
 * LoadEvents must be called first: it sets the per-particle initializer, the update events and the
 * default color, size, duration and axis flags. Particles appear only when Explode runs, either
 * when called directly or through the timed event added by SetupToAutoExplodeEveryInterval.
 * Explode adds one particle for each enabled axis flag, up to nine, each starting with that axis
 * as its normal. Every update then turns the particles toward mCameraPos, which the owner has to
 * keep current.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Orbitron;
#endregion

namespace DPSF.ParticleSystems
{
    [System.Serializable]
    class ShipDeathParticleSystem : DefaultTexturedQuadTextureCoordinatesParticleSystem
    {
        private Rectangle _shockwaveTextureCoordinates = new Rectangle(0, 0, 512, 512);
        /// <summary>
        /// Target for the camera-facing update; the particles face the world origin until the owner
        /// sets this.
        /// </summary>
        public Vector3 mCameraPos = Vector3.Zero;

        public ShipDeathParticleSystem(Game game)
            : base(game)
        {
        }
        #region Warp In Properties
        public Color WarpInColor { get; set; }
        public int WarpInSize { get; set; }
        public float WarpInDuration { get; set; }
        public float WarpInTransparency { get; set; }

        public bool WarpInXAxisEnabled { get; set; }
        public bool WarpInYAxisEnabled { get; set; }
        public bool WarpInZAxisEnabled { get; set; }
        public bool WarpInXYAxisEnabled { get; set; }
        public bool WarpInXZAxisEnabled { get; set; }
        public bool WarpInYZAxisEnabled { get; set; }

        public bool WarpInXYNegativeAxisEnabled { get; set; }
        public bool WarpInXZNegativeAxisEnabled { get; set; }
        public bool WarpInYZNegativeAxisEnabled { get; set; }
        #endregion

        protected override void InitializeRenderProperties()
        {
            // Call the base class so the standard setups can occur
            base.InitializeRenderProperties();
            #region Particle Render Properties Additional Options
            // Initialize the Particle Render properties: Read the XNA documentaion for more information on these settings
            RenderProperties.RasterizerState.CullMode = CullMode.None;
            // Additive blending adds the particles' colors to what is already drawn, and with
            // culling off the quads stay visible from both sides.
            RenderProperties.BlendState = BlendState.Additive;
            #endregion
        }

        public void LoadEvents()
        {
            // Set the method to be called when a particle is initialized
            ParticleInitializationFunction = InitializeParticleWarpIn;

            // Remove all of the currently registered particle events so we can add our own
            ParticleEvents.RemoveAllEvents();

            // Set the particle to increase it's size overtime
            ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);

            // The explicit orders 100 and 101 keep these two transparency updates running in a
            // fixed order relative to each other.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 101);
            // This event sets each particle's Normal toward mCameraPos on every update, so the
            // axis normals chosen in Explode last only until the first update.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleOrientationToFaceTheCamera);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);

            // Position the Particle System where the explosion should occur
            Emitter.PositionData.Position = new Vector3(0, 25, 0);

            Emitter.ParticlesPerSecond = 750.0f;
            // With automatic emission off, the 750 per second rate does not emit anything by
            // itself; particles come from Explode.
            Emitter.EmitParticlesAutomatically = false;

            // Setup the Warp-In up for the first time
            WarpInColor = new Color(255, 120, 0);
            // With these defaults each particle grows from size 1 to 300 over 0.5 seconds.
            WarpInSize = 300;
            WarpInDuration = 0.5f;
            WarpInTransparency = 1.0f;

            WarpInXAxisEnabled = true;
            WarpInYAxisEnabled = true;
            WarpInZAxisEnabled = true;
            WarpInXYAxisEnabled = true;
            WarpInXZAxisEnabled = true;
            WarpInYZAxisEnabled = true;

            WarpInXYNegativeAxisEnabled = true;
            WarpInXZNegativeAxisEnabled = true;
            WarpInYZNegativeAxisEnabled = true;
        }

        public void SetupToAutoExplodeEveryInterval(float intervalInSeconds)
        {
            // Removes any earlier timed explode event in group 1 first, so repeated calls replace
            // the schedule rather than add to it.
            ParticleSystemEvents.RemoveAllEventsInGroup(1);

            ParticleSystemEvents.LifetimeData.EndOfLifeOption = DPSFParticleSystemLifetimeEvents.EndOfLifeOptions.ImmediatelyRestartLifetime;

            // The system's lifetime restarts as soon as it ends, and the timed event at time 0
            // fires at every restart; for example, an interval of 2 explodes at 0, 2, 4 seconds
            // and so on.
            ParticleSystemEvents.LifetimeData.Lifetime = intervalInSeconds;
            
            ParticleSystemEvents.AddTimedEvent(0.0f,
                UpdateParticleSystemToExplode,
                0, 1);
        }

        public void InitializeParticleWarpIn(DefaultTexturedQuadParticle particle)
        {
            // Set the particle properties
            particle.Lifetime = WarpInDuration;
            particle.Color = WarpInColor;
            particle.Position = Emitter.PositionData.Position;
            particle.Normal = new Vector3(0, 1, 0);
            // StartSize and EndSize give the width-and-height lerp event its range, from 1 up to
            // WarpInSize over the particle's lifetime.
            particle.Size = particle.StartSize = 1.0f;
            particle.EndSize = WarpInSize;
        }

        protected void UpdateParticleTransparencyToBeMoreTransparent(DefaultTextureQuadTextureCoordinatesParticle particle,
            float elapsedTimeInSeconds)
        {
            particle.Color.A = (byte)(particle.Color.A * WarpInTransparency);
        }

        protected void UpdateParticleSystemToExplode(float elapsedTimeInSeconds)
        {
            Explode();
        }

        public void Explode()
        {
            DefaultTextureQuadTextureCoordinatesParticle ParticleInformation;

            // Setup the particle data for ParticleInformation
            ParticleInformation = new DefaultTextureQuadTextureCoordinatesParticle();
            // The same particle object is set up once, then only its Normal is changed before each
            // AddParticle call.
            InitializeParticleWarpIn(ParticleInformation);

            // Add the appropriate Particles
            if (WarpInXAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(1, 0, 0);
                AddParticle(ParticleInformation);
            }
            if (WarpInYAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(0, 1, 0);
                AddParticle(ParticleInformation);
            }
            if (WarpInZAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(0, 0, 1);
                AddParticle(ParticleInformation);
            }
            if (WarpInXYAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(1, 1, 0);
                AddParticle(ParticleInformation);
            }
            if (WarpInXZAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(1, 0, 1);
                AddParticle(ParticleInformation);
            }
            if (WarpInYZAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(0, 1, 1);
                AddParticle(ParticleInformation);
            }

            if (WarpInXYNegativeAxisEnabled)
            {
                // These three variants flip the sign of one component, giving diagonal normals
                // mirrored against the positive-diagonal ones above.
                ParticleInformation.Normal = new Vector3(-1, 1, 0);
                AddParticle(ParticleInformation);
            }
            if (WarpInXZNegativeAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(-1, 0, 1);
                AddParticle(ParticleInformation);
            }
            if (WarpInYZNegativeAxisEnabled)
            {
                ParticleInformation.Normal = new Vector3(0, 1, -1);
                AddParticle(ParticleInformation);
            }
        }

        public void ChangeExplosionColor()
        {
            // Only affects particles added by later Explode calls, because
            // InitializeParticleWarpIn copies WarpInColor when a particle is set up.
            WarpInColor = DPSFHelper.RandomColor();
        }

        public void ChangeExplosionColor(Color color)
        {
            WarpInColor = color;
        }

        protected void UpdateParticleOrientationToFaceTheCamera(DefaultTexturedQuadParticle cParticle,
            float fElapsedTimeInSeconds)
        {
            // The normal is the unnormalized vector from the particle to the camera; it becomes
            // zero when the camera sits exactly at the particle's position.
            Vector3 vCameraParticleDirection = mCameraPos - cParticle.Position;

            cParticle.Normal = vCameraParticleDirection;
        }
    }
}
