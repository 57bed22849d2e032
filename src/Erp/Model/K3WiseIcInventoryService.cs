namespace Lanvirex.Application.Erp.Model;

public class K3WiseIcInventoryService
{
}
