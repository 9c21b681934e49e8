/*
 * Holds the state every target compiler shares: images, output banks, the log and a pool of
 * name-table blocks. The constructor records the newest instance in a static field, so creating a
 * second compiler replaces it there.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Export.GameImage;
using BigGustave;
using BlitzTool;
using Scorpion.Entities;

namespace Assets.Scripts.Compiler
{
    public abstract class Compiler_Base
    {
        public static Compiler_Base Instance;

        public List<GameImage> Images = new List<GameImage>();
        public List<byte> ImageBytes = new List<byte>();
        public Dictionary<int, int> ImgByteMemoryDict = new Dictionary<int, int>();
        public Dictionary<string, Png> UniqueMasks = new Dictionary<string, Png>();
        public Dictionary<string, Png> UniqueFlashes = new Dictionary<string, Png>();
        public StringBuilder Log = new StringBuilder();
        public Cartridge Cartridge = new Cartridge();
        public Scorpion_Header_Amiga Header_Amiga = new Scorpion_Header_Amiga();
        public List<byte> BlockBytes = new List<byte>();

        public Project Project => Manager.Instance.ProjectBase;

        protected Compiler_Base()
        {
            Instance = this;
        }

        public void AddToNameTable(List<byte> nameTable, List<byte> block)
        {
            // The block is deduplicated into BlockBytes at 2-byte alignment, and its byte offset
            // in that pool is written as a big-endian word into the name table.
            Functions_ByteSerialization.AddWord(nameTable, Functions_ByteSerialization.FindOrAddRange(BlockBytes, block, 2, false));
        }
    }
}
