/*
 * Holds a signed 16-bit value stored big-endian in two consecutive bytes of a list.
 */
using System.Collections.Generic;

namespace BlitzTool
{
    public class BlitzWord
    {
        public short Value;

        public static implicit operator int(BlitzWord w) => w.Value;
        public static explicit operator BlitzWord(int value) => new BlitzWord { Value = (short)value };
        /// <summary>
        /// Any nonzero value counts as true.
        /// </summary>
        public static explicit operator bool(BlitzWord w) => w.Value != 0;

        public void FromByteArray(IList<byte> array, int offset)
        {
            // The high byte comes first, e.g. FF FE combines to 65534 and the short cast turns it
            // into -2.
            Value = (short)(array[offset] << 8 | array[offset + 1]);
        }

        public void ToByteArray(IList<byte> array, int offset)
        {
            array[offset] = (byte)(Value >> 8);
            array[offset + 1] = (byte)Value;
        }
    }
}
