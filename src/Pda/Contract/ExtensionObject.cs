namespace Lanvirex.Application.Pda.Contract;

public class ExtensionObject
{
    public string Properties { get; set; }
    public string Current { get; set; }
    public string? Filter { get; set; }
    public object this[string key] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    public string? BillNo { get; set; }
    public int PageIndex { get; set; }
    public string BillTypes { get; set; }
    public string? KeyWord { get; set; }
    public string SortField { get; set; }
    public string SortOrder { get; set; }
    public int CurrentPage { get; set; }
    public object KeywordWhere() => throw new NotImplementedException();
    public object FilterWhere() => throw new NotImplementedException();
    public string Supplier { get; set; }
    public long UserId { get; set; }
    public string? Keywords { get; set; }
    public string Size { get; set; }
    public decimal CalcQty { get; set; }
    public long Id { get; set; }
    public bool ContainsKey(string arg1) => throw new NotImplementedException();
    public decimal Qty { get; set; }
    public string WhAreaId { get; set; }
    public string WhAreaNumber { get; set; }
    public string WhAreaName { get; set; }
    public string WhLocId { get; set; }
    public string WhLocNumber { get; set; }
    public string WhLocName { get; set; }
}
