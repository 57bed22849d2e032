namespace Lanvirex.Application;

/// <summary>
/// 委外加工转入
/// </summary>
public class PrdDispatchSaveOutSrcRecInput
{
    /// <summary>
    /// 委外加工外发单主键
    /// </summary>
    public long OutSrcId { get; set; }

    /// <summary>
    /// 委外加工转入明细
    /// </summary>
    public List<PrdDispatchSaveOutSrcRecDetailInput> Details { get; set; }
}

/// <summary>
/// 委外加工转入明细
/// </summary>
public class PrdDispatchSaveOutSrcRecDetailInput
{
    /// <summary>
    /// 委外加工外发单明细主键
    /// </summary>
    public long OutSrcEntryId { get; set; }
    
    /// <summary>
    /// 外发数量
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
}
