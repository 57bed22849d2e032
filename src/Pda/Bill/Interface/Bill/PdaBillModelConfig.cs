using Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

public class PdaBillModelConfig
{
    public PdaWise0_2BillModel.BillSchema BillSchema { get; set; }
    public string BillParams { get; set; }
}
