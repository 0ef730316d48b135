// Stand-in for UnityEngine.Networking.NetworkReader (UNet): reads what NetworkWriter wrote, in the
// same order and encoding.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly BinaryReader r;

        public NetworkReader(byte[] buffer) : this(buffer, 0) { }
        internal NetworkReader(byte[] buffer, int offset)
        {
            r = new BinaryReader(new MemoryStream(buffer, offset, buffer.Length - offset));
        }


        public byte ReadByte() { return r.ReadByte(); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public ushort ReadUInt16() { return r.ReadUInt16(); }
        public int ReadInt32() { return r.ReadInt32(); }
        public float ReadSingle() { return r.ReadSingle(); }

        /// <summary>
        /// Any ushort byte count is accepted here, whereas UNet's reader throws when a string's
        /// byte count is 32768 or more.
        /// </summary>
        public string ReadString()
        {
            ushort count = r.ReadUInt16();
            return Encoding.UTF8.GetString(ReadBytes(count));
        }

        public Vector3 ReadVector3() { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

        /// <summary>
        /// Reads 7-bit groups, low bits first, to match this stub's writer; UNet's packed format is
        /// different, so these bytes do not interchange with real UNet.
        /// </summary>
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = r.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = r.ReadBytes(count);
            if (bytes.Length != count) throw new EndOfStreamException("NetworkReader: message too short");
            return bytes;
        }

        public byte[] ReadBytesAndSize()
        {
            return ReadBytes((int)ReadPackedUInt32());
        }

        public T ReadMessage<T>() where T : MessageBase, new()
        {
            T msg = new T();
            msg.Deserialize(this);
            return msg;
        }
    }
}
