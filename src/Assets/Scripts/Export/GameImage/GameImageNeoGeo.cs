/*
 * Converts one frame into Neo Geo 16x16 tiles. The output is four words (x, y, and width and
 * height in tiles) followed by one longword per tile holding its number in the compiler's
 * deduplicated tile list. Tiles are walked down each column before moving right. Blank frames
 * produce nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Compiler;
using Scorpion.Entities;

namespace Assets.Scripts.Export.GameImage
{
    public class GameImageNeoGeo : GameImage
    {
        public override void Export(Compiler.Compiler_Base compiler)
        {
            if (IsBlank)
            {
                return;
            }

            var neoGeo = (Compiler_NeoGeo)compiler;
            var image = PrepareConversion(out var rectangle, out var paletteDictionary, false, 0, 16, GraphicModes.BP4, 16);

            var result = new List<byte>();
            Functions_ByteSerialization.AddWord(result, rectangle.X);
            Functions_ByteSerialization.AddWord(result, rectangle.Y);
            // Widths and heights are divided by 16 with truncation, so a 40-pixel width is
            // recorded as 2.
            Functions_ByteSerialization.AddWord(result, rectangle.Width / 16);
            Functions_ByteSerialization.AddWord(result, rectangle.Height / 16);

            for (var tileX = 0; tileX < rectangle.Width; tileX += 16)
            {
                for (var tileY = 0; tileY < rectangle.Height; tileY += 16)
                {
                    // Pixels are stored row-major, one byte each, read with modulus 16.
                    var tile = Enumerable.Range(0, 256).Select(i => (byte)Functions_Drawing.ReadIndex(image.Bitmap, SourceFrame.XFlipped, paletteDictionary, rectangle.X + tileX + i % 16, rectangle.Y + tileY + i / 16, 16)).ToArray();
                    // An identical earlier tile is reused, so repeated tiles share one number.
                    Functions_ByteSerialization.AddLong(result, neoGeo.AddTile(tile, true));
                }
            }

            FinishExport(compiler, result);
        }
    }
}
