using Lanvirex.Application.Erp.Barcode.Dto;
using System;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

/// <summary>
/// 即时库存层查询所需的条件、搜索等Dto
/// </summary>
public class K3CloudStkInventoryInput : ErpPageInput
{
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialIdNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialIdName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生产日期:开始日期
    /// </summary>
    public DateTime? ProduceDateBegin { get; set; }

    /// <summary>
    /// 生产日期:结束日期
    /// </summary>
    public DateTime? ProduceDateEnd { get; set; }

    /// <summary>
    /// 有效期至:开始日期
    /// </summary>
    public DateTime? ExpiryDateBegin { get; set; }

    /// <summary>
    /// 有效期至:结束日期
    /// </summary>
    public DateTime? ExpiryDateEnd { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string StockNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string StockName { get; set; }

    /// <summary>
    /// 货位编码
    /// </summary>
    public string StockLocNumber { get; set; }

    /// <summary>
    /// 货位名称
    /// </summary>
    public string StockLocName { get; set; }

    /// <summary>
    /// 辅助属性编码
    /// </summary>
    public string AuxPropNumber { get; set; }

    /// <summary>
    /// 辅助属性名称
    /// </summary>
    public string AuxPropName { get; set; }

    /// <summary>
    /// 组织编码
    /// </summary>
    public string StockOrgIdNumber { get; set; }

    /// <summary>
    /// 组织名称
    /// </summary>
    public string StockOrgIdName { get; set; }
}
