using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Contract;

public class PdaSummaryStkStockModel
{
    public void MatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode) => throw new NotImplementedException();
}
