/*
 * Turns a JSON array of objects into flat rows keyed by strings, for callers that need one row per
 * line item. FlattenJsonArray parses the text and joins the rows that FlattenItem returns for each
 * top-level object. FlattenItem keeps every property except an "items" array as a header column.
 * It then makes one row per element of that array, copying the headers and adding "items.<name>"
 * columns. GetValue turns every value into a string, and nested objects and arrays stay as compact
 * JSON text that callers can parse again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.ExternalSystem.NS;

public static class JsonFlattener
{
    /// <summary>
    /// 将 JSON 数组中的每一项，按照 items 数组展开成行，
    /// 每个元素都是平面列表。
    /// items.xxx 将作为动态列自动生成。
    /// </summary>
    public static List<Dictionary<string, object>> FlattenJsonArray(string jsonArray)
    {
        JArray arr = JArray.Parse(jsonArray);
        var result = new List<Dictionary<string, object>>();

        foreach (JToken item in arr)
        {
            // Objects are flattened in order, so rows from the first object come before rows from
            // the second.
            var rows = FlattenItem(item);
            result.AddRange(rows);
        }

        return result;
    }

    /// <summary>
    /// 核心：展开单个 item
    /// </summary>
    private static List<Dictionary<string, object>> FlattenItem(JToken item)
    {
        var outputRows = new List<Dictionary<string, object>>();

        // 保存顶层字段（bill_number / vendor / subsidiary / order_time / id ...）
        var headerProps = new Dictionary<string, object>();

        JArray itemsArray = null;

        // The cast to JObject throws if an element of the outer array is not an object.
        foreach (JProperty prop in ((JObject)item).Properties())
        {
            // An "items" property that is not an array is kept as an ordinary header column.
            if (prop.Name == "items" && prop.Value.Type == JTokenType.Array)
            {
                itemsArray = (JArray)prop.Value;
            }
            else
            {
                headerProps[prop.Name] = GetValue(prop.Value);
            }
        }

        // 如果出现 items 数组（多行）
        if (itemsArray != null && itemsArray.Count > 0)
        {
            foreach (JToken itemRow in itemsArray)
            {
                // Each row gets its own copy of the headers. For example, 3 header fields and 2
                // items give 2 rows, each with the 3 headers plus that item's "items.*" keys.
                var flat = new Dictionary<string, object>(headerProps);

                // 把 items 里每个字段追加为 items.字段名
                if (itemRow.Type == JTokenType.Object)
                {
                    foreach (JProperty p in ((JObject)itemRow).Properties())
                    {
                        flat["items." + p.Name] = GetValue(p.Value);
                    }
                }

                outputRows.Add(flat);
            }
        }
        else
        {
            // 无 items，仅一行头信息
            outputRows.Add(headerProps);
        }

        return outputRows;
    }

    /// <summary>
    /// 取出值：若是嵌套对象/数组则 JSON 字符串化
    /// </summary>
    private static object GetValue(JToken token)
    {
        // Nested containers are written without indentation, so a value such as {"id":"5"} stays
        // on one line.
        if (token.Type == JTokenType.Object || token.Type == JTokenType.Array)
            return token.ToString(Formatting.None);

        return token.ToString();
    }
}
