/*
 * Declares the barcode module's error codes for Furion friendly exceptions. Each member's metadata
 * holds its message, and the {0} and {1} placeholders are filled from the arguments passed when
 * the error is raised. The codes cover barcode rollback, barcode models, barcode creation and
 * packing.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 条码错误代码
/// </summary>
[ErrorCodeType]
public enum BarErrorCode
{
    [ErrorCodeItemMetadata("条码Id: {0} 没有可回退的条码记录")]
    BarAdjust1000,

    [ErrorCodeItemMetadata("单据: {0} 没有条码记录")]
    BarAdjust1001,

    [ErrorCodeItemMetadata("条码: {0} 的记录都已调整过")]
    BarAdjust1002,

    /// <summary>
    /// BarAdjust1003 takes two arguments: the barcode and the bill of its latest operation.
    /// </summary>
    [ErrorCodeItemMetadata("条码: {0} 最近一次操作在单据: {1}，请先回退该单据")]
    BarAdjust1003,

    [ErrorCodeItemMetadata("单据编号不能为空")]
    BarAdjust1004,

    [ErrorCodeItemMetadata("类型: {0} 不是枚举")]
    BarModel1000,

    [ErrorCodeItemMetadata("条码模型: {0} 不存在")]
    BarModel1002,

    [ErrorCodeItemMetadata("条码模型: {0} 的内容不是有效的JSON")]
    BarModel1003,

    [ErrorCodeItemMetadata("{0} 不能为空")]
    BarBarcode1000,

    [ErrorCodeItemMetadata("物料: {0} 启用了批号管理，批号不能为空")]
    BarBarcode1001,

    [ErrorCodeItemMetadata("物料: {0} 启用了保质期管理，生产日期或有效期至不能为空")]
    BarBarcode1002,

    [ErrorCodeItemMetadata("属性: {0} 已绑定该编码规则")]
    BarBarcode1003,

    [ErrorCodeItemMetadata("条码: {0} 不存在")]
    BarBarcode1005,

    /// <summary>
    /// BarBarcode1006 to 1008 come from checking a scan against a list: the barcode was already
    /// scanned, is already packed into a box, or is not in the list.
    /// </summary>
    [ErrorCodeItemMetadata("条码已扫描")]
    BarBarcode1006,

    [ErrorCodeItemMetadata("条码已装箱，箱码: {0}")]
    BarBarcode1007,

    [ErrorCodeItemMetadata("条码不在列表中")]
    BarBarcode1008,

    [ErrorCodeItemMetadata("箱码: {0} 不存在")]
    BarPackage1005,
}
