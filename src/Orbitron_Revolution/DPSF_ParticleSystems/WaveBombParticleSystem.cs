#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// WaveBomb Particle System:     The wave bomb's and the boost gate's blast: flat rings on the enabled axes.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class WaveBombParticleSystem : ShockwaveBaseParticleSystem
    {
        //--Constructor-------------------------------------
        public WaveBombParticleSystem(Game cGame)
            : base(cGame)
        {
        }
    }
}
