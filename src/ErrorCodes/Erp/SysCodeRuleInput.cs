namespace Lanvirex.Application.ErrorCodes.Erp;

public class SysCodeRuleInput
{
    public int Page { get; set; }
    public int PageSize { get; set; }
    public string Field { get; set; }
    public string Order { get; set; }
    public string DescStr { get; set; }
    public string EntityName { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public bool IsBarcodeCodeRule { get; set; }
}
