using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.BaseData;

public class PrdOperOutSrcService
{
    public Task AddAsync(PrdOperOutSrc prdOutSrc) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
    public Task<PrdOperOutSrc> GetAsync(IdInput arg1) => throw new NotImplementedException();
}
