using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Assets.Scripts.Compiler;
using BigGustave;
using Scorpion.Entities;
using Scorpion.Import.Tiled;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scorpion.Tests
{
    // Small PNGs and the map that the tests run the export on.
    public static class TestData
    {
        public static readonly List<Color> Palette = Enumerable.Range(0, 64).Select(i => Color.FromArgb(i * 4, 128, 255 - i * 4)).ToList();

        // Colour index of each pixel, -1 for a transparent one.
        public static byte[] MakePng(int width, int height, Func<int, int, int> colour)
        {
            var builder = PngBuilder.Create(width, height, true);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var index = colour(x, y);
                    if (index >= 0)
                    {
                        builder.SetPixel(new Pixel(Palette[index].R, Palette[index].G, Palette[index].B, 255, false), x, y);
                    }
                }
            }
            return builder.Save();
        }

        public static Png OpenPng(byte[] bytes) => Png.Open(new MemoryStream(bytes));

        public static string NewFolder() => Directory.CreateTempSubdirectory("scorpion").FullName + "/";

        public static Frame WriteFrame(string folder, string name, int width, int height, Func<int, int, int> colour)
        {
            File.WriteAllBytes(folder + name, MakePng(width, height, colour));
            return new Frame { FileName = name, RenderType = RenderTypes.OnlyBob };
        }

        // map.json on a 128x80 tileset: tile t has colour t + 1, but tile 4 is opaque only in its top-left 8x8.
        public static TiledMap LoadMap()
        {
            var folder = NewFolder();
            File.WriteAllBytes(folder + "tiles.png", MakePng(128, 80, (x, y) =>
            {
                var tile = y / 16 * 8 + x / 16;
                return tile == 4 && (x % 16 >= 8 || y % 16 >= 8) ? -1 : tile + 1;
            }));
            File.Copy("map.json", folder + "map.json");
            return TiledMap.Load(folder + "map.json");
        }

        public static int Word(byte[] bytes, int offset) => bytes[offset] << 8 | bytes[offset + 1];

        public static int Long(byte[] bytes, int offset) => Word(bytes, offset) << 16 | Word(bytes, offset + 2);

        public static CartridgeBank Bank(Compiler_Base compiler, string name) => compiler.Cartridge.Banks.Single(b => b.Name == name);

        // The block of the n-th non-empty cell: its offset in the "MB" bank, read from the "MD" bank.
        public static int Block(Compiler_Base compiler, int cell) => Word(Bank(compiler, "MD").OutBytes, cell * 2);
    }
}
