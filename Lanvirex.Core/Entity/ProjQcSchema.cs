namespace Lanvirex.Core.Entity;

public class ProjQcSchema
{
    public string MoBillNo { get; set; }
    public long Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string Status { get; set; }
}
