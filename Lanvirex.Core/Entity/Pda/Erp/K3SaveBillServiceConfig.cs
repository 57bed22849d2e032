namespace Lanvirex.Core.Entity.Pda.Erp;

public class K3SaveBillServiceConfig
{
}
