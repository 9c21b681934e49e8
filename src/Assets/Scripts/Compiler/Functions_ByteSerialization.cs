/*
 * Big-endian writers for byte lists, plus a range deduplicator used to pool blocks of output
 * bytes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Compiler
{
    public static class Functions_ByteSerialization
    {
        public static void AddWord(List<byte> list, int value)
        {
            // The high byte comes first, and bits above 16 are dropped, so 0x12345 writes 0x23,
            // 0x45.
            list.Add((byte)(value >> 8));
            list.Add((byte)value);
        }

        public static void AddLong(List<byte> list, int value)
        {
            // The upper word is written before the lower, so 0x01020304 becomes 01 02 03 04.
            AddWord(list, value >> 16);
            AddWord(list, value);
        }

        public static int FindOrAddRange(List<byte> list, List<byte> range, int alignment, bool forceAdd)
        {
            if (!forceAdd)
            {
                // Only offsets that are multiples of alignment are checked. An empty range matches
                // at offset 0.
                for (var i = 0; i + range.Count <= list.Count; i += alignment)
                {
                    if (list.GetRange(i, range.Count).SequenceEqual(range))
                    {
                        return i;
                    }
                }
            }

            // Zero padding makes the returned offset aligned. With 5 bytes and alignment 2, one
            // zero is added and the range starts at 6.
            while (list.Count % alignment != 0)
            {
                list.Add(0);
            }
            var start = list.Count;
            list.AddRange(range);
            return start;
        }
    }
}
