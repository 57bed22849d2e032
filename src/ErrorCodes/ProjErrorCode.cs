/*
 * Defines the project's business error codes, each member carrying its message template through
 * ErrorCodeItemMetadata; placeholders such as {0} and {1} are filled in index order from the
 * arguments given when the error is raised.
 */
using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum ProjErrorCode
{
    [ErrorCodeItemMetadata("单据：{0} 已推送，无法再次推送")]
    Proj1001,
    
    [ErrorCodeItemMetadata("单据：{0} 下的任务明细状态不满足回滚")]
    ProjStkTransfer1001,
    [ErrorCodeItemMetadata("超发单据：{0} ，工单号：{1} 已被分配占用超发数量，不能回滚")]
    ProjStkTransfer1002,
    [ErrorCodeItemMetadata("库存不足，无法完成批号调整操作")]
    ProjStkTransfer1003,
    
    [ErrorCodeItemMetadata("任务单号：{0} 已被：{1} 超发时变更任务，任务不能被取消分配")]
    ProjStkTask1001,
    [ErrorCodeItemMetadata("任务单号：{0} 已被：释放锁定数量，任务不能被取消分配")]
    ProjStkTask1002,
    [ErrorCodeItemMetadata("可用库存和可释放的锁定数不足以被超出的数量使用")]
    ProjStkTask1003,
    [ErrorCodeItemMetadata("任务单号：{0} 物料：{1} 出库通知单据超发数量不足以回滚，任务不能被取消分配")]
    ProjStkTask1004,
    
    /// <summary>
    /// Placeholder order is shifted here: argument 0 is the early-outbound quantity, 1 the row and
    /// 2 the material, so callers pass the quantity first.
    /// </summary>
    [ErrorCodeItemMetadata("行:{1} 物料:{2} 提前出库数量:{0}，未能被全部处理完")]
    ProjStkOutNotice1001,
    
    [ErrorCodeItemMetadata("只能选择相同仓库的2D1库区库存进行库存批号调整")]
    ProjStkInventory1001,
    [ErrorCodeItemMetadata("需要调整的库存Id集合某些数据已不存在")]
    ProjStkInventory1002,
    
    [ErrorCodeItemMetadata("只能选择审核且未处理未作废的单据")]
    ProjStockCycle1001,
    [ErrorCodeItemMetadata("只能选择相同仓库的单据进行盘点结束")]
    ProjStockCycle1002,
    [ErrorCodeItemMetadata("循环盘点：{0} 非盘点结束状态，无法反盘点结束")]
    ProjStockCycle1003,
    [ErrorCodeItemMetadata("循环盘点：{0} 已存在盘盈盘亏调整单，无法反盘点结束")]
    ProjStockCycle1004,
}
