/*
 * Mega Drive pattern helpers. A pattern is a list of 64 pixel indices, 8x8 row-major, and it packs
 * into 32 bytes with two pixels per byte. ToThreeByteArray writes each value as three big-endian
 * bytes and drops bits above 24.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Compiler
{
    public static class Functions_MegaDrive
    {
        public static List<List<int>> CreatePatternList(int count)
        {
            // Each pattern is a separate zero-filled list, so editing one does not affect another.
            return Enumerable.Range(0, count).Select(_ => new List<int>(new int[64])).ToList();
        }

        public static byte[] ConvertPatternToBytes(List<int> pattern)
        {
            var bytes = new byte[32];
            for (var i = 0; i < 32; i++)
            {
                // The left pixel takes the high nibble, so pixels 3 and 10 pack to 0x3A.
                bytes[i] = (byte)((pattern[i * 2] & 15) << 4 | pattern[i * 2 + 1] & 15);
            }
            return bytes;
        }

        public static byte[] ConvertPatternsToBytes(List<List<int>> patterns)
        {
            return patterns.SelectMany(ConvertPatternToBytes).ToArray();
        }

        public static byte[] ToThreeByteArray(List<int> values)
        {
            return values.SelectMany(v => new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v }).ToArray();
        }
    }
}
