namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;

public interface IPdaInventoryQueryBasicLookupModel
{
}
