/*
 * Works around aliases that begin with an underscore, for any form. BeforeQuery rewrites each such
 * field key so that its alias starts with "N", for example "DataEntity.Number AS _Number" becomes
 * "DataEntity.Number AS N_Number". It stores a map from the new alias back to the old one in the
 * shared extra dictionary. AfterQuery reads that map and renames the keys in every result record,
 * so both calls must receive the same extra.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 查询列名带下划线的情况
/// 比如：DataEntity.Number AS FMemberNumber, DataEntity.Number AS _Number
/// </summary>
public class StartWithUnderlineHandleQuery : IQueryHandle
{
    public List<Dictionary<string, object>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        Dictionary<string, string> fieldNameMappings = new();
        for (int i = 0; i < param.FieldKeys.Count; i++)
        {
            string item = param.FieldKeys[i];
            // 获取字段别名
            string fieldAliasName = K3CloudWebApiClient.GetFieldAliasName(item);
            if (fieldAliasName.StartsWith("_"))
            {
                // 获取实际字段名
                string originFieldName = K3CloudWebApiClient.GetOriginFieldName(item);
                // 在列名前方加N使其初始字符为英文字母
                string newName = $"N{fieldAliasName}";
                // The new key is inserted at i, which pushes the old key to i+1, and then the old
                // key is removed, so the list keeps its length and the loop's next index is the
                // next original key.
                param.FieldKeys.Insert(i, $"{originFieldName} AS {newName}");
                param.FieldKeys.Remove(item);
                // 查询后再替换回原别名
                fieldNameMappings[newName] = fieldAliasName;
            }
        }
        // 缓存map数据，在查询后获取
        extra[nameof(StartWithUnderlineHandleQuery) + "_fieldNameMappings"] = fieldNameMappings;
        return null;
    }

    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        string startWithUnderlineHandleQuery_fieldNameMappings = nameof(StartWithUnderlineHandleQuery) + "_fieldNameMappings";
        // The map is missing when BeforeQuery did not run with this extra dictionary, and in that
        // case the results are left as they are.
        if (!extra.ContainsKey(startWithUnderlineHandleQuery_fieldNameMappings))
        {
            return;
        }
        // 获取查询前缓存的map数据
        Dictionary<string, string> fieldNameMappings = (Dictionary<string, string>)extra[startWithUnderlineHandleQuery_fieldNameMappings];
        foreach (var record in result)
        {
            foreach (var item in fieldNameMappings)
            {
                // A record without the temporary alias is skipped; otherwise the value moves to
                // the original alias and the temporary key is deleted.
                if (record.ContainsKey(item.Key))
                {
                    // 将结果转换回真实的属性名
                    record[item.Value] = record[item.Key];
                    record.Remove(item.Key);
                }
            }
        }
    }
}
