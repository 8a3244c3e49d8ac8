// Stand-in for SunBurn's content readers of SceneEnvironment and Scene. The .xnb layout is this stand-in's own
// (make_content.py writes it):
//   SceneEnvironment: float VisibleDistance
//   Scene:            int count, then per light (a PointLight): string Name, bool Enabled, float Intensity,
//                     Vector3 DiffuseColor, float Radius, Vector3 Position, int ShadowType
using Microsoft.Xna.Framework.Content;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;

namespace SynapseGaming.LightingSystem.Core
{
    public class SceneEnvironmentReader : ContentTypeReader<SceneEnvironment>
    {
        protected override SceneEnvironment Read(ContentReader input, SceneEnvironment existingInstance)
        {
            SceneEnvironment environment = new SceneEnvironment();
            environment.VisibleDistance = input.ReadSingle();
            return environment;
        }
    }

    public class SceneReader : ContentTypeReader<Scene>
    {
        protected override Scene Read(ContentReader input, Scene existingInstance)
        {
            Scene scene = new Scene();
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                PointLight light = new PointLight();
                light.Name = input.ReadString();
                light.Enabled = input.ReadBoolean();
                light.Intensity = input.ReadSingle();
                light.DiffuseColor = input.ReadVector3();
                light.Radius = input.ReadSingle();
                light.Position = input.ReadVector3();
                light.ShadowType = (ShadowType)input.ReadInt32();
                scene.Lights.Add(light);
            }
            return scene;
        }
    }
}
