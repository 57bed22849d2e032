/*
 * Records one start-of-production check for a production order and material. It sets what the ERP
 * lists for operator, mould and machine type beside what was scanned on site for operator, mould,
 * device and device type. Each source has its own columns, so the two can be compared within a
 * row.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 生产点检记录: 开工时 ERP 与现场扫描的操作人、模具、机台
/// </summary>
[SugarTable("Proj_DcReport", "生产点检记录: 开工时 ERP 与现场扫描的操作人、模具、机台")]
public class ProjDcReport : BdEntityBase
{
    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }

    [SugarColumn(ColumnDescription = "规格型号", Length = 256, IsNullable = true)]
    public string MaterialSpec { get; set; }

    /// <summary>
    /// Up to 512 characters, the same width as the scanned operator and mould columns, while the
    /// device type columns allow 128.
    /// </summary>
    [SugarColumn(ColumnDescription = "ERP操作人", Length = 512, IsNullable = true)]
    public string ErpEmp { get; set; }

    [SugarColumn(ColumnDescription = "ERP模具", Length = 512, IsNullable = true)]
    public string ErpMo { get; set; }

    [SugarColumn(ColumnDescription = "ERP机台类型", Length = 128, IsNullable = true)]
    public string ErpDeviceType { get; set; }

    [SugarColumn(ColumnDescription = "扫描操作人", Length = 512, IsNullable = true)]
    public string PdaEmp { get; set; }

    [SugarColumn(ColumnDescription = "扫描模具", Length = 512, IsNullable = true)]
    public string PdaMo { get; set; }

    [SugarColumn(ColumnDescription = "扫描设备", Length = 128, IsNullable = true)]
    public string PdaDevice { get; set; }

    [SugarColumn(ColumnDescription = "扫描设备类型", Length = 128, IsNullable = true)]
    public string PdaDeviceType { get; set; }
}
