namespace Lanvirex.Application;

/// <summary>The add/update/get/delete of one entity type, as other services call them (e.g. the ERP pulls).</summary>
public interface ILanvirexService<TEntity>
{
    Task<long> AddAsync(TEntity input);
    Task UpdateAsync(TEntity input);
    Task<TEntity> GetAsync(IdInput input);
    Task<List<ExecResult>> DeleteAsync(IdsInput input);
}

/// <summary>The same when the entity type is known only at run time.</summary>
public interface ILanvirexService
{
    Task<long> AddAsync(object input);
    Task UpdateAsync(object input);
    Task<object> GetAsync(IdInput input);
    Task<List<ExecResult>> DeleteAsync(IdsInput input);
}
