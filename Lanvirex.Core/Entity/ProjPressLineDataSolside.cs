namespace Lanvirex.Core.Entity;

public class ProjPressLineDataSolside
{
    public string Solside1Id { get; set; }
    public string Solside2Id { get; set; }
}
