// Stand-in for SunBurn's SynapseGaming.LightingSystem.Rendering (scene objects, render manager, post-processors,
// splash screen component). Written from the game's calls only; nothing is rendered.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    // *******************************************************************
    // A model mesh placed in the scene. Its bounds are the mesh's bounding
    // sphere moved by its renderable mesh's World (computed when read)
    // *******************************************************************
    public class SceneObject
    {
        private BoundingSphere mMeshBoundingSphere;

        public Matrix World { get; set; } = Matrix.Identity;
        public ObjectVisibility Visibility { get; set; }
        public UpdateType UpdateType { get; set; }
        public List<RenderableMesh> RenderableMeshes { get; } = new List<RenderableMesh>();

        public SceneObject(ModelMesh mesh)
        {
            mMeshBoundingSphere = mesh.BoundingSphere;

            // The mesh starts where its bones put it in the model
            Matrix mesh_to_object = mesh.ParentBone.Transform;
            for (ModelBone bone = mesh.ParentBone.Parent; bone != null; bone = bone.Parent)
            {
                mesh_to_object *= bone.Transform;
            }
            RenderableMeshes.Add(new RenderableMesh(this, mesh_to_object));
        }

        public BoundingSphere ObjectBoundingSphere
        {
            get { return mMeshBoundingSphere.Transform(RenderableMeshes[0].World); }
        }

        // Bounds follow World and MeshToObject whenever they are read
        public void CalculateBounds()
        {
        }
    }

    public class RenderableMesh
    {
        private SceneObject mSceneObject;

        public Matrix MeshToObject { get; set; }

        public Matrix World
        {
            get { return MeshToObject * mSceneObject.World; }
        }

        internal RenderableMesh(SceneObject sceneobject, Matrix meshtoobject)
        {
            mSceneObject = sceneobject;
            MeshToObject = meshtoobject;
        }
    }

    public class BaseRenderManager
    {
        public bool ClearBackBufferEnabled { get; set; } = true;

        public void Render()
        {
        }
    }

    // *******************************************************************
    // Post-processors: the game's own MotionBlurPostProcessor derives from
    // BasePostProcessor; PostProcessManager.AddPostProcessor keeps them
    // *******************************************************************
    public class BasePostProcessor
    {
        public bool Enabled { get; set; } = true;
    }

    public class HighDynamicRangePostProcessor : BasePostProcessor
    {
        public HighDynamicRangePostProcessor(IGraphicsDeviceService graphics)
        {
        }
    }

    // *******************************************************************
    // The renderer's start-up splash: DisplayComplete turns true once its
    // display time has run in game time
    // *******************************************************************
    public class SplashScreenGameComponent : GameComponent
    {
        private static readonly TimeSpan msDisplayTime = TimeSpan.FromSeconds(2.5);

        private TimeSpan mShownFor = TimeSpan.Zero;

        public static bool DisplayComplete { get; private set; }

        public SplashScreenGameComponent(Game game, IGraphicsDeviceService graphics) : base(game)
        {
            DisplayComplete = false;
        }

        public override void Update(GameTime gameTime)
        {
            mShownFor += gameTime.ElapsedGameTime;
            if (mShownFor >= msDisplayTime)
            {
                DisplayComplete = true;
            }
        }
    }
}
