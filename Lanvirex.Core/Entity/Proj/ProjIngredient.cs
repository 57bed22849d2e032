namespace Lanvirex.Core.Entity.Proj;

public class ProjIngredient
{
    public long BillId { get; set; }
    public long UserId { get; set; }
    public string UserName { get; set; }
}
