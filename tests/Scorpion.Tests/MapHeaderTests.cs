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
            new byte[] { 0x01, 0x3F }.CopyTo(bytes, 788);
            new byte[] { 0x80, 0x00, 0x12, 0x34 }.CopyTo(bytes, 812);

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
