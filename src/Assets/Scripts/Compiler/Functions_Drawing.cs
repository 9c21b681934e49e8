/*
 * Loads PNGs, builds colour-to-index dictionaries from a palette list, and reads one pixel as a
 * palette index. Colours are keyed by their 24-bit RGB with alpha removed, which is the same key
 * PaletteDictionary.TryGetIndex builds from a pixel.
 */
using System.Collections.Generic;
using System.Drawing;
using BigGustave;
using Scorpion.Entities;

namespace Assets.Scripts.Compiler
{
    public static class Functions_Drawing
    {
        public static Png LoadPng(string path)
        {
            return Png.Open(path);
        }

        public static PaletteDictionary GetPaletteDict(List<Color> palette, GraphicModes mode, bool skipTransparent, int offset)
        {
            var dictionary = new PaletteDictionary();
            // Takes at most 1 << (int)mode entries starting at offset and stores indices relative
            // to offset. It starts at 1 when skipTransparent is set. For a mode value of 4 and
            // offset 16, entries 16-31 map to 0-15.
            for (var i = skipTransparent ? 1 : 0; i < 1 << (int)mode && offset + i < palette.Count; i++)
            {
                // TryAdd keeps the first index when a colour appears twice.
                dictionary.TryAdd(palette[offset + i].ToArgb() & 0xFFFFFF, (byte)i);
            }
            return dictionary;
        }

        public static PaletteDictionary[] GetSubPaletteDictionaries(List<Color> palette, int lineCount)
        {
            var dictionaries = new PaletteDictionary[lineCount];
            for (var line = 0; line < lineCount; line++)
            {
                dictionaries[line] = new PaletteDictionary();
                for (var i = line * 16; i < line * 16 + 16 && i < palette.Count; i++)
                {
                    dictionaries[line].TryAdd(palette[i].ToArgb() & 0xFFFFFF, (byte)i);
                }
            }
            return dictionaries;
        }

        public static int ReadIndex(Png bitmap, bool xFlipped, PaletteDictionary dictionary, int x, int y, int transparentModulus)
        {
            // Coordinates past the right or bottom edge read as 0, so conversions that step past
            // the image pad with zeros. The flip is applied after this check and mirrors across
            // the full bitmap width.
            if (x >= bitmap.Width || y >= bitmap.Height)
            {
                return 0;
            }
            if (xFlipped)
            {
                x = bitmap.Width - 1 - x;
            }
            if (dictionary == null)
            {
                // With no dictionary the pixel is treated as a mask bit: 1 if alpha is non-zero, 0
                // otherwise.
                return bitmap.GetPixel(x, y).A > 0 ? 1 : 0;
            }
            // The return value is ignored. Transparent pixels give 0, and any found colour gives
            // its index, including multiples of the modulus. A colour missing from the palette
            // throws.
            dictionary.TryGetIndex(bitmap, x, y, transparentModulus, out var index, false, false);
            return index;
        }
    }
}
