namespace Lanvirex.Core.Entity;

public class EngDocumentGroupModule
{
    public static int 分解层级工艺 { get; set; }
    public static int 质检标准 { get; set; }
}
