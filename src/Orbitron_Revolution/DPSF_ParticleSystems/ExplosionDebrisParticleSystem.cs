#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// ExplosionDebris Particle System:     The debris of a kill: pieces flying out from the emitter's
// position, ShockwaveSize far over ShockwaveDuration, shrinking and fading.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;

using Orbitron;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class ExplosionDebrisParticleSystem : ShockwaveBaseParticleSystem
    {
        /// <summary>
        /// This is the number of debris particles each AddShockwave call adds.
        /// </summary>
        private const int DEBRIS_PIECES_PER_AXIS = 12;

        //--Constructor-------------------------------------
        public ExplosionDebrisParticleSystem(Game cGame)
            : base(cGame)
        {
            mFaceTheCamera = true;
        }

        protected override void AddShockwave(DefaultTexturedQuadParticle cParticle, Vector3 vNormal)
        {
            // A piece at full speed covers ShockwaveSize in ShockwaveDuration. For example, a size
            // of 100 over a duration of 2 gives 50 per unit of time.
            float fSpeed = ShockwaveSize / ShockwaveDuration;

            // Pieces start at a tenth of ShockwaveSize and shrink to 1.
            cParticle.Size = cParticle.StartSize = ShockwaveSize / 10.0f;
            cParticle.EndSize = 1.0f;

            for (int i = 0; i < DEBRIS_PIECES_PER_AXIS; i++)
            {
                // Each component is random in -1..1, and normalizing keeps only the direction. The
                // 0.5..1 factor then gives each piece between half and all of fSpeed, which is 25
                // to 50 in the example above.
                Vector3 vDirection = new Vector3(RNG.GetRandomFloat(-1.0f, 1.0f),
                                                 RNG.GetRandomFloat(-1.0f, 1.0f),
                                                 RNG.GetRandomFloat(-1.0f, 1.0f));

                cParticle.Velocity = Vector3.Normalize(vDirection) * fSpeed * RNG.GetRandomFloat(0.5f, 1.0f);
                AddParticle(cParticle);
            }
        }
    }
}
