using System.Collections.Generic;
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
            Functions_ByteSerialization.AddWord(result, rectangle.Width / 16);
            Functions_ByteSerialization.AddWord(result, rectangle.Height / 16);

            for (var tileX = 0; tileX < rectangle.Width; tileX += 16)
            {
                for (var tileY = 0; tileY < rectangle.Height; tileY += 16)
                {
                    var tile = new byte[256];
                    for (var y = 0; y < 16; y++)
                    {
                        for (var x = 0; x < 16; x++)
                        {
                            tile[y * 16 + x] = (byte)Functions_Drawing.ReadIndex(image.Bitmap, SourceFrame.XFlipped, paletteDictionary, rectangle.X + tileX + x, rectangle.Y + tileY + y, 16);
                        }
                    }
                    Functions_ByteSerialization.AddLong(result, neoGeo.AddTile(tile, true));
                }
            }

            FinishExport(compiler, result);
        }
    }
}
