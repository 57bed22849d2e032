/*
 * K3Cloud form ids as string constants; each value equals its constant's name.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 单据 FormId
/// </summary>
public static class FormIdConst
{
    public const string STK_InStock = "STK_InStock";
    public const string STK_MISCELLANEOUS = "STK_MISCELLANEOUS";
    public const string PUR_MRB = "PUR_MRB";
}
