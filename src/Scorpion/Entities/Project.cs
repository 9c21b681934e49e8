/*
 * Project-wide settings: the output refresh rate, which defaults to 60 Hz, and the fill sizes.
 */
namespace Scorpion.Entities
{
    public class Project
    {
        public OutputSpeed OutputSpeed = OutputSpeed.Hz60;
        public int XFillSize;
        public int YFillSize;
    }
}
