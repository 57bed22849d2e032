namespace Lanvirex.Core.Entity;

public class BdMaterialGroupPriority
{
    public static BdMaterialGroupPriority None { get; set; }
}
