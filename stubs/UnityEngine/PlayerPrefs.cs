// Stand-in for Unity's engine: PlayerPrefs. Values live in memory; the host names a file
// (PlayerPrefs.FilePath) that is loaded when set and written by Save(), as one JSON object:
// { "key": ["int", 5], "name": ["string", "text"] }.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        static string _filePath;

        /// <summary>Host: setting it loads that file (or starts empty if there is none); null detaches.</summary>
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                if (value == null) return;
                _values.Clear();
                if (File.Exists(value)) Load(value);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { _values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { _values[key] = value ?? ""; }

        /// <summary>Writes the file named by FilePath; does nothing without one.</summary>
        public static void Save()
        {
            if (_filePath == null) return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var tmp = _filePath + ".tmp";
            using (var stream = File.Create(tmp))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in _values)
                {
                    w.WriteStartArray(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteStringValue("int"); w.WriteNumberValue(i); break;
                        default: w.WriteStringValue("string"); w.WriteStringValue((string)kv.Value); break;
                    }
                    w.WriteEndArray();
                }
                w.WriteEndObject();
            }
            File.Move(tmp, _filePath, true);
        }

        static void Load(string path)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var kind = p.Value[0].GetString();
                    var v = p.Value[1];
                    if (kind == "int") _values[p.Name] = v.GetInt32();
                    else _values[p.Name] = v.GetString();
                }
        }
    }
}
