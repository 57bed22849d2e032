using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// Id主键通用输入类
/// </summary>
public class PdaIdInput
{
    /// <summary>
    /// 主键
    /// </summary>
    [Required(ErrorMessage = @"Id主键不能为空")]
    public string Id { get; set; }

    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 子表数据查询
    /// </summary>
    public string LookupDataKey { get; set; }

    /// <summary>
    /// 子表数据查询
    /// </summary>
    public string LookupKey { get; set; }
    /// <summary>
    /// 明细索引
    /// </summary>
    public int? DetailIndex { get; set; }
}
