using System.ComponentModel.DataAnnotations;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 查询框选择数据输入
/// </summary>
public class PdaLocalBillLookSelectInput
{
    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }
    
    /// <summary>
    /// 字段数据配置Key
    /// </summary>
    public string LookupDataKey { get; set; }

    /// <summary>
    /// 查询框配置Key
    /// </summary>
    public string LookupKey { get; set; }

    /// <summary>
    /// 数据Id
    /// </summary>
    public string Id { get; set; }
    
    /// <summary>
    /// 明细数据Index
    /// </summary>
    public int? DetailIndex { get; set; }
    
    /// <summary>
    /// 是否本地开单
    /// </summary>
    public bool IsLocalBill { get; set; }
}
