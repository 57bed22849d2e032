using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PrdCutterTransferService
{
    public Task<long> AddAsync(PrdCutterTransfer arg1) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
}
