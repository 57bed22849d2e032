namespace Lanvirex.Application;

/// <summary>
/// 报表模板输出参数
/// </summary>
public class SysReportTemplateOutput
{
    /// <summary>
    /// Number, Name and FuncKey carry no summaries; the remaining members below mirror the audit
    /// and tenant fields of the template record.
    /// </summary>
    public string Number { get; set; }
    public string Name { get; set; }
    public string FuncKey { get; set; }
    /// <summary>
    /// 租户Id
    /// </summary>
    public long? TenantId { get; set; }
    /// <summary>
    /// 主键Id
    /// </summary>
    public long Id { get; set; }
    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime? CreateTime { get; set; }
    /// <summary>
    /// 更新时间
    /// </summary>
    public DateTime? UpdateTime { get; set; }
    /// <summary>
    /// 创建者Id
    /// </summary>
    public long? CreateUserId { get; set; }
    /// <summary>
    /// 创建者名称
    /// </summary>
    public string CreateUserName { get; set; }
    /// <summary>
    /// 修改者Id
    /// </summary>
    public long? UpdateUserId { get; set; }
    /// <summary>
    /// 修改者名称
    /// </summary>
    public string UpdateUserName { get; set; }
}
