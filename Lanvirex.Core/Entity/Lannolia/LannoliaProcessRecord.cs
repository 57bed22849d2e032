namespace Lanvirex.Core.Entity.Lannolia;

public class LannoliaProcessRecord
{
    public string Barcode { get; set; }
    public long? Id { get; set; }
    public string PrdLine { get; set; }
    public string ProcessName { get; set; }
    public DateTime? CreateTime { get; set; }
    public bool IsSuccess { get; set; }
}
