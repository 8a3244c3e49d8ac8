#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// Trail Particle System:     The trail of a ship projectile: particles left where the emitter passes,
// drifting by InitialProperties.VelocityMax (set by the projectile), shrinking and fading.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class TrailParticleSystem : DefaultTexturedQuadParticleSystem
    {
        //--Constructor-------------------------------------
        public TrailParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending adds each particle's colour onto what is behind it, so trail particles
        /// get brighter where they bunch up.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            //Set Blend Options
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        /// <summary>
        /// LoadEvents is not virtual: subclasses hide it with new, call this first and then
        /// overwrite settings, and a call through a TrailParticleSystem reference runs only this
        /// version. It removes every event before adding its own, so calling it again does not add
        /// duplicates.
        /// </summary>
        public void LoadEvents()
        {
            //Add Particle Initialization Function
            this.ParticleInitializationFunction = InitializeParticleUsingInitialProperties;

            //Remove any currently added events --------------------
            this.ParticleEvents.RemoveAllEvents();

            //Each Frame - Update each particle
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            // The order value 100 runs this after the default-order events above, so the fade sets
            // the alpha after the colour lerp has set the colour; 200 keeps the camera turn last.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera, 200);

            //Particle Emitter Settings
            this.Emitter.ParticlesPerSecond = 100.0f;
            // At 100 particles per second and at most 0.6 s of life, about 60 particles are alive
            // at once, well under this cap of 200.
            this.MaxNumberOfParticlesAllowed = 200;

            //Initialization Properties: from the emitter's position, drifting up to VelocityMax
            this.InitialProperties.LifetimeMin = 0.4f;
            this.InitialProperties.LifetimeMax = 0.6f;

            this.InitialProperties.VelocityMin = Vector3.Zero;
            this.InitialProperties.VelocityMax = Vector3.Zero;
            // Each velocity is picked on the line from VelocityMin to VelocityMax, so once the
            // projectile sets VelocityMax every particle drifts its way at between zero and full
            // speed; with both at zero, particles stay where they were emitted.
            this.InitialProperties.InterpolateBetweenMinAndMaxVelocity = true;

            this.InitialProperties.StartColorMin = this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = this.InitialProperties.EndColorMax = Color.LightBlue;

            this.InitialProperties.StartWidthMin = this.InitialProperties.StartWidthMax = 3.0f;
            this.InitialProperties.StartHeightMin = this.InitialProperties.StartHeightMax = 3.0f;
            // Width and height shrink from 3 to 1 over a particle's life, so halfway through it is
            // 2 by 2.
            this.InitialProperties.EndWidthMin = this.InitialProperties.EndWidthMax = 1.0f;
            this.InitialProperties.EndHeightMin = this.InitialProperties.EndHeightMax = 1.0f;

            this.SetTexture("Textures/Particle");
        }
    }
}
