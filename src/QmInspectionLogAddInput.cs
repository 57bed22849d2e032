using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// Input for recording one inspection of a batch at a storage location. Every field is nullable or
/// a reference type, so any of them may be absent; nothing here enforces required values. Names and
/// numbers are carried alongside their ids, so they can be stored as sent rather than read back
/// from the master records.
/// </summary>
public class QmInspectionLogAddInput
{
    /// <summary>
    /// 物料标识
    /// </summary>
    public long? MaterialId { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }


    /// <summary>
    /// 仓库数量
    /// </summary>
    public decimal? QTY_OnHand { get; set; }

    /// <summary>
    /// 检验员
    /// </summary>
    public string InspectorUserName { get; set; }

    /// <summary>
    /// 仓库库位表主键
    /// </summary>
    public long? WhLocId { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 库位名称
    /// </summary>
    public string WhLocName { get; set; }


    /// <summary>
    /// 物料分组标识
    /// </summary>
    public long? ProdCategoryId { get; set; }


    /// <summary>
    /// 分组编码
    /// </summary>
    public string ProdCategoryNumber { get; set; }

    /// <summary>
    /// 物料分组名称
    /// </summary>
    public string ProdCategoryName { get; set; }

    /// <summary>
    /// Org
    /// </summary>
    public string Org { get; set; }


    /// <summary>
    /// 仓库标识
    /// </summary>
    public long? WarehouseId { get; set; }

    /// <summary>
    /// 仓库编码
    /// </summary>
    public string WarehouseNumber { get; set; }

    /// <summary>
    /// 仓库名称
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 生产批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 仓库库区表主键
    /// </summary>
    public long? WhAreaId { get; set; }


    /// <summary>
    /// 库区编码
    /// </summary>
    public string WhAreaNumber { get; set; }

    /// <summary>
    /// 库区名称
    /// </summary>
    public string WhAreaName { get; set; }

    /// <summary>
    /// 检验数量
    /// </summary>
    public decimal? InspectQty { get; set; }


    /// <summary>
    /// 检验结果
    /// </summary>
    public InspectionResult? InspectResult { get; set; }

    
    /// <summary>
    /// 检验时间
    /// </summary>
    public DateTime? InspectionTime { get; set; }


    /// <summary>
    /// 检验备注
    /// </summary>
    public string InspectComment { get; set; }
}
