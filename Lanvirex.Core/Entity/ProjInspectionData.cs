/*
 * Stores one electrical test result pushed by an outside device. It holds the test type, unique
 * id, device, barcode, item and test numbers, date, status and detail text, the line and lot, the
 * defect and unfinished counts, and the production order and material. Every column declared here
 * is nullable, so a partial push can still be saved.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 电测数据: 第三方设备推送的检测结果
/// </summary>
[SugarTable("Proj_InspectionData", "电测数据: 第三方设备推送的检测结果")]
public class ProjInspectionData : BdEntityBase
{
    /// <summary>
    /// Up to 16 characters; the column description names A, B and C as the types.
    /// </summary>
    [SugarColumn(ColumnDescription = "电测类型(A/B/C)", Length = 16, IsNullable = true)]
    public string InspectionType { get; set; }

    /// <summary>
    /// Up to 128 characters; no unique index is declared on it here.
    /// </summary>
    [SugarColumn(ColumnDescription = "数据唯一号", Length = 128, IsNullable = true)]
    public string UId { get; set; }

    [SugarColumn(ColumnDescription = "设备号", Length = 128, IsNullable = true)]
    public string DeviceNo { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "项目名称", Length = 128, IsNullable = true)]
    public string ProjectName { get; set; }

    [SugarColumn(ColumnDescription = "检测编号", Length = 128, IsNullable = true)]
    public string InspectionNo { get; set; }

    [SugarColumn(ColumnDescription = "检测日期", IsNullable = true)]
    public DateTime? Date { get; set; }

    [SugarColumn(ColumnDescription = "序列号", Length = 128, IsNullable = true)]
    public string SerialNumber { get; set; }

    [SugarColumn(ColumnDescription = "检测状态", Length = 32, IsNullable = true)]
    public string Status { get; set; }

    /// <summary>
    /// TestInfo and Extend each allow up to 2048 characters, the widest columns in this entity.
    /// </summary>
    [SugarColumn(ColumnDescription = "检测信息", Length = 2048, IsNullable = true)]
    public string TestInfo { get; set; }

    [SugarColumn(ColumnDescription = "产线", Length = 64, IsNullable = true)]
    public string ProductLine { get; set; }

    [SugarColumn(ColumnDescription = "生产批次", Length = 64, IsNullable = true)]
    public string ProductLot { get; set; }

    /// <summary>
    /// Both counts are nullable decimals, so a missing count stays null rather than becoming 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "不良数", IsNullable = true)]
    public decimal? ErrorQty { get; set; }

    [SugarColumn(ColumnDescription = "未完成数", IsNullable = true)]
    public decimal? UnFinishQty { get; set; }

    [SugarColumn(ColumnDescription = "扩展信息", Length = 2048, IsNullable = true)]
    public string Extend { get; set; }

    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }
}
