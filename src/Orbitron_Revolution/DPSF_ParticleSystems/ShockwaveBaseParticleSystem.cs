#region File Description -------------------------------------------------
//-----------------------------------------------------------------------------
// Shockwave Base Particle System:     The shared base of the shockwave family (Shockwave, WaveBomb,
// RingShockwave, Explosion, ExplosionDebris). Each Explode() adds a ring on every enabled axis, growing
// from the emitter's position to ShockwaveSize and fading out over ShockwaveDuration.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements -------------------------------------------------
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DPSF.ParticleSystems
{
    [Serializable]
    class ShockwaveBaseParticleSystem : DefaultTexturedQuadParticleSystem
    {
        // The normals of the nine axes, in the order of the AxisEnabled flags in Explode()
        private static readonly Vector3[] msAxisNormals =
        {
            new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1),
            new Vector3(1, 1, 0), new Vector3(1, 0, 1), new Vector3(0, 1, 1),
            new Vector3(-1, 1, 0), new Vector3(-1, 0, 1), new Vector3(0, 1, -1)
        };

        public Vector3 mCameraPos = Vector3.Zero;

        // True: the particles turn to face mCameraPos instead of lying on their axis
        protected bool mFaceTheCamera = false;

        //--Constructor-------------------------------------
        public ShockwaveBaseParticleSystem(Game cGame)
            : base(cGame)
        {
        }

        #region Shockwave Properties
        public Color ShockwaveColor { get; set; }
        public int ShockwaveSize { get; set; }
        public float ShockwaveDuration { get; set; }
        public float ShockwaveTransparency { get; set; }

        public bool ShockwaveXAxisEnabled { get; set; }
        public bool ShockwaveYAxisEnabled { get; set; }
        public bool ShockwaveZAxisEnabled { get; set; }
        public bool ShockwaveXYAxisEnabled { get; set; }
        public bool ShockwaveXZAxisEnabled { get; set; }
        public bool ShockwaveYZAxisEnabled { get; set; }

        public bool ShockwaveXYNegativeAxisEnabled { get; set; }
        public bool ShockwaveXZNegativeAxisEnabled { get; set; }
        public bool ShockwaveYZNegativeAxisEnabled { get; set; }
        #endregion

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            //Remove any culling
            this.RenderProperties.RasterizerState.CullMode = CullMode.None;

            //Set Blend Options
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleShockwave;

            //Remove any currently added events --------------------
            this.ParticleEvents.RemoveAllEvents();

            //Each Frame - Update each particle
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToShockwaveTransparency, 101);
            if (mFaceTheCamera)
            {
                this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceCameraPos, 200);
            }

            //Particles are only added by Explode()
            this.Emitter.EmitParticlesAutomatically = false;

            //Setup the shockwave for the first time: one flat ring
            ShockwaveColor = Color.White;
            ShockwaveSize = 100;
            ShockwaveDuration = 1.0f;
            ShockwaveTransparency = 1.0f;
            ShockwaveYAxisEnabled = true;

            this.SetTexture("Textures/Particle");
        }

        public void InitializeParticleShockwave(DefaultTexturedQuadParticle cParticle)
        {
            cParticle.Lifetime = ShockwaveDuration;
            cParticle.Position = this.Emitter.PositionData.Position;
            cParticle.Velocity = Vector3.Zero;
            cParticle.Color = cParticle.StartColor = ShockwaveColor;

            // The start colour's alpha keeps this shockwave's transparency
            cParticle.StartColor.A = (byte)(255 * ShockwaveTransparency);
            cParticle.Size = cParticle.StartSize = 1.0f;
            cParticle.EndSize = ShockwaveSize;
        }

        public void Explode()
        {
            bool[] bAxesEnabled =
            {
                ShockwaveXAxisEnabled, ShockwaveYAxisEnabled, ShockwaveZAxisEnabled,
                ShockwaveXYAxisEnabled, ShockwaveXZAxisEnabled, ShockwaveYZAxisEnabled,
                ShockwaveXYNegativeAxisEnabled, ShockwaveXZNegativeAxisEnabled, ShockwaveYZNegativeAxisEnabled
            };

            DefaultTexturedQuadParticle cParticle = new DefaultTexturedQuadParticle();
            InitializeParticleShockwave(cParticle);

            for (int i = 0; i < bAxesEnabled.Length; i++)
            {
                if (bAxesEnabled[i])
                {
                    AddShockwave(cParticle, msAxisNormals[i]);
                }
            }
        }

        // Adds the particles of one axis
        protected virtual void AddShockwave(DefaultTexturedQuadParticle cParticle, Vector3 vNormal)
        {
            cParticle.Normal = vNormal;
            AddParticle(cParticle);
        }

        protected void UpdateParticleTransparencyToShockwaveTransparency(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Color.A = (byte)(cParticle.Color.A * cParticle.StartColor.A / 255);
        }

        protected void UpdateParticleToFaceCameraPos(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Normal = mCameraPos - cParticle.Position;
        }
    }
}
