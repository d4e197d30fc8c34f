// Stand-in for the outside JCE codec (Wup.Jce): reads tagged fields; a missing optional tag returns the value passed in.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace Wup.Jce
{
    /// <summary>
    /// Reads fields in ascending tag order, skipping lower tags and stopping at a higher one, and
    /// decodes only numbers, booleans, UTF-8 strings and byte lists. The JCE codec also decodes and
    /// skips floats, doubles, maps, general lists and nested structs. Here a field of one of those
    /// types ahead of the wanted tag makes SkipField throw.
    /// </summary>
    public class JceInputStream
    {
        private readonly byte[] _buf;
        private int _pos;

        public JceInputStream(byte[] data)
        {
            _buf = data ?? new byte[0];
        }

        private void ReadHead(out byte type, out int tag)
        {
            byte b = _buf[_pos++];
            type = (byte)(b & 0x0F);
            tag = b >> 4;
            if (tag == 15)
                tag = _buf[_pos++];
        }

        /// <summary>Moves to the value of the field with this tag; false (position kept) when the struct has no such field.</summary>
        private bool SkipToTag(int tag, out byte type)
        {
            type = 0;
            while (_pos < _buf.Length)
            {
                int start = _pos;
                ReadHead(out type, out int curTag);
                if (curTag > tag)
                {
                    _pos = start;
                    return false;
                }
                if (curTag == tag)
                    return true;
                SkipField(type);
            }
            return false;
        }

        private bool Find(int tag, bool required, out byte type)
        {
            if (SkipToTag(tag, out type))
                return true;
            if (required)
                throw new InvalidOperationException("jce: required tag " + tag + " not found");
            return false;
        }

        private long ReadNumber(byte type)
        {
            switch (type)
            {
                case JceType.Zero: return 0;
                case JceType.Byte: return (sbyte)_buf[_pos++];
                case JceType.Short: _pos += 2; return BinaryPrimitives.ReadInt16BigEndian(_buf.AsSpan(_pos - 2));
                case JceType.Int: _pos += 4; return BinaryPrimitives.ReadInt32BigEndian(_buf.AsSpan(_pos - 4));
                case JceType.Long: _pos += 8; return BinaryPrimitives.ReadInt64BigEndian(_buf.AsSpan(_pos - 8));
            }
            throw new InvalidOperationException("jce: type " + type + " is not a number");
        }

        /// <summary>Skips a field of a type JceOutputStream writes: a number, a string or a byte list.</summary>
        private void SkipField(byte type)
        {
            switch (type)
            {
                case JceType.String1: _pos += 1 + _buf[_pos]; break;
                case JceType.String4: _pos += 4 + BinaryPrimitives.ReadInt32BigEndian(_buf.AsSpan(_pos)); break;
                case JceType.SimpleList:
                    {
                        ReadHead(out _, out _);
                        ReadHead(out byte lenType, out _);
                        _pos += (int)ReadNumber(lenType);
                        break;
                    }
                default: ReadNumber(type); break;
            }
        }

        public int Read(int n, int tag, bool required)
        {
            return Find(tag, required, out byte type) ? (int)ReadNumber(type) : n;
        }

        public long Read(long n, int tag, bool required)
        {
            return Find(tag, required, out byte type) ? ReadNumber(type) : n;
        }

        public bool Read(bool b, int tag, bool required)
        {
            return Find(tag, required, out byte type) ? ReadNumber(type) != 0 : b;
        }

        public string Read(string s, int tag, bool required)
        {
            if (!Find(tag, required, out byte type))
                return s;
            int len;
            if (type == JceType.String1)
            {
                len = _buf[_pos++];
            }
            else if (type == JceType.String4)
            {
                len = BinaryPrimitives.ReadInt32BigEndian(_buf.AsSpan(_pos));
                _pos += 4;
            }
            else
            {
                throw new InvalidOperationException("jce: tag " + tag + " is not a string");
            }
            string r = Encoding.UTF8.GetString(_buf, _pos, len);
            _pos += len;
            return r;
        }

        public List<byte> Read(List<byte> list, int tag, bool required)
        {
            if (!Find(tag, required, out byte type))
                return list;
            if (type != JceType.SimpleList)
                throw new InvalidOperationException("jce: tag " + tag + " is not a byte list");
            ReadHead(out _, out _);
            ReadHead(out byte lenType, out _);
            int len = (int)ReadNumber(lenType);
            var r = new List<byte>(new ArraySegment<byte>(_buf, _pos, len));
            _pos += len;
            return r;
        }

        /// <summary>Generic read as the generated code calls it, e.g. Read&lt;List&lt;byte&gt;&gt;(vData, 2, false).</summary>
        public T Read<T>(T value, int tag, bool required)
        {
            object v = value;
            if (typeof(T) == typeof(List<byte>)) return (T)(object)Read((List<byte>)v, tag, required);
            if (typeof(T) == typeof(string)) return (T)(object)Read((string)v, tag, required);
            if (typeof(T) == typeof(int)) return (T)(object)Read((int)v, tag, required);
            if (typeof(T) == typeof(long)) return (T)(object)Read((long)v, tag, required);
            if (typeof(T) == typeof(bool)) return (T)(object)Read((bool)v, tag, required);
            throw new NotSupportedException("jce: cannot read " + typeof(T));
        }
    }
}
