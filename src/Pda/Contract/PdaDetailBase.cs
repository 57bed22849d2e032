namespace Lanvirex.Application.Pda.Contract;

public class PdaDetailBase
{
    public string SourceBillId { get; set; }
    public ReadOnlySpan<byte> MaterialId { get; set; }
    public object this[string key] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    public string? BatchNo { get; set; }
    public string StockId { get; set; }
    public int StockLocId { get; set; }
    public DBNull ProduceDate { get; set; }
    public string ExpPeriod { get; set; }
    public long UnitId { get; set; }
    public int Qty { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string SourceBillEntryId { get; set; }
    public string SourceBillNo { get; set; }
    public int DcStockId { get; set; }
    public int DcStockLocId { get; set; }
    public string StockNumber { get; set; }
    public DBNull ExpiryDate { get; set; }
    public long AuxPropId { get; set; }
    public string DcStockNumber { get; set; }
}
