namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum PackageStatus
{
    Enabled,
    Submit,
    在库,
    发起,
    Create,
}
