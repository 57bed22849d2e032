using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PrdCutterInService
{
    public Task<long> AddAsync(PrdCutterIn addInput) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
}
