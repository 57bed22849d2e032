/*
 * A bare class holding one Note string, with no table mapping attribute or base entity.
 */
namespace Lanvirex.Core.Entity;

public class StkOutBillHead
{
    public string Note { get; set; }
}
