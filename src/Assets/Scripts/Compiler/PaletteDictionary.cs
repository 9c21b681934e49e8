/*
 * Maps 24-bit RGB colours to palette indices. TryGetIndex returns true only for an opaque pixel
 * whose colour is found and whose index is not a multiple of transparentModulus.
 * GetDictionaryForPaletteLines picks the base dictionary or a per-line dictionary from the tile's
 * PaletteLine.
 */
using System.Collections.Generic;
using BigGustave;
using Scorpion.Entities;
using Scorpion.Import.Tiled;

namespace Assets.Scripts.Compiler
{
    public class PaletteDictionary : Dictionary<int, byte>
    {
        public bool TryGetIndex(Png bitmap, int x, int y, int transparentModulus, out byte index, bool ignoreMissing, bool skipTransparent)
        {
            var pixel = bitmap.GetPixel(x, y);
            index = 0;
            // Fully transparent pixels return false with index 0 before any lookup, so their
            // colour need not be in the palette.
            if (pixel.A == 0)
            {
                return false;
            }

            if (!TryGetValue(pixel.R << 16 | pixel.G << 8 | pixel.B, out var found))
            {
                if (ignoreMissing)
                {
                    return false;
                }
                // Program reports this exception as an error and exits with code 1.
                throw new SimpleException(string.Format("Colour R{0} G{1} B{2} at {3},{4} is not in the palette", pixel.R, pixel.G, pixel.B, x, y));
            }

            // With modulus 16, indices 0, 16 and 32 count as transparent. The call still returns
            // false, but index keeps the found value unless skipTransparent is set.
            if (found % transparentModulus == 0)
            {
                index = skipTransparent ? (byte)0 : found;
                return false;
            }

            index = found;
            return true;
        }

        public static PaletteDictionary GetDictionaryForPaletteLines(Compilers compiler, TiledData tileData, PaletteDictionary baseDictionary, PaletteDictionary[] subDictionaries, ref int paletteLine, int tilex, int tiley)
        {
            // A negative line returns the base dictionary and leaves paletteLine unchanged.
            // Otherwise paletteLine becomes the tile's line, which must be a valid index into
            // subDictionaries.
            if (tileData.PaletteLine < 0)
            {
                return baseDictionary;
            }
            paletteLine = tileData.PaletteLine;
            return subDictionaries[paletteLine];
        }
    }
}
