/*
 * Base for bill detail rows. Common fields are typed properties, other fields go in a
 * case-insensitive Properties dictionary, and the string indexer reads and writes both through
 * PdaFields, so callers use one field name wherever it is stored.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据明细基类: 常用字段为属性, 其余字段放在 Properties 中; 索引器按名称(不分大小写)读写两者
/// </summary>
public class PdaDetailBase
{
    public string SourceBillKey { get; set; }
    public string SourceBillId { get; set; }
    public string SourceBillNo { get; set; }
    public string SourceBillEntryId { get; set; }
    public string SourceBillEntrySeq { get; set; }
    public string MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string UnitId { get; set; }
    public string UnitNumber { get; set; }
    public string UnitName { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public int? ExpPeriod { get; set; }
    public string AuxPropId { get; set; }
    public string AuxPropNumber { get; set; }
    public string AuxPropName { get; set; }
    public string StockId { get; set; }
    public string StockNumber { get; set; }
    public string StockName { get; set; }
    public string StockLocId { get; set; }
    public string StockLocNumber { get; set; }
    public string StockLocName { get; set; }
    public string DcStockId { get; set; }
    public string DcStockNumber { get; set; }
    public string DcStockName { get; set; }
    public string DcStockLocId { get; set; }
    public string DcStockLocNumber { get; set; }
    public string DcStockLocName { get; set; }
    public string SupplierId { get; set; }
    public string SupplierNumber { get; set; }
    public string SupplierName { get; set; }
    public string CustomerId { get; set; }
    public string CustomerNumber { get; set; }
    public string CustomerName { get; set; }
    /// <summary>
    /// Qty is not nullable, so setting it through the indexer to null, DBNull or empty text stores
    /// 0.
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>其它字段</summary>
    public Dictionary<string, object> Properties { get; set; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// A name that matches a writable property in any case goes to that property with type
    /// conversion; any other name goes to Properties, with DBNull stored as null. Example:
    /// this["qty"] = "5" finds Qty, and ConvertTo turns "5" into 5m.
    /// </summary>
    public object this[string key]
    {
        get => PdaFields.Get(this, Properties, key);
        set => PdaFields.Set(this, Properties, key, value);
    }
}
