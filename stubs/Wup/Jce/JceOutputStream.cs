// Stand-in for the outside JCE codec (Wup.Jce): writes tagged fields, big-endian, integers in their smallest width.
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Wup.Jce
{
    /// <summary>
    /// Writes heads and values only for bool, int, long, string and byte-list fields, where the JCE
    /// codec also writes floats, doubles, maps, general lists and nested structs.
    /// </summary>
    public class JceOutputStream
    {
        private readonly MemoryStream _ms = new MemoryStream();

        public byte[] ToByteArray() => _ms.ToArray();

        private void WriteHead(byte type, int tag)
        {
            if (tag < 15)
            {
                _ms.WriteByte((byte)((tag << 4) | type));
            }
            else
            {
                _ms.WriteByte((byte)(0xF0 | type));
                _ms.WriteByte((byte)tag);
            }
        }

        public void Write(bool b, int tag) => Write(b ? 1 : 0, tag);

        public void Write(int n, int tag)
        {
            if (n == 0)
            {
                WriteHead(JceType.Zero, tag);
            }
            else if (n >= sbyte.MinValue && n <= sbyte.MaxValue)
            {
                WriteHead(JceType.Byte, tag);
                _ms.WriteByte((byte)(sbyte)n);
            }
            else if (n >= short.MinValue && n <= short.MaxValue)
            {
                WriteHead(JceType.Short, tag);
                var buf = new byte[2];
                BinaryPrimitives.WriteInt16BigEndian(buf, (short)n);
                _ms.Write(buf, 0, 2);
            }
            else
            {
                WriteHead(JceType.Int, tag);
                var buf = new byte[4];
                BinaryPrimitives.WriteInt32BigEndian(buf, n);
                _ms.Write(buf, 0, 4);
            }
        }

        public void Write(long n, int tag)
        {
            if (n >= int.MinValue && n <= int.MaxValue)
            {
                Write((int)n, tag);
                return;
            }
            WriteHead(JceType.Long, tag);
            var buf = new byte[8];
            BinaryPrimitives.WriteInt64BigEndian(buf, n);
            _ms.Write(buf, 0, 8);
        }

        /// <summary>A null string is left out unless required, then it goes as "".</summary>
        public void Write(string s, int tag, bool required)
        {
            if (s == null)
            {
                if (!required)
                    return;
                s = "";
            }
            var bytes = Encoding.UTF8.GetBytes(s);
            if (bytes.Length > 255)
            {
                WriteHead(JceType.String4, tag);
                var len = new byte[4];
                BinaryPrimitives.WriteInt32BigEndian(len, bytes.Length);
                _ms.Write(len, 0, 4);
            }
            else
            {
                WriteHead(JceType.String1, tag);
                _ms.WriteByte((byte)bytes.Length);
            }
            _ms.Write(bytes, 0, bytes.Length);
        }

        /// <summary>A byte list goes as a simple list: head, a byte-type head, the length, the bytes. Null is left out.</summary>
        public void Write(List<byte> list, int tag)
        {
            if (list == null)
                return;
            WriteHead(JceType.SimpleList, tag);
            WriteHead(JceType.Byte, 0);
            Write(list.Count, 0);
            _ms.Write(list.ToArray(), 0, list.Count);
        }
    }
}
