namespace Lanvirex.Application;

/// <summary>
/// 物料齐套采购订单信息维护入参
/// </summary>
public class PrdMaterialKitPurchaseInfoInput
{
    /// <summary>
    /// 采购订单分录 ID
    /// </summary>
    public long EntryId { get; set; }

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
