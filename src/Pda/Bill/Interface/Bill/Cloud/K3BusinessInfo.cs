/*
 * More K3Cloud form ids as constants; each value equals the constant's name.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 单据 FormId
/// </summary>
public static class K3BusinessInfo
{
    public const string SAL_OUTSTOCK = "SAL_OUTSTOCK";
    public const string SAL_DELIVERYNOTICE = "SAL_DELIVERYNOTICE";
    public const string STK_TransferDirect = "STK_TransferDirect";
}
