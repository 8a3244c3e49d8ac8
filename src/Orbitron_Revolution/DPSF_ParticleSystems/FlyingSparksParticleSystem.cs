#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// FlyingSparks Particle System:     Sparks burst from the emitter (Emitter.BurstParticles), flying
// out in all directions, cooling from white-yellow to red and fading.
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
    class FlyingSparksParticleSystem : DefaultTexturedQuadParticleSystem
    {
        //--Constructor-------------------------------------
        public FlyingSparksParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending makes overlapping sparks add their light together instead of covering
        /// each other.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            //Set Blend Options
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        /// <summary>
        /// This must run before any bursts. It clears the existing events first, so calling it
        /// again does not stack duplicate updates.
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
            // The order arguments make the fade, and then the turn to face the camera, run after
            // the position, color and size updates.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera, 200);

            //Particle Emitter Settings: only the bursts the game asks for
            this.Emitter.EmitParticlesAutomatically = false;
            // At most 500 sparks can be alive at once.
            this.MaxNumberOfParticlesAllowed = 500;

            //Initialization Properties
            this.InitialProperties.LifetimeMin = 0.5f;
            // Each spark lives between half a second and one second.
            this.InitialProperties.LifetimeMax = 1.0f;

            this.InitialProperties.VelocityMin = new Vector3(-30.0f);
            // Each velocity component is picked in -30..30, so sparks fly anywhere within a box.
            // Along a diagonal, that is up to about 52 units per second.
            this.InitialProperties.VelocityMax = new Vector3(30.0f);

            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.Yellow;
            this.InitialProperties.EndColorMin = Color.OrangeRed;
            this.InitialProperties.EndColorMax = Color.Red;
            // With interpolation on, each spark gets a blend between the min and max colors rather
            // than exactly one of them.
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = true;

            this.InitialProperties.StartWidthMin = this.InitialProperties.StartWidthMax = 2.0f;
            this.InitialProperties.StartHeightMin = this.InitialProperties.StartHeightMax = 2.0f;
            this.InitialProperties.EndWidthMin = this.InitialProperties.EndWidthMax = 0.5f;
            // Sparks shrink from 2 by 2 to 0.5 by 0.5 over their lifetime, ending at a quarter of
            // their start size.
            this.InitialProperties.EndHeightMin = this.InitialProperties.EndHeightMax = 0.5f;

            this.SetTexture("Textures/Particle");
        }
    }
}
