namespace Lanvirex.Application;

/// <summary>
/// 保存生产外发输入
/// </summary>
public class PrdDispatchSaveOutSrcInput
{
    /// <summary>
    /// 外发供应商
    /// </summary>
    public long SupplierId { get; set; }
    
    /// <summary>
    /// 外发生产明细
    /// </summary>
    public List<PrdDispatchSaveOutSrcDetailInput> Details { get; set; }
}

/// <summary>
/// 保存外发生产输入明细
/// </summary>
public class PrdDispatchSaveOutSrcDetailInput
{
    /// <summary>
    /// 生产调度主键
    /// </summary>
    public long DispatchId { get; set; }
    
    /// <summary>
    /// 转出数量
    /// </summary>
    public decimal ExecQty { get; set; }
    
    /// <summary>
    /// 重量
    /// </summary>
    public decimal Weight { get; set; }
    
    /// <summary>
    /// 总重量
    /// </summary>
    public decimal TotalWeight { get; set; }
    
    /// <summary>
    /// 实际总重量
    /// </summary>
    public decimal TotalRealWeight { get; set; }
    
    /// <summary>
    /// 工价
    /// </summary>
    public decimal Price { get; set; }
}
