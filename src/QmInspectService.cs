using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class QmInspectService
{
    public object DeleteAsync(IdsInput arg1) => throw new NotImplementedException();
    public Task GetReworkOperList(object miId, object applyOperNo) => throw new NotImplementedException();
    public Task AddAsync(QmInspect inspect) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
}
