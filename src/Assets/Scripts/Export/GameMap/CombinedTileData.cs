/*
 * Describes one distinct stack of tile layers found in a map cell, keyed by its gid list and
 * background count. Its helpers look up each gid's tileset bitmap and Tiled animation. A gid
 * counts as animated when its tileset tile has an animation list. SharedData is a static per-key
 * record, so any map with the same key shares it for the life of the process.
 */
using System.Collections.Generic;
using System.Linq;
using BigGustave;
using Scorpion.Import.Tiled;

namespace Assets.Scripts.Export.GameMap
{
    public class SharedTileData
    {
        public bool HasMDForegroundTiles;
    }

    public class TileAnimationFrame
    {
        public int TileID;
        public int RawDelay;
        /// <summary>
        /// Converts raw milliseconds into output frames. At OutputSpeed 50 each frame is 20 ms, so
        /// 100 ms gives 5. A speed above 1000 makes the divisor zero and throws.
        /// </summary>
        public int Delay => RawDelay / (1000 / (int)Manager.Instance.ProjectBase.OutputSpeed);
        public TiledData Data;
    }

    public class CombinedTileData
    {
        public static Dictionary<string, SharedTileData> SharedDataDict = new Dictionary<string, SharedTileData>();

        public string UniqueID;
        public List<int> Tiles;
        public List<int> BackgroundTiles;
        public int[,] NameTable = new int[2, 2];
        public int[,] NameTableSpecial = new int[2, 2];
        public bool HasSpecialTiles;
        public bool IsDynamic;
        public int NeoGeoNameTable;
        public bool[,] HighPriorityForeground = new bool[2, 2];
        public bool[,] HighPriorityBackground = new bool[2, 2];

        /// <summary>
        /// The shared record is created on first access for a key.
        /// </summary>
        public SharedTileData SharedData => SharedDataDict.TryGetValue(UniqueID, out var shared) ? shared : SharedDataDict[UniqueID] = new SharedTileData();

        public List<Png> GetTileBitmaps(GameMap map, out List<int> tileIDs, out List<TiledData> tilesData)
        {
            // Results follow Tiles order: background gids first, then foreground.
            tilesData = Tiles.Select(map.GetTileData).ToList();
            tileIDs = tilesData.Select(d => d.RelativeId).ToList();
            return tilesData.Select(d => d.Bitmap).ToList();
        }

        public bool IsAnimated(GameMap map) => Tiles.Any(g => Frames(map, g) != null);

        public bool IsAnimatedProperty(GameMap map) => Tiles.Any(g => map.GetTileData(g).HasProperty("AnimateProperties"));

        public bool IsNeoAutoAnim(GameMap map) => IsAnimated(map);

        /// <summary>
        /// Returns the frames of the first animated gid. First throws when no gid is animated, so
        /// call this only after IsAnimated is true.
        /// </summary>
        public List<TileAnimationFrame> GetAnimatedFrames(GameMap map) => Tiles.Select(g => Frames(map, g)).First(frames => frames != null);

        public int AnimationFrameCount(GameMap map) => GetAnimatedFrames(map).Count;

        public List<int> GetCombinedTileAnimation(GameMap map, int index)
        {
            return Tiles.Select(g =>
            {
                var frames = Frames(map, g);
                // Each gid steps through its own frames modulo their count; static tiles stay
                // unchanged. With lengths 4 and 2, index 5 picks frame 1 of each.
                return frames == null ? g : frames[index % frames.Count].TileID;
            }).ToList();
        }

        private static List<TileAnimationFrame> Frames(GameMap map, int gid)
        {
            var data = map.GetTileData(gid);
            // Tiled frame ids are relative to the tileset, so they are turned back into global
            // ids. Gid 105 with RelativeId 5 and frame tileid 7 becomes 107. The result is null
            // when the tile or its animation is absent.
            return data.Tile?.animation?.Select(f => new TileAnimationFrame { TileID = gid - data.RelativeId + f.tileid, RawDelay = f.duration }).ToList();
        }
    }
}
