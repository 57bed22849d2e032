/*
 * Declares inventory error codes for friendly exceptions. The plain Stk codes check entry fields
 * and pushing, and the prefixed groups cover batch adjustment, bill types, freezing, inbound and
 * outbound bills and notices, inventory, owner transfer, tasks, receiving and stock counts.
 * Members have no explicit values, so each underlying number follows declaration order, and
 * inserting a member shifts every later number.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

/// <summary>
/// 库存错误代码
/// </summary>
[ErrorCodeType]
public enum StkErrorCode
{
    /// <summary>
    /// Stk1001 to Stk1004 pair up with Stk1027 and Stk1028: batch and shelf-life fields must be
    /// filled when the material enables them and must be empty when it does not.
    /// </summary>
    [ErrorCodeItemMetadata("物料[{0}]启用了批次管理，批号不能为空")]
    Stk1001,

    [ErrorCodeItemMetadata("物料[{0}]未启用批次管理，批号必须为空")]
    Stk1002,

    [ErrorCodeItemMetadata("物料[{0}]启用了保质期管理，生产日期不能为空")]
    Stk1003,

    [ErrorCodeItemMetadata("物料[{0}]启用了保质期管理，有效期至不能为空")]
    Stk1004,

    /// <summary>
    /// Stk1017 and Stk1018 repeat the texts of these two codes, so the message alone does not tell
    /// which check failed.
    /// </summary>
    [ErrorCodeItemMetadata("库区不能为空")]
    Stk1005,

    [ErrorCodeItemMetadata("库位不能为空")]
    Stk1006,

    [ErrorCodeItemMetadata("条码重复：{0}")]
    Stk1007,

    /// <summary>
    /// Raised when an entry's barcode quantities do not add up to the entry's quantity; the
    /// argument is the entry's sequence number.
    /// </summary>
    [ErrorCodeItemMetadata("序号[{0}]的条码数量合计与分录数量不一致")]
    Stk1013,

    [ErrorCodeItemMetadata("数量不能为0")]
    Stk1014,

    [ErrorCodeItemMetadata("目标库区不能为空")]
    Stk1015,

    [ErrorCodeItemMetadata("目标库位不能为空")]
    Stk1016,

    [ErrorCodeItemMetadata("库区不能为空")]
    Stk1017,

    [ErrorCodeItemMetadata("库位不能为空")]
    Stk1018,

    /// <summary>
    /// Stk1019 and Stk1029 both concern a bill that has already been pushed: the first blocks
    /// unaudit, the second blocks a repeat push.
    /// </summary>
    [ErrorCodeItemMetadata("单据[{0}]已推送，不能反审核")]
    Stk1019,

    [ErrorCodeItemMetadata("物料不能为空")]
    Stk1020,

    [ErrorCodeItemMetadata("单位不能为空")]
    Stk1021,

    [ErrorCodeItemMetadata("货主不能为空")]
    Stk1022,

    [ErrorCodeItemMetadata("仓库不能为空")]
    Stk1023,

    [ErrorCodeItemMetadata("单据类型[{0}]不存在")]
    Stk1024,

    [ErrorCodeItemMetadata("源单[{0}]不存在")]
    Stk1025,

    [ErrorCodeItemMetadata("数量必须大于0")]
    Stk1026,

    [ErrorCodeItemMetadata("物料[{0}]未启用保质期管理，生产日期必须为空")]
    Stk1027,

    [ErrorCodeItemMetadata("物料[{0}]未启用保质期管理，有效期至必须为空")]
    Stk1028,

    [ErrorCodeItemMetadata("单据[{0}]已推送，不能重复推送")]
    Stk1029,

    [ErrorCodeItemMetadata("单据类型[{0}]未设置推送配置")]
    Stk1030,

    [ErrorCodeItemMetadata("推送配置[{0}]不存在")]
    Stk1031,

    [ErrorCodeItemMetadata("物料[{0}]未启用批次管理，不能调整批次")]
    StkBatchAdjust1001,

    [ErrorCodeItemMetadata("物料[{0}]的原批号不能为空")]
    StkBatchAdjust1002,

    [ErrorCodeItemMetadata("物料[{0}]的新批号不能为空")]
    StkBatchAdjust1003,

    [ErrorCodeItemMetadata("物料[{0}]的原生产日期不能为空")]
    StkBatchAdjust1004,

    [ErrorCodeItemMetadata("物料[{0}]的新生产日期不能为空")]
    StkBatchAdjust1005,

    [ErrorCodeItemMetadata("物料[{0}]的原有效期至不能为空")]
    StkBatchAdjust1006,

    [ErrorCodeItemMetadata("物料[{0}]的新有效期至不能为空")]
    StkBatchAdjust1007,

    [ErrorCodeItemMetadata("单据[{0}]的类型编码[{1}]已存在")]
    StkBillType1001,

    /// <summary>
    /// The freeze codes guard releasing: the bill must be audited, the chosen entries must not all
    /// be released already, and a released bill cannot be unaudited.
    /// </summary>
    [ErrorCodeItemMetadata("单据未审核，不能解冻")]
    StkFreeze1001,

    [ErrorCodeItemMetadata("所选分录已全部解冻")]
    StkFreeze1002,

    [ErrorCodeItemMetadata("单据已执行解冻，不能反审核")]
    StkFreeze1003,

    [ErrorCodeItemMetadata("单据[{0}]已收货或入库，不能反审核")]
    StkInNotice1001,

    [ErrorCodeItemMetadata("单据[{0}]已全部退货")]
    StkInStock1001,

    [ErrorCodeItemMetadata("单据类型[{0}]不允许退货")]
    StkInStock1002,

    [ErrorCodeItemMetadata("单据[{0}]未审核，不能退货")]
    StkInStock1003,

    [ErrorCodeItemMetadata("单据[{0}]已有退货数量，不能反审核")]
    StkInStock1004,

    [ErrorCodeItemMetadata("没有可回滚的库存记录")]
    StkInventory1001,

    [ErrorCodeItemMetadata("请选择库存")]
    StkInventory1003,

    [ErrorCodeItemMetadata("只能选择同一仓库的库存")]
    StkInventory1004,

    [ErrorCodeItemMetadata("单据[{0}]不是已审核待发运状态，不能发运")]
    StkOutStock1001,

    [ErrorCodeItemMetadata("单据[{0}]已发运，不能反审核")]
    StkOutStock1002,

    [ErrorCodeItemMetadata("单据[{0}]不是已发运状态，不能取消发运")]
    StkOutStock1003,

    [ErrorCodeItemMetadata("单据[{0}]已推送，不能取消发运")]
    StkOutStock1004,

    [ErrorCodeItemMetadata("单据[{0}]已全部退货")]
    StkOutStock1005,

    [ErrorCodeItemMetadata("单据类型[{0}]不允许退货")]
    StkOutStock1006,

    [ErrorCodeItemMetadata("单据[{0}]未发运，不能退货")]
    StkOutStock1007,

    [ErrorCodeItemMetadata("单据[{0}]已有退货数量，不能反审核")]
    StkOutStock1008,

    [ErrorCodeItemMetadata("原货主不能为空")]
    StkOwnerTransfer1001,

    [ErrorCodeItemMetadata("目标货主不能为空")]
    StkOwnerTransfer1002,

    [ErrorCodeItemMetadata("任务单[{0}]已执行，不能反审核")]
    StkTask1001,

    /// <summary>
    /// Task codes with two arguments take the task bill and an entry sequence; StkTask1007 rejects
    /// a quantity above what remains to execute.
    /// </summary>
    [ErrorCodeItemMetadata("任务单[{0}]序号[{1}]已完成或已手动关闭")]
    StkTask1002,

    [ErrorCodeItemMetadata("任务单[{0}]已执行，不能取消分配")]
    StkTask1003,

    [ErrorCodeItemMetadata("任务单[{0}]已完成")]
    StkTask1004,

    [ErrorCodeItemMetadata("任务单[{0}]序号[{1}]不允许更换批号")]
    StkTask1005,

    [ErrorCodeItemMetadata("任务单[{0}]序号[{1}]不允许更换库位")]
    StkTask1006,

    [ErrorCodeItemMetadata("任务单[{0}]序号[{1}]处理数量超过剩余可执行数量")]
    StkTask1007,

    [ErrorCodeItemMetadata("任务单[{0}]的处理数量必须大于0")]
    StkTask1008,

    [ErrorCodeItemMetadata("单据[{0}]已入库，不能反审核")]
    StkReceive1001,

    [ErrorCodeItemMetadata("单据[{0}]已出库或已分配，不能反审核")]
    StkOutNotice1001,

    [ErrorCodeItemMetadata("单据[{0}]已调拨或已分配，不能反审核")]
    StkTransferNotice1001,

    /// <summary>
    /// Stock count codes check the count's status: 1001 needs a count in progress, and 1003 needs
    /// one that has ended.
    /// </summary>
    [ErrorCodeItemMetadata("盘点单[{0}]不存在或不是盘点中状态")]
    StkStockCount1001,

    [ErrorCodeItemMetadata("盘点单[{0}]的分录[{1}]不存在")]
    StkStockCount1002,

    [ErrorCodeItemMetadata("盘点单[{0}]不是盘点结束状态")]
    StkStockCount1003,
}
