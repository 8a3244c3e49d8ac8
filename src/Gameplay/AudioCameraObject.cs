using Microsoft.Xna.Framework;

namespace Orbitron
{
    //===============================================
    // * AudioCameraObject
    // *
    // * The audio emitter at the camera: the game sets where it is and looks
    //===============================================
    class AudioCameraObject : IAudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; } = Vector3.Forward;
        public Vector3 Up { get; set; } = Vector3.Up;
        public Vector3 Velocity { get { return Vector3.Zero; } }
    }
}
