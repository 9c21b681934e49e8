/*
 * Collects the output banks in the order they are added. AddBank stores the data unchanged for
 * NoCrunch and ZX0-compressed for every other mode, then appends the bank and returns it.
 */
using System.Collections.Generic;
using Scorpion.Entities;
using Stubs;

namespace Assets.Scripts.Compiler
{
    public class Cartridge
    {
        public List<CartridgeBank> Banks = new List<CartridgeBank>();

        public CartridgeBank AddBank(string name, int id, byte[] data, CrunchMode crunch, string comment)
        {
            var bank = new CartridgeBank
            {
                Name = name,
                ID = id,
                Comment = comment,
                CrunchMode = crunch,
                OutBytes = crunch == CrunchMode.NoCrunch ? data : ZX0.Compress(data)
            };
            Banks.Add(bank);
            return bank;
        }
    }
}
