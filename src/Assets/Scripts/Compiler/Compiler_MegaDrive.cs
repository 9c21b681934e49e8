/*
 * Mega Drive compiler state: one global pool of distinct 8x8 patterns, a pattern-index list for
 * images not tied to a map, and per-map pattern and subframe lists. The two Request methods create
 * a map's list on first use and return that same list afterwards, so callers append to it in
 * place.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Compiler
{
    public class Compiler_MegaDrive : Compiler_Base
    {
        public int MaxPatterns = 1536;
        public List<int> MD_Pattern_Lookup = new List<int>();
        public List<List<int>> MD_StreamedPatterns = new List<List<int>>();
        public CartridgeBank imageBank;

        private readonly Dictionary<int, List<int>> mapPatterns = new Dictionary<int, List<int>>();
        private readonly Dictionary<int, List<int>> mapSubframes = new Dictionary<int, List<int>>();

        public List<int> RequestMapPatterns(int mapId) => mapPatterns.TryGetValue(mapId, out var list) ? list : mapPatterns[mapId] = new List<int>();

        public List<int> RequestMapSubframes(int mapId) => mapSubframes.TryGetValue(mapId, out var list) ? list : mapSubframes[mapId] = new List<int>();
    }
}
