using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Compiler;
using Assets.Scripts.Export.GameImage;
using BigGustave;
using Scorpion.Entities;
using Scorpion.Import.Tiled;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scorpion.Tests
{
    public static class TestData
    {
        public static readonly List<Color> Palette = Enumerable.Range(0, 64).Select(i => Color.FromArgb(i * 4, 128, 255 - i * 4)).ToList();

        // colour gives each pixel's palette index, -1 for a transparent one.
        public static byte[] MakePng(int width, int height, Func<int, int, int> colour)
        {
            var builder = PngBuilder.Create(width, height, true);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var c = colour(x, y);
                    if (c >= 0)
                    {
                        builder.SetPixel(new Pixel(Palette[c].R, Palette[c].G, Palette[c].B, 255, false), x, y);
                    }
                }
            }
            return builder.Save();
        }

        public static T NewCompiler<T>(Compilers target) where T : Compiler_Base, new()
        {
            Manager.Compiler = target;
            return new T();
        }

        public static string NewFolder() => Directory.CreateTempSubdirectory("scorpion").FullName + "/";

        public static int ImportFrame(string folder, int mapId, Frame frame) => GameImage.Import(Palette, mapId, frame, new AnimationStripContainer { ID = "frames", Folder = folder }, GraphicModes.BP4);

        public static Frame WriteFrame(string folder, string name, int width, int height, Func<int, int, int> colour)
        {
            File.WriteAllBytes(folder + name, MakePng(width, height, colour));
            return new Frame { FileName = name };
        }

        // map.json on a 128x80 tileset: tile t has colour t + 1, but tile 4 is opaque only in its top-left 8x8.
        public static TiledMap LoadMap()
        {
            var folder = NewFolder();
            File.WriteAllBytes(folder + "tiles.png", MakePng(128, 80, (x, y) => y / 16 * 8 + x / 16 == 4 && (x % 16 >= 8 || y % 16 >= 8) ? -1 : y / 16 * 8 + x / 16 + 1));
            File.Copy("map.json", folder + "map.json");
            return TiledMap.Load(folder + "map.json");
        }

        public static int Word(byte[] bytes, int offset) => bytes[offset] << 8 | bytes[offset + 1];

        public static int Long(byte[] bytes, int offset) => Word(bytes, offset) << 16 | Word(bytes, offset + 2);

        public static byte[] Bank(Compiler_Base compiler, string name) => compiler.Cartridge.Banks.Single(b => b.Name == name).OutBytes;

        // The block of the n-th non-empty cell: its offset in the "MB" bank, read from the "MD" bank.
        public static int Block(Compiler_Base compiler, int cell) => Word(Bank(compiler, "MD"), cell * 2);
    }
}
