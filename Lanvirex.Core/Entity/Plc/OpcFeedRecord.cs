using Admin.NET.Core;

namespace Lanvirex.Core.Entity.Plc;

public class OpcFeedRecord : EntityBase
{
    public long Id { get; set; }
    public DateTime? CreateTime { get; set; }
    public bool IsFinished { get; set; }
    public long CurrentTankPointId { get; set; }
    public bool IsManual { get; set; }
    public string SourceTankPoint { get; set; }
    public string TargetTankPoint { get; set; }
    public string TargetTankLiquor { get; set; }
    public bool FeedStartStatus { get; set; }
    public DateTime FeedStartTime { get; set; }
    public decimal StartFeedAmount { get; set; }
    public bool FeedEndStatus { get; set; }
    public DateTime FeedEndTime { get; set; }
    public decimal EndFeedAmount { get; set; }
    public string? BatchNo { get; set; }
    public static string CurrentTankPointNumber { get; set; }
    public static string CurrentTankPointName { get; set; }
}
