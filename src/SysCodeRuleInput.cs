/*
 * Filters of the code rule page query: EntityName matches exactly, Number and Name as substrings,
 * and a null IsBarcodeCodeRule leaves the flag unfiltered.
 */
namespace Lanvirex.Application;

/// <summary>编码规则分页查询输入参数</summary>
public class SysCodeRuleInput : BasePageInput
{
    public string EntityName { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public bool? IsBarcodeCodeRule { get; set; }
}
