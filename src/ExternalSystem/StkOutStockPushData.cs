using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// One push item for a single outbound bill entry. It holds the bill and its header records, the
/// entry and its records, and the matching outbound notice and notice entry. The bill-level fields
/// are repeated on each entry of the same bill. OutNotice, OutNoticeEntry,
/// OutNoticeEntry_DestWhArea, CreateUser and Bill_Employee are null when no match is found.
/// OutNoticeEntry_DestWhArea is the storage area from the notice entry, while Entry_DestWhArea
/// comes from the outbound entry itself.
/// </summary>
public class StkOutStockPushData : EsBasePush
{
    /// <summary>
    /// 出库通知单
    /// </summary>
    public StkOutNotice OutNotice { get; set; }
    
    /// <summary>
    /// 出库通知单分录表
    /// </summary>
    public StkOutNoticeEntry OutNoticeEntry { get; set; }
    
    /// <summary>
    /// 出库单
    /// </summary>
    public StkOutStock Bill { get; set; }

    /// <summary>
    /// 仓库
    /// </summary>
    public BdWarehouse Bill_Warehouse { get; set; }

    /// <summary>
    /// 库存组织
    /// </summary>
    public BdDepartment Bill_Department { get; set; }

    /// <summary>
    /// 实物库存组织
    /// </summary>
    public BdDepartment Bill_ActualStockDepartment { get; set; }

    /// <summary>
    /// 账簿库存组织
    /// </summary>
    public BdDepartment Bill_StockDepartment { get; set; }

    /// <summary>
    /// 客户
    /// </summary>
    public BdCustomer Bill_Customer { get; set; }

    /// <summary>
    /// 职员
    /// </summary>
    public BdEmployee Bill_Employee { get; set; }

    /// <summary>
    /// 出库单分录表
    /// </summary>
    public StkOutStockEntry Entry { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public BdMaterial Entry_Material { get; set; }

    /// <summary>
    /// 批号档案
    /// </summary>
    public BdBatchFile Entry_BatchFile { get; set; }

    /// <summary>
    /// 源仓储
    /// </summary>
    public BdWhArea Entry_SrcWhArea { get; set; }

    /// <summary>
    /// 源仓位
    /// </summary>
    public BdWhLoc Entry_SrcWhLoc { get; set; }

    /// <summary>
    /// 目的仓储
    /// </summary>
    public BdWhArea Entry_DestWhArea { get; set; }
    
    /// <summary>
    /// 目的仓储
    /// </summary>
    public BdWhArea OutNoticeEntry_DestWhArea { get; set; }

    /// <summary>
    /// 目的仓位
    /// </summary>
    public BdWhLoc Entry_DestWhLoc { get; set; }

    /// <summary>
    /// 单位
    /// </summary>
    public BdUnit Entry_Unit { get; set; }

    /// <summary>
    /// 容器
    /// </summary>
    public BdContainer Entry_Container { get; set; }

    /// <summary>
    /// 货主
    /// </summary>
    public BdOwner Entry_Owner { get; set; }

    /// <summary>
    /// 辅助属性
    /// </summary>
    public BdAuxPropValue Entry_AuxPropValue { get; set; }

    
}
