/*
 * Declares engineering-module error codes for friendly exceptions, mainly for document groups and
 * the documents uploaded into them.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 工程模块错误代码
/// </summary>
[ErrorCodeType]
public enum EngErrorCode
{
    [ErrorCodeItemMetadata("设备类型为组内设备时，设备组不能为空")]
    EngEquipment1000,

    [ErrorCodeItemMetadata("工序已被生产路线或生产制令单使用，不能删除")]
    EngOper1000,

    [ErrorCodeItemMetadata("资料组：{0} 下有工程资料，不能删除")]
    EngDocumentGroup1001,

    [ErrorCodeItemMetadata("上级资料组Id：{0} 不存在")]
    EngDocumentGroup1002,

    [ErrorCodeItemMetadata("上级资料组不能是自己")]
    EngDocumentGroup1003,

    [ErrorCodeItemMetadata("上级资料组不能是自己的下级")]
    EngDocumentGroup1004,

    /// <summary>
    /// Document group rules: a leaf group cannot have children, a group with children cannot become
    /// a leaf, and a group that holds documents must stay a leaf and keep its naming rule.
    /// </summary>
    [ErrorCodeItemMetadata("上级资料组是叶子节点，不能有下级")]
    EngDocumentGroup1005,

    [ErrorCodeItemMetadata("资料组有下级，不能设为叶子节点")]
    EngDocumentGroup1006,

    [ErrorCodeItemMetadata("资料组下有工程资料，必须是叶子节点")]
    EngDocumentGroup1007,

    [ErrorCodeItemMetadata("资料组：{0} 下有工程资料，不能修改命名规则")]
    EngDocumentGroup1008,

    [ErrorCodeItemMetadata("资料组Id：{0} 不存在")]
    EngDocument1001,

    [ErrorCodeItemMetadata("资料组：{0} 不是叶子节点，不能上传资料")]
    EngDocument1002,

    /// <summary>
    /// EngDocument1003 to 1009 report a file name that breaks its group's naming rule; the second
    /// argument is the part of the name that failed, such as a material code or a version number.
    /// </summary>
    [ErrorCodeItemMetadata("文件名：{0} 不符合资料组的命名规则")]
    EngDocument1003,

    [ErrorCodeItemMetadata("文件名：{0} 中的物料编码：{1} 不存在")]
    EngDocument1004,

    [ErrorCodeItemMetadata("文件名：{0} 中的物料名称：{1} 不存在")]
    EngDocument1005,

    [ErrorCodeItemMetadata("文件名：{0} 中的工序编码：{1} 不存在")]
    EngDocument1006,

    [ErrorCodeItemMetadata("文件名：{0} 中的工序名称：{1} 不存在")]
    EngDocument1007,

    [ErrorCodeItemMetadata("文件名：{0} 已存在")]
    EngDocument1008,

    [ErrorCodeItemMetadata("文件名：{0} 中的版本号：{1} 不是数字")]
    EngDocument1009,

    [ErrorCodeItemMetadata("资料：{0} 已审核")]
    EngDocument1010,

    [ErrorCodeItemMetadata("资料：{0} 未审核，不能反审核")]
    EngDocument1011,

    [ErrorCodeItemMetadata("资料：{0} 已审核，不能修改文件名")]
    EngDocument1012,

    [ErrorCodeItemMetadata("资料：{0} 已审核，不能删除")]
    EngDocument1013,
}
