namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 云环境
/// </summary>
public class DataCenter
{
    /// <summary>
    /// 账套ID
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// 账套编码
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 账套名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 数据库类型
    /// </summary>
    public DatabaseType DBType { get; set; }

    /// <summary>
    /// 账套类型
    /// </summary>
    public string AcctType { get; set; }

    /// <summary>
    /// 是否需要验证码
    /// </summary>
    public bool IsNeedValicationCode { get; set; }
    /// <summary>
    /// Deserialized with the rest of the data-center record and not used by ToString.
    /// </summary>
    public string TenantId { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public override string ToString()
    {
        // Lists and pickers show the data-center name; a null Name shows as empty.
        return Name;
    }
}
