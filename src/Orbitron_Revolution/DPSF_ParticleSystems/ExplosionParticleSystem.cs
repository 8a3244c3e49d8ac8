#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// Explosion Particle System:     The fireball of a kill: a flash that grows and fades, facing the camera.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class ExplosionParticleSystem : ShockwaveBaseParticleSystem
    {
        //--Constructor-------------------------------------
        public ExplosionParticleSystem(Game cGame)
            : base(cGame)
        {
            mFaceTheCamera = true;
        }
    }
}
