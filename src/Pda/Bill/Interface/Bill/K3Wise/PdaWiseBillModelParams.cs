/*
 * Parameter set for K3 Wise bill models, with ErpKey fixed to "K3Wise".
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;

public class PdaWiseBillModelParams : PdaBillModelParams
{
    public PdaWiseBillModelParams()
    {
        ErpKey = "K3Wise";
    }
}
