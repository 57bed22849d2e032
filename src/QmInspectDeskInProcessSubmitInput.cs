using System.Collections.Generic;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 制程检验-创建提交输入
/// </summary>
public class QmInspectDeskInProcessSubmitInput
{
    /// <summary>
    /// 单据主键
    /// </summary>
    public long BillId { get; set; }

    /// <summary>
    /// 单据行主键
    /// </summary>
    public long BillEntryId { get; set; }

    /// <summary>
    /// 总抽样数量
    /// </summary>
    public decimal TotalSamplingQty { get; set; }

    /// <summary>
    /// 总不良数量
    /// </summary>
    public decimal TotalUnqualifiedQty { get; set; }

    /// <summary>
    /// 检验人
    /// </summary>
    public long InspectEmpId { get; set; }

    /// <summary>
    /// 检验结果
    /// </summary>
    public QmInspectResult InspectResult { get; set; }

    /// <summary>
    /// 检验处理方式
    /// </summary>
    public QmInspectHandle InspectHandle { get; set; }

    /// <summary>
    /// 生产线
    /// </summary>
    public long? LineId { get; set; }

    /// <summary>
    /// 图片路径
    /// </summary>
    public List<string> ImagePaths { get; set; }
    

    /// <summary>
    /// 总检验数量
    /// </summary>
    public decimal TotalInspectQty { get; set; }
    
    /// <summary>
    /// 操作员
    /// </summary>
    public long? OperEmpId { get; set; }

    /// <summary>
    /// 机台
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 返修工序
    /// </summary>
    public long? ReworkOperId { get; set; }
    
    /// <summary>
    /// 条码信息列表
    /// </summary>
    public List<QmInspectDeskSubmitBarcode> Barcodes { get; set; }

    /// <summary>
    /// 检验结果项的输入
    /// </summary>
    public List<QmInspectDeskSubmitInspectEntryResult> InspectEntryResults { get; set; }
}
