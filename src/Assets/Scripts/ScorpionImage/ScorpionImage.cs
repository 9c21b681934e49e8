/*
 * Wraps a loaded PNG and measures the box around its non-transparent pixels. The box can be
 * mirrored horizontally and rounded up to a square grid size.
 */
using System;
using System.Drawing;
using Assets.Scripts.Containers.ContainerInterfaces;
using BigGustave;

namespace Assets.Scripts.ScorpionImage
{
    public interface IScorpionImage
    {
        Png Bitmap { get; }
        Rectangle EdgeRectangle(IAnimationStripContainer container, bool xFlipped, int transparentModulus, int squareSize);
    }

    public class ScorpionImage : IScorpionImage
    {
        public Png Bitmap { get; }

        public ScorpionImage(Png bitmap)
        {
            Bitmap = bitmap;
        }

        public Rectangle EdgeRectangle(IAnimationStripContainer container, bool xFlipped, int transparentModulus, int squareSize)
        {
            // Sentinels: left and top start high and right and bottom start at -1, so the first
            // opaque pixel sets all four; right still at -1 means no opaque pixel was found.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (var y = 0; y < Bitmap.Height; y++)
            {
                for (var x = 0; x < Bitmap.Width; x++)
                {
                    if (Bitmap.GetPixel(x, y).A > 0)
                    {
                        // Mirroring maps x to its place in a horizontally flipped image, e.g.
                        // width 16 and x 3 give 12.
                        var fx = xFlipped ? Bitmap.Width - 1 - x : x;
                        left = Math.Min(left, fx);
                        right = Math.Max(right, fx);
                        top = Math.Min(top, y);
                        // Rows are scanned top to bottom, so the last opaque row seen is the
                        // bottom.
                        bottom = y;
                    }
                }
            }

            if (right < 0)
            {
                return Rectangle.Empty;
            }

            var width = right - left + 1;
            var height = bottom - top + 1;
            // int.MaxValue means no rounding; otherwise each size rounds up to a multiple, e.g.
            // width 13 with squareSize 8 becomes 16, while left and top stay put.
            if (squareSize != int.MaxValue)
            {
                width = (width + squareSize - 1) / squareSize * squareSize;
                height = (height + squareSize - 1) / squareSize * squareSize;
            }
            return new Rectangle(left, top, width, height);
        }
    }
}
