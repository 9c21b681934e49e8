/*
 * Holds a signed 8-bit value that reads and writes a single byte in a list at a given offset.
 */
using System.Collections.Generic;

namespace BlitzTool
{
    public class BlitzByte
    {
        public sbyte Value;

        public static implicit operator int(BlitzByte b) => b.Value;
        /// <summary>
        /// The cast keeps only the low 8 bits, so 200 is stored as -56 and reads back as -56
        /// through the int conversion.
        /// </summary>
        public static explicit operator BlitzByte(int value) => new BlitzByte { Value = (sbyte)value };
        public static explicit operator BlitzByte(bool value) => new BlitzByte { Value = (sbyte)(value ? 1 : 0) };

        public void FromByteArray(IList<byte> array, int offset)
        {
            Value = (sbyte)array[offset];
        }

        public void ToByteArray(IList<byte> array, int offset)
        {
            array[offset] = (byte)Value;
        }
    }
}
