// Part of the stand-in for the game's servers: the client's master data ({"Version":1,"Array":[...]}) and the stand-in's own data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Unlight.StandIn
{
    /// <summary>One record of a master data set.</summary>
    public sealed class MasterRecord
    {
        readonly JsonElement e;

        public MasterRecord(JsonElement element) => e = element;

        public JsonElement Element => e;
        public bool Has(string name) => e.TryGetProperty(name, out _);

        public int Int(string name)
        {
            if (!e.TryGetProperty(name, out var v)) return 0;
            if (v.ValueKind == JsonValueKind.Number) return v.TryGetInt32(out int i) ? i : (int)v.GetDouble();
            if (v.ValueKind == JsonValueKind.True) return 1;
            if (v.ValueKind == JsonValueKind.String && int.TryParse(v.GetString(), out int s)) return s;
            return 0;
        }

        public string Str(string name) =>
            e.TryGetProperty(name, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString()) : "";

        public bool Bool(string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
    }

    /// <summary>Reads MasterData/NAME.json on first use (a missing file is an empty set).</summary>
    public sealed class MasterData
    {
        readonly string folder;
        readonly Dictionary<string, List<MasterRecord>> sets = new Dictionary<string, List<MasterRecord>>();
        readonly Action<string> log;

        public MasterData(string folder, Action<string> log)
        {
            this.folder = folder;
            this.log = log;
        }

        /// <summary>The records of a set, e.g. Records("CardParamSet").</summary>
        public List<MasterRecord> Records(string set)
        {
            lock (sets)
            {
                if (sets.TryGetValue(set, out var list)) return list;
                list = new List<MasterRecord>();
                var path = Path.Combine(folder, set + ".json");
                if (File.Exists(path))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                    if (doc.RootElement.TryGetProperty("Array", out var array))
                        foreach (var item in array.EnumerateArray()) list.Add(new MasterRecord(item.Clone()));
                }
                else log?.Invoke("[data] master data missing: " + path);
                sets[set] = list;
                return list;
            }
        }

        /// <summary>The record with that "id", or null.</summary>
        public MasterRecord ById(string set, int id) => Records(set).Find(r => r.Int("id") == id);
    }

    /// <summary>A starter deck of the stand-in's data/StarterDecks.json.</summary>
    public sealed class StarterDeck
    {
        public int[] cards { get; set; }
        public int nextIdxTwo { get; set; }
        public int nextIdxThree { get; set; }

        public static List<StarterDeck> Load(string dataPath)
        {
            var path = Path.Combine(dataPath, "StarterDecks.json");
            var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip };
            return File.Exists(path) ? JsonSerializer.Deserialize<List<StarterDeck>>(File.ReadAllText(path), options) : new List<StarterDeck>();
        }
    }
}
