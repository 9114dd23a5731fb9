// Plain stand-in for JsonFx (as bundled with the A* Pathfinding Project): JsonReader and JsonWriter, handing on to
// System.Text.Json. Untyped reads give Dictionary<string, object> for objects, object[] for arrays, int/long/double
// for numbers; typed reads and writes include public fields, as JsonFx does.
using System.Collections.Generic;
using System.Text.Json;

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonReader
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static object Deserialize(string value)
        {
            using (JsonDocument doc = JsonDocument.Parse(value))
                return Read(doc.RootElement);
        }

        public static T Deserialize<T>(string value)
        {
            if (typeof(T) == typeof(object) || typeof(T) == typeof(Dictionary<string, object>))
                return (T)Deserialize(value);
            return JsonSerializer.Deserialize<T>(value, options);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                    return list.ToArray();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i)) return i;
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class JsonWriter
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string Serialize(object value)
        {
            return value == null ? "null" : JsonSerializer.Serialize(value, value.GetType(), options);
        }
    }
}
