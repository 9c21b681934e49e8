/*
 * Registers animation frames as exportable images and gathers their bytes into the compiler's
 * shared image buffer. Import picks a platform subclass from the active compiler and, for Frame
 * inputs, attaches mask and flash PNGs cached by path. It then appends the image to
 * Compiler_Base.Instance.Images, using the list index as NumericID. ExportAll later calls each
 * image's virtual Export, and subclasses use FinishExport to place their bytes in ImageBytes and
 * record the offset under NumericID. On Amiga the frame count is derived from the buffer size, and
 * the whole buffer can be wrapped as one cartridge bank.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Assets.Scripts.Compiler;
using Scorpion.Entities;
using Assets.Scripts.ScorpionImage;
using Assets.Scripts.Containers.ContainerInterfaces;

namespace Assets.Scripts.Export.GameImage
{
    public class GameImage
    {
        /// <summary>
        /// Colour list used both by IsBlank and to build the palette dictionary in
        /// PrepareConversion.
        /// </summary>
        public List<Color> Palette;
        /// <summary>
        /// Index this image received in the compiler's Images list; also the key FinishExport uses
        /// in ImgByteMemoryDict.
        /// </summary>
        public int NumericID;
        internal int AssetBundleId;

        internal IAnimationStripFrame SourceFrame;
        internal IAnimationStripContainer SourceContainer;

        public GameImage() { }
        /// <summary>
        /// True when there is no palette or source frame, or the frame reports itself blank;
        /// PrepareConversion needs SourceFrame to be set.
        /// </summary>
        public bool IsBlank => Palette == null || SourceFrame == null || SourceFrame.IsBlank;

        /// <summary>
        /// Returns the frame's default image and, through the out parameters, its edge rectangle
        /// (from the frame's flip state, transparentModulus and squareSize) and a palette lookup
        /// for gfxMode built with skipTransparent and offset.
        /// </summary>
        public IScorpionImage PrepareConversion(out Rectangle EdgeRectangle, out PaletteDictionary PaletteDictionary, bool skipTransparent, int offset, int transparentModulus, GraphicModes gfxMode, int squareSize = int.MaxValue)
        {
            var image = SourceFrame.GetDefaultScorpionImage(SourceContainer);
            EdgeRectangle = image.EdgeRectangle(SourceContainer, SourceFrame.XFlipped, transparentModulus, squareSize);
            PaletteDictionary = Functions_Drawing.GetPaletteDict(Palette, gfxMode, skipTransparent, offset);
            return image;
        }

        /// <summary>
        /// Exports images in list order, so appended data lands in NumericID order; returns a "PI"
        /// bank only when toCartridge is true, otherwise null with the bytes left in ImageBytes.
        /// </summary>
        public static Compiler.CartridgeBank ExportAll(Compiler.Compiler_Base compiler, bool toCartridge)
        {
            foreach (var image in compiler.Images)
            {
                image.Export(compiler);
            }

            if (compiler is Compiler.Compiler_Amiga)
            {
                // The count is the byte total divided by 44, so 880 bytes give 20 frames; integer
                // division drops any remainder.
                compiler.Header_Amiga.ImageCount = (BlitzTool.BlitzWord)(compiler.ImageBytes.Count / 44);
                compiler.Log.AppendLine("ImageFrames: " + (int)compiler.Header_Amiga.ImageCount);
            }

            compiler.Log.AppendLine("ImageFrame Data Size: " + compiler.ImageBytes.Count);
            return toCartridge ? compiler.Cartridge.AddBank("PI", 0, compiler.ImageBytes.ToArray(), CrunchMode.NoCrunch, "Images") : null;
        }

        public virtual void Export(Compiler.Compiler_Base compiler) { }

        internal static int Import(List<Color> palette, int mapId, IAnimationStripFrame frame, IAnimationStripContainer container, GraphicModes gfxMode)
        {
            BigGustave.Png mask = null;
            BigGustave.Png flash = null;

            if (frame is Frame f)
            {
                var maskPath = f.MaskPath(container as AnimationStripContainer);
                if (File.Exists(maskPath))
                {
                    // Masks are cached per path on the compiler, so each file is loaded once and
                    // later frames share the same Png object.
                    if (!Compiler.Compiler_Base.Instance.UniqueMasks.ContainsKey(maskPath))
                    {
                        mask = Compiler.Compiler_Base.Instance.UniqueMasks[maskPath] = Functions_Drawing.LoadPng(maskPath);
                    }
                    else
                    {
                        mask = Compiler.Compiler_Base.Instance.UniqueMasks[maskPath];
                    }
                }

                var flashPath = f.FlashPath(container as AnimationStripContainer);
                if (File.Exists(flashPath))
                {
                    if (!Compiler.Compiler_Base.Instance.UniqueFlashes.ContainsKey(flashPath))
                    {
                        flash = Compiler.Compiler_Base.Instance.UniqueFlashes[flashPath] = Functions_Drawing.LoadPng(flashPath);
                    }
                    else
                    {
                        flash = Compiler.Compiler_Base.Instance.UniqueFlashes[flashPath];
                    }
                }
            }

            // Frames with a custom mask are rejected when their render type is AutoSprite or
            // OnlySprite.
            if (mask != null)
            {
                if (frame.RenderType == RenderTypes.AutoSprite || frame.RenderType == RenderTypes.OnlySprite)
                {
                    throw new SimpleException("Images with custom masks cannot be sprites, check animation " + container.ID);
                }
            }

            GameImage gameImage;

            // Only the Amiga image gets the mask and flash; any compiler other than amiga or
            // megadrive falls through to the NeoGeo image.
            switch (Manager.Compiler)
            {
                case Compilers.amiga:
                    gameImage = new GameImageAmiga(mask, flash, palette, gfxMode, null);
                    break;
                case Compilers.megadrive:
                    gameImage = new GameImageMegaDrive();
                    break;
                default:
                    gameImage = new GameImageNeoGeo();
                    break;
            }

            gameImage.Palette = palette;
            // Taken before Add, so the ID equals the index the image receives.
            gameImage.NumericID = Compiler.Compiler_Base.Instance.Images.Count;
            gameImage.AssetBundleId = mapId;
            gameImage.SourceFrame = frame;
            gameImage.SourceContainer = container;
            Compiler.Compiler_Base.Instance.Images.Add(gameImage);
            return gameImage.NumericID;
        }

        /// <summary>
        /// With addToEnd the offset is the old buffer length: a 120-byte buffer plus 40 bytes
        /// yields location 120. Otherwise FindOrAddRange chooses the offset; either way it is
        /// stored under NumericID.
        /// </summary>
        protected int FinishExport(Compiler.Compiler_Base compiler, List<byte> result, bool addToEnd = true)
        {
            int location;
            if (addToEnd)
            {
                location = compiler.ImageBytes.Count;
                compiler.ImageBytes.AddRange(result);
            }
            else
            {
                location = Functions_ByteSerialization.FindOrAddRange(compiler.ImageBytes, result, 2, false);
            }
            compiler.ImgByteMemoryDict[NumericID] = location;
            return location;
        }
    }
}
