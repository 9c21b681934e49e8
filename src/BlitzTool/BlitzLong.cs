/*
 * Holds a 32-bit value stored big-endian, most significant byte first, in four consecutive bytes
 * of a list.
 */
using System.Collections.Generic;

namespace BlitzTool
{
    public class BlitzLong
    {
        public int Value;

        public static implicit operator int(BlitzLong l) => l.Value;
        public static explicit operator BlitzLong(int value) => new BlitzLong { Value = value };

        public void FromByteArray(IList<byte> array, int offset)
        {
            // Rebuilds the value from four bytes, high to low, e.g. 00 00 01 02 gives 258; the
            // write below produces the same order.
            Value = array[offset] << 24 | array[offset + 1] << 16 | array[offset + 2] << 8 | array[offset + 3];
        }

        public void ToByteArray(IList<byte> array, int offset)
        {
            array[offset] = (byte)(Value >> 24);
            array[offset + 1] = (byte)(Value >> 16);
            array[offset + 2] = (byte)(Value >> 8);
            array[offset + 3] = (byte)Value;
        }
    }
}
