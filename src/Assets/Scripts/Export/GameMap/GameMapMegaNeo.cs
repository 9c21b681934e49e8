/*
 * Shared base for the Mega Drive and Neo Geo map exporters that turns the container's
 * MapRestrictionsMD setting into crunch modes for tile and block data.
 */
using Scorpion.Entities;

namespace Assets.Scripts.Export.GameMap
{
    public abstract class GameMapMegaNeo<T> : GameMap<T> where T : Compiler.Compiler_Base
    {
        public GameMapMegaNeo(T compiler) : base(compiler) { }

        /// <summary>
        /// Tiles or Full leaves tile data uncompressed; any other setting uses ZX0.
        /// </summary>
        internal CrunchMode TileCrunchModeMD => Container.MapRestrictionsMD == MapRestrictionsMD.Tiles || Container.MapRestrictionsMD == MapRestrictionsMD.Full ? CrunchMode.NoCrunch : CrunchMode.ZX0;
        /// <summary>
        /// Blocks or Full leaves block data uncompressed; any other setting uses ZX0.
        /// </summary>
        internal CrunchMode BlockCrunchModeMD => Container.MapRestrictionsMD == MapRestrictionsMD.Blocks || Container.MapRestrictionsMD == MapRestrictionsMD.Full ? CrunchMode.NoCrunch : CrunchMode.ZX0;

        public override int MapRestrictionInt => (int)Container.MapRestrictionsMD;
    }
}
