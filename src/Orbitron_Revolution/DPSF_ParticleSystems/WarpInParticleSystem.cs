#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// WarpIn Particle System:     The flash where an enemy warps in: the ship death's WarpIn rings
// (WarpIn* properties, Explode()), growing to WarpInSize and fading over WarpInDuration.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class WarpInParticleSystem : ShipDeathParticleSystem
    {
        //--Constructor-------------------------------------
        public WarpInParticleSystem(Game cGame)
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
