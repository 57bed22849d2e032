/*
 * Source bill keys as string constants, each equal to its own name.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill;

/// <summary>源单的单据 Key(实体名)</summary>
public static class HarbourConst
{
    public const string StkInNotice = nameof(StkInNotice);
    public const string StkTransferNotice = nameof(StkTransferNotice);
}
