/*
 * Maps Bd_ContainerLog, with one row for each barcode bound to or released from a container. A row
 * holds the container and barcode Ids and their codes, plus the material, batch and quantity.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 容器日志：条码绑定到容器或从容器解绑
/// </summary>
[SugarTable("Bd_ContainerLog", "容器日志")]
public class BdContainerLog : EntityTenant
{
    /// <summary>
    /// Required here, so all rows of one container operation can be grouped by this number;
    /// BdBarcodeLog lets its OpTranId be null.
    /// </summary>
    [SugarColumn(ColumnDescription = "操作交易号")]
    public long OpTranId { get; set; }

    [SugarColumn(ColumnDescription = "日志类型")]
    public BdContainerLogType LogType { get; set; }

    [SugarColumn(ColumnDescription = "容器Id")]
    public long ContainerId { get; set; }

    [SugarColumn(ColumnDescription = "容器编码", Length = 64, IsNullable = true)]
    public string ContainerNumber { get; set; }

    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料")]
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }
}
