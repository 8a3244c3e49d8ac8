// Stand-in for DPSF (Dynamic Particle System Framework): the textured quad particle systems and the
// ParticleSystemManager. Particles are really emitted (by the emitter and by AddParticle), initialised,
// moved by the registered events in their order, aged, and removed at the end of their lifetime.
// Nothing is drawn. Written from the game's calls only.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public class DefaultTexturedQuadParticleSystem
    {
        private readonly List<DefaultTexturedQuadParticle> mcParticles = new List<DefaultTexturedQuadParticle>();
        private ContentManager mcContent;
        private float mfTimeSinceLastUpdate;

        public int DrawOrder;
        public bool Enabled = true;
        public int UpdatesPerSecond;            // 0: every update
        public int MaxNumberOfParticlesAllowed = 1000;
        public Vector3 CameraPosition;
        public ParticleEmitter Emitter = new ParticleEmitter();
        public DPSFInitialProperties InitialProperties = new DPSFInitialProperties();
        public Action<DefaultTexturedQuadParticle> ParticleInitializationFunction;
        public DPSFParticleEvents ParticleEvents = new DPSFParticleEvents();
        public DPSFParticleSystemEvents ParticleSystemEvents = new DPSFParticleSystemEvents();
        public DPSFRenderProperties RenderProperties;
        public DPSFDefaultEffect Effect = new DPSFDefaultEffect();
        public DPSFAutoMemoryManagerSettings AutoMemoryManagerSettings = new DPSFAutoMemoryManagerSettings();

        public bool IsInitialized { get; private set; }
        public Texture2D Texture { get; private set; }

        public int NumberOfParticlesAllocatedInMemory
        {
            get { return mcParticles.Capacity; }
            set { mcParticles.Capacity = Math.Max(value, mcParticles.Count); }
        }

        /// <summary>
        /// The Game argument is ignored in this stub, whereas DPSF's particle systems hand it to
        /// their XNA game-component base.
        /// </summary>
        public DefaultTexturedQuadParticleSystem(Game cGame)
        {
            ParticleInitializationFunction = InitializeParticleUsingInitialProperties;
        }

        //=====================================================================================================
        // Set-up
        //=====================================================================================================
        public void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            mcContent = cContentManager;
            RemoveAllParticles();
            InitializeRenderProperties();

            // The systems' own set-up (LoadEvents / LoadParticleSystem) is a plain public method: call it by name
            foreach (string sSetupMethod in new string[] { "LoadEvents", "LoadParticleSystem" })
            {
                // DPSF's systems supply their own AutoInitialize, which runs their set-up. This
                // stub instead looks up parameterless public LoadEvents and LoadParticleSystem
                // methods on the runtime type by name, and calls each one it finds.
                System.Reflection.MethodInfo cMethod = GetType().GetMethod(sSetupMethod, Type.EmptyTypes);
                if (cMethod != null)
                {
                    cMethod.CreateDelegate<Action>(this)();
                }
            }

            SetEffectParameters();
            IsInitialized = true;
        }

        protected virtual void InitializeRenderProperties()
        {
            RenderProperties = new DPSFRenderProperties();
        }

        /// <summary>
        /// This is empty in this stub. Nothing is drawn, so no effect values such as DPSF's
        /// matrices are passed to a shader.
        /// </summary>
        protected virtual void SetEffectParameters()
        {
        }

        public void SetTexture(string sTextureAssetName)
        {
            Texture = mcContent.Load<Texture2D>(sTextureAssetName);
        }

        /// <summary>
        /// In this stub, Destroy only clears the particles and the initialised flag. DPSF's Destroy
        /// also releases the memory and graphics resources the system holds.
        /// </summary>
        public void Destroy()
        {
            RemoveAllParticles();
            IsInitialized = false;
        }

        //=====================================================================================================
        // Particles
        //=====================================================================================================
        public void InitializeParticleUsingInitialProperties(DefaultTexturedQuadParticle cParticle)
        {
            DPSFInitialProperties cProps = InitialProperties;

            cParticle.Lifetime = RandomBetween(cProps.LifetimeMin, cProps.LifetimeMax);
            cParticle.ElapsedTime = 0;
            cParticle.Position = Emitter.PositionData.Position +
                RandomBetween(cProps.PositionMin, cProps.PositionMax, cProps.InterpolateBetweenMinAndMaxPosition);
            cParticle.Velocity = RandomBetween(cProps.VelocityMin, cProps.VelocityMax, cProps.InterpolateBetweenMinAndMaxVelocity);
            cParticle.Acceleration = RandomBetween(cProps.AccelerationMin, cProps.AccelerationMax, cProps.InterpolateBetweenMinAndMaxAcceleration);
            cParticle.ExternalForce = RandomBetween(cProps.ExternalForceMin, cProps.ExternalForceMax, cProps.InterpolateBetweenMinAndMaxExternalForce);
            cParticle.Friction = RandomBetween(cProps.FrictionMin, cProps.FrictionMax);
            cParticle.Color = cParticle.StartColor = RandomBetween(cProps.StartColorMin, cProps.StartColorMax, cProps.InterpolateBetweenMinAndMaxColors);
            cParticle.EndColor = RandomBetween(cProps.EndColorMin, cProps.EndColorMax, cProps.InterpolateBetweenMinAndMaxColors);

            Vector3 vRotation = RandomBetween(cProps.RotationMin, cProps.RotationMax, cProps.InterpolateBetweenMinAndMaxRotation);
            cParticle.Orientation = Quaternion.CreateFromYawPitchRoll(vRotation.Y, vRotation.X, vRotation.Z);
            cParticle.RotationalVelocity = RandomBetween(cProps.RotationalVelocityMin, cProps.RotationalVelocityMax, cProps.InterpolateBetweenMinAndMaxRotationalVelocity);
            cParticle.RotationalAcceleration = RandomBetween(cProps.RotationalAccelerationMin, cProps.RotationalAccelerationMax, cProps.InterpolateBetweenMinAndMaxRotationalAcceleration);

            cParticle.Width = cParticle.StartWidth = RandomBetween(cProps.StartWidthMin, cProps.StartWidthMax);
            cParticle.Height = cParticle.StartHeight = RandomBetween(cProps.StartHeightMin, cProps.StartHeightMax);
            cParticle.EndWidth = RandomBetween(cProps.EndWidthMin, cProps.EndWidthMax);
            cParticle.EndHeight = RandomBetween(cProps.EndHeightMin, cProps.EndHeightMax);
        }

        // Adds a copy of the given, already initialised particle
        public bool AddParticle(DefaultTexturedQuadParticle cParticle)
        {
            if (mcParticles.Count >= MaxNumberOfParticlesAllowed)
            {
                return false;
            }
            mcParticles.Add((DefaultTexturedQuadParticle)cParticle.Clone());
            return true;
        }

        public void RemoveAllParticles()
        {
            mcParticles.Clear();
        }

        //=====================================================================================================
        // Update: system events, emission, then each particle aged and moved by its events
        //=====================================================================================================
        internal void Update(float fElapsedTimeInSeconds)
        {
            mfTimeSinceLastUpdate += fElapsedTimeInSeconds;
            if (UpdatesPerSecond > 0 && mfTimeSinceLastUpdate < 1.0f / UpdatesPerSecond)
            {
                return;
            }
            float fElapsed = mfTimeSinceLastUpdate;
            mfTimeSinceLastUpdate = 0;

            ParticleSystemEvents.Update(fElapsed);

            int iParticlesToEmit = Emitter.TakeParticlesToEmit(fElapsed);
            for (int i = 0; i < iParticlesToEmit && mcParticles.Count < MaxNumberOfParticlesAllowed; i++)
            {
                DefaultTexturedQuadParticle cParticle = new DefaultTexturedQuadParticle();
                ParticleInitializationFunction(cParticle);
                mcParticles.Add(cParticle);
            }

            for (int i = 0; i < mcParticles.Count; i++)
            {
                mcParticles[i].ElapsedTime += fElapsed;
                ParticleEvents.Update(mcParticles[i], fElapsed);
            }
            mcParticles.RemoveAll(cParticle => cParticle.IsDead());
        }

        //=====================================================================================================
        // Built-in particle events
        //=====================================================================================================
        protected void UpdateParticlePositionAndVelocityUsingAcceleration(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Velocity += cParticle.Acceleration * fElapsedTimeInSeconds;
            cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        }

        protected void UpdateParticleColorUsingLerp(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Color = Color.Lerp(cParticle.StartColor, cParticle.EndColor, cParticle.NormalizedElapsedTime);
        }

        protected void UpdateParticleTransparencyToFadeOutUsingLerp(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Color.A = (byte)(255 * (1.0f - cParticle.NormalizedElapsedTime));
        }

        // Opaque over the first tenth of the lifetime, then transparent by its end
        protected void UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            float fTime = cParticle.NormalizedElapsedTime;
            cParticle.Color.A = (byte)(255 * ((fTime < 0.1f) ? fTime / 0.1f : (1.0f - fTime) / 0.9f));
        }

        protected void UpdateParticleWidthAndHeightUsingLerp(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Width = MathHelper.Lerp(cParticle.StartWidth, cParticle.EndWidth, cParticle.NormalizedElapsedTime);
            cParticle.Height = MathHelper.Lerp(cParticle.StartHeight, cParticle.EndHeight, cParticle.NormalizedElapsedTime);
        }

        protected void UpdateParticleToFaceTheCamera(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Normal = CameraPosition - cParticle.Position;
        }

        //=====================================================================================================
        // Random values between Min and Max
        //=====================================================================================================
        private static float RandomBetween(float fMin, float fMax)
        {
            return MathHelper.Lerp(fMin, fMax, Random.Shared.NextSingle());
        }

        private static Vector4 RandomBetween(Vector4 vMin, Vector4 vMax, bool bInterpolate)
        {
            Vector4 vAmount = bInterpolate ? new Vector4(Random.Shared.NextSingle()) :
                new Vector4(Random.Shared.NextSingle(), Random.Shared.NextSingle(), Random.Shared.NextSingle(), Random.Shared.NextSingle());
            return vMin + (vMax - vMin) * vAmount;
        }

        private static Vector3 RandomBetween(Vector3 vMin, Vector3 vMax, bool bInterpolate)
        {
            Vector4 vValue = RandomBetween(new Vector4(vMin, 0), new Vector4(vMax, 0), bInterpolate);
            return new Vector3(vValue.X, vValue.Y, vValue.Z);
        }

        private static Color RandomBetween(Color cMin, Color cMax, bool bInterpolate)
        {
            return new Color(RandomBetween(cMin.ToVector4(), cMax.ToVector4(), bInterpolate));
        }
    }

    public class DefaultTexturedQuadTextureCoordinatesParticleSystem : DefaultTexturedQuadParticleSystem
    {
        public DefaultTexturedQuadTextureCoordinatesParticleSystem(Game cGame) : base(cGame)
        {
        }
    }

    //=====================================================================================================
    // Manager: updates every system it holds that is initialised and enabled
    //=====================================================================================================
    public class ParticleSystemManager
    {
        private readonly List<DefaultTexturedQuadParticleSystem> mcParticleSystems = new List<DefaultTexturedQuadParticleSystem>();

        /// <summary>
        /// The manager never reads this value in this stub. Only the per-system value set through
        /// SetUpdatesPerSecondForAllParticleSystems limits updates.
        /// </summary>
        public int UpdatesPerSecond;

        public int TotalNumberOfParticlesAllocatedInMemory
        {
            get
            {
                int iTotal = 0;
                foreach (DefaultTexturedQuadParticleSystem cSystem in mcParticleSystems)
                {
                    iTotal += cSystem.NumberOfParticlesAllocatedInMemory;
                }
                return iTotal;
            }
        }

        public void AddParticleSystem(DefaultTexturedQuadParticleSystem cParticleSystem)
        {
            mcParticleSystems.Add(cParticleSystem);
        }

        public void SetUpdatesPerSecondForAllParticleSystems(int iUpdatesPerSecond)
        {
            mcParticleSystems.ForEach(cSystem => cSystem.UpdatesPerSecond = iUpdatesPerSecond);
        }

        public void SetCameraPositionForAllParticleSystems(Vector3 vCameraPosition)
        {
            mcParticleSystems.ForEach(cSystem => cSystem.CameraPosition = vCameraPosition);
        }

        // Nothing is drawn: the matrices are not needed
        public void SetWorldViewProjectionMatricesForAllParticleSystems(Matrix cWorld, Matrix cView, Matrix cProjection)
        {
        }

        public void UpdateAllParticleSystems(float fElapsedTimeInSeconds)
        {
            foreach (DefaultTexturedQuadParticleSystem cSystem in mcParticleSystems)
            {
                if (cSystem.IsInitialized && cSystem.Enabled)
                {
                    cSystem.Update(fElapsedTimeInSeconds);
                }
            }
        }

        // Drawing is the renderer's: not done
        public void DrawAllParticleSystems()
        {
        }
    }
}
