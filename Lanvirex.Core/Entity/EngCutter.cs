using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class EngCutter : BdEntityBase
{
    public static string Number { get; set; }
    public static string Name { get; set; }
    public static string Description { get; set; }
    public static string Specification { get; set; }
    public static EngCutterStatus CutterStatus { get; set; }
    public static string Department { get; set; }
    public static string Lifespan { get; set; }
    public static string LifespanUnit { get; set; }
    public static string LifespanUse { get; set; }
    public static decimal PurchaseValue { get; set; }
    public static DateTime? PurchaseDate { get; set; }
    public static string WhArea { get; set; }
    public static string WhLoc { get; set; }
    public static string OrderBillNo { get; set; }
    public static string Oper { get; set; }
    public static DateTime? OutboundDate { get; set; }
    public long Id { get; set; }
    public long OperId { get; set; }
}
