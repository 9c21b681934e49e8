/*
 * Holds map export logic that does not depend on the target. ProcessMapTiles groups each cell's
 * non-empty tile layers into one shared CombinedTileData per distinct stack and numbers the
 * stacks. ProcessObjects splits object layers into event, node and actor byte streams, and
 * FinishHeaderSetup fills the map root. The Export helpers write banks labelled by two letters and
 * NumericID. Subclasses implement Export; FinishHeaderSetup needs fullWidth and ExportMapTileData
 * needs TileMap from ProcessMapTiles, and ExportHeaderAndActors writes the actor data from
 * ProcessObjects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Assets.Scripts.Compiler;
using BlitzTool;
using Scorpion.Entities;
using Scorpion.Import.Tiled;

namespace Assets.Scripts.Export.GameMap
{
    public abstract class GameMap
    {
        /// <summary>
        /// Bit positions of flags in each tile-data longword; the lower bits hold the stack number
        /// from BGTilesDict.
        /// </summary>
        public const int TileFlag_IsSolid = 24;
        public const int TileFlag_IsPlatform = 25;
        public const int TileFlag_HasAnimation = 26;
        public const int TileFlag_HasForeground = 27;

        public MapContainer Container;
        public List<Color> CustomPalette;
        public int NumericID;
        public Scorpion_MapRoot MapRoot = new Scorpion_MapRoot();
        public Dictionary<string, CombinedTileData> LookUp = new Dictionary<string, CombinedTileData>();
        public Dictionary<string, int> BGTilesDict = new Dictionary<string, int>();
        /// <summary>
        /// Indexed [x, y]; cells with no tiles stay null.
        /// </summary>
        public CombinedTileData[,] TileMap;
        public int fullWidth;

        /// <summary>
        /// Kept as a field so ExportHeaderAndActors can write it after ProcessObjects fills it.
        /// </summary>
        private readonly List<byte> actorData = new List<byte>();

        public abstract void Export();
        public abstract int BackgroundPanelId { get; }
        public abstract int MapRestrictionInt { get; }

        public TiledData GetTileData(int gid)
        {
            // Picks the tileset with the largest firstgid not above gid. With firstgids 1 and 65,
            // gid 70 resolves to the second tileset with relative id 5. A gid below every firstgid
            // makes Last throw.
            var tileset = Container.Data.tilesets.Where(t => t.firstgid <= gid).OrderBy(t => t.firstgid).Last();
            var relativeId = gid - tileset.firstgid;
            return new TiledData
            {
                RelativeId = relativeId,
                Bitmap = tileset.Bitmap,
                Tile = tileset.tiles?.Find(t => t.id == relativeId)
            };
        }

        protected void ProcessMapTiles(Compilers target, bool dynamicTiles)
        {
            var map = Container.Data;
            // Tile layers are grouped by their Foreground property. A missing group reads as an
            // empty sequence.
            var layers = map.layers.Where(l => l.type == "tilelayer").ToLookup(l => TiledProperty.IsTrue(l.properties, "Foreground"));
            TileMap = new CombinedTileData[map.width, map.height];

            for (var y = 0; y < map.height; y++)
            {
                for (var x = 0; x < map.width; x++)
                {
                    var cell = x + y * map.width;
                    // Gid 0 marks an empty cell in Tiled. Background gids keep layer order, and
                    // foreground gids are appended after them.
                    var backgroundTiles = layers[false].Select(l => l.data[cell]).Where(gid => gid != 0).ToList();
                    var tiles = backgroundTiles.Concat(layers[true].Select(l => l.data[cell]).Where(gid => gid != 0)).ToList();
                    if (tiles.Count == 0)
                    {
                        continue;
                    }

                    // The key records the gids and how many are background, so "3,17/1" and
                    // "3,17/2" stay distinct.
                    var key = string.Join(",", tiles) + "/" + backgroundTiles.Count;
                    if (!LookUp.TryGetValue(key, out var data))
                    {
                        // The foreground flag means at least one foreground layer exists, and it
                        // is applied to all four quarters alike.
                        var foreground = tiles.Count > backgroundTiles.Count;
                        var highPriority = backgroundTiles.Any(g => GetTileData(g).HasProperty("HighPriority"));
                        data = LookUp[key] = new CombinedTileData
                        {
                            UniqueID = key,
                            Tiles = tiles,
                            BackgroundTiles = backgroundTiles,
                            IsDynamic = dynamicTiles,
                            HighPriorityForeground = new[,] { { foreground, foreground }, { foreground, foreground } },
                            HighPriorityBackground = new[,] { { highPriority, highPriority }, { highPriority, highPriority } }
                        };
                        // Each new key gets the next number from 0 in first-seen order, scanning
                        // rows top to bottom. That number goes into the tile data.
                        BGTilesDict[key] = BGTilesDict.Count;
                    }
                    TileMap[x, y] = data;
                }
            }

            fullWidth = map.width;
            MapRoot.BackgroundPanel = (BlitzWord)BackgroundPanelId;
        }

        protected void ProcessObjects(GraphicModes mode, out List<byte> eventData, out List<byte> nodeData)
        {
            eventData = new List<byte>();
            nodeData = new List<byte>();
            foreach (var item in Container.Data.layers.Where(l => l.objects != null).SelectMany(l => l.objects))
            {
                // Objects typed "Event" or "Node" go to their own lists; any other type becomes an
                // actor. Records are 8 bytes for events (x, y, width, height), 4 bytes for nodes
                // and 6 bytes for actors. Coordinates are truncated to int.
                var target = item.type == "Event" ? eventData : item.type == "Node" ? nodeData : actorData;
                Functions_ByteSerialization.AddWord(target, (int)item.x);
                Functions_ByteSerialization.AddWord(target, (int)item.y);
                if (target == eventData)
                {
                    Functions_ByteSerialization.AddWord(target, (int)item.width);
                    Functions_ByteSerialization.AddWord(target, (int)item.height);
                }
                else if (target == actorData)
                {
                    // The gid is written as a word, so only its low 16 bits are kept.
                    Functions_ByteSerialization.AddWord(target, item.gid);
                }
            }

            // Counts come from byte size: 8 bytes per event and 4 per node.
            MapRoot.EventCount = (BlitzWord)(eventData.Count / 8);
            MapRoot.NodeCount = (BlitzWord)(nodeData.Count / 4);
        }

        protected void FinishHeaderSetup()
        {
            var map = Container.Data;
            // Width and height are stored minus one. The bounds are in pixels, so 40 tiles of 16
            // pixels give 640.
            MapRoot.WidthM1 = (BlitzWord)(map.width - 1);
            MapRoot.HeightM1 = (BlitzWord)(map.height - 1);
            MapRoot.WidthPadded = (BlitzWord)fullWidth;
            MapRoot.HeightPadded = (BlitzWord)map.height;
            MapRoot.MapBoundsX = (BlitzWord)(map.width * map.tilewidth);
            MapRoot.MapBoundsY = (BlitzWord)(map.height * map.tileheight);
            MapRoot.AssetBundleID = (BlitzWord)NumericID;
            MapRoot.MapRestrictions = (BlitzWord)MapRestrictionInt;
        }

        protected void ExportHeaderAndActors(Compiler_Base compiler, CrunchMode headerCrunch, CrunchMode actorCrunch)
        {
            // The header is serialized here, so FinishHeaderSetup and ProcessObjects must already
            // have set its fields.
            var header = new byte[Scorpion_MapRoot.SizeOf];
            MapRoot.ToByteArray(header, 0);
            compiler.Cartridge.AddBank("MH", NumericID, header, headerCrunch, "Map header for " + Container.ID);
            compiler.Cartridge.AddBank("MA", NumericID, actorData.ToArray(), actorCrunch, "Map actors for " + Container.ID);
        }

        protected void ExportMapTileData(Compiler_Base compiler, CrunchMode crunch)
        {
            var tileData = new List<byte>();
            for (var y = 0; y < Container.Data.height; y++)
            {
                for (var x = 0; x < Container.Data.width; x++)
                {
                    var data = TileMap[x, y];
                    var value = 0;
                    if (data != null)
                    {
                        value = BGTilesDict[data.UniqueID];
                        // A flag is set if any layer in the stack has it. Stack 3, solid and
                        // animated, gives 3 | 1 << 24 | 1 << 26 = 0x05000003.
                        if (data.Tiles.Any(g => GetTileData(g).IsSolid)) value |= 1 << TileFlag_IsSolid;
                        if (data.Tiles.Any(g => GetTileData(g).IsPlatform)) value |= 1 << TileFlag_IsPlatform;
                        if (data.IsAnimated(this)) value |= 1 << TileFlag_HasAnimation;
                        // Read from the shared record for this key, which any map with the same
                        // key also sees.
                        if (data.SharedData.HasMDForegroundTiles) value |= 1 << TileFlag_HasForeground;
                    }
                    Functions_ByteSerialization.AddLong(tileData, value);
                }
            }
            compiler.Cartridge.AddBank("MT", NumericID, tileData.ToArray(), crunch, "Map tile data for " + Container.ID);
        }

        protected void ExportMapData(Compiler_Base compiler, byte[] data, CrunchMode crunch, MapRestrictions restrictions)
        {
            compiler.Cartridge.AddBank("MD", NumericID, data, crunch, "Map data for " + Container.ID);
        }

        protected void ExportBlocks(Compiler_Base compiler, CrunchMode crunch)
        {
            compiler.Cartridge.AddBank("MB", NumericID, compiler.BlockBytes.ToArray(), crunch, "Map blocks for " + Container.ID);
            // Clearing the pool means each map's blocks bank holds only the blocks added since the
            // previous ExportBlocks. Name-table offsets from AddToNameTable point into this bank.
            compiler.BlockBytes.Clear();
        }

        protected void ExportMiscData(Compiler_Base compiler, List<byte> nodeData, List<byte> eventData)
        {
            // Nodes and events are always written uncompressed.
            compiler.Cartridge.AddBank("MN", NumericID, nodeData.ToArray(), CrunchMode.NoCrunch, "Map nodes for " + Container.ID);
            compiler.Cartridge.AddBank("ME", NumericID, eventData.ToArray(), CrunchMode.NoCrunch, "Map events for " + Container.ID);
        }
    }

    public abstract class GameMap<T> : GameMap where T : Compiler_Base
    {
        /// <summary>
        /// The typed compiler lets subclasses use target-specific members without casting.
        /// </summary>
        protected T compiler;

        protected GameMap(T compiler)
        {
            this.compiler = compiler;
        }
    }
}
