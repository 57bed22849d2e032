/*
 * Stores one press-line record pushed by a device for a production order. It holds the device,
 * start and end time, status, qualified and produced quantities, operator and check operator,
 * material, the generated barcode text and any print error. The side-one and side-two measurements
 * are child rows linked back through separate id columns.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 压线数据: 第三方设备推送，每行生成条码并打印
/// </summary>
[SugarTable("Proj_PressLineData", "压线数据: 第三方设备推送，每行生成条码并打印")]
public class ProjPressLineData : BdEntityBase
{
    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "设备号", Length = 128, IsNullable = true)]
    public string DeviceNo { get; set; }

    [SugarColumn(ColumnDescription = "开始时间", IsNullable = true)]
    public DateTime? BeginDate { get; set; }

    [SugarColumn(ColumnDescription = "结束时间", IsNullable = true)]
    public DateTime? EndDate { get; set; }

    [SugarColumn(ColumnDescription = "状态", Length = 32, IsNullable = true)]
    public string Status { get; set; }

    /// <summary>
    /// Non-nullable decimals, so unset quantities read as 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "合格数量")]
    public decimal QualifiedQty { get; set; }

    [SugarColumn(ColumnDescription = "生产数量")]
    public decimal ProduceQty { get; set; }

    [SugarColumn(ColumnDescription = "操作员", Length = 128, IsNullable = true)]
    public string Operator { get; set; }

    [SugarColumn(ColumnDescription = "点检操作人", Length = 512, IsNullable = true)]
    public string DcPdaEmp { get; set; }

    [SugarColumn(ColumnDescription = "生成的条码", Length = 2048, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }

    [SugarColumn(ColumnDescription = "打印错误", Length = 2048, IsNullable = true)]
    public string ErrorMsg { get; set; }

    /// <summary>
    /// Child rows whose Solside1Id equals this record's key. A measurement row sets Solside1Id or
    /// Solside2Id to show which side it belongs to.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(ProjPressLineDataSolside.Solside1Id))]
    public List<ProjPressLineDataSolside> Solside1 { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(ProjPressLineDataSolside.Solside2Id))]
    public List<ProjPressLineDataSolside> Solside2 { get; set; }
}
