/*
 * Converts one frame into Amiga planar data appended to the compiler's shared BitplaneBytes
 * buffer. Colour planes come first, then a one-plane mask, then an optional flash image with as
 * many planes as the colours. A header of longwords records where each region starts. Blank frames
 * produce nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Assets.Scripts.Compiler;
using Assets.Scripts.ScorpionImage;
using BigGustave;
using Scorpion.Entities;

namespace Assets.Scripts.Export.GameImage
{
    public class GameImageAmiga : GameImage
    {
        private readonly Png mask;
        private readonly Png flash;
        private readonly GraphicModes gfxMode;
        private readonly IScorpionImage image;

        public GameImageAmiga(Png mask, Png flash, List<Color> palette, GraphicModes gfxMode, IScorpionImage image)
        {
            this.mask = mask;
            this.flash = flash;
            Palette = palette;
            this.gfxMode = gfxMode;
            this.image = image;
        }

        public override void Export(Compiler.Compiler_Base compiler)
        {
            if (IsBlank)
            {
                return;
            }

            var amiga = (Compiler_Amiga)compiler;
            var planes = (int)gfxMode;
            // The modulus is the colour count the planes can hold, so index 0 of each 2^planes
            // block reads as transparent.
            var modulus = 1 << planes;
            var source = PrepareConversion(out var rectangle, out var paletteDictionary, false, 0, modulus, gfxMode, 16);
            // A supplied image is read in preference to the prepared one, but the rectangle and
            // dictionary still come from PrepareConversion.
            var bitmap = (image ?? source).Bitmap;
            var flipped = SourceFrame.XFlipped;

            // Writes each plane in full before the next. Within a plane it goes row by row,
            // packing 16 pixels per word with the leftmost pixel in bit 15. It returns the byte
            // offset of the first word. A 32x2 rectangle with 4 planes adds 2 words per row x 2
            // rows x 4 planes = 32 bytes.
            int AddPlanes(Func<int, int, int> pixel, int planeCount)
            {
                var start = amiga.BitplaneBytes.Count;
                for (var plane = 0; plane < planeCount; plane++)
                {
                    for (var y = 0; y < rectangle.Height; y++)
                    {
                        for (var x = 0; x < rectangle.Width; x += 16)
                        {
                            var word = 0;
                            for (var bit = 0; bit < 16; bit++)
                            {
                                // Bit number plane of the pixel value decides the bit, so index 5
                                // sets planes 0 and 2.
                                if ((pixel(rectangle.X + x + bit, rectangle.Y + y) >> plane & 1) != 0)
                                {
                                    word |= 0x8000 >> bit;
                                }
                            }
                            Functions_ByteSerialization.AddWord(amiga.BitplaneBytes, word);
                        }
                    }
                }
                return start;
            }

            int Index(int x, int y) => Functions_Drawing.ReadIndex(bitmap, flipped, paletteDictionary, x, y, modulus);

            var planeData = AddPlanes(Index, planes);
            // Without a mask image, the mask bit is set wherever the colour index is non-zero.
            var maskData = mask != null
                ? AddPlanes((x, y) => Functions_Drawing.ReadIndex(mask, flipped, null, x, y, modulus), 1)
                : AddPlanes((x, y) => Index(x, y) != 0 ? 1 : 0, 1);
            // With no flash image, the offset is -1 and is written as 0xFFFFFFFF.
            var flashData = flash != null ? AddPlanes((x, y) => Functions_Drawing.ReadIndex(flash, flipped, paletteDictionary, x, y, modulus), planes) : -1;

            var result = new List<byte>();
            // Fields in order: x, y, width, height, plane count, bytes per plane (width / 8 *
            // height), the three buffer offsets, render type, and rows shifted left 6 combined
            // with words per row. A 32x20 frame packs to 20 << 6 | 2 = 1282.
            foreach (var value in new[] { rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, planes, rectangle.Width / 8 * rectangle.Height, planeData, maskData, flashData, (int)SourceFrame.RenderType, rectangle.Height << 6 | rectangle.Width / 16 })
            {
                Functions_ByteSerialization.AddLong(result, value);
            }
            FinishExport(compiler, result);
        }
    }
}
