/*
 * Reads OrgId from the SourceCells member of the bill data stored under modelKey and tranId.
 */
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;

/// <summary>
/// 库存查询模型的当前组织(其数据的 SourceCells["OrgId"])
/// </summary>
public static class PdaCloudInventoryQueryHelper
{
    public static string GetScanHeadOrgId(long tranId, string modelKey, IServiceProvider serviceProvider)
    {
        var data = App.GetService<PdaDataCacheService>(serviceProvider).GetBillData(modelKey, tranId);
        var type = data.GetType();
        // Uses reflection because data types differ: it tries a property first, then a field. A
        // missing member, a non-ExtensionObject value or a missing OrgId gives "".
        var cells = (type.GetProperty("SourceCells")?.GetValue(data) ?? type.GetField("SourceCells")?.GetValue(data)) as ExtensionObject;
        return cells?["OrgId"]?.ToString() ?? "";
    }
}
