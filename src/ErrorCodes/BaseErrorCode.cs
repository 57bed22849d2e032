/*
 * Declares shared error codes for Furion friendly exceptions, used by create, update and delete
 * operations, master data and bills. Placeholders are filled from the arguments passed when an
 * error is raised.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 基础服务错误代码（增删改、基础资料、单据）
/// </summary>
[ErrorCodeType]
public enum BaseErrorCode
{
    [ErrorCodeItemMetadata("Id: {0} 不存在")]
    Base1000,

    [ErrorCodeItemMetadata("Id: {0} 已存在，无法增加")]
    Base1001,

    [ErrorCodeItemMetadata("明细Id: {0} 不存在")]
    Base1002,

    [ErrorCodeItemMetadata("数量: {0} 无效")]
    Base1003,

    [ErrorCodeItemMetadata("单据编号: {0} 不存在")]
    Base1008,

    /// <summary>
    /// The BaseBd codes take a code as their argument and guard enabling, disabling and duplicate
    /// codes.
    /// </summary>
    [ErrorCodeItemMetadata("编码: {0} 已是禁用状态，无法禁用")]
    BaseBd1000,

    [ErrorCodeItemMetadata("编码: {0} 已是启用状态，无法启用")]
    BaseBd1001,

    [ErrorCodeItemMetadata("编码: {0} 已存在，无法增加")]
    BaseBd1002,

    [ErrorCodeItemMetadata("编码: {0} 已存在，无法更新")]
    BaseBd1003,

    [ErrorCodeItemMetadata("模型: {0} 不存在")]
    BaseBd1004,

    [ErrorCodeItemMetadata("没找到基类BaseBdService")]
    BaseBdService1000,

    /// <summary>
    /// The BaseBill codes guard bill status changes: audit, unaudit, update, delete, duplicate bill
    /// numbers and voided bills.
    /// </summary>
    [ErrorCodeItemMetadata("单据: {0} 已是审核状态，无法审核")]
    BaseBill1000,

    [ErrorCodeItemMetadata("单据: {0} 已是创建状态，无法反审核")]
    BaseBill1001,

    [ErrorCodeItemMetadata("单据: {0} 已审核，无法更新")]
    BaseBill1002,

    [ErrorCodeItemMetadata("单据: {0} 已审核，无法删除")]
    BaseBill1003,

    [ErrorCodeItemMetadata("单据编号: {0} 已存在，无法增加")]
    BaseBill1004,

    [ErrorCodeItemMetadata("单据: {0} 已作废，不允许对作废状态的单据进行操作")]
    BaseBill1006,

    [ErrorCodeItemMetadata("单据: {0}，只有创建状态才允许作废")]
    BaseBill1007,
}
