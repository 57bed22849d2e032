/*
 * Post-processes STK_Inventory queries in two steps that share state through the extra dictionary,
 * so BeforeQuery must run before AfterQuery with the same param and extra. BeforeQuery maps each
 * result alias to its origin field. When the produce or expiry date is requested, it appends the
 * matching lot date column and a companion sort. AfterQuery uses the mapping to fill empty dates
 * from those lot columns and to recompute FQty, FSecQty, FLockQty and FSecLockQty from base
 * quantities through the client's unit conversion. Finally it strips the columns it appended.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 过期、生产日期查询的转换
/// </summary>
public class StkInventoryQuery : IQueryHandle
{
    public List<Dictionary<string, object>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // For other forms nothing is stored in extra, and AfterQuery makes the same FormId check.
        if (param.FormId != "STK_Inventory") return null;
        
        // Keys are result aliases and values are origin field names, so AfterQuery can find a
        // column by its real field whatever alias the caller chose.
        Dictionary<string, string> fieldNameMappings = new();
        List<string> extraAliasFieldKeys = new List<string>();
        // The origin names are taken before any column is appended, so the existence checks below
        // see only the caller's own fields.
        List<string> originFieldNames = param.FieldKeys.Select(K3CloudWebApiClient.GetOriginFieldName).ToList();

        // 获取真实的查询列名
        foreach (string item in param.FieldKeys)
        {
            // If two keys share an alias, the later one overwrites the earlier mapping.
            fieldNameMappings[K3CloudWebApiClient.GetFieldAliasName(item)] = K3CloudWebApiClient.GetOriginFieldName(item);
        }
        #region 处理生产日期的问题

        // 判断 originFieldNames 中是否存在字符串 "FProduceDate"，如果存在则追加一列到 param.FieldKeys 集合中，并构造返回结果时，如果为空则按需从追加的列中取出数据来赋值
        bool existsProduceDateFieldKey = originFieldNames.Exists(u => u == "FProduceDate");
        if(existsProduceDateFieldKey)
        {
            // 如果 param.FieldKeys 中已经存在了要查询 FLot.FHProduceDate 列则直接跳过，为了兼容将 FLot.FHProduceDate 映射为任意别名的情况
            if (!originFieldNames.Exists(u => u == "FLot.FHProduceDate"))
            {
                // The fixed alias is also recorded in extraAliasFieldKeys, so AfterQuery deletes
                // this helper column from every record after using it.
                param.FieldKeys.Add("FLot.FHProduceDate AS FLotHProduceDate");
                fieldNameMappings["FLotHProduceDate"] = "FLot.FHProduceDate";
                extraAliasFieldKeys.Add("FLotHProduceDate");
            }
        }
        #endregion

        #region 处理过期时间的问题

        // 判断 originFieldNames 中是否存在字符串 "FExpiryDate"，如果存在则追加一列到 param.FieldKeys 集合中，并构造返回结果时，如果为空则按需从追加的列中取出数据来赋值
        bool existsExpiryDateFieldKey = originFieldNames.Exists(u => u == "FExpiryDate");
        if(existsExpiryDateFieldKey)
        {
            // 如果 param.FieldKeys 中已经存在了要查询 FLot.FHExpiryDate 列则直接跳过，为了兼容将 FLot.FHExpiryDate 映射为任意别名的情况
            if (!originFieldNames.Exists(u => u == "FLot.FHExpiryDate"))
            {
                // This mirrors the produce-date case: the helper expiry column gets a fixed alias,
                // and it is marked for removal after the results are filled.
                param.FieldKeys.Add("FLot.FHExpiryDate AS FLotHExpiryDate");
                fieldNameMappings["FLotHExpiryDate"] = "FLot.FHExpiryDate";
                extraAliasFieldKeys.Add("FLotHExpiryDate");
            }
        }
        #endregion

        #region 处理生产日期、过期时间的排序
        // 判断 param.Orders 中 每一项的 FieldKey 是否等于字符串 "FProduceDate"，
        // 如果存在则在 param.Orders 中追加一个对 FLot.FHProduceDate 字段的排序
        if(param.Orders.Exists(u => u.FieldKey == "FProduceDate"))
        {
            // 如果 param.Orders 中已经存在了对 FLot.FHProduceDate 排序则直接跳过，为了兼容将 FLot.FHProduceDate 映射为任意别名的情况
            if (!param.Orders.Exists(u => u.FieldKey == "FLot.FHProduceDate"))
            {
                // 保留原字段的排序类型
                int produceDateIndex = param.Orders.FindIndex(u => u.FieldKey == "FProduceDate");
                // FindIndex returns the first FProduceDate order, so only that order gets a
                // companion, which copies its direction.
                QueryOrder queryOrder = param.Orders[produceDateIndex];
                
                // 将 FLot.FHProduceDate 插入到 FProduceDate 后面
                param.Orders.Insert(produceDateIndex + 1, new QueryOrder("FLot.FHProduceDate", queryOrder.QueryOrderType));
            }
        }

        // 判断 param.Orders 中 每一项的 FieldKey 是否等于字符串 "FExpiryDate"，
        // 如果存在则在 param.Orders 中追加一个对 FLot.FHExpiryDate 字段的排序
        if(param.Orders.Exists(u => u.FieldKey == "FExpiryDate"))
        {
            // 如果 param.Orders 中已经存在了对 FLot.FHExpiryDate 排序则直接跳过，为了兼容将 FLot.FHExpiryDate 映射为任意别名的情况
            if (!param.Orders.Exists(u => u.FieldKey == "FLot.FHExpiryDate"))
            {
                // 保留原字段的排序类型
                int expiryDateIndex = param.Orders.FindIndex(u => u.FieldKey == "FExpiryDate");
                QueryOrder queryOrder = param.Orders[expiryDateIndex];
                
                // 将 FLot.FHExpiryDate 插入到 FExpiryDate 后面
                param.Orders.Insert(expiryDateIndex + 1, new QueryOrder("FLot.FHExpiryDate", queryOrder.QueryOrderType));
            }
        }
        #endregion

        // 保存到上下文
        extra[nameof(StkInventoryQuery) + "_extraAliasFieldKeys"] = extraAliasFieldKeys;
        extra[nameof(StkInventoryQuery) + "_fieldNameMappings"] = fieldNameMappings;

        return null;
    }

    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        if (param.FormId != "STK_Inventory") return;

        string extraAliasFieldKeysKey = nameof(StkInventoryQuery) + "_extraAliasFieldKeys";
        string fieldNameMappingsKey = nameof(StkInventoryQuery) + "_fieldNameMappings";
        // BeforeQuery writes both entries together for STK_Inventory, so if neither is present
        // there is no state to work from.
        if (!extra.ContainsKey(extraAliasFieldKeysKey) && !extra.ContainsKey(fieldNameMappingsKey)) return;
        List<string> extraAliasFieldKeys = (List<string>)extra[extraAliasFieldKeysKey];
        Dictionary<string, string> fieldNameMappings = (Dictionary<string, string>)extra[fieldNameMappingsKey];

        // 如果结果不为空，对于生产日期相关数据进行赋值
        if (result.Count > 0)
        {
            // 生产日期相关单独做处理，要以生产日期查询为主，如果生产日期为空则以批次数据的生产日期查询出来的为准进行赋值
            foreach (var record in result)
            {
                // 获取real key
                KeyValuePair<string, string> lastFirstOrDefault = fieldNameMappings.FirstOrDefault(u => u.Value == "FLot.FHProduceDate");
                // When no mapping points at FLot.FHProduceDate, FirstOrDefault yields a default
                // pair whose Key is null, and the fill-in is skipped.
                string LotHProduceDateFieldKey = lastFirstOrDefault.Key;
                if (!string.IsNullOrEmpty(LotHProduceDateFieldKey))
                {
                    var FProduceDateFieldKeys = fieldNameMappings.Where(u => u.Value == "FProduceDate").Select(u => u.Key);
                    foreach (var FProduceDateFieldKey in FProduceDateFieldKeys)
                    {
                        // Only empty values are filled, for example a record whose produce-date
                        // alias is null and whose FLotHProduceDate holds a date gets that date,
                        // while an existing produce date is kept.
                        if (record[FProduceDateFieldKey] == null && record[LotHProduceDateFieldKey] != null)
                        {
                            record[FProduceDateFieldKey] = record[LotHProduceDateFieldKey];
                        }
                    }
                }

                // 获取real key
                lastFirstOrDefault = fieldNameMappings.FirstOrDefault(u => u.Value == "FLot.FHExpiryDate");
                string LotHExpiryDateFieldKey = lastFirstOrDefault.Key;
                if (!string.IsNullOrEmpty(LotHExpiryDateFieldKey))
                {
                    var FExpiryDateFieldKeys = fieldNameMappings.Where(u => u.Value == "FExpiryDate").Select(u => u.Key);
                    foreach (var FExpiryDateFieldKey in FExpiryDateFieldKeys)
                    {
                        if (record[FExpiryDateFieldKey] == null && record[LotHExpiryDateFieldKey] != null)
                        {
                            record[FExpiryDateFieldKey] = record[LotHExpiryDateFieldKey];
                        }
                    }
                }
            }

            // 判断数据中是否有一组 FMaterialId、FBaseUnitId、FStockUnitId 字段
            bool hasMaterialId = fieldNameMappings.Values.Any(u =>
                u.Equals("FMaterialId", StringComparison.OrdinalIgnoreCase) ||
                u.Equals("FMaterialId.FMasterId", StringComparison.OrdinalIgnoreCase));
            bool hasBaseUnitId = fieldNameMappings.Values.Any(u => u.Equals("FBaseUnitId", StringComparison.OrdinalIgnoreCase));
            bool hasStockUnitId = fieldNameMappings.Values.Any(u => u.Equals("FStockUnitId", StringComparison.OrdinalIgnoreCase));
            bool hasSecUnitId = fieldNameMappings.Values.Any(u => u.Equals("FSecUnitId", StringComparison.OrdinalIgnoreCase));
            bool hasBaseQty = fieldNameMappings.Values.Any(u => u.Equals("FBaseQty", StringComparison.OrdinalIgnoreCase));

            // 判断结果中是否有 FQty 字段
            bool hasQty = fieldNameMappings.Values.Any(u => u.Equals("FQty", StringComparison.OrdinalIgnoreCase));
            // 判断结果中是否有 FSecQty 字段
            bool hasSecQty = fieldNameMappings.Values.Any(u => u.Equals("FSecQty", StringComparison.OrdinalIgnoreCase));
            bool hasBaseLockQty = fieldNameMappings.Values.Any(u => u.Equals("FBaseLockQty", StringComparison.OrdinalIgnoreCase));
            // 判断结果中是否有 FLockQty 字段
            bool hasLockQty = fieldNameMappings.Values.Any(u => u.Equals("FLockQty", StringComparison.OrdinalIgnoreCase));
            // 判断结果中是否有 FSecLockQty 字段
            bool hasSecLockQty = fieldNameMappings.Values.Any(u => u.Equals("FSecLockQty", StringComparison.OrdinalIgnoreCase));

            // 如果查询携带了 FQty 的时候
            if (hasQty)
            {
                // 至少得含有这一组字段，才允许查询出计算结果
                if (!hasMaterialId || !hasBaseQty || !hasBaseUnitId || !hasStockUnitId)
                {
                    // This only logs; the conversion below checks the same flags, so the FQty
                    // column keeps the value the query returned.
                    logger.LogWarning($"即时库存查询，存在 FQty 列，FMaterialId={hasMaterialId}，FBaseQty={hasBaseQty}，FBaseUnitId={hasBaseUnitId}，FStockUnitId={hasStockUnitId}，跳过计算");
                }
            }

            // 如果查询携带了 FSecQty 的时候
            if (hasSecQty)
            {
                // 至少得含有这一组字段，才允许查询出计算结果
                if (!hasMaterialId || !hasBaseQty || !hasBaseUnitId || !hasSecUnitId)
                {
                    logger.LogWarning($"即时库存查询，存在 FSecQty 列，FMaterialId={hasMaterialId}，FBaseQty={hasBaseQty}，FBaseUnitId={hasBaseUnitId}，FSecUnitId={hasSecUnitId}，跳过计算");
                }
            }

            // 如果查询携带了 FLockQty 的时候
            if (hasLockQty)
            {
                // 至少得含有这一组字段，才允许查询出计算结果
                if (!hasMaterialId || !hasBaseLockQty || !hasBaseUnitId || !hasStockUnitId)
                {
                    logger.LogWarning($"即时库存查询，存在 FLockQty 列，FMaterialId={hasMaterialId}，FBaseLockQty={hasBaseLockQty}，FBaseUnitId={hasBaseUnitId}，FStockUnitId={hasStockUnitId}，跳过计算");
                }
            }

            // 如果查询携带了 FSecLockQty 的时候
            if (hasSecLockQty)
            {
                // 至少得含有这一组字段，才允许查询出计算结果
                if (!hasMaterialId || !hasBaseLockQty || !hasBaseUnitId || !hasSecUnitId)
                {
                    logger.LogWarning($"即时库存查询，存在 FSecLockQty 列，FMaterialId={hasMaterialId}，FBaseLockQty={hasBaseLockQty}，FBaseUnitId={hasBaseUnitId}，FSecUnitId={hasSecUnitId}，跳过计算");
                }
            }

            // All material ids are handed to the client in one call before the per-record loop
            // starts calling DoUnitConvert.
            if (hasMaterialId)
            {
                client.PreloadedMaterialInfoForUnitConvert(result.Select(record =>
                {
                    // 获取 mateirlId 的实际处理结果
                    long mateirlId = Convert.ToInt64(record[fieldNameMappings.First(u =>
                        u.Value.Equals("FMaterialId", StringComparison.OrdinalIgnoreCase) ||
                        u.Value.Equals("FMaterialId.FMasterId", StringComparison.OrdinalIgnoreCase)).Key]);
                    return mateirlId;
                }).ToList());
            }

            foreach (var record in result)
            {
                // Any value whose column was not requested defaults to 0, and each conversion
                // below is guarded by the same flags.
                long seq = hasMaterialId ? Convert.ToInt64(record[fieldNameMappings.First(u =>
                    u.Value.Equals("FMaterialId", StringComparison.OrdinalIgnoreCase) ||
                    u.Value.Equals("FMaterialId.FMasterId", StringComparison.OrdinalIgnoreCase)).Key]) : 0;
                decimal baseQty = hasBaseQty ? Convert.ToDecimal(record[fieldNameMappings.First(u => u.Value.Equals("FBaseQty", StringComparison.OrdinalIgnoreCase)).Key]) : 0;
                decimal baseLockQty = hasBaseLockQty ? Convert.ToDecimal(record[fieldNameMappings.First(u => u.Value.Equals("FBaseLockQty", StringComparison.OrdinalIgnoreCase)).Key]) : 0;
                long fromUnitId = hasBaseUnitId ? Convert.ToInt64(record[fieldNameMappings.First(u => u.Value.Equals("FBaseUnitId", StringComparison.OrdinalIgnoreCase)).Key]) : 0;
                long toUnitIdStock = hasStockUnitId ? Convert.ToInt64(record[fieldNameMappings.First(u => u.Value.Equals("FStockUnitId", StringComparison.OrdinalIgnoreCase)).Key]) : 0;
                long toUnitIdSec = hasSecUnitId ? Convert.ToInt64(record[fieldNameMappings.First(u => u.Value.Equals("FSecUnitId", StringComparison.OrdinalIgnoreCase)).Key]) : 0;

                // 基本单位为 0 时无法换算
                if (hasBaseUnitId && fromUnitId == 0)
                {
                    // 跳过计算
                    logger.LogWarning($"即时库存查询，FMaterialId:{seq} 的 FBaseUnitId 为 0，跳过计算");
                    // A zero base unit skips the whole record, so none of its quantity columns are
                    // recomputed, but its dates are already filled and its helper columns are
                    // still removed below.
                    continue;
                }

                // 处理确定存在可用的二元组的情况
                if (hasQty == true && hasMaterialId && hasBaseQty && hasBaseUnitId && hasStockUnitId)
                {
                    foreach (var fieldKey in fieldNameMappings.Where(u => u.Value == "FQty").Select(u => u.Key))
                    {
                        // Arguments are material id, base unit, target unit and base quantity.
                        // FQty and FLockQty convert to the stock unit, FSecQty and FSecLockQty to
                        // the secondary unit, and the lock variants start from FBaseLockQty. Every
                        // alias mapped to the target field is overwritten.
                        record[fieldKey] = client.DoUnitConvert(seq, fromUnitId, toUnitIdStock, baseQty);
                    }
                }
                if (hasSecQty == true && hasMaterialId && hasBaseQty && hasBaseUnitId && hasSecUnitId)
                {
                    foreach (var fieldKey in fieldNameMappings.Where(u => u.Value == "FSecQty").Select(u => u.Key))
                    {
                        record[fieldKey] = client.DoUnitConvert(seq, fromUnitId, toUnitIdSec, baseQty);
                    }
                }
                if (hasLockQty == true && hasMaterialId && hasBaseLockQty && hasBaseUnitId && hasStockUnitId)
                {
                    foreach (var fieldKey in fieldNameMappings.Where(u => u.Value == "FLockQty").Select(u => u.Key))
                    {
                        record[fieldKey] = client.DoUnitConvert(seq, fromUnitId, toUnitIdStock, baseLockQty);
                    }
                }
                if (hasSecLockQty == true && hasMaterialId && hasBaseLockQty && hasBaseUnitId && hasSecUnitId)
                {
                    foreach (var fieldKey in fieldNameMappings.Where(u => u.Value == "FSecLockQty").Select(u => u.Key))
                    {
                        record[fieldKey] = client.DoUnitConvert(seq, fromUnitId, toUnitIdSec, baseLockQty);
                    }
                }
            }
        }

        // 将 extraAliasFieldKeys 移除掉，因为追加的列是为了日期计算的，计算完毕后需要移除掉
        if (extraAliasFieldKeys != null)
        {
            // 如果查询结果不为空，则处理每条记录
            if (result != null && result.Count > 0)
            {
                foreach (var record in result)
                {
                    foreach (var fieldKey in extraAliasFieldKeys)
                    {
                        // Dictionary.Remove on an absent key just returns false, so records that
                        // lack a helper column are unaffected.
                        record.Remove(fieldKey);
                    }
                }
            }
        }
    }
}
