namespace Lanvirex.Application.Pda.Package.Dto;

/// <summary>
/// PDA修改字段
/// </summary>
public class PdaPackageServiceFieldModifyInput
{
    /// <summary>
    /// 界面Key
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// 交易ID
    /// </summary>
    public long TranId { get; set; }
    
    /// <summary>
    /// 字段Key
    /// </summary>
    public string FieldKey { get; set; }
    
    /// <summary>
    /// 字段值
    /// </summary>
    public string FieldValue { get; set; }
}
