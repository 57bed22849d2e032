namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaBillModel
{
    string Key { get; set; }
}
