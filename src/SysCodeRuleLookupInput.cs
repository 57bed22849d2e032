namespace Lanvirex.Application;

/// <summary>
/// Lookup filter for code rules, narrowed by barcode flag and entity name.
/// </summary>
public class SysCodeRuleLookupInput : LookupInput
{
    /// <summary>
    /// 是否条码规则
    /// </summary>
    public bool IsBarcodeCodeRule { get; set; }

    /// <summary>
    /// 实体名称
    /// </summary>
    public string EntityName { get; set; }
}
