namespace Lanvirex.Core.Entity.Plc;

public class OpcData
{
    public int Value { get; set; }
    public string DataType { get; set; }
    public int? NumericValue { get; set; }
    public int? IntegerValue { get; set; }
    public string StringValue { get; set; }
    public bool? BooleanValue { get; set; }
    public string Number { get; set; }
    public long Id { get; set; }
    public DateTime CollectTime { get; set; }
    public DateTime CreateTime { get; set; }
}
