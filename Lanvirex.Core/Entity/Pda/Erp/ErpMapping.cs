namespace Lanvirex.Core.Entity.Pda.Erp;

public class ErpMapping
{
}
