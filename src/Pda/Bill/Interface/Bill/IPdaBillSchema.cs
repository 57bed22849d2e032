namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

public interface IPdaBillSchema
{
    string DestHead { get; set; }
    string BillLink { get; set; }
}
