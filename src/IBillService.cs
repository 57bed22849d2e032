namespace Lanvirex.Application;

public interface IBillService<T>
{
    Task UnAuditAsync(IdsInput arg1);
    Task AuditAsync(IdsInput arg1);
}
