// Stand-in for XNA's Microsoft.Xna.Framework.Net PacketWriter / PacketReader (not in MonoGame):
// binary writing and reading through a stream.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter(Stream stream) : base(stream)
        {
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader(Stream stream) : base(stream)
        {
        }
    }
}
