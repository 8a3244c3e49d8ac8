#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// PowerShot Particle System:     The thick trail of the power shot: particles left where the emitter
// passes, in the ship's colour (InitialProperties.StartColorMin/Max, set by the power shot) fading to white.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class PowerShotParticleSystem : TrailParticleSystem
    {
        //--Constructor-------------------------------------
        public PowerShotParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        public new void LoadEvents()
        {
            base.LoadEvents();

            this.Emitter.ParticlesPerSecond = 200.0f;
            this.MaxNumberOfParticlesAllowed = 400;

            this.InitialProperties.LifetimeMin = 0.6f;
            this.InitialProperties.LifetimeMax = 0.9f;

            this.InitialProperties.StartColorMin = this.InitialProperties.StartColorMax = Color.Blue;
            this.InitialProperties.EndColorMin = this.InitialProperties.EndColorMax = Color.White;

            this.InitialProperties.StartWidthMin = this.InitialProperties.StartWidthMax = 6.0f;
            this.InitialProperties.StartHeightMin = this.InitialProperties.StartHeightMax = 6.0f;
        }
    }
}
