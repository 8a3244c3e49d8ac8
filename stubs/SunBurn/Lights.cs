// Stand-in for SunBurn's SynapseGaming.LightingSystem.Lights and .Shadows (the lights the game submits, finds
// by name and switches, and their shadow setting). Written from the game's calls only; nothing is lit.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Shadows;

namespace SynapseGaming.LightingSystem.Shadows
{
    public enum ShadowType
    {
        None,
        AllObjects
    }

    public interface IShadowSource
    {
        ShadowType ShadowType { get; set; }
    }
}

namespace SynapseGaming.LightingSystem.Lights
{
    public interface ILight
    {
        string Name { get; }
        bool Enabled { get; set; }
        float Intensity { get; set; }
        Matrix World { get; set; }
        IShadowSource ShadowSource { get; }
    }

    // *******************************************************************
    // A light at a point; its Position is the translation of its World,
    // and it is its own shadow source
    // *******************************************************************
    public class PointLight : ILight, IShadowSource
    {
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public float Intensity { get; set; } = 1f;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public float Radius { get; set; }
        public Matrix World { get; set; } = Matrix.Identity;
        public ShadowType ShadowType { get; set; }

        public IShadowSource ShadowSource
        {
            get { return this; }
        }

        public Vector3 Position
        {
            get { return World.Translation; }
            set
            {
                Matrix world = World;
                world.Translation = value;
                World = world;
            }
        }
    }
}
