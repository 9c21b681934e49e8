/*
 * Identifies an animation strip and gives the folder prefix its frame file names are joined to.
 */
using Assets.Scripts.Containers.ContainerInterfaces;

namespace Scorpion.Entities
{
    public class AnimationStripContainer : IAnimationStripContainer
    {
        public string ID { get; set; }
        public string Folder;
    }
}
