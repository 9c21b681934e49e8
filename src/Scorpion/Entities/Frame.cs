/*
 * One animation frame: a file name resolved against its container's folder, with sibling mask and
 * flash image paths and a loader that wraps the PNG. A frame with no file name counts as blank.
 */
using Assets.Scripts.Compiler;
using Assets.Scripts.Containers.ContainerInterfaces;
using Assets.Scripts.ScorpionImage;

namespace Scorpion.Entities
{
    public class Frame : IAnimationStripFrame
    {
        public string FileName;
        public bool XFlipped { get; set; }
        public RenderTypes RenderType { get; set; }
        public bool IsBlank => FileName == null;

        public string ImagePath(AnimationStripContainer container) => container.Folder + FileName;
        /// <summary>
        /// The suffix is swapped by plain text replacement, e.g. walk.png becomes walk_mask.png.
        /// </summary>
        public string MaskPath(AnimationStripContainer container) => ImagePath(container).Replace(".png", "_mask.png");
        public string FlashPath(AnimationStripContainer container) => ImagePath(container).Replace(".png", "_flash.png");

        public IScorpionImage GetDefaultScorpionImage(IAnimationStripContainer container)
        {
            return new ScorpionImage(Functions_Drawing.LoadPng(ImagePath(container as AnimationStripContainer)));
        }
    }
}
