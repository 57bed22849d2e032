namespace Lanvirex.Application.Core;

public class Entity
{
    public static string BdMaterial { get; set; }
}
