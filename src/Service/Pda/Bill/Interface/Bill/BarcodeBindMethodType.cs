namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum BarcodeBindMethodType
{
    Out,
    In,
}
