// Stand-in for Furion's JSON helper: JSON.Serialize/Deserialize/IsValid handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Furion.JsonSerialization;

public static class JSON
{
    /// <summary>
    /// Serialization goes through Newtonsoft.Json, and options that are not JsonSerializerSettings
    /// are dropped, while Furion's JSON uses System.Text.Json by default.
    /// </summary>
    public static string Serialize(object value, object jsonSerializerOptions = null) =>
        JsonConvert.SerializeObject(value, jsonSerializerOptions as JsonSerializerSettings);

    public static T Deserialize<T>(string json, object jsonSerializerOptions = null) =>
        JsonConvert.DeserializeObject<T>(json, jsonSerializerOptions as JsonSerializerSettings);

    public static object Deserialize(string json, Type type, object jsonSerializerOptions = null) =>
        JsonConvert.DeserializeObject(json, type, jsonSerializerOptions as JsonSerializerSettings);

    /// <summary>Whether the text is well-formed JSON.</summary>
    public static bool IsValid(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return false;
        try { JToken.Parse(json); return true; } catch (JsonReaderException) { return false; }
    }
}
