namespace Lanvirex.Core.Entity;

public class ProjMaterialTypeDetail
{
    public int StockLogRatio { get; set; }
    public long MaterialGroupId { get; set; }
    public int Value { get; set; }
    public DateTime? StockLogStartTime { get; set; }
    public DateTime? StockLogEndTime { get; set; }
    public long Id { get; set; }
    public string Name { get; set; }
    public string Number { get; set; }
}
