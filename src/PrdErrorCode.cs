/*
 * Declares production-module error codes for Furion friendly exceptions. Each item's metadata is
 * its message template, and {0} and {1} are filled in order from the arguments passed when the
 * error is raised.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application;

/// <summary>
/// 生产模块错误代码
/// </summary>
[ErrorCodeType]
public enum PrdErrorCode
{
    [ErrorCodeItemMetadata("生产制令单：{0} 已开始生产或已关闭，不能进行此操作")]
    PrdMi1005,

    [ErrorCodeItemMetadata("生产制令单：{0} 有执行中的检验单，或不是认知单，不能进行此操作")]
    PrdMi1006,

    [ErrorCodeItemMetadata("生产制令单：{0} 行：{1} 已完结或已取消")]
    PrdMi1007,

    [ErrorCodeItemMetadata("派工单：{0} 不是待下达状态，不能反审核")]
    PrdDispatch1001,

    [ErrorCodeItemMetadata("派工单：{0} 不是已下达状态，不能暂停")]
    PrdDispatch1002,

    [ErrorCodeItemMetadata("派工单：{0} 不是暂停状态，不能恢复")]
    PrdDispatch1003,

    [ErrorCodeItemMetadata("单号：{0} 找不到生产制令单")]
    PrdOperReportDesk1000,

    [ErrorCodeItemMetadata("派工单：{0} 未审核或不在可报工状态")]
    PrdOperReportDesk1001,

    [ErrorCodeItemMetadata("生产制令单：{0} 不存在工序号：{1}")]
    PrdOperReportDesk1002,
}
