// Stand-in for UnityEngine.Networking.NetworkWriter (UNet): writes message payloads as little-endian
// bytes; packed integers use 7 bits a byte (high bit = more follows); strings are a ushort UTF-8
// byte count and the bytes (null is written as "").
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;

        public NetworkWriter() { w = new BinaryWriter(stream); }

        public byte[] ToArray() { w.Flush(); return stream.ToArray(); }

        public void Write(byte value) { w.Write(value); }
        public void Write(bool value) { w.Write(value); }
        public void Write(ushort value) { w.Write(value); }
        public void Write(int value) { w.Write(value); }
        public void Write(float value) { w.Write(value); }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        public void Write(Vector3 value) { w.Write(value.x); w.Write(value.y); w.Write(value.z); }
        public void Write(Quaternion value) { w.Write(value.x); w.Write(value.y); w.Write(value.z); w.Write(value.w); }

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                w.Write((byte)(value | 0x80));
                value >>= 7;
            }
            w.Write((byte)value);
        }

        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            WritePackedUInt32((uint)count);
            if (count > 0) w.Write(buffer, 0, count);
        }
    }
}
