/*
 * Each member's name serves as a field name; declaration order gives FID, FNumber and FName the
 * values 0, 1 and 2.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 选择结果的通用字段
/// </summary>
public enum PdaLookupHead
{
    FID,
    FNumber,
    FName,
}
