namespace Lanvirex.Core.Entity;

public class SysCodeRule
{
    public long Id { get; set; }
    public string EntityName { get; set; }
    public bool IsForbid { get; set; }
    public string Name { get; set; }
    public string Number { get; set; }
    public bool IsDelete { get; set; }
}
