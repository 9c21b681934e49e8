/*
 * Plain record of one finished cartridge bank: label, numeric id, comment, crunch mode and final
 * bytes.
 */
using Scorpion.Entities;

namespace Assets.Scripts.Compiler
{
    public class CartridgeBank
    {
        public string Name;
        public int ID;
        public string Comment;
        public CrunchMode CrunchMode;
        public byte[] OutBytes;
    }
}
