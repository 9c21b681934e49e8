// Stand-in for Einar Saukas's ZX0 compressor, which no package registry serves.
// It writes a valid ZX0 (v2) stream that holds all the data as one literal block, without a match search.
using System.Collections.Generic;

namespace Stubs
{
    public static class ZX0
    {
        public static byte[] Compress(byte[] data)
        {
            var output = new List<byte>();
            var bitIndex = 0;
            var bitMask = 0;

            void WriteBit(int bit)
            {
                if (bitMask == 0)
                {
                    bitMask = 0x80;
                    bitIndex = output.Count;
                    output.Add(0);
                }
                if (bit != 0)
                {
                    output[bitIndex] |= (byte)bitMask;
                }
                bitMask >>= 1;
            }

            var leading = 1;
            while (leading * 2 <= data.Length)
            {
                leading *= 2;
            }
            for (var bit = leading >> 1; bit > 0; bit >>= 1)
            {
                WriteBit(0);
                WriteBit(data.Length & bit);
            }
            WriteBit(1);

            output.AddRange(data);

            WriteBit(1);
            for (var i = 0; i < 8; i++)
            {
                WriteBit(0);
                WriteBit(1);
            }
            WriteBit(1);

            return output.ToArray();
        }
    }
}
