namespace Lanvirex.Application;

/// <summary>
/// 物料齐套采购订单信息维护出参
/// </summary>
public class PrdMaterialKitPurchaseInfoOutput
{
    /// <summary>
    /// 采购订单分录 ID
    /// </summary>
    public long EntryId { get; set; }

    /// <summary>
    /// 单号/外发申请单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 产品物料编码
    /// </summary>
    public string ProductMaterialNumber { get; set; }

    /// <summary>
    /// 产品物料名称
    /// </summary>
    public string ProductMaterialName { get; set; }

    /// <summary>
    /// 产品规格型号
    /// </summary>
    public string ProductMaterialSpecification { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 采购交货日期
    /// </summary>
    public DateTime? PurchaseDeliveryDate { get; set; }

    /// <summary>
    /// 实际交货日期
    /// </summary>
    public DateTime? ActualDeliveryDate { get; set; }

    /// <summary>
    /// 采购员人员
    /// </summary>
    public string PurchaserName { get; set; }

    /// <summary>
    /// 供应商
    /// </summary>
    public string PurSupplierName { get; set; }

    /// <summary>
    /// 分录备注
    /// </summary>
    public string EntryMemo { get; set; }
}
