using System.ComponentModel.DataAnnotations;
using Furion.DataValidation;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 基础分页查询输入
/// </summary>
public class PdaBasePageInput : ExtensionObject
{
    /// <summary>
    /// 当前页码
    /// </summary>
    [DataValidation(ValidationTypes.Numeric)]
    public virtual int Page { get; set; } = 1;

    /// <summary>
    /// 页码容量
    /// </summary>
    [DataValidation(ValidationTypes.Numeric)]
    public virtual int PageSize { get; set; } = 20;

    /// <summary>
    /// 排序字段（为空时获取逻辑字段）
    /// </summary>
    public virtual string Field { get; set; }
    
    /// <summary>
    /// 排序规则（倒序关键词为<see cref="DescStr"/>）
    /// </summary>
    public virtual string Order { get; set; }
    
    /// <summary>
    /// 倒序关键词
    /// </summary>
    public virtual string DescStr { get; set; } = @"descending";
}
