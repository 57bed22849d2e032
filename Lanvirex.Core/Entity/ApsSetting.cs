namespace Lanvirex.Core.Entity;

public class ApsSetting
{
    public bool IsMoveToDay { get; set; }
    public int EarlyRiskDays { get; set; }
    public long Id { get; set; }
    public double StartScheduleDays { get; set; }
    public int EarlyDays { get; set; }
    public string VerifiedLimit { get; set; }
}
