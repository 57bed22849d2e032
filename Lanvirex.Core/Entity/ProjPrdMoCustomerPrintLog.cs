/*
 * Logs one customer label print for an ERP bill line. It records the serial number, week number
 * and size-colour that were printed, plus the ERP bill id, line id and number, and the material,
 * customer and template used.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 生产订单客户标签打印记录
/// </summary>
[SugarTable("Proj_PrdMoCustomerPrintLog", "生产订单客户标签打印记录")]
public class ProjPrdMoCustomerPrintLog : BillEntityBase
{
    [SugarColumn(ColumnDescription = "序列号", Length = 64, IsNullable = true)]
    public string SeriesNo { get; set; }

    [SugarColumn(ColumnDescription = "周号", Length = 64, IsNullable = true)]
    public string WeekNo { get; set; }

    [SugarColumn(ColumnDescription = "尺码颜色", Length = 128, IsNullable = true)]
    public string SizeColor { get; set; }

    /// <summary>
    /// Non-nullable, so these id columns hold 0 rather than null when unset.
    /// </summary>
    [SugarColumn(ColumnDescription = "ERP单据Id")]
    public long EsBillId { get; set; }

    [SugarColumn(ColumnDescription = "ERP单据明细Id")]
    public long EsBillEntryId { get; set; }

    [SugarColumn(ColumnDescription = "ERP单据编号", Length = 64, IsNullable = true)]
    public string EsBillNo { get; set; }

    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "客户Id")]
    public long CustomerId { get; set; }

    [SugarColumn(ColumnDescription = "打印模板Id")]
    public long ReportTemplateId { get; set; }
}
