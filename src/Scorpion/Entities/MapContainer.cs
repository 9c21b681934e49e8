/*
 * Pairs a map identifier with its imported Tiled data and per-map export options: dynamic tiles,
 * restrictions and parallax.
 */
using Scorpion.Import.Tiled;

namespace Scorpion.Entities
{
    public class MapContainer
    {
        public string ID;
        public TiledMap Data;
        public bool DynamicTiles;
        public MapRestrictionsMD MapRestrictionsMD;
        public string MD_Parallax = "";
    }
}
