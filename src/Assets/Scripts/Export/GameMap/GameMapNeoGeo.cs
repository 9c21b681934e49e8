/*
 * Exports a map for Neo Geo: each lookup entry becomes a tile sprite requested from the compiler,
 * and the name table holds one 32-bit value per map cell. Entries flagged for auto animation must
 * have 4 or 8 frames and no animated properties. Their frames are requested in order after
 * AlignSprites, and the first frame's delay sets the map's AutoAnim speed. Objects and the header
 * are processed next, then the name table is built row by row and the banks are exported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Compiler;
using Scorpion.Entities;
using Scorpion.Import.Tiled;

namespace Assets.Scripts.Export.GameMap
{
    public class GameMapNeoGeo : GameMapMegaNeo<Compiler.Compiler_NeoGeo>
    {
        public GameMapNeoGeo(Compiler.Compiler_NeoGeo compiler) : base(compiler) { }
        public override int BackgroundPanelId => 0;

        public override void Export()
        {
            ProcessMapTiles(Compilers.neogeo, false);

            var palette = Functions_Drawing.GetPaletteDict(CustomPalette, GraphicModes.BP8, false, 0);
            var subPalettes = Functions_Drawing.GetSubPaletteDictionaries(CustomPalette, 16);

            // Stays 0 when no entry auto-animates; the Max(1, ...) below then yields speed 1.
            var animSpeed = 0;

            foreach (var pair in BGTilesDict.OrderBy(p => p.Value))
            {
                var data = LookUp[pair.Key];
                var bitmaps = data.GetTileBitmaps(this, out var tileIDs, out var tilesData);
                if(data.IsNeoAutoAnim(this))
                {
                    var autoLength = data.AnimationFrameCount(this);

                    switch(autoLength)
                    {
                        case 4:
                        case 8:
                        {
                            if (data.IsAnimatedProperty(this))
                            {
                                throw new SimpleException(string.Format("NeoGeo Auto Animation does not support Animate Properties flag, check map {0}", Container.ID));
                            }

                            // Called with the frame count before any of this entry's frames are
                            // requested.
                            compiler.AlignSprites(autoLength);

                            var frames = data.GetAnimatedFrames(this);
                            // All integer division: with OutputSpeed 60 the divisor is 1000 / 60 =
                            // 16, so a RawDelay of 100 gives 6.
                            animSpeed = frames[0].RawDelay / (1000 / (int)compiler.Project.OutputSpeed);

                            for(var i = 0; i < frames.Count; i++)
                            {
                                tileIDs.Clear();
                                foreach (var id in data.GetCombinedTileAnimation(this, i))
                                {
                                    tileIDs.Add(GetTileData(id).RelativeId);
                                }

                                // Each frame's request overwrites NeoGeoNameTable, so the value
                                // kept is the one returned for the last frame.
                                data.NeoGeoNameTable = compiler.RequestTileSprite(palette, subPalettes, bitmaps, tileIDs, tilesData, autoLength);
                            }

                            break;
                        }
                        default:
                        {
                            throw new SimpleException(string.Format("NeoGeo Auto Animation is only supported on 4 and 8 tile frame animations, check map {0}", Container.ID));
                        }
                    }
                }
                else
                {
                    data.NeoGeoNameTable = compiler.RequestTileSprite(palette, subPalettes, bitmaps, tileIDs, tilesData);
                }
            }

            // The speed goes in the high byte: 6 becomes 0x0600.
            MapRoot.AutoAnim = (BlitzTool.BlitzWord)(Math.Max(1, animSpeed) << 8);

            ProcessObjects(GraphicModes.BP4, out var eventData, out var nodeData);

            FinishHeaderSetup();

            var nameTable = new List<byte>();
            var nameTableBytes = new List<byte>();

            for (var y = 0; y < Container.Data.height; y++)
            {
                for (var x = 0; x < Container.Data.width; x++)
                {
                    var combData = TileMap[x, y];
                    // Row-major walk over the map; empty cells add nothing.
                    if (combData == null)
                    {
                        continue;
                    }

                    var tileData = LookUp[combData.UniqueID];
                    nameTableBytes.Clear();
                    // One four-byte value per cell, taken from the entry's sprite request.
                    Functions_ByteSerialization.AddLong(nameTableBytes, tileData.NeoGeoNameTable);

                    compiler.AddToNameTable(nameTable, nameTableBytes);
                }
            }

            ExportBlocks(compiler, BlockCrunchModeMD);

            ExportHeaderAndActors(compiler, CrunchMode.NoCrunch, CrunchMode.ZX0);

            ExportMapTileData(compiler, TileCrunchModeMD);

            ExportMapData(compiler, nameTable.ToArray(), CrunchMode.NoCrunch, MapRestrictions.None);
            ExportMiscData(compiler, nodeData, eventData);
        }
    }
}
