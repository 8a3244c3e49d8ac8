#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// BoostgateHoloArrow Particle System:     A custom particle system built on top of the Dynamic Particle System Framework.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A single-quad particle system: LoadEvents sets up one white particle of size 33 that is
    /// pinned each frame to the emitter's position and orientation, and the MakeParticlesFace
    /// methods swap which facing event runs alongside it.
    /// </summary>
    [Serializable]
    class BoostgateHoloArrowParticleSystem : DefaultTexturedQuadParticleSystem
    {
        //--Constructor-------------------------------------
        public BoostgateHoloArrowParticleSystem(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// With additive blending and no culling, the quad shows from both sides and adds its color
        /// to whatever lies behind it.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            //Remove any culling
            this.RenderProperties.RasterizerState.CullMode = CullMode.None;

            //Set Blend Options
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        /// <summary>
        /// Sets the initialization function and replaces every event, allowing at most one particle
        /// and emitting one per second; calling it again also drops any facing event that a
        /// MakeParticlesFace method added.
        /// </summary>
        public void LoadEvents()
        {
            //Add Particle Initialization Function
            this.ParticleInitializationFunction = InitializeParticleBoostgateHolograms;

            //Remove any currently added events --------------------
            this.ParticleEvents.RemoveAllEvents();

            //Each Frame - Update each particle
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAccordingToEmitter);

            //Particle Emitter Settings
            this.Emitter.ParticlesPerSecond = 1f;

            //Particle Flare System Settings
            this.MaxNumberOfParticlesAllowed = 1;

            //Initialization Properties
            this.InitialProperties.LifetimeMin = 0;
            this.InitialProperties.LifetimeMax = 0;

            // Motion ranges are zero because UpdateParticlePositionAccordingToEmitter overwrites
            // position and orientation every frame anyway.
            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;
            this.InitialProperties.VelocityMin = Vector3.Zero;
            this.InitialProperties.VelocityMax = Vector3.Zero;
            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
            this.InitialProperties.FrictionMin = 0;
            this.InitialProperties.FrictionMax = 0;
            this.InitialProperties.ExternalForceMin = Vector3.Zero;
            this.InitialProperties.ExternalForceMax = Vector3.Zero;

            // White at start and end, so the particle keeps the same color for its whole life.
            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.White;
            this.InitialProperties.EndColorMax = Color.White;

            this.InitialProperties.InterpolateBetweenMinAndMaxPosition = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxVelocity = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxAcceleration = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxExternalForce = false;
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            // Start and end sizes match, so the quad stays 33 by 33 and never grows or shrinks.
            float fSize = 33;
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
        /// Rotational velocity is set just before InitializeParticleUsingInitialProperties reads
        /// the properties, which overrides the zero set in LoadEvents; π/4 about Y is one eighth of
        /// a turn.
        /// </summary>
        public void InitializeParticleBoostgateHolograms(DefaultTexturedQuadParticle cParticle)
        {
            //Set Aditional Defaults
            InitialProperties.RotationalVelocityMin = new Vector3(0.0f, MathHelper.PiOver4 , 0.0f);
            InitialProperties.RotationalVelocityMax = new Vector3(0.0f, MathHelper.PiOver4, 0.0f);

            InitializeParticleUsingInitialProperties(cParticle);
        }

        protected void UpdateParticleToFaceCenter(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            // The normal points from the particle toward the midpoint of PositionMin and
            // PositionMax; both are zero after LoadEvents, so a particle at (0, 0, 10) gets the
            // normal (0, 0, -10).
            cParticle.Normal = (Vector3.Lerp(this.InitialProperties.PositionMin, this.InitialProperties.PositionMax, 0.5f) - cParticle.Position);
        }

        protected void UpdateParticlePositionAccordingToEmitter(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Copies from the emitter each frame, so the particle follows the emitter exactly.
            cParticle.Position = this.Emitter.PositionData.Position;
            cParticle.Orientation = this.Emitter.OrientationData.Orientation;
        }

        public void MakeParticlesFaceWhateverDirection()
        {
            // Removes only the events in the facing group and leaves the emitter-following event
            // in place.
            this.ParticleEvents.RemoveEveryTimeEvents((int)EveryTimeUpdateEvents.UpdateRotationRightToFaceCoordinate);
        }

        public void MakeParticlesFaceTheCamera()
        {
            this.ParticleEvents.RemoveEveryTimeEvents((int)EveryTimeUpdateEvents.UpdateRotationRightToFaceCoordinate);
            // Removing first stops repeated calls from stacking facing events; 100 is the
            // execution order, and the cast enum value is the group that later removals target.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera, 100, (int)EveryTimeUpdateEvents.UpdateRotationRightToFaceCoordinate);
        }

        public void MakeParticlesFaceTheCenter()
        {
            this.ParticleEvents.RemoveEveryTimeEvents((int)EveryTimeUpdateEvents.UpdateRotationRightToFaceCoordinate);
            // Same swap as above, but with the event that turns the particle toward the center of
            // the position range.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceCenter, 100, (int)EveryTimeUpdateEvents.UpdateRotationRightToFaceCoordinate);
        }
    }
}
