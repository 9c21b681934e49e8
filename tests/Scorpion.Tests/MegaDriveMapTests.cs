using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameImage;
using Assets.Scripts.Export.GameMap;
using BlitzTool;
using ScaleExtensions;
using Scorpion.Entities;
using Scorpion.Import.Tiled;
using Xunit;
using static Scorpion.Tests.TestData;

namespace Scorpion.Tests
{
    public class MegaDriveMapTests
    {
        // A 16x16 sprite always in VRAM (4 base patterns) and an 8x8 image of map 2, then the map's export.
        private static Compiler_MegaDrive Export(TiledMap map, MapContainer container)
        {
            var compiler = NewCompiler<Compiler_MegaDrive>(Compilers.megadrive);
            var folder = NewFolder();
            ImportFrame(folder, -1, WriteFrame(folder, "sprite.png", 16, 16, (x, y) => 2));
            ImportFrame(folder, 2, WriteFrame(folder, "image.png", 8, 8, (x, y) => 7));
            compiler.imageBank = GameImage.ExportAll(compiler, true);

            container.Data = map;
            container.MapRestrictionsMD = MapRestrictionsMD.Full;
            new GameMapMegaDrive(compiler) { Container = container, CustomPalette = Palette, NumericID = 2 }.Export();
            return compiler;
        }

        private static Scorpion_MapRoot Header(Compiler_Base compiler)
        {
            var header = new Scorpion_MapRoot();
            header.FromByteArray(Bank(compiler, "MH"), 0);
            return header;
        }

        [Fact]
        public void ExportWritesTheBanksOfALevel()
        {
            var map = LoadMap();
            map.layers[1].data[4] = 1; // in front here, behind in cell 0
            var compiler = Export(map, new MapContainer());

            Assert.Equal(new[] { "PI", "MT", "MD", "DP", "PP", "MN", "ME", "MI", "MH", "MA", "MB" }, compiler.Cartridge.Banks.Select(b => b.Name));
            Assert.All(compiler.Cartridge.Banks.Skip(1), bank => Assert.Equal(2, bank.ID));
            var header = Header(compiler);
            Assert.Equal(new[] { 2, 1, 5, 4, 1, 1, 1 }, new int[] { header.WidthM1, header.HeightM1, header.PatternCount, header.AnimPatternCount, header.AnimationCount, header.EventCount, header.NodeCount });
            Assert.Equal(new byte[] { 0, 0, 1, 0, 0, 2, 0, 0, 3, 0, 0, 4, 0, 0, 5 }, Bank(compiler, "PP"));

            // 4 base and 4 animated patterns come first: the map image's pattern 0 becomes 8, the first tile pattern (1) 9.
            Assert.Equal(8, Word(compiler.imageBank.OutBytes, compiler.ImgByteMemoryDict[1] + 2 + 6));
            Assert.Equal(new[] { 0x8000 | 9, 4, 1 << 13 | 11 }, new[] { 0, 2, 3 }.Select(cell => Word(Bank(compiler, "MB"), Block(compiler, cell))));
            Assert.Equal(new[] { 1 << 24, 1 << 24 | 1 << 27 | 1, 1 << 26 | 2, 1 << 24 | 1 << 27 | 4 }, new[] { 0, 4, 8, 16 }.Select(offset => Long(Bank(compiler, "MT"), offset)));

            var animation = Bank(compiler, "MI");
            Assert.Equal(4 + 4 * 132 + 4, animation.Length);
            Assert.Equal(new[] { 4, 1, 6, 0x33, 2 }, new[] { Word(animation, 0), Word(animation, 2), Word(animation, 4), animation[8], Long(animation, animation.Length - 4) });
        }

        [Fact]
        public void ExportRefusesTooManyAnimationsOrPatterns()
        {
            var map = LoadMap();
            map.width = 33;
            map.height = 1;
            map.layers = new List<TiledLayer> { new TiledLayer { type = "tilelayer", data = Enumerable.Range(1, 33).ToList() } };
            map.tilesets[0].tiles = Enumerable.Range(0, 33).Select(i => new TiledTile { id = i, animation = new List<TiledFrame> { new TiledFrame { tileid = i, duration = 100 } } }).ToList();
            Assert.Contains("limited to 32", Assert.Throws<SimpleException>(() => Export(map, new MapContainer())).Message);

            var compiler = NewCompiler<Compiler_MegaDrive>(Compilers.megadrive);
            compiler.MaxPatterns = 2;
            var container = new MapContainer { Data = LoadMap() };
            Assert.Contains("Too many patterns", Assert.Throws<SimpleException>(() => new GameMapMegaDrive(compiler) { Container = container, CustomPalette = Palette }.Export()).Message);
        }

        [Fact]
        public void DynamicTilesParallaxAndMirroredPatterns()
        {
            var map = LoadMap();
            map.layers.RemoveAt(1);
            Manager.Instance.ProjectBase.XFillSize = 3;
            Manager.Instance.ProjectBase.YFillSize = 2;
            var compiler = Export(map, new MapContainer { DynamicTiles = true });

            Assert.Equal(24, (int)Header(compiler).DynamicPatternCount);
            Assert.Equal(1, (int)Header(compiler).PatternCount);
            Assert.Equal(66 * 32, Bank(compiler, "DP").Length);

            compiler = Export(LoadMap(), new MapContainer { MD_Parallax = "1" });
            Assert.Equal(1, (int)Header(compiler).BackgroundPanel);
            Assert.Equal(8, Block(compiler, 2) - Block(compiler, 1));

            var pattern = Enumerable.Range(0, 64).ToList();
            var mirrored = pattern.Select(i => i / 8 * 8 + 7 - i % 8).ToList();

            Assert.True(pattern.PatternMatches(mirrored, 1, 0));
            Assert.False(pattern.PatternMatches(mirrored, 0, 0));
            Assert.False(pattern.PatternMatches(mirrored, 1, 1));
        }
    }
}
