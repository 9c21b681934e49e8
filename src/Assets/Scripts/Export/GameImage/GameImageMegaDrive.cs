/*
 * Converts one frame into Mega Drive sprite pieces of at most 32x32 pixels. Each piece becomes a
 * subframe record holding its offset, size code and the position of its first pattern in a
 * pattern-index list. The 8x8 patterns themselves are pooled in MD_StreamedPatterns, and only
 * their pool indices are listed. Frames with a non-negative AssetBundleId use the per-map lists
 * and also add the byte offsets of their subframe records to the map's subframe list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Compiler;
using BlitzTool;
using Scorpion.Entities;
using ScaleExtensions;

namespace Assets.Scripts.Export.GameImage
{
    public class GameImageMegaDrive : GameImage
    {
        public override void Export(Compiler.Compiler_Base compiler)
        {
            if (IsBlank)
            {
                return;
            }

            var megaDrive = (Compiler_MegaDrive)compiler;
            var image = PrepareConversion(out var rectangle, out var paletteDictionary, false, 0, 16, GraphicModes.BP4, 8);
            var targetPatterns = AssetBundleId < 0 ? megaDrive.MD_Pattern_Lookup : megaDrive.RequestMapPatterns(AssetBundleId);

            var subframes = new List<byte>();
            // A 48x40 rectangle splits into pieces of 32x32, 16x32, 32x8 and 16x8.
            for (var pieceY = 0; pieceY < rectangle.Height; pieceY += 32)
            {
                for (var pieceX = 0; pieceX < rectangle.Width; pieceX += 32)
                {
                    var width = Math.Min(32, rectangle.Width - pieceX);
                    var height = Math.Min(32, rectangle.Height - pieceY);
                    var subframe = new Scorpion_ImageData_Subframe_MD
                    {
                        XOffset = (BlitzWord)(rectangle.X + pieceX),
                        YOffset = (BlitzWord)(rectangle.Y + pieceY),
                        Size = (BlitzWord)((width / 8 - 1) << 2 | (height / 8 - 1)),
                        Pattern = (BlitzWord)targetPatterns.Count
                    };
                    var bytes = new byte[Scorpion_ImageData_Subframe_MD.SizeOf];
                    subframe.ToByteArray(bytes, 0);
                    subframes.AddRange(bytes);

                    // Columns are the outer loop, so a 16x16 piece lists top-left, bottom-left,
                    // top-right, bottom-right.
                    for (var cellX = 0; cellX < width; cellX += 8)
                    {
                        for (var cellY = 0; cellY < height; cellY += 8)
                        {
                            var left = rectangle.X + pieceX + cellX;
                            var top = rectangle.Y + pieceY + cellY;
                            var pattern = Enumerable.Range(0, 64).Select(i => Functions_Drawing.ReadIndex(image.Bitmap, SourceFrame.XFlipped, paletteDictionary, left + i % 8, top + i / 8, 16)).ToList();

                            // A pool entry accepted by PatternMatches is reused by its index;
                            // otherwise the pattern is appended to the pool.
                            var index = megaDrive.MD_StreamedPatterns.FindIndex(p => p.PatternMatches(pattern, 0, 0));
                            if (index < 0)
                            {
                                index = megaDrive.MD_StreamedPatterns.Count;
                                megaDrive.MD_StreamedPatterns.Add(pattern);
                            }
                            targetPatterns.Add(index);
                        }
                    }
                }
            }

            var count = subframes.Count / Scorpion_ImageData_Subframe_MD.SizeOf;
            var result = new List<byte>();
            // The output is a word count followed by the packed records.
            Functions_ByteSerialization.AddWord(result, count);
            result.AddRange(subframes);
            var location = FinishExport(compiler, result);
            for (var i = 0; i < count && AssetBundleId >= 0; i++)
            {
                // The + 2 skips the count word, so record i starts at location + 2 + i * SizeOf.
                megaDrive.RequestMapSubframes(AssetBundleId).Add(location + 2 + i * Scorpion_ImageData_Subframe_MD.SizeOf);
            }
        }
    }
}
