namespace Lanvirex.Core.Entity.Prd;

public class PrdOperStartWork
{
    public long Id { get; set; }
}
