/*
 * Defines fixed-size binary records that map named fields onto byte positions in a shared byte
 * list. Each record pairs every field with a constant giving its byte position relative to the
 * record start, and a SizeOf constant giving its total span. FromByteArray and ToByteArray walk
 * the fields in declaration order, add the caller's base offset to each field's constant, and hand
 * the actual read or write to the field's own type. A nested record, such as the map root's
 * leading interface block, is handled by calling the inner record's methods. Offsets are fixed
 * numbers, so moving or resizing a field means changing every later constant and SizeOf to match.
 */
namespace BlitzTool
{
    /// <summary>
    /// Map header of 840 bytes: an opaque 788-byte interface block at position 0, then word, byte
    /// and long fields from 788 to 839. The gaps between consecutive offsets give the widths: 2
    /// bytes per word, 1 per byte, 4 per long.
    /// </summary>
    public class Scorpion_MapRoot : BlitzType
    {
        /// <summary>
        /// Created up front, so it is never null when FromByteArray or ToByteArray delegates to it;
        /// it covers positions 0 to 787.
        /// </summary>
        public Scorpion_Interface Interface = new Scorpion_Interface();
        public const int Interface_Offset = 0;
        public BlitzWord WidthM1;
        /// <summary>
        /// Starts at 788, directly after the 788 bytes taken by Interface.
        /// </summary>
        public const int WidthM1_Offset = 788;
        public BlitzWord HeightM1;
        public const int HeightM1_Offset = 790;
        public BlitzWord WidthPadded;
        public const int WidthPadded_Offset = 792;
        public BlitzWord HeightPadded;
        public const int HeightPadded_Offset = 794;
        /// <summary>
        /// The four padding bytes occupy 796 to 799, one byte each, so the next word lands on the
        /// even position 800.
        /// </summary>
        public BlitzByte TopPadding;
        public const int TopPadding_Offset = 796;
        public BlitzByte BottomPadding;
        public const int BottomPadding_Offset = 797;
        public BlitzByte LeftPadding;
        public const int LeftPadding_Offset = 798;
        public BlitzByte RightPadding;
        public const int RightPadding_Offset = 799;
        public BlitzWord MapBoundsX;
        public const int MapBoundsX_Offset = 800;
        public BlitzWord MapBoundsY;
        public const int MapBoundsY_Offset = 802;
        public BlitzWord AnimationCount;
        public const int AnimationCount_Offset = 804;
        public BlitzWord AnimationFrameCount;
        public const int AnimationFrameCount_Offset = 806;
        public BlitzWord EventCount;
        public const int EventCount_Offset = 808;
        /// <summary>
        /// The two camera bytes at 810 and 811 bring the next field to 812, where the 4-byte longs
        /// begin.
        /// </summary>
        public BlitzByte CameraBoundsCount;
        public const int CameraBoundsCount_Offset = 810;
        public BlitzByte CameraBoundsCustom;
        public const int CameraBoundsCustom_Offset = 811;
        /// <summary>
        /// Three longs sit at 812, 816 and 820, 4 bytes apart, so the words resume at 824.
        /// </summary>
        public BlitzLong Yield;
        public const int Yield_Offset = 812;
        public BlitzLong YieldTo;
        public const int YieldTo_Offset = 816;
        public BlitzLong StartYieldTo;
        public const int StartYieldTo_Offset = 820;
        /// <summary>
        /// Seven words run from 824 to 838 and close the record.
        /// </summary>
        public BlitzWord PatternCount;
        public const int PatternCount_Offset = 824;
        public BlitzWord AnimPatternCount;
        public const int AnimPatternCount_Offset = 826;
        public BlitzWord DynamicPatternCount;
        public const int DynamicPatternCount_Offset = 828;
        public BlitzWord NodeCount;
        public const int NodeCount_Offset = 830;
        public BlitzWord AssetBundleID;
        public const int AssetBundleID_Offset = 832;
        public BlitzWord MapRestrictions;
        public const int MapRestrictions_Offset = 834;
        public BlitzWord BackgroundPanel;
        public const int BackgroundPanel_Offset = 836;
        public BlitzWord AutoAnim;
        public const int AutoAnim_Offset = 838;

