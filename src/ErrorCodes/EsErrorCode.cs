/*
 * Declares external-system sync error codes for friendly exceptions. Es1001 takes a code, a type
 * and a service kind, and Es1002 takes a tenant.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 外部系统同步错误码（两种写法的名称同义）
/// </summary>
[ErrorCodeType]
public enum EsErrorCode
{
    [ErrorCodeItemMetadata("参数 {0} 不能为空")]
    Es1000,
    [ErrorCodeItemMetadata("未找到编码为 {0}、类型为 {1} 的 {2} 服务")]
    Es1001,
    [ErrorCodeItemMetadata("租户 {0} 不存在")]
    Es1002,
    [ErrorCodeItemMetadata("参数 {0} 不能为空")]
    ES_1000,
    [ErrorCodeItemMetadata("未找到编码为 {0}、类型为 {1} 的 {2} 服务")]
    ES_1001,
    [ErrorCodeItemMetadata("租户 {0} 不存在")]
    ES_1002,
}
