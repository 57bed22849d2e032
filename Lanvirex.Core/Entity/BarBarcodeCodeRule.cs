using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BarBarcodeCodeRule : EntityBase
{
    public long CodeRuleId { get; set; }
    public string FuncKey { get; set; }
    public string PropertyName { get; set; }
    public bool IsDefault { get; set; }
    public long Id { get; set; }
}
