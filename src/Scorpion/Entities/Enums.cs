/*
 * Option sets for the project: target platform, graphics mode depth, sprite rendering choice,
 * compression, map restrictions and output refresh rate.
 */
namespace Scorpion.Entities
{
    public enum Compilers { amiga, megadrive, neogeo }

    public enum GraphicModes { BP4 = 4, BP6 = 6, BP8 = 8 }

    public enum RenderTypes { AutoSprite, OnlySprite, OnlyBob }

    public enum CrunchMode { NoCrunch, ZX0 }

    public enum MapRestrictions { None }

    public enum MapRestrictionsMD { None, Tiles, Blocks, Full }

    public enum OutputSpeed { Hz50 = 50, Hz60 = 60 }
}
