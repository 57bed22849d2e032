/*
 * Declares handheld-terminal error codes for friendly exceptions. They are raised while scanning
 * barcodes against source bills, choosing warehouses and locations, and submitting, saving or
 * auditing bills.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 手持端错误码
/// </summary>
[ErrorCodeType]
public enum PdaErrorCode
{
    [ErrorCodeItemMetadata("没有找到事务[{0}], 请重新打开单据")]
    Pda1004,

    [ErrorCodeItemMetadata("没有找到字段[{0}]")]
    Pda1008,

    [ErrorCodeItemMetadata("请先选择源单")]
    Pda1011,

    [ErrorCodeItemMetadata("条码[{0}]格式不正确")]
    Pda1013,

    [ErrorCodeItemMetadata("扫描数量超出源单剩余数量")]
    Pda1014,

    [ErrorCodeItemMetadata("条码[{0}]已扫描")]
    Pda1015,

    [ErrorCodeItemMetadata("源单中没有与条码匹配的明细")]
    Pda1016,

    [ErrorCodeItemMetadata("条码没有仓库信息, 请先选择仓库")]
    Pda1017,

    [ErrorCodeItemMetadata("源单已经选择")]
    Pda1018,

    [ErrorCodeItemMetadata("没有找到仓库仓位[{0}]")]
    Pda1019,

    [ErrorCodeItemMetadata("请先选择仓库")]
    Pda1020,

    [ErrorCodeItemMetadata("没有可提交的明细")]
    Pda1022,

    [ErrorCodeItemMetadata("没有扫描条码")]
    Pda1023,

    [ErrorCodeItemMetadata("源单的客户, 部门, 车间或供应商与已选源单不一致")]
    Pda1024,

    [ErrorCodeItemMetadata("源单没有内码")]
    Pda1027,

    [ErrorCodeItemMetadata("没有找到明细[{0}]")]
    Pda1029,

    [ErrorCodeItemMetadata("没有找到源单的选择模型")]
    Pda1030,

    /// <summary>
    /// Pda1033 and Pda1034 take the failure text of the save or audit step as their argument.
    /// </summary>
    [ErrorCodeItemMetadata("保存单据失败: {0}")]
    Pda1033,

    [ErrorCodeItemMetadata("审核单据失败: {0}")]
    Pda1034,

    [ErrorCodeItemMetadata("[{0}]不能为空")]
    Pda1036,

    [ErrorCodeItemMetadata("条码的[{0}]不能为空")]
    Pda1037,

    [ErrorCodeItemMetadata("值不是布尔值")]
    Pda1038,

    [ErrorCodeItemMetadata("条码列表已有条码, 不支持该操作")]
    Pda1039,

    [ErrorCodeItemMetadata("请先扫描托盘")]
    Pda1040,

    [ErrorCodeItemMetadata("请选择编码规则")]
    Pda1041,

    [ErrorCodeItemMetadata("箱码已绑定, 不支持该操作")]
    Pda1042,

    /// <summary>
    /// Pda1043 and Pda1044 take a warehouse and a location and report either no match or several
    /// matches.
    /// </summary>
    [ErrorCodeItemMetadata("没有找到仓库[{0}]仓位[{1}]")]
    Pda1043,

    [ErrorCodeItemMetadata("仓库[{0}]仓位[{1}]找到多个")]
    Pda1044,

    /// <summary>
    /// PDA_1015, PDA_1018, PDA_1024 and PDA_1027 repeat the messages of the Pda members with the
    /// same numbers.
    /// </summary>
    [ErrorCodeItemMetadata("条码[{0}]已扫描")]
    PDA_1015,

    [ErrorCodeItemMetadata("源单已经选择")]
    PDA_1018,

    [ErrorCodeItemMetadata("源单的客户, 部门, 车间或供应商与已选源单不一致")]
    PDA_1024,

    [ErrorCodeItemMetadata("源单没有内码")]
    PDA_1027,

    /// <summary>
    /// PDA_1033 is a different message from Pda1033: it reports a split-tray barcode whose quantity
    /// is zero.
    /// </summary>
    [ErrorCodeItemMetadata("分盘条码[{0}]数量为0")]
    PDA_1033,

    [ErrorCodeItemMetadata("分箱条码[{0}]数量为0")]
    PDA_1035,

    [ErrorCodeItemMetadata("请先选择组织")]
    PdaK3Cloud1001,
}
