/*
 * Keys of K3Cloud base-data lookup models; each value equals its constant's name.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 基础资料选择模型的 Key
/// </summary>
public static class LookupConst
{
    public const string ORG_Organizations = "ORG_Organizations";
    public const string BD_Supplier = "BD_Supplier";
    public const string BD_Department = "BD_Department";
    public const string _AssData_MrReason = "_AssData_MrReason";
}
