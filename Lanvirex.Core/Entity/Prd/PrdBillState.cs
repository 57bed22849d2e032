namespace Lanvirex.Core.Entity.Prd;

public class PrdBillState
{
    public static string 已关闭 { get; set; }
}
