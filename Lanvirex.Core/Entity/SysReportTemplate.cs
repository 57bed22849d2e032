using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class SysReportTemplate : EntityBase
{
    public string Number { get; set; }
    public string? Json { get; set; }
    public string Name { get; set; }
    public string FuncKey { get; set; }
    public long Id { get; set; }
}
