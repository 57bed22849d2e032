using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
///  库存调拨 - 推送单据单据
/// </summary>
public class StkTransferPushData : EsBasePush
{

    #region 通知单据

    /// <summary>
    /// 通知单
    /// </summary>
    public StkTransferNotice TransferNotice { get; set; }

    /// <summary>
    /// 通知单分录
    /// </summary>
    public StkTransferNoticeEntry TransferNoticeEntry { get; set; }

    /// <summary>
    /// 通知单
    /// </summary>
    public StkOutNotice OutNotice { get; set; }

    /// <summary>
    /// 通知单分录
    /// </summary>
    public StkOutNoticeEntry OutNoticeEntry { get; set; }

    #endregion

    #region 业务单据

    /// <summary>
    /// 单据
    /// </summary>
    public StkTransfer Bill { get; set; }

    /// <summary>
    /// 仓库
    /// </summary>
    public BdWarehouse Bill_Warehouse { get; set; }

    /// <summary>
    /// 单据分录
    /// </summary>
    public StkTransferEntry Entry { get; set; }

    /// <summary>
    /// 库存组织
    /// </summary>
    public BdDepartment Bill_Department { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public BdMaterial Entry_Material { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public BdBatchFile Entry_BatchFile { get; set; }

    /// <summary>
    /// 源库区
    /// </summary>
    public BdWhArea Entry_SrcWhArea { get; set; }

    /// <summary>
    /// 源货位
    /// </summary>
    public BdWhLoc Entry_SrcWhLoc { get; set; }

    /// <summary>
    /// 源料箱
    /// </summary>
    public BdContainer Entry_SrcContainer { get; set; }

    /// <summary>
    /// 目标库区
    /// </summary>
    public BdWhArea Entry_DestWhArea { get; set; }

    /// <summary>
    /// 目标货位
    /// </summary>
    public BdWhLoc Entry_DestWhLoc { get; set; }

    /// <summary>
    /// 目标料箱
    /// </summary>
    public BdContainer Entry_DestContainer { get; set; }

    /// <summary>
    /// 单位
    /// </summary>
    public BdUnit Entry_Unit { get; set; }

    /// <summary>
    /// 货主
    /// </summary>
    public BdOwner Entry_Owner { get; set; }

    /// <summary>
    /// 辅助属性
    /// </summary>
    public BdAuxPropValue Entry_AuxPropValue { get; set; }

    #endregion
}
