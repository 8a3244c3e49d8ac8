// Stand-in for SunBurn's SynapseGaming.LightingSystem.Core (the lighting system's scene interface, managers,
// preferences and content types). Written from the game's calls only; nothing is rendered.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    public enum DetailPreference
    {
        Off,
        Medium
    }

    public enum SamplingPreference
    {
        Anisotropic
    }

    public enum ObjectVisibility
    {
        None,
        Never,
        Rendered,
        RenderedWithoutShadow,
        RenderedAndCastShadows,
        RenderedAll,
        All
    }

    public enum UpdateType
    {
        Dynamic
    }

    public enum SystemStatisticCategory
    {
        Sunburn,
        Frame
    }

    // *******************************************************************
    // The lighting system itself: created once with the game's services
    // *******************************************************************
    public class LightingSystemManager
    {
        public bool DetectOverSizedFrameBuffers { get; set; }

        public LightingSystemManager(IServiceProvider services, ContentManager content)
        {
        }

        public void Unload()
        {
        }
    }

    public class FrameBuffers
    {
        public FrameBuffers(IGraphicsDeviceService graphics, DetailPreference precision, DetailPreference antialiasing)
        {
        }
    }

    public class LightingSystemPreferences
    {
        public DetailPreference EffectDetail { get; set; }
        public DetailPreference PostProcessingDetail { get; set; }
        public DetailPreference ShadowDetail { get; set; }
        public float ShadowQuality { get; set; }
        public SamplingPreference TextureSampling { get; set; }
        public int MaxAnisotropy { get; set; }

        // The renderer's own preference file: the game never writes one, the defaults stay
        public void LoadFromFile(string filename)
        {
        }
    }

    // *******************************************************************
    // Content: the environment (Environment/EnvironmentPC) and a scene of
    // lights (Lights/Lights); their readers are in ContentReaders.cs
    // *******************************************************************
    public class SceneEnvironment
    {
        public float VisibleDistance { get; set; }
    }

    public class Scene
    {
        public List<SceneObject> SceneObjects { get; } = new List<SceneObject>();
        public List<ILight> Lights { get; } = new List<ILight>();
    }

    // *******************************************************************
    // Per-frame state: keeps the frame's view and projection
    // *******************************************************************
    public interface ISceneState
    {
        Matrix View { get; }
        Matrix Projection { get; }
    }

    public class SceneState : ISceneState
    {
        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }

        public void BeginFrameRendering(Matrix view, Matrix projection, GameTime gametime, SceneEnvironment environment,
            FrameBuffers framebuffers, bool renderingtoscreen)
        {
            View = view;
            Projection = projection;
        }

        public void EndFrameRendering()
        {
        }
    }

    public static class SystemConsole
    {
        public static void Render(GraphicsDevice device, SystemStatisticCategory category, bool background, bool fullstats,
            Vector2 position, Vector2 scale, Color color, GameTime gametime)
        {
        }
    }

    // *******************************************************************
    // Managers: each keeps what the game submits to it
    // *******************************************************************
    public class ObjectManager
    {
        private List<SceneObject> mSceneObjects = new List<SceneObject>();

        public void Submit(SceneObject sceneobject)
        {
            mSceneObjects.Add(sceneobject);
        }

        public void Submit(Scene scene)
        {
            mSceneObjects.AddRange(scene.SceneObjects);
        }

        public void SubmitStaticSceneObject(ModelMesh mesh, Matrix world, ObjectVisibility visibility)
        {
            SceneObject sceneobject = new SceneObject(mesh);
            sceneobject.World = world;
            sceneobject.Visibility = visibility;
            mSceneObjects.Add(sceneobject);
        }

        public void Optimize()
        {
        }
    }

    public class LightManager
    {
        private List<ILight> mLights = new List<ILight>();

        public void Submit(ILight light)
        {
            mLights.Add(light);
        }

        public void Submit(Scene scene)
        {
            mLights.AddRange(scene.Lights);
        }

        public void Remove(ILight light)
        {
            mLights.Remove(light);
        }

        public bool Find<T>(string name, out T light) where T : class, ILight
        {
            foreach (ILight candidate in mLights)
            {
                if (candidate.Name == name && candidate is T)
                {
                    light = (T)candidate;
                    return true;
                }
            }
            light = null;
            return false;
        }
    }

    public class ResourceManager
    {
        private List<object> mOwned = new List<object>();

        /// <summary>
        /// Owned resources are only kept in a list here and are never disposed, since
        /// SceneInterface.Unload does nothing in this stub, whereas SunBurn's resource manager
        /// disposes what it owns when the scene is unloaded.
        /// </summary>
        public void AssignOwnership(object resource)
        {
            mOwned.Add(resource);
        }
    }

    public class PostProcessManager
    {
        private List<BasePostProcessor> mPostProcessors = new List<BasePostProcessor>();

        public void AddPostProcessor(BasePostProcessor postprocessor)
        {
            mPostProcessors.Add(postprocessor);
        }
    }

    public class EditorManager
    {
        public bool EditorAttached { get; set; }
    }

    // *******************************************************************
    // The scene interface: holds the managers the game submits to
    // *******************************************************************
    public class SceneInterface
    {
        public ObjectManager ObjectManager { get; private set; }
        public LightManager LightManager { get; private set; }
        public ResourceManager ResourceManager { get; private set; }
        public BaseRenderManager RenderManager { get; private set; }
        public PostProcessManager PostProcessManager { get; private set; }
        public EditorManager Editor { get; private set; }
        public bool ShowConsole { get; set; }

        public SceneInterface(IGraphicsDeviceService graphics)
        {
        }

        /// <summary>
        /// The usedeferredrendering flag is ignored in this stub, so each call builds the same
        /// plain BaseRenderManager, whereas SunBurn picks a deferred or a forward render manager
        /// from it.
        /// </summary>
        public void CreateDefaultManagers(bool usedeferredrendering)
        {
            ObjectManager = new ObjectManager();
            LightManager = new LightManager();
            ResourceManager = new ResourceManager();
            RenderManager = new BaseRenderManager();
            PostProcessManager = new PostProcessManager();
            Editor = new EditorManager();
        }

        public void ApplyPreferences(LightingSystemPreferences preferences)
        {
        }

        public void Update(GameTime gametime)
        {
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {
        }

        public void EndFrameRendering()
        {
        }

        public void Unload()
        {
        }
    }
}
