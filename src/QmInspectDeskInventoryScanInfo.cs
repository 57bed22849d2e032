using System;
using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 库存检验 - 扫码反馈信息
/// </summary>
public class QmInspectDeskInventoryScanInfo
{
    /// <summary>
    /// 库存主键
    /// </summary>
    public long InvId { get; set; }

    /// <summary>
    /// 库存数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    /// 物料主键
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 物料规格
    /// </summary>
    public string MaterialSpecification { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// 失效日期
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// 仓库主键
    /// </summary>
    public long WarehouseId { get; set; }

    /// <summary>
    /// 仓库名
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 仓库区域主键
    /// </summary>
    public long WhAreaId { get; set; }

    /// <summary>
    /// 仓库区域名称
    /// </summary>
    public string WhAreaName { get; set; }

    /// <summary>
    /// 库位主键
    /// </summary>
    public long WhLocId { get; set; }

    /// <summary>
    /// 库位名称
    /// </summary>
    public string WhLocName { get; set; }

    /// <summary>
    /// 箱号主键
    /// </summary>
    public long? ContainerId { get; set; }

    /// <summary>
    /// 箱号
    /// </summary>
    public string ContainerNumber { get; set; }

    /// <summary>
    /// 货主主键
    /// </summary>
    public long OwnerId { get; set; }

    /// <summary>
    /// 货主名称
    /// </summary>
    public string OwnerName { get; set; }


    /// <summary>
    /// 辅助属性主键
    /// </summary>
    public long? AuxPropValueId { get; set; }

    /// <summary>
    /// 辅助属性名称
    /// </summary>
    public string AuxPropValueName { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<QmInspectDeskBarcodeInfo> BarcodeInfos { get; set; }
}
