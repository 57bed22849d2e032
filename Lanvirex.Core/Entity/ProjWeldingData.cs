/*
 * Stores one welding record per row in Proj_WeldingData, tied to a production order number and a
 * material by text rather than by Id. Every process parameter is kept as a string of up to 64
 * characters, so this class does no numeric check or unit conversion, and the printing error text
 * has room for 2048 characters.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 焊接数据: 第三方设备按工单推送，生成条码并打印
/// </summary>
[SugarTable("Proj_WeldingData", "焊接数据: 第三方设备按工单推送，生成条码并打印")]
public class ProjWeldingData : BdEntityBase
{
    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }

    [SugarColumn(ColumnDescription = "开始时间", IsNullable = true)]
    public DateTime? BeginDate { get; set; }

    [SugarColumn(ColumnDescription = "结束时间", IsNullable = true)]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Status is free text up to 32 characters rather than an enum, so any value the device sends
    /// fits as long as it is short enough.
    /// </summary>
    [SugarColumn(ColumnDescription = "状态", Length = 32, IsNullable = true)]
    public string Status { get; set; }

    /// <summary>
    /// ActualQty and ProduceQty are required decimals, unlike the nullable text fields around them.
    /// </summary>
    [SugarColumn(ColumnDescription = "实际数量")]
    public decimal ActualQty { get; set; }

    [SugarColumn(ColumnDescription = "生产数量")]
    public decimal ProduceQty { get; set; }

    [SugarColumn(ColumnDescription = "总线参数", Length = 64, IsNullable = true)]
    public string ArgsBus { get; set; }

    [SugarColumn(ColumnDescription = "功率参数", Length = 64, IsNullable = true)]
    public string ArgsPower { get; set; }

    [SugarColumn(ColumnDescription = "气压参数", Length = 64, IsNullable = true)]
    public string ArgsAir { get; set; }

    [SugarColumn(ColumnDescription = "振幅参数", Length = 64, IsNullable = true)]
    public string ArgsAmplitude { get; set; }

    [SugarColumn(ColumnDescription = "线宽参数", Length = 64, IsNullable = true)]
    public string ArgsLineWidth { get; set; }

    [SugarColumn(ColumnDescription = "打印错误", Length = 2048, IsNullable = true)]
    public string ErrorMsg { get; set; }
}
