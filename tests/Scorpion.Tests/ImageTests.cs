using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameImage;
using BlitzTool;
using Scorpion.Entities;
using Xunit;

namespace Scorpion.Tests
{
    public class ImageTests
    {
        private static T NewCompiler<T>(Compilers target) where T : Compiler_Base, new()
        {
            Manager.Compiler = target;
            return new T();
        }

        [Fact]
        public void ImportGivesEachTargetItsImageAndSharesMasks()
        {
            var folder = TestData.NewFolder();
            var container = new AnimationStripContainer { ID = "hero", Folder = folder };
            var frame = TestData.WriteFrame(folder, "a.png", 16, 16, (x, y) => 1);
            TestData.WriteFrame(folder, "a_mask.png", 16, 16, (x, y) => 1);

            var expected = new Dictionary<Compilers, System.Type>
            {
                [Compilers.amiga] = typeof(GameImageAmiga),
                [Compilers.megadrive] = typeof(GameImageMegaDrive),
                [Compilers.neogeo] = typeof(GameImageNeoGeo)
            };
            foreach (var pair in expected)
            {
                var compiler = NewCompiler<Compiler_Amiga>(pair.Key);
                Assert.Equal(0, GameImage.Import(TestData.Palette, -1, frame, container, GraphicModes.BP4));
                Assert.Equal(1, GameImage.Import(TestData.Palette, -1, frame, container, GraphicModes.BP4));
                Assert.All(compiler.Images, image => Assert.IsType(pair.Value, image));
                Assert.Single(compiler.UniqueMasks);
            }

            frame.RenderType = RenderTypes.AutoSprite;
            Assert.Throws<SimpleException>(() => GameImage.Import(TestData.Palette, -1, frame, container, GraphicModes.BP4));
        }

        [Fact]
        public void MegaDriveExportCutsSubframesOfPatterns()
        {
            var compiler = NewCompiler<Compiler_MegaDrive>(Compilers.megadrive);
            var folder = TestData.NewFolder();
            var container = new AnimationStripContainer { ID = "hero", Folder = folder };
            GameImage.Import(TestData.Palette, -1, TestData.WriteFrame(folder, "wide.png", 40, 16, (x, y) => x < 32 ? 1 : 2), container, GraphicModes.BP4);
            GameImage.Import(TestData.Palette, 0, TestData.WriteFrame(folder, "map.png", 8, 8, (x, y) => 3), container, GraphicModes.BP4);

            var bank = GameImage.ExportAll(compiler, true);

            var subframes = new List<int[]>();
            for (var i = 0; i < 2; i++)
            {
                var subframe = new Scorpion_ImageData_Subframe_MD();
                subframe.FromByteArray(bank.OutBytes, 2 + i * 8);
                subframes.Add(new int[] { subframe.XOffset, subframe.Size, subframe.Pattern });
            }
            Assert.Equal(2, TestData.Word(bank.OutBytes, 0));
            Assert.Equal(new[] { 0, 3 << 2 | 1, 0 }, subframes[0]);
            Assert.Equal(new[] { 32, 1, 8 }, subframes[1]);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1 }, compiler.MD_Pattern_Lookup);
            Assert.Equal(new[] { 2 }, compiler.RequestMapPatterns(0));
            Assert.Equal(new[] { compiler.ImgByteMemoryDict[1] + 2 }, compiler.RequestMapSubframes(0));
            Assert.Equal(compiler.ImageBytes, bank.OutBytes);
        }

        [Fact]
        public void NeoGeoExportSharesEqualTiles()
        {
            var compiler = NewCompiler<Compiler_NeoGeo>(Compilers.neogeo);
            var folder = TestData.NewFolder();
            var container = new AnimationStripContainer { ID = "hero", Folder = folder };
            GameImage.Import(TestData.Palette, -1, TestData.WriteFrame(folder, "a.png", 48, 16, (x, y) => x / 16 == 1 ? 2 : 1), container, GraphicModes.BP4);

            var bank = GameImage.ExportAll(compiler, true);

            Assert.Equal(new[] { 0, 0, 3, 1 }, Enumerable.Range(0, 4).Select(i => TestData.Word(bank.OutBytes, i * 2)));
            Assert.Equal(new[] { 0, 1, 0 }, Enumerable.Range(0, 3).Select(i => TestData.Long(bank.OutBytes, 8 + i * 4)));
            Assert.Equal(2, compiler.Tiles.Count);
        }

        [Fact]
        public void AmigaExportWritesPlanesMaskAndRecords()
        {
            var compiler = NewCompiler<Compiler_Amiga>(Compilers.amiga);
            var folder = TestData.NewFolder();
            var container = new AnimationStripContainer { ID = "hero", Folder = folder };
            var frame = TestData.WriteFrame(folder, "a.png", 16, 1, (x, y) => x == 0 ? 3 : x == 1 ? 1 : -1);
            var flipped = new Frame { FileName = "a.png", XFlipped = true, RenderType = RenderTypes.OnlyBob };
            GameImage.Import(TestData.Palette, -1, frame, container, GraphicModes.BP4);
            GameImage.Import(TestData.Palette, -1, flipped, container, GraphicModes.BP4);

            GameImage.ExportAll(compiler, false);

            var records = compiler.ImageBytes.ToArray();
            var planes = compiler.BitplaneBytes.ToArray();
            Assert.Equal(88, records.Length);
            Assert.Equal(2, (int)compiler.Header_Amiga.ImageCount);
            Assert.Contains("ImageFrames: 2", compiler.Log.ToString());
            Assert.Equal(new[] { 0, 0, 16, 16, 4, 32, 0, 128, -1, (int)RenderTypes.OnlyBob, 16 << 6 | 1 }, Enumerable.Range(0, 11).Select(i => TestData.Long(records, i * 4)));
            Assert.Equal(new[] { 0xC000, 0, 0x8000, 0, 0, 0xC000 }, new[] { 0, 2, 32, 64, 96, 128 }.Select(offset => TestData.Word(planes, offset)));
            Assert.Equal(14, TestData.Long(records, 44));
            Assert.Equal(new[] { 0xC000, 0x4000 }, new[] { 160, 192 }.Select(offset => TestData.Word(planes, offset)));
        }

        [Fact]
        public void PaletteDictionaryFindsOpaqueTransparentAndMissingColours()
        {
            var bitmap = TestData.OpenPng(TestData.MakePng(4, 1, (x, y) => new[] { 5, 16, 40, -1 }[x]));
            var dictionary = Functions_Drawing.GetPaletteDict(TestData.Palette.Take(32).ToList(), GraphicModes.BP6, false, 0);

            Assert.True(dictionary.TryGetIndex(bitmap, 0, 0, 16, out var index, false, false));
            Assert.Equal(5, index);
            Assert.False(dictionary.TryGetIndex(bitmap, 1, 0, 16, out index, false, false));
            Assert.Equal(16, index);
            Assert.False(dictionary.TryGetIndex(bitmap, 1, 0, 16, out index, false, true));
            Assert.Equal(0, index);
            Assert.False(dictionary.TryGetIndex(bitmap, 3, 0, 16, out index, false, false));
            Assert.False(dictionary.TryGetIndex(bitmap, 2, 0, 16, out index, true, false));
            Assert.Throws<SimpleException>(() => dictionary.TryGetIndex(bitmap, 2, 0, 16, out index, false, false));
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
