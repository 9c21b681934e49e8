/*
 * Contracts for animation strip containers and their frames: a container ID, plus frame blankness,
 * mirroring, render type and default image.
 */
using Assets.Scripts.ScorpionImage;
using Scorpion.Entities;

namespace Assets.Scripts.Containers.ContainerInterfaces
{
    public interface IAnimationStripContainer
    {
        string ID { get; }
    }

    public interface IAnimationStripFrame
    {
        bool IsBlank { get; }
        bool XFlipped { get; }
        RenderTypes RenderType { get; }
        IScorpionImage GetDefaultScorpionImage(IAnimationStripContainer container);
    }
}
