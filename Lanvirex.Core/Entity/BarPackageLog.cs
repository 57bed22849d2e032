/*
 * One packaging event row. LogType gives its kind, PackageId and PackageBarcode the package acted
 * on, ParentPackageId and ParentPackage the enclosing package, and BarcodeId and Barcode the
 * barcode when one is involved.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 包装日志：建箱、条码装箱或拆箱一行，同一次操作共用 OpTranId；物料、批号、数量在记日志时抄下
/// </summary>
[SugarTable("Bar_PackageLog", "包装日志")]
public class BarPackageLog : EntityTenant
{
    [SugarColumn(ColumnDescription = "操作交易号")]
    public long OpTranId { get; set; }

    [SugarColumn(ColumnDescription = "日志类型")]
    public PackageLogType LogType { get; set; }

    [SugarColumn(ColumnDescription = "包装Id")]
    public long PackageId { get; set; }

    [SugarColumn(ColumnDescription = "包装条码", Length = 128, IsNullable = true)]
    public string PackageBarcode { get; set; }

    [SugarColumn(ColumnDescription = "上级包装Id", IsNullable = true)]
    public long? ParentPackageId { get; set; }

    [SugarColumn(ColumnDescription = "上级包装条码", Length = 128, IsNullable = true)]
    public string ParentPackage { get; set; }

    /// <summary>
    /// Nullable, so a row may concern a package without naming any barcode.
    /// </summary>
    [SugarColumn(ColumnDescription = "条码Id", IsNullable = true)]
    public long? BarcodeId { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialEntityNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialEntityName { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BarcodeEntityBatchNo { get; set; }

    /// <summary>
    /// Nullable decimal, unlike the required Qty on BarBarcode, so a row can leave the quantity
    /// empty.
    /// </summary>
    [SugarColumn(ColumnDescription = "数量", IsNullable = true)]
    public decimal? BarcodeEntityQty { get; set; }
}
