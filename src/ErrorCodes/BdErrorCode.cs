/*
 * Declares master-data error codes for friendly exceptions. They cover changes to a material's aux
 * properties, material and data group hierarchies, aux property types and batch files.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 基础资料错误代码
/// </summary>
[ErrorCodeType]
public enum BdErrorCode
{
    [ErrorCodeItemMetadata("物料: {0} 已有库存，不能修改辅助属性类型")]
    BdMaterial1000,

    [ErrorCodeItemMetadata("物料分组: {0} 或其下级分组已被物料使用，不能删除")]
    BdMaterialGroup1001,

    [ErrorCodeItemMetadata("上级物料分组Id: {0} 不存在")]
    BdMaterialGroup1002,

    /// <summary>
    /// The 1003 and 1004 group codes reject a parent that is the group itself or one of its
    /// descendants, because either would form a cycle.
    /// </summary>
    [ErrorCodeItemMetadata("上级物料分组不能是自己")]
    BdMaterialGroup1003,

    [ErrorCodeItemMetadata("上级物料分组不能是自己的下级")]
    BdMaterialGroup1004,

    [ErrorCodeItemMetadata("数据分组: {0} 或其下级分组已被使用，不能删除")]
    BdDataGroup1001,

    [ErrorCodeItemMetadata("上级数据分组Id: {0} 不存在")]
    BdDataGroup1002,

    [ErrorCodeItemMetadata("上级数据分组不能是自己")]
    BdDataGroup1003,

    [ErrorCodeItemMetadata("上级数据分组不能是自己的下级")]
    BdDataGroup1004,

    [ErrorCodeItemMetadata("辅助属性类型: {0} 已被物料使用，不能修改编码")]
    BdAuxPropType1000,

    [ErrorCodeItemMetadata("同一物料的批号已存在")]
    BdBatchFile1001,

    [ErrorCodeItemMetadata("批号的生产日期、有效期至与批号档案不一致")]
    BdBatchFile1002,
}
