using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameImage;
using BlitzTool;
using Scorpion.Entities;
using Xunit;
using static Scorpion.Tests.TestData;

namespace Scorpion.Tests
{
    public class ImageTests
    {
        [Fact]
        public void ImportGivesEachTargetItsImageAndSharesMasks()
        {
            var folder = NewFolder();
            var frame = WriteFrame(folder, "a.png", 16, 16, (x, y) => 1);
            frame.RenderType = RenderTypes.OnlyBob;
            WriteFrame(folder, "a_mask.png", 16, 16, (x, y) => 1);

            foreach (var (target, type) in new[] { (Compilers.amiga, typeof(GameImageAmiga)), (Compilers.megadrive, typeof(GameImageMegaDrive)), (Compilers.neogeo, typeof(GameImageNeoGeo)) })
            {
                var compiler = NewCompiler<Compiler_NeoGeo>(target);
                Assert.Equal(new[] { 0, 1 }, new[] { ImportFrame(folder, -1, frame), ImportFrame(folder, -1, frame) });
                Assert.All(compiler.Images, image => Assert.IsType(type, image));
                Assert.Single(compiler.UniqueMasks);
            }

            frame.RenderType = RenderTypes.AutoSprite;
            Assert.Throws<SimpleException>(() => ImportFrame(folder, -1, frame));
        }

        [Fact]
        public void MegaDriveExportCutsSubframesOfPatterns()
        {
            var compiler = NewCompiler<Compiler_MegaDrive>(Compilers.megadrive);
            var folder = NewFolder();
            ImportFrame(folder, -1, WriteFrame(folder, "wide.png", 40, 16, (x, y) => x < 32 ? 1 : 2));
            ImportFrame(folder, 0, WriteFrame(folder, "map.png", 8, 8, (x, y) => 3));

            var bank = GameImage.ExportAll(compiler, true).OutBytes;

            var subframe = new Scorpion_ImageData_Subframe_MD();
            subframe.FromByteArray(bank, 10);
            Assert.Equal(new[] { 2, 0, 0, 3 << 2 | 1, 0 }, Enumerable.Range(0, 5).Select(i => Word(bank, i * 2)));
            Assert.Equal(new[] { 32, 1, 8 }, new int[] { subframe.XOffset, subframe.Size, subframe.Pattern });
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1 }, compiler.MD_Pattern_Lookup);
            Assert.Equal(new[] { 2 }, compiler.RequestMapPatterns(0));
            Assert.Equal(new[] { compiler.ImgByteMemoryDict[1] + 2 }, compiler.RequestMapSubframes(0));
            Assert.Equal(compiler.ImageBytes, bank);
        }

        [Fact]
        public void NeoGeoExportSharesEqualTiles()
        {
            var compiler = NewCompiler<Compiler_NeoGeo>(Compilers.neogeo);
            var folder = NewFolder();
            ImportFrame(folder, -1, WriteFrame(folder, "a.png", 48, 16, (x, y) => x / 16 == 1 ? 2 : 1));

            var bank = GameImage.ExportAll(compiler, true).OutBytes;

            Assert.Equal(new[] { 0, 0, 3, 1 }, Enumerable.Range(0, 4).Select(i => Word(bank, i * 2)));
            Assert.Equal(new[] { 0, 1, 0 }, Enumerable.Range(0, 3).Select(i => Long(bank, 8 + i * 4)));
        }

        [Fact]
        public void AmigaExportWritesPlanesMaskAndRecords()
        {
            var compiler = NewCompiler<Compiler_Amiga>(Compilers.amiga);
            var folder = NewFolder();
            ImportFrame(folder, -1, WriteFrame(folder, "a.png", 16, 1, (x, y) => x == 0 ? 3 : x == 1 ? 1 : -1));
            ImportFrame(folder, -1, new Frame { FileName = "a.png", XFlipped = true });

            GameImage.ExportAll(compiler, false);

            var records = compiler.ImageBytes.ToArray();
            var planes = compiler.BitplaneBytes.ToArray();
            Assert.Equal(88, records.Length);
            Assert.Equal(2, (int)compiler.Header_Amiga.ImageCount);
            Assert.Contains("ImageFrames: 2", compiler.Log.ToString());
            Assert.Equal(new[] { 0, 0, 16, 16, 4, 32, 0, 128, -1, 0, 16 << 6 | 1, 14 }, Enumerable.Range(0, 12).Select(i => Long(records, i * 4)));
            Assert.Equal(new[] { 0xC000, 0, 0x8000, 0, 0, 0xC000, 0xC000, 0x4000 }, new[] { 0, 2, 32, 64, 96, 128, 160, 192 }.Select(offset => Word(planes, offset)));
        }

        [Fact]
        public void PaletteDictionaryFindsOpaqueTransparentAndMissingColours()
        {
            var bitmap = BigGustave.Png.Open(MakePng(4, 1, (x, y) => new[] { 5, 16, 40, -1 }[x]));
            var dictionary = Functions_Drawing.GetPaletteDict(Palette.Take(32).ToList(), GraphicModes.BP6, false, 0);

            // x, ignoreMissing, skipTransparent: opaque, transparent slot kept or skipped, no alpha, missing colour ignored.
            var results = new[] { (0, false, false), (1, false, false), (1, false, true), (3, false, false), (2, true, false) }
                .Select(c => (dictionary.TryGetIndex(bitmap, c.Item1, 0, 16, out var index, c.Item2, c.Item3), (int)index));
            Assert.Equal(new[] { (true, 5), (false, 16), (false, 0), (false, 0), (false, 0) }, results);
            Assert.Throws<SimpleException>(() => dictionary.TryGetIndex(bitmap, 2, 0, 16, out _, false, false));
        }

        [Fact]
        public void FindOrAddRangeFindsAlignedOrAppendsPadded()
        {
            var list = new List<byte> { 9, 1, 2, 1, 2 };

            Assert.Equal(2, Functions_ByteSerialization.FindOrAddRange(list, new List<byte> { 2, 1 }, 2, false));
            Assert.Equal(6, Functions_ByteSerialization.FindOrAddRange(list, new List<byte> { 1, 2 }, 2, false));
            Assert.Equal(new byte[] { 9, 1, 2, 1, 2, 0, 1, 2 }, list);
        }
    }
}
