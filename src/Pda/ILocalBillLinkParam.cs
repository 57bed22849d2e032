namespace Lanvirex.Application.Pda;

public interface ILocalBillLinkParam
{
    string Key { get; set; }
    Type SubmitBillType { get; set; }
    string SourceBillTypes { get; set; }
    string SourceEntryName { get; set; }
    IEnumerable<object> SubmitMappings { get; set; }
    string TargetEntryName { get; set; }
    string? BarcodeEntryName { get; set; }
    IEnumerable<object> BarcodeMappings { get; set; }
    string BillSaveMode { get; set; }
    IEnumerable<object> Mappings { get; set; }
    IEnumerable<object> CalcMappings { get; set; }
    IEnumerable<object> Filters { get; set; }
}
