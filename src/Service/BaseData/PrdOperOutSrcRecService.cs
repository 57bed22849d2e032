using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.BaseData;

public class PrdOperOutSrcRecService
{
    public Task AddAsync(PrdOperOutSrcRec prdOutSrcRec) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
    public Task<PrdOperOutSrcRec> GetAsync(IdInput arg1) => throw new NotImplementedException();
}
