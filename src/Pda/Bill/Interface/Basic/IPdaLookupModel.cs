namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public interface IPdaLookupModel
{
    string LookupKey { get; set; }
}
