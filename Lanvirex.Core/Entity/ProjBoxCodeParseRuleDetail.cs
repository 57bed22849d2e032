namespace Lanvirex.Core.Entity;

public class ProjBoxCodeParseRuleDetail
{
    public int BoxCodeType { get; set; }
    public int FieldName { get; set; }
    public string BoxCodeSource { get; set; }
    public string ParseMethod { get; set; }
    public string? Separator { get; set; }
    public int SegmentNumber { get; set; }
    public int StartPosition { get; set; }
    public int EndPosition { get; set; }
    public int QuantityUnit { get; set; }
}
