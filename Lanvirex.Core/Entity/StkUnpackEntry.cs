using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkUnpackEntry
{
    public long StkOutNoticeId { get; set; }
    public long MaterialId { get; set; }
    public long UnitId { get; set; }
    public long ContainerId { get; set; }
    public long WarehouseId { get; set; }
    public long OperatorId { get; set; }
    public string StkOutNoticeBillNo { get; set; }
    public DateTime? UnpackDate { get; set; }
    public StkUnpackStatus Status { get; set; }
    public DateTime? UpdateTime { get; set; }
}
