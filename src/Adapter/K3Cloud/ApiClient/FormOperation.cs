namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 操作信息
/// </summary>
public class FormOperation
{
    /// <summary>
    /// 操作ID
    /// </summary>
    public int OperationId { get; set; }

    /// <summary>
    /// 操作编码
    /// </summary>
    public string OperationNumber { get; set; }

    /// <summary>
    /// 操作名称
    /// </summary>
    public MultiLangText[] OperationName { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public override string ToString()
    {
        // Same display as FormFlexField; an empty name list prints as an empty name.
        return $"OperationNumber: {OperationNumber}, OperationName: {MultiLangText.GetDefaultValue(OperationName)}";
    }
}
