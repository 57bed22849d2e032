using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 金蝶弹性域资料处理查询处理器
/// </summary>
public class BdFlexValuesDetailQuery : IQueryHandle
{
    public List<Dictionary<string, dynamic>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // 该处理器只处理金蝶弹性域资料
        if (param.FormId != "BD_FLEXVALUESDETAIL")
        {
            return null;
        }

        // 记录字段的映射关系，用于后续数据处理
        var fieldNameMappings = new Dictionary<string, string>();

        for (int i = 0; i < param.FieldKeys.Count; i++)
        {
            var fieldKey = param.FieldKeys[i];
            var aliasFieldKey = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
            bool isMatchFNumberField = aliasFieldKey.StartsWith("FNumber");
            bool isMatchFNameField = aliasFieldKey.StartsWith("FName");

            if (isMatchFNumberField)
            {
                // Insert then Remove swaps the field for a placeholder at the same index.
                param.FieldKeys.Insert(i, "'' AS " + aliasFieldKey);
                // 移除原字段
                param.FieldKeys.Remove(fieldKey);
                fieldNameMappings["FNumber"] = aliasFieldKey;
            }

            if (isMatchFNameField)
            {
                param.FieldKeys.Insert(i, "'' AS " + aliasFieldKey);
                // 移除原字段
                param.FieldKeys.Remove(fieldKey);
                fieldNameMappings["FName"] = aliasFieldKey;
            }
        }

        // 目前官方开放给第三方，只有仓位的弹性域可以使用
        var flexFieldKeys = client.GetStockLocFlexFieldKeys();

        foreach (var item in fieldNameMappings)
        {
            foreach (var flexFieldKey in flexFieldKeys)
            {
                // Every flex field reads the same sub-field, e.g. flex F1 with key FNumber adds
                // 'F1.FNumber AS F1_FNumber'.
                param.FieldKeys.Add($"{flexFieldKey}.{item.Key} AS {flexFieldKey}_{item.Key}");
            }
        }

        extra["BdFlexValuesDetailQuery_fieldNameMappings"] = fieldNameMappings;

        return null; // 继续执行原有查询逻辑
    }

    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, dynamic>> result, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        if (param.FormId != "BD_FLEXVALUESDETAIL")
        {
            return;
        }
        string extraName = "BdFlexValuesDetailQuery_fieldNameMappings";

        if (!extra.ContainsKey(extraName))
        {
            return;
        }

        var fieldNameMappings = (Dictionary<string, string>)extra[extraName];
        // 目前官方开放给第三方，只有仓位的弹性域可以使用
        var flexFieldKeys = client.GetStockLocFlexFieldKeys();

        foreach (var record in result)
        {
            foreach (var fieldNameMapping in fieldNameMappings)
            {
                if (!record.ContainsKey("FComboFlexKeys"))
                {
                    // Computed once per record from the first mapping enumerated; no value-type
                    // list is produced for this form.
                    record["FComboFlexKeys"] = string.Join("||", flexFieldKeys.Where(u => !string.IsNullOrEmpty(record[$"{u}_{fieldNameMapping.Key}"]?.ToString() ?? "")));
                }


                // E.g. values 'A', '' and 'B' give 'A.B' and 'A||B'; the flex list is fetched
                // again here and must match the one used in BeforeQuery.
                List<string> values = flexFieldKeys.Select<string, string>(u => record[$"{u}_{fieldNameMapping.Key}"]?.ToString() ?? "").Where(u => !string.IsNullOrEmpty(u)).ToList();

                record[fieldNameMapping.Value] = string.Join(".", values);

                record["FComboFlexValues_" + fieldNameMapping.Key] = string.Join("||", values);

                // 移除弹性域
                foreach (var flexFieldKey in flexFieldKeys)
                {
                    record.Remove($"{flexFieldKey}_{fieldNameMapping.Key}");
                }
            }
        }
    }
}
