#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// FighterTrail Particle System:     The engine trail of an enemy fighter: red particles left where
// the emitter passes, turning orange, shrinking and fading.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class FighterTrailParticleSystem : TrailParticleSystem
    {
        //--Constructor-------------------------------------
        public FighterTrailParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        public new void LoadEvents()
        {
            base.LoadEvents();

            this.Emitter.ParticlesPerSecond = 60.0f;

            this.InitialProperties.StartColorMin = this.InitialProperties.StartColorMax = Color.Red;
            this.InitialProperties.EndColorMin = this.InitialProperties.EndColorMax = Color.Orange;
        }
    }
}
