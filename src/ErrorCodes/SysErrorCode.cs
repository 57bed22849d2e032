/*
 * Declares system error codes for friendly exceptions covering report templates and their data
 * classes, barcode models and preset models, third-party access and code rules. Most messages take
 * one argument, such as a template, a class, a model or an account.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 系统错误代码
/// </summary>
[ErrorCodeType]
public enum SysErrorCode
{
    [ErrorCodeItemMetadata("报表模板: {0} 不存在")]
    SysReportTemplate1001,

    [ErrorCodeItemMetadata("报表数据类不能为空")]
    SysReportTemplate1002,

    [ErrorCodeItemMetadata("报表数据类: {0} 不存在")]
    SysReportTemplate1003,

    [ErrorCodeItemMetadata("报表数据类: {0} 没有实现 IReportData 或 IReportDataSet")]
    SysReportTemplate1004,

    [ErrorCodeItemMetadata("报表数据类: {0} 没有注册为服务")]
    SysReportTemplate1005,

    [ErrorCodeItemMetadata("模型: {0} 已存在")]
    SysModelBar1001,

    [ErrorCodeItemMetadata("模型: {0} 的内容不是有效的Json")]
    SysModelBar1002,

    [ErrorCodeItemMetadata("预置模型: {0} 不存在")]
    SysModelBar1003,

    [ErrorCodeItemMetadata("应用标识已经存在")]
    SysThirdAccess1000,

    [ErrorCodeItemMetadata("第三方登录账号重复: {0}")]
    SysThirdAccess1001,

    [ErrorCodeItemMetadata("编码规则: {0} 不存在或已禁用")]
    SysCodeRule1000,
}
