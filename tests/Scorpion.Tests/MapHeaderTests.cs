using System;
using BlitzTool;
using Xunit;

namespace Scorpion.Tests
{
    public class MapHeaderTests
    {
        [Fact]
        public void MapRootReadsAndWritesItsBigEndianLayout()
        {
            var bytes = new byte[Scorpion_MapRoot.SizeOf];
            new Random(7).NextBytes(bytes);
            bytes[788] = 0x01;
            bytes[789] = 0x3F;
            bytes[812] = 0x80;
            bytes[813] = 0x00;
            bytes[814] = 0x12;
            bytes[815] = 0x34;

            var root = new Scorpion_MapRoot();
            root.FromByteArray(bytes, 0);
            var written = new byte[Scorpion_MapRoot.SizeOf];
            root.ToByteArray(written, 0);

            Assert.Equal(0x013F, (int)root.WidthM1);
            Assert.Equal(unchecked((int)0x80001234), (int)root.Yield);
            Assert.Equal(bytes, written);
        }
    }
}
