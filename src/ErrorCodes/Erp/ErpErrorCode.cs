using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes.Erp;

/// <summary>
/// ERP错误代码
/// </summary>
[ErrorCodeType]
public enum ErpErrorCode
{
    /// <summary>
    /// {0} 不能为空
    /// </summary>
    [ErrorCodeItemMetadata("{0} 不能为空")]
    ErpBaseService1000,

    /// <summary>
    /// 没有找到ERP连接设置
    /// </summary>
    [ErrorCodeItemMetadata("没有找到ERP连接设置")]
    ErpAccount1000,

    /// <summary>
    /// ERP连接设置的服务器地址不能为空
    /// </summary>
    [ErrorCodeItemMetadata("ERP连接设置的服务器地址不能为空")]
    ErpAccount1001,

    /// <summary>
    /// 没有ERP用户：请在ERP连接设置填写默认用户或绑定用户的ERP账号
    /// </summary>
    [ErrorCodeItemMetadata("没有ERP用户：请在ERP连接设置填写默认用户或绑定用户的ERP账号")]
    ErpAccount1002,

    /// <summary>
    /// 没有找到租户
    /// </summary>
    [ErrorCodeItemMetadata("没有找到租户")]
    ErpAccount1004,

    /// <summary>
    /// {0} 不能为空
    /// </summary>
    [ErrorCodeItemMetadata("{0} 不能为空")]
    ERP_1000,

    /// <summary>
    /// 没有找到保存单据服务的配置
    /// </summary>
    [ErrorCodeItemMetadata("没有找到保存单据服务的配置")]
    Erp1001,
}
