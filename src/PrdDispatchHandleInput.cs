namespace Lanvirex.Application;

/// <summary>
/// 生产调度调度业务对象
/// </summary>
public class PrdDispatchHandleInput
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 生产调度明细主键
    /// </summary>
    public long EntryId { get; set; }

    /// <summary>
    /// 工序编码
    /// </summary>
    public string? OperNo { get; set; }

    /// <summary>
    /// 工序序号
    /// </summary>
    public string? OperNumber { get; set; }

    /// <summary>
    /// 工序名称
    /// </summary>
    public string? OperName { get; set; }

    /// <summary>
    /// 开始日期
    /// </summary>
    public string? DispatchDate1 { get; set; }
    
    /// <summary>
    /// 计划完成日期
    /// </summary>
    public string? DispatchDate2 { get; set; }
    
    /// <summary>
    /// 实际开始日期
    /// </summary>
    public string? DispatchDate3 { get; set; }
    
    /// <summary>
    /// 实际完成日期
    /// </summary>
    public string? DispatchDate4 { get; set; }
    
    /// <summary>
    /// 准备日期
    /// </summary>
    public string? DispatchDate5 { get; set; }
    
    /// <summary>
    /// 计划开工日期
    /// </summary>
    public string? DispatchDate6 { get; set; }
    
    /// <summary>
    /// 计划收工日期
    /// </summary>
    public string? DispatchDate7 { get; set; }

    /// <summary>
    /// 工序数量
    /// </summary>
    public decimal OperQty { get; set; }

    /// <summary>
    /// 调度数量
    /// </summary>
    public decimal DispatchQty { get; set; }

    /// <summary>
    /// 转出数量
    /// </summary>
    public decimal TransOutQty { get; set; }

    /// <summary>
    /// 未调度数量
    /// </summary>
    public string? NotDispatchQty { get; set; }

    /// <summary>
    /// 调度单号
    /// </summary>
    public string? BillNo { get; set; }

    /// <summary>
    /// 调度单单据状态
    /// </summary>
    public string? DocumentStatus { get; set; }

    /// <summary>
    /// 物料代码
    /// </summary>
    public string? MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string? MaterialName { get; set; }
}
