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

namespace Scorpion.Tests
{
    public class MegaDriveMapTests
    {
        // A 16x16 sprite always in VRAM (4 base patterns), an 8x8 image of map 2, then the map's export.
        private static Compiler_MegaDrive Export(TiledMap map, MapContainer container = null)
        {
            Manager.Compiler = Compilers.megadrive;
            var compiler = new Compiler_MegaDrive();
            var folder = TestData.NewFolder();
            var frames = new AnimationStripContainer { ID = "frames", Folder = folder };
            GameImage.Import(TestData.Palette, -1, TestData.WriteFrame(folder, "sprite.png", 16, 16, (x, y) => 2), frames, GraphicModes.BP4);
            GameImage.Import(TestData.Palette, 2, TestData.WriteFrame(folder, "image.png", 8, 8, (x, y) => 7), frames, GraphicModes.BP4);
            compiler.imageBank = GameImage.ExportAll(compiler, true);

            container ??= new MapContainer();
            container.ID = "level";
            container.Data = map;
            container.MapRestrictionsMD = MapRestrictionsMD.Full;
            new GameMapMegaDrive(compiler) { Container = container, CustomPalette = TestData.Palette, NumericID = 2 }.Export();
            return compiler;
        }

        private static Scorpion_MapRoot Header(Compiler_Base compiler)
        {
            var header = new Scorpion_MapRoot();
            header.FromByteArray(TestData.Bank(compiler, "MH").OutBytes, 0);
            return header;
        }

        [Fact]
        public void ExportWritesTheBanksOfALevel()
        {
            var compiler = Export(TestData.LoadMap());

            Assert.Equal(new[] { "PI", "MT", "MD", "DP", "PP", "MN", "ME", "MI", "MH", "MA", "MB" }, compiler.Cartridge.Banks.Select(b => b.Name));
            Assert.All(compiler.Cartridge.Banks.Skip(1), bank => Assert.Equal(2, bank.ID));
            var header = Header(compiler);
            Assert.Equal(new[] { 2, 1, 4, 4, 1, 1, 1, 48, 32 }, new int[] { header.WidthM1, header.HeightM1, header.PatternCount, header.AnimPatternCount, header.AnimationCount, header.EventCount, header.NodeCount, header.MapBoundsX, header.MapBoundsY });
            Assert.Equal(new byte[] { 0, 0, 1, 0, 0, 2, 0, 0, 3, 0, 0, 4 }, TestData.Bank(compiler, "PP").OutBytes);

            // Base 4 + animated 4: the map image's pattern 0 becomes 8, the first tile pattern (1) 9.
            Assert.Equal(8, TestData.Word(compiler.imageBank.OutBytes, compiler.ImgByteMemoryDict[1] + 2 + 6));
            var blocks = TestData.Bank(compiler, "MB").OutBytes;
            Assert.Equal(0x8000 | 9, TestData.Word(blocks, TestData.Block(compiler, 0)));
            Assert.Equal(1 << 13 | 11, TestData.Word(blocks, TestData.Block(compiler, 3)));
            Assert.Equal(4, TestData.Word(blocks, TestData.Block(compiler, 2)));

            var tileData = TestData.Bank(compiler, "MT").OutBytes;
            Assert.Equal(1 << GameMap.TileFlag_IsSolid, TestData.Long(tileData, 0));
            Assert.Equal(1 << GameMap.TileFlag_IsSolid | 1 << GameMap.TileFlag_HasForeground | 1, TestData.Long(tileData, 4));
            Assert.Equal(1 << GameMap.TileFlag_HasAnimation | 2, TestData.Long(tileData, 8));

            var animation = TestData.Bank(compiler, "MI").OutBytes;
            Assert.Equal(4 + 4 * 132 + 4, animation.Length);
            Assert.Equal(new[] { 4, 1, 6 }, new[] { TestData.Word(animation, 0), TestData.Word(animation, 2), TestData.Word(animation, 4) });
            Assert.Equal(0x33, animation[8]);
            Assert.Equal(2, TestData.Long(animation, animation.Length - 4));
        }

        [Fact]
        public void ExportRefusesTooManyAnimationsOrPatterns()
        {
            var map = TestData.LoadMap();
            map.width = 33;
            map.height = 1;
            map.layers = new List<TiledLayer> { new TiledLayer { type = "tilelayer", data = Enumerable.Range(1, 33).ToList() } };
            map.tilesets[0].tiles = Enumerable.Range(0, 33).Select(i => new TiledTile { id = i, animation = new List<TiledFrame> { new TiledFrame { tileid = i, duration = 100 } } }).ToList();
            Assert.Contains("limited to 32", Assert.Throws<SimpleException>(() => Export(map)).Message);

            Manager.Compiler = Compilers.megadrive;
            var compiler = new Compiler_MegaDrive { MaxPatterns = 2 };
            var container = new MapContainer { ID = "level", Data = TestData.LoadMap() };
            Assert.Contains("Too many patterns", Assert.Throws<SimpleException>(() => new GameMapMegaDrive(compiler) { Container = container, CustomPalette = TestData.Palette }.Export()).Message);
        }

        [Fact]
        public void DynamicTilesAndParallaxChangeTheLevel()
        {
            var map = TestData.LoadMap();
            map.layers.RemoveAt(1);
            Manager.Instance.ProjectBase.XFillSize = 3;
            Manager.Instance.ProjectBase.YFillSize = 2;
            var compiler = Export(map, new MapContainer { DynamicTiles = true });

            Assert.Equal(24, (int)Header(compiler).DynamicPatternCount);
            Assert.Equal(66 * 32, TestData.Bank(compiler, "DP").OutBytes.Length);
            Assert.Equal(1, (int)Header(compiler).PatternCount);

            compiler = Export(TestData.LoadMap(), new MapContainer { MD_Parallax = "1" });
            Assert.Equal(1, (int)Header(compiler).BackgroundPanel);
            Assert.Equal(8, TestData.Block(compiler, 2) - TestData.Block(compiler, 1));
        }

        [Fact]
        public void PatternMatchesMirroredPatterns()
        {
            var pattern = Enumerable.Range(0, 64).ToList();
            var mirrored = Enumerable.Range(0, 64).Select(i => i / 8 * 8 + 7 - i % 8).ToList();

            Assert.True(pattern.PatternMatches(mirrored, 1, 0));
            Assert.False(pattern.PatternMatches(mirrored, 0, 0));
            Assert.False(pattern.PatternMatches(mirrored, 1, 1));
        }
    }
}
