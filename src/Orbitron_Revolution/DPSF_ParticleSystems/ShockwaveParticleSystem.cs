#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// Shockwave Particle System:     The blast rings of spawns and kills: flat rings on the enabled axes.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class ShockwaveParticleSystem : ShockwaveBaseParticleSystem
    {
        //--Constructor-------------------------------------
        public ShockwaveParticleSystem(Game cGame)
            : base(cGame)
        {
        }
    }
}
