namespace Lanvirex.Core.Entity;

public class PrdCellBindRecord
{
    public string Sn { get; set; }
    public bool IsDelete { get; set; }
    public DateTime? CreateTime { get; set; }
    public long Id { get; set; }
    public string BatchCode { get; set; }
    public string Result { get; set; }
    public string Grade { get; set; }
    public string KValue { get; set; }
    public string TestDate { get; set; }
    public string TestVoltage { get; set; }
    public string TestResistance { get; set; }
    public string LFDate { get; set; }
    public string LFVoltage { get; set; }
    public string LFResistancee { get; set; }
    public string LFCapacitance { get; set; }
    public string Description { get; set; }
}
