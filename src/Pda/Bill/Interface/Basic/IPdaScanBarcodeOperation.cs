namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaScanBarcodeOperation
{
    string Key { get; set; }
}
