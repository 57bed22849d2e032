using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdMaterial : BdEntityBase
{
    public long Id { get; set; }
    public long MaterialGroupId { get; set; }
    public int StdPrice { get; set; }
    public string Number { get; set; }
    public static string Name { get; set; }
    public static string Specification { get; set; }
    public static bool IsBatchManage { get; set; }
    public static bool IsKfPeriod { get; set; }
    public static int ExpPeriod { get; set; }
    public static int ExpUnit { get; set; }
    public long MaterialId { get; set; }
    public string? AuxPropTypeNumbers { get; set; }
    public bool EsId { get; set; }
    public string EsNumber { get; set; }
    public string NsNumber { get; set; }
    public bool IsBarcodeKfPeriod { get; set; }
    public bool IsForbid { get; set; }
    public bool IsSnManage { get; set; }
    public string? NsId { get; set; }
    public string? Group { get; set; }
}
