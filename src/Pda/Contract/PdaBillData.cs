namespace Lanvirex.Application.Pda.Contract;

public class PdaBillData
{
    public long TranId { get; set; }
    public string SourceHeads { get; set; }
    public string DataShow { get; set; }
    public string ExtendArgs { get; set; }
    public IEnumerable<object> ScanDetails { get; set; }
    public IEnumerable<object> BarcodeList { get; set; }
    public List<object> SourceDetails { get; set; }
    public string BillModelKey { get; set; }
    public long UserId { get; set; }
    public PdaScanHead ScanHead { get; set; }
    public object GetTempData() => throw new NotImplementedException();
    public string StockInfo { get; set; }
    public void ResetTempData() => throw new NotImplementedException();
    public void SaveTempData() => throw new NotImplementedException();
    public string SerialNumbers { get; set; }
}
