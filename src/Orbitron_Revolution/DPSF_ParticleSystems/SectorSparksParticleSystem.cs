#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// SectorSparks Particle System:     The sparks a driller throws off the ring sector it drills: short,
// orange flying sparks burst from the emitter (Emitter.BurstParticles).
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class SectorSparksParticleSystem : FlyingSparksParticleSystem
    {
        //--Constructor-------------------------------------
        public SectorSparksParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        public new void LoadEvents()
        {
            base.LoadEvents();

            this.MaxNumberOfParticlesAllowed = 300;

            this.InitialProperties.LifetimeMin = 0.3f;
            this.InitialProperties.LifetimeMax = 0.6f;

            this.InitialProperties.StartColorMin = Color.Orange;
            this.InitialProperties.StartColorMax = Color.Yellow;
            this.InitialProperties.EndColorMin = this.InitialProperties.EndColorMax = Color.DarkRed;
        }
    }
}
