using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class SysCodeRuleService
{
    public Task GenerateNoAsync(string arg1, SysReportTemplate entity) => throw new NotImplementedException();
    public Task<SysCodeRule> GetAsync(IdInput arg1) => throw new NotImplementedException();
    public Task PageAsync(SysCodeRuleInput arg1) => throw new NotImplementedException();
    public string Rep { get; set; }
}
