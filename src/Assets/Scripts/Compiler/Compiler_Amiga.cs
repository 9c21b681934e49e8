/*
 * Amiga compiler that adds one shared buffer to which image bitplanes are appended.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Compiler
{
    public class Compiler_Amiga : Compiler_Base
    {
        public List<byte> BitplaneBytes = new List<byte>();
    }
}