        /// <summary>
        /// Equals AutoAnim's position 838 plus its 2 bytes.
        /// </summary>
        public new const int SizeOf = 840;

        /// <summary>
        /// Reads the record starting at offset by giving each field offset plus its constant. For
        /// example, with offset 100, WidthM1 is read at 888 and AutoAnim at 938. The list must hold
        /// at least offset + 840 bytes.
        /// </summary>
        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            // Gets the bare offset, which matches the other fields' scheme only while
            // Interface_Offset stays 0.
            Interface.FromByteArray(array, offset);
            ((BlitzWord)WidthM1).FromByteArray(array, (int)WidthM1_Offset + offset);
            ((BlitzWord)HeightM1).FromByteArray(array, (int)HeightM1_Offset + offset);
            ((BlitzWord)WidthPadded).FromByteArray(array, (int)WidthPadded_Offset + offset);
            ((BlitzWord)HeightPadded).FromByteArray(array, (int)HeightPadded_Offset + offset);
            ((BlitzByte)TopPadding).FromByteArray(array, (int)TopPadding_Offset + offset);
            ((BlitzByte)BottomPadding).FromByteArray(array, (int)BottomPadding_Offset + offset);
            ((BlitzByte)LeftPadding).FromByteArray(array, (int)LeftPadding_Offset + offset);
            ((BlitzByte)RightPadding).FromByteArray(array, (int)RightPadding_Offset + offset);
            ((BlitzWord)MapBoundsX).FromByteArray(array, (int)MapBoundsX_Offset + offset);
            ((BlitzWord)MapBoundsY).FromByteArray(array, (int)MapBoundsY_Offset + offset);
            ((BlitzWord)AnimationCount).FromByteArray(array, (int)AnimationCount_Offset + offset);
            ((BlitzWord)AnimationFrameCount).FromByteArray(array, (int)AnimationFrameCount_Offset + offset);
            ((BlitzWord)EventCount).FromByteArray(array, (int)EventCount_Offset + offset);
            ((BlitzByte)CameraBoundsCount).FromByteArray(array, (int)CameraBoundsCount_Offset + offset);
            ((BlitzByte)CameraBoundsCustom).FromByteArray(array, (int)CameraBoundsCustom_Offset + offset);
            ((BlitzLong)Yield).FromByteArray(array, (int)Yield_Offset + offset);
            ((BlitzLong)YieldTo).FromByteArray(array, (int)YieldTo_Offset + offset);
            ((BlitzLong)StartYieldTo).FromByteArray(array, (int)StartYieldTo_Offset + offset);
            ((BlitzWord)PatternCount).FromByteArray(array, (int)PatternCount_Offset + offset);
            ((BlitzWord)AnimPatternCount).FromByteArray(array, (int)AnimPatternCount_Offset + offset);
            ((BlitzWord)DynamicPatternCount).FromByteArray(array, (int)DynamicPatternCount_Offset + offset);
            ((BlitzWord)NodeCount).FromByteArray(array, (int)NodeCount_Offset + offset);
            ((BlitzWord)AssetBundleID).FromByteArray(array, (int)AssetBundleID_Offset + offset);
            ((BlitzWord)MapRestrictions).FromByteArray(array, (int)MapRestrictions_Offset + offset);
            ((BlitzWord)BackgroundPanel).FromByteArray(array, (int)BackgroundPanel_Offset + offset);
            ((BlitzWord)AutoAnim).FromByteArray(array, (int)AutoAnim_Offset + offset);
        }
        /// <summary>
        /// Writes the same fields at the same positions that FromByteArray reads. It assigns into
        /// existing slots rather than appending, so the list must already be at least offset + 840
        /// long, as with a presized array.
        /// </summary>
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            Interface.ToByteArray(array, offset);
            ((BlitzWord)WidthM1).ToByteArray(array, (int)WidthM1_Offset + offset);
            ((BlitzWord)HeightM1).ToByteArray(array, (int)HeightM1_Offset + offset);
            ((BlitzWord)WidthPadded).ToByteArray(array, (int)WidthPadded_Offset + offset);
            ((BlitzWord)HeightPadded).ToByteArray(array, (int)HeightPadded_Offset + offset);
            ((BlitzByte)TopPadding).ToByteArray(array, (int)TopPadding_Offset + offset);
            ((BlitzByte)BottomPadding).ToByteArray(array, (int)BottomPadding_Offset + offset);
            ((BlitzByte)LeftPadding).ToByteArray(array, (int)LeftPadding_Offset + offset);
            ((BlitzByte)RightPadding).ToByteArray(array, (int)RightPadding_Offset + offset);
            ((BlitzWord)MapBoundsX).ToByteArray(array, (int)MapBoundsX_Offset + offset);
            ((BlitzWord)MapBoundsY).ToByteArray(array, (int)MapBoundsY_Offset + offset);
            ((BlitzWord)AnimationCount).ToByteArray(array, (int)AnimationCount_Offset + offset);
            ((BlitzWord)AnimationFrameCount).ToByteArray(array, (int)AnimationFrameCount_Offset + offset);
            ((BlitzWord)EventCount).ToByteArray(array, (int)EventCount_Offset + offset);
            ((BlitzByte)CameraBoundsCount).ToByteArray(array, (int)CameraBoundsCount_Offset + offset);
            ((BlitzByte)CameraBoundsCustom).ToByteArray(array, (int)CameraBoundsCustom_Offset + offset);
            ((BlitzLong)Yield).ToByteArray(array, (int)Yield_Offset + offset);
            ((BlitzLong)YieldTo).ToByteArray(array, (int)YieldTo_Offset + offset);
            ((BlitzLong)StartYieldTo).ToByteArray(array, (int)StartYieldTo_Offset + offset);
            ((BlitzWord)PatternCount).ToByteArray(array, (int)PatternCount_Offset + offset);
            ((BlitzWord)AnimPatternCount).ToByteArray(array, (int)AnimPatternCount_Offset + offset);
            ((BlitzWord)DynamicPatternCount).ToByteArray(array, (int)DynamicPatternCount_Offset + offset);
            ((BlitzWord)NodeCount).ToByteArray(array, (int)NodeCount_Offset + offset);
            ((BlitzWord)AssetBundleID).ToByteArray(array, (int)AssetBundleID_Offset + offset);
            ((BlitzWord)MapRestrictions).ToByteArray(array, (int)MapRestrictions_Offset + offset);
            ((BlitzWord)BackgroundPanel).ToByteArray(array, (int)BackgroundPanel_Offset + offset);
            ((BlitzWord)AutoAnim).ToByteArray(array, (int)AutoAnim_Offset + offset);
        }
    } //End class

    /// <summary>
    /// Opaque 788-byte block copied byte for byte, without interpreting its contents.
    /// </summary>
    public class Scorpion_Interface : BlitzType
    {
        /// <summary>
        /// Fixed at 788 elements to match the loop bounds in both methods; a shorter array would
        /// make those loops index past its end.
        /// </summary>
        public byte[] Data = new byte[788];
        public const int Data_Offset = 0;

        public new const int SizeOf = 788;

        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            // Copies list positions offset through offset + 787 into Data[0] through Data[787].
            for (var i = 0; i < 788; i++) Data[i] = array[(int)Data_Offset + offset + i];
        }
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            // Overwrites list positions offset through offset + 787 from Data, so those positions
            // must already exist.
            for (var i = 0; i < 788; i++) array[(int)Data_Offset + offset + i] = Data[i];
        }
    } //End class

    /// <summary>
    /// 8-byte record of four consecutive words at positions 0, 2, 4 and 6.
    /// </summary>
    public class Scorpion_ImageData_Subframe_MD : BlitzType
    {
        public BlitzWord XOffset;
        public const int XOffset_Offset = 0;
        public BlitzWord YOffset;
        public const int YOffset_Offset = 2;
        public BlitzWord Size;
        public const int Size_Offset = 4;
        public BlitzWord Pattern;
        public const int Pattern_Offset = 6;

        public new const int SizeOf = 8;

        /// <summary>
        /// Each word is read at offset plus its constant. For example, with offset 16, Pattern is
        /// read at 22.
        /// </summary>
        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)XOffset).FromByteArray(array, (int)XOffset_Offset + offset);
            ((BlitzWord)YOffset).FromByteArray(array, (int)YOffset_Offset + offset);
            ((BlitzWord)Size).FromByteArray(array, (int)Size_Offset + offset);
            ((BlitzWord)Pattern).FromByteArray(array, (int)Pattern_Offset + offset);
        }
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)XOffset).ToByteArray(array, (int)XOffset_Offset + offset);
            ((BlitzWord)YOffset).ToByteArray(array, (int)YOffset_Offset + offset);
            ((BlitzWord)Size).ToByteArray(array, (int)Size_Offset + offset);
            ((BlitzWord)Pattern).ToByteArray(array, (int)Pattern_Offset + offset);
        }
    } //End class

    /// <summary>
    /// 132-byte frame record: a word at 0, single bytes at 2 and 3, then 128 one-byte pattern
    /// entries from 4 to 131.
    /// </summary>
    public class Scorpion_TileAnimFrame_MD : BlitzType
    {
        public BlitzWord Delay;
        public const int Delay_Offset = 0;
        public BlitzByte TileData;
        public const int TileData_Offset = 2;
        public BlitzByte LastFrame;
        public const int LastFrame_Offset = 3;
        /// <summary>
        /// Sized to 128 so that index i in both loops stays in range.
        /// </summary>
        public BlitzByte[] Pattern = new BlitzByte[128];
        public const int Pattern_Offset = 4;

        public new const int SizeOf = 132;

        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)Delay).FromByteArray(array, (int)Delay_Offset + offset);
            ((BlitzByte)TileData).FromByteArray(array, (int)TileData_Offset + offset);
            ((BlitzByte)LastFrame).FromByteArray(array, (int)LastFrame_Offset + offset);
            // Pattern entry i maps to offset + 4 + i, so entry 127 sits at offset + 131, the last
            // byte before SizeOf.
            for (var i = 0; i < 128; i++) ((BlitzByte)Pattern[i]).FromByteArray(array, (int)Pattern_Offset + offset + i);
        }
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)Delay).ToByteArray(array, (int)Delay_Offset + offset);
            ((BlitzByte)TileData).ToByteArray(array, (int)TileData_Offset + offset);
            ((BlitzByte)LastFrame).ToByteArray(array, (int)LastFrame_Offset + offset);
            // Uses the same mapping as the read loop, offset + 4 + i, so each entry goes back to
            // the position it was read from.
            for (var i = 0; i < 128; i++) ((BlitzByte)Pattern[i]).ToByteArray(array, (int)Pattern_Offset + offset + i);
        }
    } //End class

    /// <summary>
    /// 4-byte record of two words at positions 0 and 2.
    /// </summary>
    public class Scorpion_TileAnimData_MD : BlitzType
    {
        public BlitzWord VDPOffset;
        public const int VDPOffset_Offset = 0;
        public BlitzWord TileAddressCount;
        public const int TileAddressCount_Offset = 2;

        public new const int SizeOf = 4;

        /// <summary>
        /// With offset 40, VDPOffset is read at 40 and TileAddressCount at 42.
        /// </summary>
        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)VDPOffset).FromByteArray(array, (int)VDPOffset_Offset + offset);
            ((BlitzWord)TileAddressCount).FromByteArray(array, (int)TileAddressCount_Offset + offset);
        }
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)VDPOffset).ToByteArray(array, (int)VDPOffset_Offset + offset);
            ((BlitzWord)TileAddressCount).ToByteArray(array, (int)TileAddressCount_Offset + offset);
        }
    } //End class

    /// <summary>
    /// 2-byte record holding only a word at position 0, so SizeOf and that word's span coincide.
    /// </summary>
    public class Scorpion_Header_Amiga : BlitzType
    {
        public BlitzWord ImageCount;
        public const int ImageCount_Offset = 0;

        public new const int SizeOf = 2;

        public void FromByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)ImageCount).FromByteArray(array, (int)ImageCount_Offset + offset);
        }
        public void ToByteArray(System.Collections.Generic.IList<byte> array, int offset)
        {
            ((BlitzWord)ImageCount).ToByteArray(array, (int)ImageCount_Offset + offset);
        }
    } //End class
} //End namespace
