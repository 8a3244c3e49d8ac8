using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A textured quad particle system with particles that are static at the center.
    /// </summary>
    [Serializable]
    class BoostgateHoloGateParticleSystem : DefaultTexturedQuadParticleSystem
    {
        //=====================================================================================================
        #region Creation Methods
        /// <summary>
        /// A textured quad particle system with particles that are static at the center.
        /// </summary>
        public BoostgateHoloGateParticleSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Base defaults are applied first so the cull mode and blend state set below replace them
        /// instead of being overwritten.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            // Override any default render settings that will be used by this system here ...
            this.RenderProperties.RasterizerState.CullMode = CullMode.CullCounterClockwiseFace;
            // Additive blending adds the quad's color onto what is already drawn, so dark texels
            // add little and overlapping quads brighten.
            this.RenderProperties.BlendState = BlendState.Additive;
        }
        #endregion
        //=====================================================================================================
        #region Events
        public void LoadEvents()
        {
            // Every new particle goes through InitializeParticleBoostgateHoloGate, which sets its
            // spin before the shared initial properties are applied.
            this.ParticleInitializationFunction = InitializeParticleBoostgateHoloGate;

            // Clears every event registered so far, so following the emitter is the only per-frame
            // behavior until one of the Make methods adds a facing event.
            this.ParticleEvents.RemoveAllEvents();
            // Each update copies the emitter's position and orientation onto the particle, so the
            // zero position below only holds until the first update.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAccordingToEmitter);

            // Setup the emitter to only create particles at the center.
            this.Emitter.ParticlesPerSecond = 1;

            // Setup the particles to be static and always be at the center.
            this.MaxNumberOfParticlesAllowed = 1;

            this.InitialProperties.LifetimeMin = 0;
            this.InitialProperties.LifetimeMax = 0;

            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;

            this.InitialProperties.VelocityMin = Vector3.Zero;
            this.InitialProperties.VelocityMax = Vector3.Zero;

            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;

            this.InitialProperties.FrictionMin = 0.0f;
            this.InitialProperties.FrictionMax = 0.0f;

            this.InitialProperties.ExternalForceMin = Vector3.Zero;
            this.InitialProperties.ExternalForceMax = Vector3.Zero;

            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.White;

            this.InitialProperties.EndColorMin = Color.White;
            this.InitialProperties.EndColorMax = Color.White;

            // Min and max are equal for every property here, so each particle gets the same values
            // whether or not interpolation is used.
            this.InitialProperties.InterpolateBetweenMinAndMaxPosition = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxVelocity = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxAcceleration = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxExternalForce = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            // The same size is used for start and end width and height, so the quad stays a 33 by
            // 33 square for its whole life.
            float fSize = 33;

            // >>> Defaults for the DPSFDefaultBaseParticle derived particles like DefaultTexturedQuadParticle if the particle system is derived from the DPFSDefaultBaseSystem
            this.InitialProperties.RotationMin = Vector3.Zero;
            this.InitialProperties.RotationMax = Vector3.Zero;

            this.InitialProperties.RotationalVelocityMin = Vector3.Zero;
            this.InitialProperties.RotationalVelocityMax = Vector3.Zero;

            this.InitialProperties.RotationalAccelerationMin = Vector3.Zero;
            this.InitialProperties.RotationalAccelerationMax = Vector3.Zero;

            this.InitialProperties.StartWidthMin = fSize;
            this.InitialProperties.StartWidthMax = fSize;

            this.InitialProperties.StartHeightMin = fSize;
            this.InitialProperties.StartHeightMax = fSize;

            this.InitialProperties.EndWidthMin = fSize;
            this.InitialProperties.EndWidthMax = fSize;

            this.InitialProperties.EndHeightMin = fSize;
            this.InitialProperties.EndHeightMax = fSize;

            this.InitialProperties.InterpolateBetweenMinAndMaxRotation = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxRotationalVelocity = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxRotationalAcceleration = false;
        }

        /// <summary>
        /// Overwrites the zero rotational velocity set in LoadEvents on every call; π/4 radians per
        /// second about Y gives one full turn every 8 seconds.
        /// </summary>
        public void InitializeParticleBoostgateHoloGate(DefaultTexturedQuadParticle cParticle)
        {
            this.InitialProperties.RotationalVelocityMin = new Vector3(0, MathHelper.PiOver4, 0);
            this.InitialProperties.RotationalVelocityMax = new Vector3(0, MathHelper.PiOver4, 0);
            this.InitializeParticleUsingInitialProperties(cParticle);
        }

        /// <summary>
        /// The normal points from the particle toward the midpoint of PositionMin and PositionMax;
        /// with both at zero, that midpoint is the origin.
        /// </summary>
        protected void UpdateParticleToFaceCenter(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            (cParticle as DefaultQuadParticle).Normal = Vector3.Lerp(this.InitialProperties.PositionMin, this.InitialProperties.PositionMax, 0.5f) - (cParticle as DPSFDefaultBaseParticle).Position;
        }

        /// <summary>
        /// Assigns rather than offsets, so the particle sits exactly on the emitter whatever its
        /// initial position was.
        /// </summary>
        protected void UpdateParticlePositionAccordingToEmitter(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            (cParticle as DPSFDefaultBaseParticle).Position = this.Emitter.PositionData.Position;
            (cParticle as DefaultQuadParticle).Orientation = this.Emitter.OrientationData.Orientation;
        }

        public void MakeParticlesFaceWhateverDirection()
        {
            // Remove the event that prevents the particles from rotating. 
            // UpdatePositionAndRotationType.FaceWhateverDirection        Index = 1

            this.ParticleEvents.RemoveEveryTimeEvents(1);
        }

        /// <summary>
        /// The camera-facing event goes in group 1, the same group each Make method removes first,
        /// so calling any of them again replaces the facing event instead of stacking a second one.
        /// </summary>
        public void MakeParticlesFaceTheCamera()
        {
            // Remove the event that will prevent the particles from rotating. 
            // UpdatePositionAndRotationType.FaceWhateverDirection        Index = 1
            this.ParticleEvents.RemoveEveryTimeEvents(1);

            // The event that will cause the particles to always face the camera when updated. 
            // UpdatePositionAndRotationType.FaceTheCamera    Index = 100, Type = 1
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera, 100, 1);
        }

        /// <summary>
        /// Added to group 1 like the camera-facing event, so a later Make call removes it before
        /// adding its own.
        /// </summary>
        public void MakeParticlesFaceTheCenter()
        {
            // Remove the event that will prevent the particles from rotating. 
            // UpdatePositionAndRotationType.FaceWhateverDirection        Index = 1
            this.ParticleEvents.RemoveEveryTimeEvents(1);

            // The event that will make the particles face the normal direction specified.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceCenter, 100, 1);
        }
        #endregion
        //=====================================================================================================
    }
}
