using Lanvirex.Application;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class StkStockCountService
{
    public Task Submit(StkStockCountSubmitInput submitStockCountData) => throw new NotImplementedException();
}
