/*
 * Packs one tile animation into a byte block. The block holds the header, then each frame record
 * back to back, then each tile address appended as a long. The header's address count is refreshed
 * from the address list just before it is written, so addresses must be added before Serialize is
 * called.
 */
using System.Collections.Generic;
using Assets.Scripts.Compiler;
using BlitzTool;

namespace Assets.Scripts.Export.GameMap
{
    public class MegadriveTileAnimation
    {
        public Scorpion_TileAnimData_MD AnimationData = new Scorpion_TileAnimData_MD();
        public List<Scorpion_TileAnimFrame_MD> Frames = new List<Scorpion_TileAnimFrame_MD>();
        public List<int> TileAddresses = new List<int>();

        public byte[] Serialize()
        {
            AnimationData.TileAddressCount = (BlitzWord)TileAddresses.Count;
            // Only the fixed-size part is allocated here, e.g. 3 frames take the header size plus
            // 3 frame sizes; the addresses grow the list afterwards.
            var bytes = new byte[Scorpion_TileAnimData_MD.SizeOf + Frames.Count * Scorpion_TileAnimFrame_MD.SizeOf];
            AnimationData.ToByteArray(bytes, 0);
            for (var i = 0; i < Frames.Count; i++)
            {
                Frames[i].ToByteArray(bytes, Scorpion_TileAnimData_MD.SizeOf + i * Scorpion_TileAnimFrame_MD.SizeOf);
            }

            var result = new List<byte>(bytes);
            foreach (var address in TileAddresses)
            {
                Functions_ByteSerialization.AddLong(result, address);
            }
            return result.ToArray();
        }
    }
}
