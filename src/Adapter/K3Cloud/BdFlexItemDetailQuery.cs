using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 金蝶弹性域资料处理查询处理器
/// </summary>
public class BdFlexItemDetailQuery : IQueryHandle
{
    public List<Dictionary<string, dynamic>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // 该处理器只处理金蝶弹性域资料
        if (param.FormId != "BD_FLEXSITEMDETAILV")
        {
            return null;
        }

        // 记录字段的映射关系，用于后续数据处理
        var fieldNameMappings = new Dictionary<string, string>();

        for (int i = 0; i < param.FieldKeys.Count; i++)
        {
            var fieldKey = param.FieldKeys[i];
            var aliasFieldKey = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
            // Prefix test on the alias; if several fields share a prefix, the last one processed
            // owns the mapping.
            bool isMatchFNumberField = aliasFieldKey.StartsWith("FNumber");
            bool isMatchFNameField = aliasFieldKey.StartsWith("FName");

            if (isMatchFNumberField)
            {
                // Insert then Remove swaps the field for a placeholder at the same index, keeping
                // column order.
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

        // 获取弹性域字段
        var flexFieldKeys = client.GetAuxPropFlexFieldKeys();

        // Each flex field gets a column named {FlexNumber}_FNumber or {FlexNumber}_FName, read
        // from a source chosen by its value type.
        foreach (var item in fieldNameMappings)
        {
            foreach (var flexFieldKey in flexFieldKeys)
            {
                if (item.Key == "FNumber")
                {
                    switch (flexFieldKey.ValueType)
                    {
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.基础资料:
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber}.FNumber AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.辅助资料:
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber}.FNumber AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.手工输入:
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber} AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                    }
                }

                if (item.Key == "FName")
                {
                    switch (flexFieldKey.ValueType)
                    {
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.基础资料:
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber}.FName AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.辅助资料:
                            // For 辅助资料 the name comes from FDataValue, while 手工输入 selects the raw
                            // field for both number and name.
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber}.FDataValue AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                        case K3CloudClient.AuxPropFlexInfo.FlexValueType.手工输入:
                            param.FieldKeys.Add($"{flexFieldKey.FlexNumber} AS {flexFieldKey.FlexNumber}_{item.Key}");
                            break;
                    }
                }
            }
        }

        extra["BdFlexItemDetailQuery_fieldNameMappings"] = fieldNameMappings;

        return null; // 继续执行原有查询逻辑
    }

    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, dynamic>> result, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        if (param.FormId != "BD_FLEXSITEMDETAILV")
        {
            return;
        }

        string extraName = "BdFlexItemDetailQuery_fieldNameMappings";

        if (!extra.ContainsKey(extraName))
        {
            return;
        }

        var fieldNameMappings = (Dictionary<string, string>)extra[extraName];

        var flexFieldKeys = client.GetAuxPropFlexFieldKeys();

        foreach (var record in result)
        {
            foreach (var fieldNameMapping in fieldNameMappings)
            {
                if (!record.ContainsKey("FComboFlexKeys"))
                {
                    // Set only once per record, from the mapping enumerated first: the flex
                    // numbers whose column is non-empty, joined by '||'.
                    record["FComboFlexKeys"] = string.Join("||", flexFieldKeys.Where(u => !string.IsNullOrEmpty(record[$"{u.FlexNumber}_{fieldNameMapping.Key}"]?.ToString() ?? "")).Select(u => u.FlexNumber));
                }

                if (!record.ContainsKey("FComboFlexValueTypes"))
                {
                    record["FComboFlexValueTypes"] = string.Join("||", flexFieldKeys.Where(u => !string.IsNullOrEmpty(record[$"{u.FlexNumber}_{fieldNameMapping.Key}"]?.ToString() ?? "")).Select(u => u.ValueType));
                }

                // Empty values are dropped and the flex-list order is kept, e.g. columns 'A01', ''
                // and 'B02' give 'A01.B02' in the placeholder, 'A01||B02' in
                // FComboFlexValues_FNumber, and only the first and third flex numbers in
                // FComboFlexKeys.
                List<string> values = flexFieldKeys.Select<K3CloudClient.AuxPropFlexInfo, string>(u => record[$"{u.FlexNumber}_{fieldNameMapping.Key}"]?.ToString() ?? "").Where(u => !string.IsNullOrEmpty(u)).ToList();

                record[fieldNameMapping.Value] = string.Join(".", values);

                record["FComboFlexValues_" + fieldNameMapping.Key] = string.Join("||", values);

                // 移除弹性域
                foreach (var flexFieldKey in flexFieldKeys)
                {
                    // The per-flex helper columns are removed once folded in, leaving the
                    // placeholders and the FCombo* columns.
                    record.Remove($"{flexFieldKey.FlexNumber}_{fieldNameMapping.Key}");
                }
            }
        }
    }
}
