using Admin.NET.Core;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 查询报表模板输入参数
/// </summary>
public class SysReportTemplateInput2 : BasePageInput
{
    /// <summary>
    /// 功能Key
    /// </summary>
    public string FuncKey { get; set; }

    /// <summary>
    /// 关键字查询
    /// </summary>
    public string Keyword { get; set; }
}

/// <summary>
/// 报表模板参数
/// </summary>
public class UpdateSysReportTemplateInput
{
    /// <summary>
    /// 主键Id
    /// </summary>
    [Required(ErrorMessage = "Id主键不能为空")]
    public long? Id { get; set; }

    /// <summary>
    /// 报表模板名称
    /// </summary>
    [Required(ErrorMessage = "名称不能为空")]
    public string Name { get; set; }
}

/// <summary>
/// 报表模板设计参数
/// </summary>
public class UpdateSysReportTemplateInput2
{
    /// <summary>
    /// 主键Id
    /// </summary>
    [Required(ErrorMessage = "Id主键不能为空")]
    public long? Id { get; set; }

    /// <summary>
    /// 报表模板 Json
    /// </summary>
    [Required(ErrorMessage = "报表模板 Json 不能为空")]
    public string Json { get; set; }
}

/// <summary>
/// 导出报表模板为PDF文件
/// </summary>
public class SysReportTemplateExportPdfInput
{
    /// <summary>
    /// 模板Id
    /// </summary>
    public long TemplateId { get; set; }

    /// <summary>
    /// IReportData类型
    /// </summary>
    public string TypeofIReportData { get; set; }

    /// <summary>
    /// 要打印的表单Id集合
    /// </summary>
    public List<string> Ids { get; set; }
}
