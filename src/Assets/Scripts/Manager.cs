/*
 * Holds process-wide state: the chosen target compiler and one shared instance carrying the
 * project settings.
 */
using Scorpion.Entities;

namespace Assets.Scripts
{
    public class Manager
    {
        public static Compilers Compiler;
        public static Manager Instance = new Manager();
        public Project ProjectBase = new Project();
    }
}
