using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    //===============================================
    // * MotionBlurPostProcessor
    // *
    // * The motion blur pass added to SunBurn's PostProcessManager. It keeps what
    // * the game sets: the blur scale, the models and scene objects taking part and
    // * how much each is masked, and the letterboxing; the renderer draws the blur.
    //===============================================
    class MotionBlurPostProcessor : BasePostProcessor
    {
        // One model or scene object taking part in the blur
        public class MotionBlurEntity
        {
            public float CurrentMaskAmount;
            public Matrix World;
            public ModelMesh[] Meshes;
        }

        public float BlurScale = 1.0f;
        public Matrix mWidescreen_TransformMatrix = Matrix.Identity;
        public bool mScaleForLetterboxing;

        public Dictionary<Model, MotionBlurEntity> ModelEntities = new Dictionary<Model, MotionBlurEntity>();
        public Dictionary<SceneObject, MotionBlurEntity> SceneObjectEntities = new Dictionary<SceneObject, MotionBlurEntity>();

        public MotionBlurPostProcessor(GraphicsDeviceManager graphics, ContentManager content)
        {
        }

        public void AddModel(Model model, Matrix world)
        {
            MotionBlurEntity entity = new MotionBlurEntity();
            entity.World = world;
            entity.Meshes = new ModelMesh[model.Meshes.Count];
            model.Meshes.CopyTo(entity.Meshes, 0);
            ModelEntities[model] = entity;
        }

        // * AddSceneObject - MotionBlurPostProcessor Class
        // *
        // * Adds a scene object, with the meshes of it the blur leaves out
        // *
        public void AddSceneObject(SceneObject scene_object, ModelMesh[] meshes_to_ignore)
        {
            MotionBlurEntity entity = new MotionBlurEntity();
            entity.Meshes = meshes_to_ignore;
            SceneObjectEntities[scene_object] = entity;
        }

        public void ClearSceneObjectEntities()
        {
            SceneObjectEntities.Clear();
        }

        // * SetAllEntityEffects - MotionBlurPostProcessor Class
        // *
        // * Puts the given effect back on every part of the blurred models
        // *
        public void SetAllEntityEffects(Effect effect)
        {
            foreach (MotionBlurEntity entity in ModelEntities.Values)
            {
                foreach (ModelMesh mesh in entity.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        part.Effect = effect;
                    }
                }
            }
        }

        public void Unload()
        {
            ModelEntities.Clear();
            SceneObjectEntities.Clear();
        }
    }
}
