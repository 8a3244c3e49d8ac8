#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// RingSectorExplosion Particle System:     The blast of a destroyed ring sector: the ship death's WarpIn
// rings (WarpIn* properties, Explode()), growing to WarpInSize and fading over WarpInDuration.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class RingSectorExplosionParticleSystem : ShipDeathParticleSystem
    {
        //--Constructor-------------------------------------
        public RingSectorExplosionParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        public new void LoadEvents()
        {
            base.LoadEvents();

            this.SetTexture("Textures/Particle");
        }
    }
}
