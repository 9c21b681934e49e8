/*
 * Loads a map exported by the Tiled editor as JSON into plain classes whose lowercase field names
 * match the JSON keys. It then loads each tileset image from the map file's own directory.
 * Properties stay as raw JSON values and are read on demand.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Assets.Scripts.Compiler;
using BigGustave;

namespace Scorpion.Import.Tiled
{
    public class TiledMap
    {
        public int width;
        public int height;
        public int tilewidth;
        public int tileheight;
        public List<TiledLayer> layers;
        public List<TiledTileset> tilesets;

        public static TiledMap Load(string path)
        {
            // The data lives in fields rather than properties, so the serializer must be told to
            // include fields; names are matched case-sensitively by default.
            var map = JsonSerializer.Deserialize<TiledMap>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
            foreach (var tileset in map.tilesets)
            {
                // Tileset image paths are resolved relative to the map file's folder.
                tileset.Bitmap = Functions_Drawing.LoadPng(Path.Combine(Path.GetDirectoryName(path), tileset.image));
            }
            return map;
        }
    }

    public class TiledLayer
    {
        public string type;
        public List<int> data;
        public List<TiledObject> objects;
        public List<TiledProperty> properties;
    }

    public class TiledTileset
    {
        public int firstgid;
        public string image;
        public List<TiledTile> tiles;
        /// <summary>
        /// Not read from the JSON; Load fills it in after parsing.
        /// </summary>
        [JsonIgnore]
        public Png Bitmap;
    }

    public class TiledTile
    {
        public int id;
        public List<TiledProperty> properties;
        public List<TiledFrame> animation;
    }

    public class TiledFrame
    {
        public int tileid;
        public int duration;
    }

    public class TiledObject
    {
        public string type;
        public double x;
        public double y;
        public double width;
        public double height;
        public int gid;
    }

    public class TiledProperty
    {
        public string name;
        public JsonElement value;

        public static bool IsTrue(List<TiledProperty> properties, string name)
        {
            // Only a JSON true counts, so a string "true" or the number 1 does not, and a null
            // list gives false.
            return properties != null && properties.Exists(p => p.name == name && p.value.ValueKind == JsonValueKind.True);
        }
    }
}
