namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 本地开单分页查询输入
/// </summary>
public class PdaLocalBillPageInput: PdaBasePageInput
{
    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }
    
    /// <summary>
    /// 是否本地单据
    /// </summary>
    public bool IsLocalBill { get; set; }

    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; } = @"";

    /// <summary>
    /// 查询框配置主键
    /// </summary>
    public string LookupKey { get; set; } = @"";

    /// <summary>
    /// 字段选择查询数据字段配置主键
    /// </summary>
    public string LookupDataKey { get; set; } = @"";

    /// <summary>
    /// 查询关键词
    /// </summary>
    public string Keyword { get; set; } = @"";
    
    /// <summary>
    /// 供应商 编码
    /// </summary>
    public string Number { get; set; } = @"";
    
    /// <summary>
    /// 供应商 名称
    /// </summary>
    public string Name { get; set; } = @"";
}
