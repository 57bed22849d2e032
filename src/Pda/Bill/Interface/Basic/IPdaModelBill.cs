namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaModelBill
{
    void Initialization();
}
