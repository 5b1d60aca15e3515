// Stand-in for ExitGames.Client.Photon (Photon client library): Hashtable and the Protocol codec.
using System;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    // A missing key reads as null, as in Photon's Hashtable.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }

    // Type-tagged binary encoding in the manner of Photon's Protocol16, numbers big-endian.
    public static class Protocol
    {
        public static byte[] Serialize(object obj)
        {
            List<byte> bytes = new List<byte>();
            Write(bytes, obj);
            return bytes.ToArray();
        }

        public static object Deserialize(byte[] serializedData)
        {
            int offset = 0;
            return Read(serializedData, ref offset);
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            Put(target, ref targetOffset, value, 4);
        }

        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            Put(target, ref targetOffset, value, 2);
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = (int)Get(source, ref offset, 4);
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = (short)Get(source, ref offset, 2);
        }

        private static void Put(byte[] target, ref int offset, long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                target[offset++] = (byte)(value >> (8 * i));
            }
        }

        private static long Get(byte[] source, ref int offset, int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | source[offset++];
            }
            return value;
        }

        private static void Add(List<byte> bytes, char tag, long value, int size)
        {
            byte[] buffer = new byte[size];
            int offset = 0;
            Put(buffer, ref offset, value, size);
            bytes.Add((byte)tag);
            bytes.AddRange(buffer);
        }

        private static void Write(List<byte> bytes, object obj)
        {
            switch (obj)
            {
                case null: bytes.Add((byte)'*'); break;
                case bool b: Add(bytes, 'o', b ? 1 : 0, 1); break;
                case byte b: Add(bytes, 'b', b, 1); break;
                case short s: Add(bytes, 'k', s, 2); break;
                case int i: Add(bytes, 'i', i, 4); break;
                case long l: Add(bytes, 'l', l, 8); break;
                case float f: Add(bytes, 'f', BitConverter.SingleToInt32Bits(f), 4); break;
                case double d: Add(bytes, 'd', BitConverter.DoubleToInt64Bits(d), 8); break;
                case string s:
                    byte[] utf8 = Encoding.UTF8.GetBytes(s);
                    if (utf8.Length > short.MaxValue)
                    {
                        throw new NotSupportedException("Strings that exceed a UTF8-encoded byte-length of 32767 (short.MaxValue) are not supported. Yours is: " + utf8.Length);
                    }
                    Add(bytes, 's', utf8.Length, 2);
                    bytes.AddRange(utf8);
                    break;
                case byte[] array:
                    Add(bytes, 'x', array.Length, 4);
                    bytes.AddRange(array);
                    break;
                // Any other type throws here, Hashtable, object[] and int[] included, all of which
                // Photon's Protocol16 serializes; Read likewise knows only these tags.
                default: throw new ArgumentException("cannot serialize(): " + obj.GetType());
            }
        }

        private static object Read(byte[] data, ref int offset)
        {
            char tag = (char)data[offset++];
            switch (tag)
            {
                case '*': return null;
                case 'o': return data[offset++] != 0;
                case 'b': return data[offset++];
                case 'k': return (short)Get(data, ref offset, 2);
                case 'i': return (int)Get(data, ref offset, 4);
                case 'l': return Get(data, ref offset, 8);
                case 'f': return BitConverter.Int32BitsToSingle((int)Get(data, ref offset, 4));
                case 'd': return BitConverter.Int64BitsToDouble(Get(data, ref offset, 8));
                case 's':
                case 'x':
                    int length = (int)Get(data, ref offset, tag == 's' ? 2 : 4);
                    byte[] array = new byte[length];
                    Array.Copy(data, offset, array, 0, length);
                    offset += length;
                    return tag == 's' ? Encoding.UTF8.GetString(array) : array;
                default: throw new ArgumentException("cannot deserialize(): type code " + (int)tag);
            }
        }
    }
}
