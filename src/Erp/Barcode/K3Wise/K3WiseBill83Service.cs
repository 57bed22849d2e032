namespace Lanvirex.Application.Erp.Barcode.K3Wise;

public class K3WiseBill83Service
{
}
