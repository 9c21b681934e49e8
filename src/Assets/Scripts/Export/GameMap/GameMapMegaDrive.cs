/*
 * Converts a map into Mega Drive cartridge banks: 8x8 pattern data, a name table word set per map
 * cell, tile animation records, and header, actor and block data. Export runs
 * MegaDriveProcessTiles twice, animated entries first, so their pattern slots sit in one range
 * starting at basePatterns. Static map patterns are then offset past that range by basePatterns +
 * animPatterns. Inside that pass, GetMegadrivePattern composes pixels from the tile layers and
 * FindPatternMemory deduplicates patterns, allowing flips. The basePatterns and animPatterns
 * fields carry that offset from the tile passes to the sprite subframe relocation in Export.
 * Exceeding the animation or pattern limits raises SimpleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Compiler;
using BlitzTool;
using Scorpion;
using Scorpion.Import.Tiled;
using Scorpion.Entities;
using ScaleExtensions;

namespace Assets.Scripts.Export.GameMap
{
    public class GameMapMegaDrive : GameMapMegaNeo<Compiler.Compiler_MegaDrive>
    {
        /// <summary>
        /// Patterns already in compiler.MD_Pattern_Lookup when Export starts; map patterns are
        /// numbered after them.
        /// </summary>
        int basePatterns = 0;
        /// <summary>
        /// Pattern slots reserved for animated entries, four per 2x2 entry that has bitmaps.
        /// </summary>
        int animPatterns = 0;
        public GameMapMegaDrive(Compiler.Compiler_MegaDrive compiler) : base(compiler) {}

        /// <summary>
        /// The panel id is the numeric value VM_Constant.TryParse reads from Container.MD_Parallax.
        /// </summary>
        public override int BackgroundPanelId
        {
            get
            {
                VM.VM_Constant.TryParse(Container.MD_Parallax, out var panel);
                return (int)panel;
            }
        }

        public override void Export()
        {
            // The shared tile data dictionary is static, so it is cleared before this map's tiles
            // are processed.
            CombinedTileData.SharedDataDict.Clear();

            // Built with argument 64 for dynamic-tile maps and 0 otherwise; FindPatternMemory
            // appends dynamic entries' patterns here, and the list becomes the "DP" bank.
            var dynamicPatterns = Functions_MegaDrive.CreatePatternList(Container.DynamicTiles ? 64 : 0);

            // Captured before this map adds anything, so it marks where this map's VDP pattern
            // range begins.
            basePatterns = compiler.MD_Pattern_Lookup.Count;

            ProcessMapTiles(Compilers.megadrive, Container.DynamicTiles);

            var basePaletteDictionary = Functions_Drawing.GetPaletteDict(CustomPalette, GraphicModes.BP6, false, 0);
            var subPaletteDictionaries = Functions_Drawing.GetSubPaletteDictionaries(CustomPalette, 4);

            var mapPatterns = compiler.RequestMapPatterns(NumericID);
            // The animated pass must come first: it finalises animPatterns, which the static pass
            // adds to every static name table word.
            var animatedTiles = MegaDriveProcessTiles(compiler, dynamicPatterns, mapPatterns, basePaletteDictionary, subPaletteDictionaries, true);
            MegaDriveProcessTiles(compiler, dynamicPatterns, mapPatterns, basePaletteDictionary, subPaletteDictionaries, false);

            ExportMapTileData(compiler, TileCrunchModeMD);

            if (animatedTiles.Count > 32)
            {
                throw new SimpleException("On Mega Drive platform, number of tile animations on a level is currently limited to " + 32);
            }
            MapRoot.AnimationCount = (BlitzWord)animatedTiles.Count;

            ProcessObjects(GraphicModes.BP4, out var eventData, out var nodeData);

            FinishHeaderSetup();

            if (Container.DynamicTiles)
            {
                var project = Manager.Instance.ProjectBase;
                // Four patterns per fill cell: a 10x8 fill buffer reserves 320 dynamic patterns,
                // which must not exceed MaxPatterns.
                MapRoot.DynamicPatternCount = (BlitzWord)(project.XFillSize * project.YFillSize * 4);
                if (MapRoot.DynamicPatternCount > compiler.MaxPatterns)
                {
                    throw new SimpleException("Buffer too large to support dynamic tiles. Consider shrinking buffer size on project tab.");
                }
            }
            else if (mapPatterns.Count > compiler.MaxPatterns)
            {
                throw new SimpleException("Too many patterns in level " + Container.ID + "! (" + mapPatterns.Count + ", max " + compiler.MaxPatterns + ") Consider enabling dynamic tiles on the map.");
            }

            MapRoot.PatternCount = (BlitzWord)mapPatterns.Count;
            MapRoot.AnimPatternCount = (BlitzWord)animPatterns;

            var imageData = compiler.imageBank.OutBytes;
            // Sprite subframes used by this map are shifted past the map's base and animated
            // patterns, rewritten in place in the image bank: with basePatterns 100 and
            // animPatterns 8, pattern 5 becomes 113.
            foreach(var spriteFrameIndex in compiler.RequestMapSubframes(NumericID))
            {
                var subFrame = new Scorpion_ImageData_Subframe_MD();
                subFrame.FromByteArray(imageData, spriteFrameIndex);
                subFrame.Pattern += (BlitzWord)(basePatterns + animPatterns);
                subFrame.ToByteArray(imageData, spriteFrameIndex);
            }

            var nameTable = new List<byte>();
            var nameTableBytes = new List<byte>();

            // Row-major walk; empty cells are skipped. Each cell writes its four quarters in the
            // order top-left, top-right, bottom-left, bottom-right, then four more words when the
            // entry has special tiles.
            for (var y = 0; y < Container.Data.height; y++)
            {
                for (var x = 0; x < Container.Data.width; x++)
                {
                    var combData = TileMap[x, y];
                    if (combData == null)
                    {
                        continue;
                    }

                    var lookupData = LookUp[combData.UniqueID];
                    nameTableBytes.Clear();
                    Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTable[0, 0]);
                    Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTable[1, 0]);
                    Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTable[0, 1]);
                    Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTable[1, 1]);
                    if (lookupData.HasSpecialTiles)
                    {
                        Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTableSpecial[0, 0]);
                        Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTableSpecial[1, 0]);
                        Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTableSpecial[0, 1]);
                        Functions_ByteSerialization.AddWord(nameTableBytes, lookupData.NameTableSpecial[1, 1]);
                    }
                    compiler.AddToNameTable(nameTable, nameTableBytes);
                }
            }

            ExportMapData(compiler, nameTable.ToArray(), CrunchMode.NoCrunch, MapRestrictions.None);

            // Dynamic patterns are written as their own bank; the per-map pattern list goes out in
            // the three-byte form produced by ToThreeByteArray.
            compiler.Cartridge.AddBank("DP", NumericID, Functions_MegaDrive.ConvertPatternsToBytes(dynamicPatterns), CrunchMode.NoCrunch, "Dynamic pattern data for " + NumericID);
            compiler.Cartridge.AddBank("PP", NumericID, Functions_MegaDrive.ToThreeByteArray(mapPatterns), CrunchMode.NoCrunch, "Pattern data for " + NumericID);

            ExportMiscData(compiler, nodeData, eventData);

            var animData = new List<byte>();
            // Records are concatenated in the order MegaDriveProcessTiles returned them, which
            // follows ascending BGTilesDict values.
            foreach (var animation in animatedTiles)
            {
                animData.AddRange(animation.Serialize());
            }

            compiler.Cartridge.AddBank("MI", NumericID, animData.ToArray(), CrunchMode.NoCrunch, "Map animation data for" + Container.ID);

            ExportHeaderAndActors(compiler, CrunchMode.NoCrunch, CrunchMode.ZX0);

            ExportBlocks(compiler, BlockCrunchModeMD);
        }

        private List<MegadriveTileAnimation> MegaDriveProcessTiles(Compiler.Compiler_MegaDrive compiler, List<List<int>> dynamicPatterns, List<int> mapPatterns, PaletteDictionary basePaletteDictionary, PaletteDictionary[] subPaletteDictionaries, bool isAnimated)
        {
            // Passed on as hasParallax, and when set it suppresses the foreground split below.
            var backgroundPanel = (bool)MapRoot.BackgroundPanel;

            var outList = new List<MegadriveTileAnimation>();

            foreach (var pair in BGTilesDict.OrderBy(p => p.Value))
            {
                var data = LookUp[pair.Key];

                if (data.IsAnimated(this) != isAnimated)
                    continue;

                var bitmaps = data.GetTileBitmaps(this, out var tileIDs, out var tilesData);

                if (bitmaps.Count > 0)
                {
                    for (var y = 0; y < 2; y++)
                    {
                        for (var x = 0; x < 2; x++)
                        {
                            // Animated quarters only reserve consecutive slots here; their pixels
                            // are written into the animation frames further down, not into
                            // mapPatterns.
                            if (isAnimated)
                            {
                                data.NameTable[x, y] = basePatterns + animPatterns;

                                animPatterns++;
                                continue;
                            }

                            var pattern = GetMegadrivePattern(null, basePaletteDictionary, subPaletteDictionaries, bitmaps, tileIDs, data.BackgroundTiles.Count, x, y, tilesData, backgroundPanel, out var isFg, out var paletteLine);

                            // Dynamic entries deduplicate against the map's dynamic list and
                            // static ones against the compiler-wide streamed list; a static
                            // entry's global index is then mapped to a position in this map's
                            // mapPatterns.
                            var address = FindPatternMemory(pattern, data.IsDynamic ? dynamicPatterns : compiler.MD_StreamedPatterns, out var hFlip, out var vFlip);
                            int screenAddress;
                            if (!data.IsDynamic)
                            {
                                screenAddress = mapPatterns.IndexOf(address);
                                if (screenAddress < 0)
                                {
                                    screenAddress = mapPatterns.Count;
                                    mapPatterns.Add(address);
                                }
                            }
                            else
                            {
                                // Dynamic entries get 2047 in the main word, and the real address
                                // goes into NameTableSpecial, so Export emits the extra four words
                                // for them.
                                screenAddress = 2047;
                                data.HasSpecialTiles = true;
                                data.NameTableSpecial[x, y] = address;
                            }

                            var dynamicFlag = data.IsDynamic ? (1 << 10) : 0;
                            var vdpOffset = data.IsDynamic ? 0 : (basePatterns + animPatterns);

                            if (isFg)
                            {
                                data.SharedData.HasMDForegroundTiles = true;
                            }

                            // The second pattern, built with isForeground true, keeps only pixels
                            // from layers at index backgroundTileCount and up. Its word goes into
                            // NameTableSpecial with the foreground priority bit, and isFg is
                            // cleared so the main word takes the background priority.
                            if (isFg && !backgroundPanel)
                            {
                                var bgPattern = GetMegadrivePattern(true, basePaletteDictionary, subPaletteDictionaries, bitmaps, tileIDs, data.BackgroundTiles.Count, x, y, tilesData, backgroundPanel, out _, out var paletteLine2);
                                var bgAddress = FindPatternMemory(bgPattern, compiler.MD_StreamedPatterns, out var hFlip2, out var vFlip2);

                                if (data.IsDynamic)
                                {
                                    throw new SimpleException("Foreground not (yet) supported on levels with dynamic tiles");
                                }

                                var screenAddress2 = mapPatterns.IndexOf(bgAddress);
                                if (screenAddress2 < 0)
                                {
                                    screenAddress2 = mapPatterns.Count;
                                    if (!data.IsDynamic) mapPatterns.Add(bgAddress);
                                }

                                var priorityFlag2 = data.HighPriorityForeground[x, y] ? (1 << 15) : 0;
                                data.HasSpecialTiles = true;
                                data.NameTableSpecial[x, y] = screenAddress2 + vdpOffset | priorityFlag2 | (hFlip2 << 11) | (vFlip2 << 12) | (paletteLine2 << 13) | dynamicFlag;
                                isFg = false;
                            }

                            var priorityFlag = 0;
                            if(isFg)
                            {
                                priorityFlag = data.HighPriorityForeground[x, y] ? (1 << 15) : 0;
                            }
                            else
                            {
                                priorityFlag = data.HighPriorityBackground[x, y] ? (1 << 15) : 0;
                            }

                            data.NameTable[x, y] = screenAddress + vdpOffset | priorityFlag | (hFlip << 11) | (vFlip << 12) | (paletteLine << 13) | dynamicFlag;
                        }
                    }
                }

                if (isAnimated)
                {
                    var frames = data.GetAnimatedFrames(this);

                    var animOut = new MegadriveTileAnimation();
                    outList.Add(animOut);

                    // Points at the first of the four slots just reserved for this entry: with
                    // basePatterns 100 and animPatterns 8 after the second animated entry, the
                    // offset is 104.
                    animOut.AnimationData.VDPOffset = (BlitzWord)(basePatterns + (animPatterns - 4));

                    // Stores the linear index x + y * fullWidth of every cell holding this entry.
                    if (data.IsAnimatedProperty(this))
                    {
                        for (var x = 0; x < Container.Data.width; x++)
                        {
                            for (var y = 0; y < Container.Data.height; y++)
                            {
                                if (TileMap[x, y] != null && TileMap[x, y].UniqueID == pair.Key)
                                    animOut.TileAddresses.Add(x + y * fullWidth);
                            }
                        }
                    }

                    for (var i = 0; i < frames.Count; i++)
                    {
                        var curFrame = frames[i];
                        curFrame.Data = GetTileData(curFrame.TileID);

                        // TileData keeps the flag word shifted right by 24, so only flags at bit
                        // 24 and above reach it.
                        var tile = 1 << TileFlag_HasAnimation;
                        if (curFrame.Data.IsSolid) tile |= 1 << TileFlag_IsSolid;
                        if (curFrame.Data.IsPlatform) tile |= 1 << TileFlag_IsPlatform;

                        var frame = new Scorpion_TileAnimFrame_MD()
                        {
                            Delay = (BlitzWord)curFrame.Delay,
                            TileData = (BlitzByte)(tile >> 24),
                            LastFrame = (BlitzByte)(i == frames.Count - 1)
                        };

                        animOut.Frames.Add(frame);

                        // Reloaded with this frame's layer tile IDs; the bitmaps and tile data
                        // from the first call are reused.
                        tileIDs.Clear();
                        foreach (var id in data.GetCombinedTileAnimation(this, i))
                        {
                            tileIDs.Add(GetTileData(id).RelativeId);
                        }

                        var beginOffset = 0;
                        for (var y = 0; y < 2; y++)
                        {
                            for (var x = 0; x < 2; x++)
                            {
                                var currentData = GetMegadrivePattern(null, basePaletteDictionary, subPaletteDictionaries, bitmaps, tileIDs, data.BackgroundTiles.Count, x, y, tilesData, backgroundPanel, out var isFg, out var paletteLine);
                                if(isFg)
                                {
                                    isFg = data.HighPriorityForeground[x, y];
                                }
                                else
                                {
                                    isFg = data.HighPriorityBackground[x, y];
                                }

                                var bytes = Functions_MegaDrive.ConvertPatternToBytes(currentData);
                                // The bits are ORed into the word set in the reservation loop, so
                                // palette and priority bits from every frame accumulate.
                                data.NameTable[x, y] |= (paletteLine << 13) | (isFg ? (1 << 15) : 0);


                                // Each 8x8 pattern converts to 32 bytes, so the four quarters fill
                                // frame.Pattern bytes 0 to 127 in top-left, top-right,
                                // bottom-left, bottom-right order.
                                for (var j = 0; j < 32; j++)
                                {
                                    frame.Pattern[beginOffset] = (BlitzByte)bytes[j];
                                    beginOffset++;
                                }
                            }
                        }
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// Linear search that tries all four flip combinations on each stored pattern and returns
        /// the first match with its flips. With no match, the pattern is appended unflipped and its
        /// new index returned, so the list only grows.
        /// </summary>
        private int FindPatternMemory(List<int> pattern, List<List<int>> patterns, out int hFlip, out int vFlip)
        {
            for (var i = 0; i < patterns.Count; i++)
            {
                for (var h = 0; h < 2; h++)
                {
                    for (var v = 0; v < 2; v++)
                    {
                        if (pattern.PatternMatches(patterns[i], h, v))
                        {
                            hFlip = h;
                            vFlip = v;
                            return i;
                        }
                    }
                }
            }

            hFlip = 0;
            vFlip = 0;

            patterns.Add(pattern);
            return patterns.Count - 1;
        }

        /// <summary>
        /// Builds 64 palette indices in row-major order for quarter (tilex, tiley) of a 16x16 tile.
        /// Layer 0 supplies the base pixel, or 0 when isForeground is true, and each later layer
        /// overwrites it wherever TryGetIndex succeeds. With isForeground true, layers below
        /// backgroundTileCount are ignored.
        /// </summary>
        private static List<int> GetMegadrivePattern(bool? isForeground, PaletteDictionary basePaletteDictionary, PaletteDictionary[] subPaletteDictionaries, List<BigGustave.Png> bitmaps, List<int> tiles, int backgroundTileCount, int tilex, int tiley, List<TiledData> tilesDataList, bool hasParallax, out bool isFg, out int paletteLine)
        {
            // Each bitmap needs a matching tile ID.
            if (tiles.Count != bitmaps.Count)
            {
                throw new SimpleException("Pattern error");
            }

            var pattern = new List<int>();

            var frontAndBack = new bool[tiles.Count];
            paletteLine = 0;

            #region Loop

            for (var py = 0; py < 8; py++)
            {
                for (var px = 0; px < 8; px++)
                {
                    var bitmap = bitmaps[0];
                    var entryTileWidth = bitmap.Width / 16;
                    // Tiles sit on a 16-pixel grid: a 128-pixel-wide sheet holds 8 per row, so
                    // tile 10 starts at (32, 16), and the quarter adds 8 per step.
                    var x = tiles[0] % entryTileWidth * 16 + (tilex * 8) + px;
                    var y = tiles[0] / entryTileWidth * 16 + (tiley * 8) + py;

                    var entryTileDictionary = PaletteDictionary.GetDictionaryForPaletteLines(Compilers.megadrive, tilesDataList[0], basePaletteDictionary, subPaletteDictionaries, ref paletteLine, tilex, tiley);

                    byte pixel;
                    if (isForeground == true)
                    {
                        pixel = 0;
                    }
                    else
                    {
                        entryTileDictionary.TryGetIndex(bitmap, x, y, 16, out pixel, false, !hasParallax);
                    }

                    for (var i = 1; i < bitmaps.Count; i++)
                    {
                        int paletteLine2 = paletteLine;
                        var dictionary = PaletteDictionary.GetDictionaryForPaletteLines(Compilers.megadrive, tilesDataList[i], basePaletteDictionary, subPaletteDictionaries, ref paletteLine2, tilex, tiley);

                        // A later layer's palette line replaces the current one only for
                        // foreground requests, background layers, or when there is a parallax
                        // panel.
                        if (isForeground == true || i < backgroundTileCount || hasParallax)
                        {
                            paletteLine = paletteLine2;
                        }

                        bitmap = bitmaps[i];
                        entryTileWidth = bitmap.Width / 16;
                        x = tiles[i] % entryTileWidth * 16 + (tilex * 8) + px;
                        y = tiles[i] / entryTileWidth * 16 + (tiley * 8) + py;


                        if (dictionary.TryGetIndex(bitmap, x, y, 16, out var pixel2, false, true))
                        {
                            frontAndBack[i] = true;
                            if (isForeground != true || i >= backgroundTileCount)
                            {
                                pixel = pixel2;
                            }
                        }
                    }

                    pattern.Add(pixel);
                }
            }

            #endregion

            // Layer 0 is not scanned. With backgroundTileCount 2 and pixels found in layers 1 and
            // 3, lastForeground is 3 and isFg is true.
            var lastForeground = 0;
            for (var i = 1; i < frontAndBack.Length; i++)
            {
                if (frontAndBack[i])
                {
                    lastForeground = i;
                }
            }

            isFg = lastForeground > backgroundTileCount - 1;

            paletteLine = Math.Max(paletteLine, pattern.Max() / 16);

            return pattern;
        }
    }
}
