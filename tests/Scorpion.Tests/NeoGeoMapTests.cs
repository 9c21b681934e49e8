using System.Linq;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameMap;
using BlitzTool;
using Scorpion.Entities;
using Scorpion.Import.Tiled;
using Xunit;
using static Scorpion.Tests.TestData;

namespace Scorpion.Tests
{
    public class NeoGeoMapTests
    {
        private static Compiler_NeoGeo Export(TiledMap map)
        {
            var compiler = NewCompiler<Compiler_NeoGeo>(Compilers.neogeo);
            var container = new MapContainer { ID = "level", Data = map, MapRestrictionsMD = MapRestrictionsMD.Full };
            new GameMapNeoGeo(compiler) { Container = container, CustomPalette = Palette, NumericID = 1 }.Export();
            return compiler;
        }

        [Fact]
        public void ExportAutoAnimatesAndSharesTiles()
        {
            var map = LoadMap();
            map.tilesets[0].tiles[1].properties = null;
            map.layers[0].data[4] = 2;

            var compiler = Export(map);

            Assert.Equal(new[] { "MB", "MH", "MA", "MT", "MD", "MN", "ME" }, compiler.Cartridge.Banks.Select(b => b.Name));
            Assert.All(compiler.Cartridge.Banks, bank => Assert.Equal(1, bank.ID));
            var entries = Enumerable.Range(0, 6).Select(cell => Long(Bank(compiler, "MB"), Block(compiler, cell))).ToArray();

            Assert.Equal(4, entries[2] >> 16 & ~3);
            Assert.Equal(4, entries[2] & 15);
            Assert.Equal(new[] { 3, 4, 7, 8 }, compiler.Tiles.Skip(4).Take(4).Select(tile => (int)tile[0]));
            Assert.Equal(8 << 16 | 1 << 8, entries[3]);
            Assert.Equal(8 << 16, entries[4]);
            Assert.Equal(entries[0], entries[5]);

            var header = new Scorpion_MapRoot();
            header.FromByteArray(Bank(compiler, "MH"), 0);
            Assert.Equal(6 << 8, (int)header.AutoAnim);
        }

        [Fact]
        public void ExportRefusesUnsupportedAutoAnimations()
        {
            Assert.Contains("Animate Properties", Assert.Throws<SimpleException>(() => Export(LoadMap())).Message);

            var map = LoadMap();
            map.tilesets[0].tiles[1].properties = null;
            map.tilesets[0].tiles[1].animation.RemoveAt(3);
            Assert.Contains("only supported on 4 and 8", Assert.Throws<SimpleException>(() => Export(map)).Message);
        }
    }
}
