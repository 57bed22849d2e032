using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class StkAdjustmentService
{
    public Task AddAsync(StkAdjustment stkAdjustment) => throw new NotImplementedException();
    public Task AuditAsync(IdsInput arg1) => throw new NotImplementedException();
    public Task Push(IdsInput arg1) => throw new NotImplementedException();
    public string Rep { get; set; }
}
