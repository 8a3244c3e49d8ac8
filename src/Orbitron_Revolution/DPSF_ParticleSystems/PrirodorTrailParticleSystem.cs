/*
 * Draws a fading trail of camera-facing, additively blended quads behind a moving emitter.
 * LoadParticleSystem must run first: it installs InitializeParticleTrail as the per-particle setup
 * and registers the per-frame events. Each new particle starts at the emitter with no motion and
 * lerps its colour, size and transparency over its lifetime. Every 0.05 seconds, the emission rate
 * is recomputed from how far the emitter moved, so faster movement leaves a denser trail. Setting
 * mShouldHideEffect clears all particles on the next update, and ReduceParticleLifetime switches
 * the lifetime and sizes new particles receive.
 */
using System;

using DPSF;
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    [Serializable()]
    class PrirodorTrailParticleSystem : DefaultTexturedQuadTextureCoordinatesParticleSystem
    {
        private const int MAX_PARTICLES_PER_SECOND = 300;

        private const float _waitTimeBetweenUpdates = 0.05f;
        /// <summary>
        /// Equals 20, which converts the distance covered in one interval into a per-second speed.
        /// </summary>
        private const float _numberOfUpdatesPerSecond = 1 / _waitTimeBetweenUpdates;

        private const float TRAIL_LIFETIME_MAX = 1.5f;
        private const float TRAIL_LIFETIME_REDUCED = 0.4f;

        public bool mShouldHideEffect = false;
        
        private float _timeSinceLastUpdate = 0;
        private float _distanceTravelled = 0;
        private float _distancePerSecond = 0;
        private Vector3 _emittersLastPosition = new Vector3();
        private bool mReduceLifeOfTrail = false;

        public Color TrailStartColor = Color.Red;
        public Color TrailEndColor = Color.Yellow;
        private int TRAIL_START_SIZE_MAX = 10;
        private int TRAIL_END_SIZE_MAX = 15;
        private int TRAIL_START_SIZE_REDUCED = 5;
        private int TRAIL_END_SIZE_REDUCED = 10;
        public int TrailStartSize = 5;
        public int TrailEndSize = 10;
        // This should be the same for all particle systems that use this emitter.
        public float NumberOfParticlesToEmitScale = 0.05f;

        // Default Constructor
        public PrirodorTrailParticleSystem(Game cGame) : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending makes overlapping trail quads brighten one another instead of covering
        /// each other.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            RenderProperties.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }

        protected override void SetEffectParameters()
        {
            base.SetEffectParameters();

            (Effect as DPSFDefaultEffect).ColorBlendAmount = 0.99f;
        }

        /// <summary>
        /// Runs for each new particle. The flag picks its lifetime and overwrites TrailStartSize
        /// and TrailEndSize, so sizes set in LoadParticleSystem last only until the first particle
        /// is born.
        /// </summary>
        public void InitializeParticleTrail(DefaultTexturedQuadParticle cParticle)
        {
            if (!mReduceLifeOfTrail)
            {
                cParticle.Lifetime = TRAIL_LIFETIME_MAX;

                TrailStartSize = TRAIL_START_SIZE_REDUCED;
                TrailEndSize = TRAIL_END_SIZE_REDUCED;
            }
            else
            {
                cParticle.Lifetime = TRAIL_LIFETIME_REDUCED;

                TrailStartSize = TRAIL_START_SIZE_MAX;
                TrailEndSize = TRAIL_END_SIZE_MAX;
            }

            cParticle.Position = Emitter.PositionData.Position;
            cParticle.StartSize = cParticle.Size = this.TrailStartSize;
            cParticle.EndSize = this.TrailEndSize;
            cParticle.StartColor = cParticle.Color = this.TrailStartColor;
            cParticle.EndColor = this.TrailEndColor;

            cParticle.Velocity = Vector3.Zero;
            cParticle.Acceleration = Vector3.Zero;

            cParticle.Orientation = this.Emitter.OrientationData.Orientation;
            cParticle.RotationalVelocity = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public void LoadParticleSystem()
        {
            ParticleInitializationFunction = InitializeParticleTrail;

            // Clearing first means a repeated call does not register each event twice.
            ParticleEvents.RemoveAllEvents();

            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 400);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera, MAX_PARTICLES_PER_SECOND / 3);

            // The emission rate of 50 set below holds only until this event first passes its 0.05
            // second wait.
            ParticleSystemEvents.AddEveryTimeEvent(UpdateParticleSystemDynamicallyUpdateParticlesEmittedBasedOnSpeed);
            ParticleSystemEvents.AddEveryTimeEvent(UpdateParticleSystem_CheckToSeeIfWeShouldKillEffect, 200);

            // Set the Emitter's position
            Emitter.PositionData.Position = new Vector3(0, 50, 0);
            // Default the Emitter's Rotational Velocity to (0, 0, 0)
            Emitter.OrientationData.RotationalVelocity = new Vector3(0.0f, 0.0f, 0.0f);
            Emitter.ParticlesPerSecond = 50;

            // Emitter Color
            TrailStartColor = Color.Red;
            TrailEndColor = Color.Orange;
            TrailStartSize = 6;
            TrailEndSize = 5;

            SetTexture(@"Textures/Particle");

            // Gives the 0.05 value used by the emission rate formula.
            NumberOfParticlesToEmitScale = _waitTimeBetweenUpdates;
        }

        // Dynamically updates the Number Of Particles To Emit based on the speed that the emitter is moving.
        protected void UpdateParticleSystemDynamicallyUpdateParticlesEmittedBasedOnSpeed(float fElapsedTimeInSeconds)
        {
            _timeSinceLastUpdate += fElapsedTimeInSeconds;

            if (_timeSinceLastUpdate < _waitTimeBetweenUpdates)
            {
                return;
            }

            // A zero position is treated as unset, so the first measurement after a reset or at
            // start gives zero distance. An emitter actually at the origin is handled the same
            // way.
            if (_emittersLastPosition == Vector3.Zero)
            {
                _emittersLastPosition = Emitter.PositionData.Position;
            }

            // Subtracting rather than zeroing carries leftover time into the next interval. The
            // distance is still scaled as if exactly 0.05 seconds passed.
            _timeSinceLastUpdate -= _waitTimeBetweenUpdates;

            _distanceTravelled = (Emitter.PositionData.Position - _emittersLastPosition).Length();
            _distancePerSecond = _distanceTravelled * _numberOfUpdatesPerSecond;

            // Moving 2 units in one interval gives 40 units per second. With TrailStartSize 5 and
            // scale 0.05, that is 40 / 0.25 = 160 particles per second, capped at 300.
            Emitter.ParticlesPerSecond = _distancePerSecond / (this.TrailStartSize * this.NumberOfParticlesToEmitScale);
            if (Emitter.ParticlesPerSecond > MAX_PARTICLES_PER_SECOND)
            {
                Emitter.ParticlesPerSecond = MAX_PARTICLES_PER_SECOND;
            }

            _emittersLastPosition = Emitter.PositionData.Position;
        }

        protected void UpdateParticleSystem_CheckToSeeIfWeShouldKillEffect(float fElapsedTimeInSeconds)
        {
            // The flag is cleared here, so one request removes the particles only once.
            if (mShouldHideEffect == true)
            {
                mShouldHideEffect = false;

                RemoveAllParticles();

                // Resetting the last position keeps the jump to the next position from counting as
                // distance and causing a burst of particles.
                _emittersLastPosition = Vector3.Zero;
            }
        }

        public void ReduceParticleLifetime(bool reduce)
        {
            mReduceLifeOfTrail = reduce;
        }
    }
}
