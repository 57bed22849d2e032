/*
 * Marks one BarBarcodeLog row as rolled back. BarcodeLogId names that log and BarcodeId its
 * barcode, while the barcode text and bill number are kept as nullable strings.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码调整记录：某条条码日志已被按单据回退
/// </summary>
[SugarTable("Bar_AdjustLog", "条码调整记录")]
public class BarAdjustLog : EntityTenant
{
    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    [SugarColumn(ColumnDescription = "被回退的条码日志Id")]
    public long BarcodeLogId { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "单据编号", Length = 64, IsNullable = true)]
    public string BillNo { get; set; }
}
