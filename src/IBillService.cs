namespace Lanvirex.Application;

/// <summary>Audit, un-audit and void of bills (per id, with a result each).</summary>
public interface IBillService<TEntity>
{
    Task<List<ExecResult>> AuditAsync(IdsInput input);
    Task<List<ExecResult>> UnAuditAsync(IdsInput input);
    Task<List<ExecResult>> CancelAsync(IdsInput input);
}
