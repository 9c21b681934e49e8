/*
 * Ties one tile's relative id and image to its Tiled tile record and reads that record's
 * properties. Flags count only when they are set to JSON true.
 */
using BigGustave;

namespace Scorpion.Import.Tiled
{
    public class TiledData
    {
        public int RelativeId;
        public Png Bitmap;
        public TiledTile Tile;

        public bool HasProperty(string name) => TiledProperty.IsTrue(Tile?.properties, name);
        public bool IsSolid => HasProperty("Solid");
        public bool IsPlatform => HasProperty("Platform");

        public int PaletteLine
        {
            get
            {
                var property = Tile?.properties?.Find(p => p.name == "PaletteLine");
                // A missing tile, property list or property gives -1.
                return property == null ? -1 : property.value.GetInt32();
            }
        }
    }
}
