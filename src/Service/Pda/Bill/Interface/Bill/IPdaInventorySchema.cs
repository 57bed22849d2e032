namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public interface IPdaInventorySchema
{
}
