namespace Lanvirex.Core.Entity;

public class ProjCustomerBarcode
{
}
