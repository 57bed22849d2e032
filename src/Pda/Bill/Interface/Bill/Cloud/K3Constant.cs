/*
 * Column names in K3Cloud query results that are read from a selection: FID, FNumber and FName for
 * plain base data, plus Id, Number and Name for stock and location.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// K3Cloud 选择结果的字段名
/// </summary>
public static class K3Constant
{
    public const string FID = "FID";
    public const string FNumber = "FNumber";
    public const string FName = "FName";
    public const string StockId = "StockId";
    public const string StockNumber = "StockNumber";
    public const string StockName = "StockName";
    public const string StockLocId = "StockLocId";
    public const string StockLocNumber = "StockLocNumber";
    public const string StockLocName = "StockLocName";
}
