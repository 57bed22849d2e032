/*
 * Defines the head-and-detail data shape and a per-user option for PDA bills, plus a Json.NET
 * converter that lets polymorphic bill models survive a round trip. When writing, the converter
 * serializes the value and then adds the runtime type's full name as a PdaBillModelType property.
 * When reading, it turns that name back into a type and deserializes into it, so both directions
 * depend on that property name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill;

/// <summary>
/// 数据中心模型
/// </summary>
public class PdaBillDataDest
{
    /// <summary>
    /// 表头数据
    /// </summary>
    public Dictionary<string, string> Head { get; set; } = new();

    /// <summary>
    /// 明细数据
    /// </summary>
    public List<PdaDetailShowInfo> Details { get; set; } = new();
}

/// <summary>
/// 配置项
/// </summary>
public class PdaBillDataUserConfig : IModelUserConfig
{
    public bool IsHideFinishScanQty { get; set; }
}

/// <summary>
/// 自定义类型转换器
/// </summary>
public class PdaBillDataConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        // 克隆原始序列化设置 + 强制保持类型约定
        var originalSettings = new JsonSerializerSettings
        {
            ContractResolver = serializer.ContractResolver, // 使用当前序列化器的解析器
        };

        // The inner serialization uses new settings that carry only the current contract resolver,
        // so the outer serializer's converters and other options do not apply to it.
        var jObject = JObject.Parse(
            JsonConvert.SerializeObject(value, Formatting.None, originalSettings)
        );

        // The type name is added after serialization, so it replaces any property the model itself
        // has with the same name.
        jObject["PdaBillModelType"] = value.GetType().FullName;
        jObject.WriteTo(writer);

    }

    public override object ReadJson(
        JsonReader reader,
        Type objectType,
        object existingValue,
        JsonSerializer serializer
    )
    {
        if (reader.TokenType == JsonToken.Null) return null;

        var jObject = JObject.Load(reader);
        if (jObject == null)
        {
            return null;
        }

        var typeString = jObject["PdaBillModelType"].Value<string>();
        // Type.GetType with a bare full name searches only the calling assembly and the core
        // library. An unresolved name, or a type not assignable to the requested one, throws
        // below.
        var modelType = Type.GetType(typeString);
        if (modelType == null || !objectType.IsAssignableFrom(modelType))
        {
            throw new JsonSerializationException($"Type '{typeString}' is not compatible with '{objectType.FullName}'.");
        }

        // ToObject here runs with default settings rather than the outer serializer.
        return jObject.ToObject(modelType);
    }

    /// <summary>
    /// Returns true for every type, so which types this converter handles depends only on where it
    /// is attached.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return true;
    }
}
