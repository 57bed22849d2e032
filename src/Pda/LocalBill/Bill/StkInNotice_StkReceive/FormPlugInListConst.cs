/*
 * Holds one source bill type code, DBSQD, equal to its name.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

/// <summary>源单单据类型编码</summary>
public static class FormPlugInListConst
{
    public const string DBSQD = nameof(DBSQD);
}
