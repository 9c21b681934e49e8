/*
 * Neo Geo compiler that keeps a list of 16x16 tiles with one byte per pixel. AddTile can reuse an
 * identical earlier tile, and AlignSprites pads the list with blank tiles. RequestTileSprite
 * flattens the stacked layers of one map cell into a single tile, then packs the tile number,
 * palette line and auto-animation bits into one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigGustave;
using Scorpion.Entities;
using Scorpion.Import.Tiled;

namespace Assets.Scripts.Compiler
{
    public class Compiler_NeoGeo : Compiler_Base
    {
        public List<byte[]> Tiles = new List<byte[]>();

        public int AddTile(byte[] tile, bool unique)
        {
            // When unique is false the search is skipped, so a new index is appended even for a
            // duplicate tile.
            var index = unique ? Tiles.FindIndex(t => t.SequenceEqual(tile)) : -1;
            if (index < 0)
            {
                index = Tiles.Count;
                Tiles.Add(tile);
            }
            return index;
        }

        public void AlignSprites(int alignment)
        {
            // Pads with blank tiles until the count is a multiple of alignment, so 13 tiles with
            // alignment 4 gain 3. An alignment of 0 throws on the modulus.
            while (Tiles.Count % alignment != 0)
            {
                Tiles.Add(new byte[256]);
            }
        }

        public int RequestTileSprite(PaletteDictionary palette, PaletteDictionary[] subPalettes, List<Png> bitmaps, List<int> tileIDs, List<TiledData> tilesData, int autoAnimation = 0)
        {
            var tile = new byte[256];
            var paletteLine = 0;
            var maxIndex = 0;

            for (var py = 0; py < 16; py++)
            {
                for (var px = 0; px < 16; px++)
                {
                    var pixel = 0;
                    // Later bitmaps overwrite earlier ones. A transparent pixel, or one whose
                    // index counts as transparent, returns false and leaves the lower layer's
                    // value in place.
                    for (var i = 0; i < bitmaps.Count; i++)
                    {
                        // Each layer with a non-negative PaletteLine sets paletteLine, so the last
                        // such layer wins. Sub-line dictionaries return absolute palette indices,
                        // which can exceed 15.
                        var dictionary = PaletteDictionary.GetDictionaryForPaletteLines(Compilers.neogeo, tilesData[i], palette, subPalettes, ref paletteLine, 0, 0);
                        var tilesWide = bitmaps[i].Width / 16;
                        // The tile's position in its tileset is column id % tilesWide and row id /
                        // tilesWide. For a 128-pixel-wide bitmap (8 tiles) and id 10, it reads x
                        // 32+px and y 16+py.
                        if (dictionary.TryGetIndex(bitmaps[i], tileIDs[i] % tilesWide * 16 + px, tileIDs[i] / tilesWide * 16 + py, 16, out var index, false, true))
                        {
                            pixel = index;
                        }
                    }
                    tile[py * 16 + px] = (byte)(pixel & 15);
                    maxIndex = Math.Max(maxIndex, pixel);
                }
            }

            paletteLine = Math.Max(paletteLine, maxIndex / 16);
            var number = AddTile(tile, autoAnimation == 0);
            var autoBits = autoAnimation == 4 ? 4 : autoAnimation == 8 ? 8 : 0;
            return (number & 0xFFFF) << 16 | paletteLine << 8 | (number >> 16) << 4 | autoBits;
        }
    }
}
