#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// RingShockwave Particle System:     The slow, huge ring that sweeps the whole ring world.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class RingShockwaveParticleSystem : ShockwaveBaseParticleSystem
    {
        //--Constructor-------------------------------------
        public RingShockwaveParticleSystem(Game cGame)
            : base(cGame)
        {
        }
    }
}
