// Stand-in for DPSF (Dynamic Particle System Framework): the particles, initial properties, emitter, events
// and settings that the game's particle systems use. Written from the game's calls only.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public enum AutoMemoryManagerModes
    {
        Disabled,
        DisableAutoMemoryManager,
        PauseEmitters
    }

    // The event group of the "face a direction" updaters.
    public enum EveryTimeUpdateEvents
    {
        UpdateRotationRightToFaceCoordinate = 1
    }

    //=====================================================================================================
    // Particles
    //=====================================================================================================
    public class DPSFDefaultBaseParticle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public Vector3 ExternalForce;
        public float Friction;
        public Color Color = Color.White;
        public Color StartColor = Color.White;
        public Color EndColor = Color.White;
        public float Lifetime;              // seconds; 0 lives until removed
        public float ElapsedTime;

        public float NormalizedElapsedTime
        {
            get { return (Lifetime > 0) ? MathHelper.Clamp(ElapsedTime / Lifetime, 0, 1) : 0; }
            set { ElapsedTime = value * Lifetime; }
        }

        internal bool IsDead()
        {
            return Lifetime > 0 && ElapsedTime >= Lifetime;
        }

        internal DPSFDefaultBaseParticle Clone()
        {
            return (DPSFDefaultBaseParticle)MemberwiseClone();
        }
    }

    public class DefaultQuadParticle : DPSFDefaultBaseParticle
    {
        public Vector3 Normal = Vector3.Backward;
        public Quaternion Orientation = Quaternion.Identity;
        public Vector3 RotationalVelocity;
        public Vector3 RotationalAcceleration;
        public float Width, Height, StartWidth, StartHeight, EndWidth, EndHeight;

        public float Size
        {
            get { return Width; }
            set { Width = Height = value; }
        }

        public float StartSize
        {
            get { return StartWidth; }
            set { StartWidth = StartHeight = value; }
        }

        public float EndSize
        {
            get { return EndWidth; }
            set { EndWidth = EndHeight = value; }
        }
    }

    public class DefaultTexturedQuadParticle : DefaultQuadParticle
    {
    }

    public class DefaultTextureQuadTextureCoordinatesParticle : DefaultTexturedQuadParticle
    {
    }

    //=====================================================================================================
    // Initial Properties: a new particle gets random values between each Min and Max
    //=====================================================================================================
    public class DPSFInitialProperties
    {
        public float LifetimeMin, LifetimeMax;
        public Vector3 PositionMin, PositionMax;
        public Vector3 VelocityMin, VelocityMax;
        public Vector3 AccelerationMin, AccelerationMax;
        public float FrictionMin, FrictionMax;
        public Vector3 ExternalForceMin, ExternalForceMax;
        public Color StartColorMin = Color.White, StartColorMax = Color.White;
        public Color EndColorMin = Color.White, EndColorMax = Color.White;
        public Vector3 RotationMin, RotationMax;
        public Vector3 RotationalVelocityMin, RotationalVelocityMax;
        public Vector3 RotationalAccelerationMin, RotationalAccelerationMax;
        public float StartWidthMin, StartWidthMax, StartHeightMin, StartHeightMax;
        public float EndWidthMin, EndWidthMax, EndHeightMin, EndHeightMax;

        // true: one random amount for all components (a point on the line Min-Max); false: one per component
        public bool InterpolateBetweenMinAndMaxPosition, InterpolateBetweenMinAndMaxVelocity;
        public bool InterpolateBetweenMinAndMaxAcceleration, InterpolateBetweenMinAndMaxExternalForce;
        public bool InterpolateBetweenMinAndMaxColors, InterpolateBetweenMinAndMaxRotation;
        public bool InterpolateBetweenMinAndMaxRotationalVelocity, InterpolateBetweenMinAndMaxRotationalAcceleration;
    }

    //=====================================================================================================
    // Emitter
    //=====================================================================================================
    public class Position3D
    {
        public Vector3 Position;
    }

    public class Orientation3D
    {
        public Quaternion Orientation = Quaternion.Identity;
        public Vector3 RotationalVelocity;
    }

    public class ParticleEmitter
    {
        public Position3D PositionData = new Position3D();
        public Orientation3D OrientationData = new Orientation3D();
        public float ParticlesPerSecond;
        public bool EmitParticlesAutomatically = true;
        public int BurstParticles;          // emitted all at the next update

        private float mfParticlesOwed;

        // The number of particles to emit for this much elapsed time
        internal int TakeParticlesToEmit(float fElapsedTimeInSeconds)
        {
            int iCount = BurstParticles;
            BurstParticles = 0;

            if (EmitParticlesAutomatically)
            {
                mfParticlesOwed += ParticlesPerSecond * fElapsedTimeInSeconds;
                iCount += (int)mfParticlesOwed;
                mfParticlesOwed -= (int)mfParticlesOwed;
            }
            return iCount;
        }
    }

    //=====================================================================================================
    // Events: called in the order given (equal orders in the order added), removable by group
    //=====================================================================================================
    public class DPSFParticleEvents
    {
        private readonly List<(Action<DefaultTexturedQuadParticle, float> Function, int Order, int Group)> mcEvents =
            new List<(Action<DefaultTexturedQuadParticle, float>, int, int)>();

        public void AddEveryTimeEvent(Action<DefaultTexturedQuadParticle, float> cFunction, int iOrder = 0, int iGroup = 0)
        {
            mcEvents.Insert(mcEvents.FindLastIndex(e => e.Order <= iOrder) + 1, (cFunction, iOrder, iGroup));
        }

        public void RemoveEveryTimeEvents(int iGroup)
        {
            mcEvents.RemoveAll(e => e.Group == iGroup);
        }

        public void RemoveAllEvents()
        {
            mcEvents.Clear();
        }

        internal void Update(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            for (int i = 0; i < mcEvents.Count; i++)
            {
                mcEvents[i].Function(cParticle, fElapsedTimeInSeconds);
            }
        }
    }

    // The particle system's own lifetime: when it ends, ImmediatelyRestartLifetime starts it again
    public class DPSFParticleSystemLifetimeEvents
    {
        public enum EndOfLifeOptions
        {
            Normal,
            ImmediatelyRestartLifetime
        }

        public EndOfLifeOptions EndOfLifeOption = EndOfLifeOptions.Normal;
        public float Lifetime;              // seconds; 0 never ends
    }

    public class DPSFParticleSystemEvents
    {
        // Time < 0: every time; otherwise when the system's elapsed time passes Time
        private readonly List<(Action<float> Function, float Time, int Order, int Group)> mcEvents =
            new List<(Action<float>, float, int, int)>();
        private float mfElapsedTime;

        public DPSFParticleSystemLifetimeEvents LifetimeData = new DPSFParticleSystemLifetimeEvents();

        public void AddEveryTimeEvent(Action<float> cFunction, int iOrder = 0, int iGroup = 0)
        {
            AddTimedEvent(-1, cFunction, iOrder, iGroup);
        }

        public void AddTimedEvent(float fTimeInSeconds, Action<float> cFunction, int iOrder = 0, int iGroup = 0)
        {
            mcEvents.Insert(mcEvents.FindLastIndex(e => e.Order <= iOrder) + 1, (cFunction, fTimeInSeconds, iOrder, iGroup));
        }

        public void RemoveAllEventsInGroup(int iGroup)
        {
            mcEvents.RemoveAll(e => e.Group == iGroup);
        }

        internal void Update(float fElapsedTimeInSeconds)
        {
            float fLastTime = mfElapsedTime;
            mfElapsedTime += fElapsedTimeInSeconds;

            bool bRestarted = LifetimeData.Lifetime > 0 && mfElapsedTime >= LifetimeData.Lifetime &&
                LifetimeData.EndOfLifeOption == DPSFParticleSystemLifetimeEvents.EndOfLifeOptions.ImmediatelyRestartLifetime;
            if (bRestarted)
            {
                mfElapsedTime %= LifetimeData.Lifetime;
            }

            for (int i = 0; i < mcEvents.Count; i++)
            {
                float fTime = mcEvents[i].Time;
                if (fTime < 0 || (fTime >= fLastTime && fTime < fLastTime + fElapsedTimeInSeconds) ||
                    (bRestarted && fTime < mfElapsedTime))
                {
                    mcEvents[i].Function(fElapsedTimeInSeconds);
                }
            }
        }
    }

    //=====================================================================================================
    // Settings, render properties, effect, helper
    //=====================================================================================================
    public class DPSFAutoMemoryManagerSettings
    {
        // Kept only: the particle list grows as needed
        public AutoMemoryManagerModes MemoryManagementMode;
    }

    public class DPSFRenderProperties
    {
        public BlendState BlendState = BlendState.AlphaBlend;

        // Each system its own: MonoGame refuses changes to its shared RasterizerState objects
        public RasterizerState RasterizerState = new RasterizerState();
    }

    // No shader: nothing is drawn; the values set are kept
    public class DPSFDefaultEffect
    {
        public float ColorBlendAmount = 0.5f;
    }

    public static class DPSFHelper
    {
        public static Color RandomColor()
        {
            return new Color(Random.Shared.Next(256), Random.Shared.Next(256), Random.Shared.Next(256));
        }
    }
}
