using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 采购退料申请: 调拨单的字段与明细（明细行存在调拨单明细表），推送 ERP 时按调拨单处理
/// </summary>
[SugarTable("Proj_PurMrapp", "采购退料申请")]
public class ProjPurMrapp : StkTransfer
{
    /// <summary>来源调拨单Id（其条码明细在推送后记已推送数量）</summary>
    [SugarColumn(ColumnDescription = "来源调拨单Id", IsNullable = true)]
    public long? StkTransferId { get; set; }

    /// <summary>要推送的明细（整单推送）</summary>
    [SugarColumn(IsIgnore = true)]
    public List<StkTransferEntry> PushEntries => Entries ?? [];
}
