namespace Lanvirex.Core.Entity;

public class ProjBarPrintMapping : BdEntityBase
{
    public string Number { get; set; }
    public string PrintName { get; set; }
}
