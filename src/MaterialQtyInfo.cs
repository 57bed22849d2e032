/*
 * Carries one material number with four decimal quantities; nothing here computes or checks them.
 */
namespace Lanvirex.Application;

public class MaterialQtyInfo
{
    public string MaterialNumber { get; set; }
    public decimal NeedQty { get; set; }
    public decimal InvQty { get; set; }
    public decimal OnTheWayQty { get; set; }
    public decimal RealQty { get; set; }
}
