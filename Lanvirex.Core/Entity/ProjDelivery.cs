/*
 * Holds a delivery bill header: delivery type, expected arrival date, supplier code, receiving
 * address as an enum, shipping address, the creator's phone and a confirmed flag. The barcode
 * lines are navigated entries rather than columns.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 送货单: 供应商把条码装入送货单，收货方复核
/// </summary>
[SugarTable("Proj_Delivery", "送货单")]
public class ProjDelivery : BillEntityBase
{
    [SugarColumn(ColumnDescription = "运货类型", Length = 64, IsNullable = true)]
    public string DeliveryType { get; set; }

    [SugarColumn(ColumnDescription = "预计到货日期", IsNullable = true)]
    public DateTime? ArriveDate { get; set; }

    [SugarColumn(ColumnDescription = "供应商编码", Length = 64, IsNullable = true)]
    public string SupplyNumber { get; set; }

    /// <summary>
    /// A nullable enum column, so an unset address is stored as null rather than as the enum's zero
    /// value.
    /// </summary>
    [SugarColumn(ColumnDescription = "产品签收地点", IsNullable = true)]
    public ProjDeliveryaddress? ReceivingAddress { get; set; }

    [SugarColumn(ColumnDescription = "发货地址", Length = 256, IsNullable = true)]
    public string ShippingAddress { get; set; }

    [SugarColumn(ColumnDescription = "创建人电话", Length = 64, IsNullable = true)]
    public string CreateUserPhone { get; set; }

    [SugarColumn(ColumnDescription = "是否已复核")]
    public bool IsConfirmed { get; set; }

    [Navigate(NavigateType.OneToMany, nameof(ProjDeliveryEntry.Id))]
    public List<ProjDeliveryEntry> Entries { get; set; }

    /// <summary>来源单据行汇总（只读，GetAsync 填写）</summary>
    [SugarColumn(IsIgnore = true)]
    public object EsBillEntries { get; set; }
}
