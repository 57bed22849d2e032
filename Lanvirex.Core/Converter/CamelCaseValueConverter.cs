/*
 * Writes string values with only the first character lowered by invariant rules, and reads them
 * back as the token's text unchanged.
 */
using Newtonsoft.Json;

namespace Lanvirex.Core.Converter;

/// <summary>
/// 把字符串值写成小驼峰（如 "StockId" 写为 "stockId"），用于把属性名交给前端；读入时原样保留
/// </summary>
public class CamelCaseValueConverter : JsonConverter<string>
{
    public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }
        // Empty stays empty, while "StockId" becomes 's' + "tockId" = "stockId".
        writer.WriteValue(string.IsNullOrEmpty(value) ? value : char.ToLowerInvariant(value[0]) + value[1..]);
    }

    public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        => reader.Value?.ToString();
}
