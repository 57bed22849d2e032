using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// LanvirexBaseService with a typed page query (page): TPageInputDto filters and sorts, TPageOutputDto is a row.
/// </summary>
public abstract class LanvirexBaseService<TEntity, TPageInputDto, TPageOutputDto> : LanvirexBaseService<TEntity>
    where TEntity : EntityBase, new()
    where TPageInputDto : BasePageInput
    where TPageOutputDto : class, new()
{
    protected LanvirexBaseService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 分页查询：the rows of TEntity sorted by the input (else newest first), mapped by name onto TPageOutputDto
    /// </summary>
    [HttpPost("page")]
    public virtual async Task<SqlSugarPagedList<TPageOutputDto>> PageAsync(TPageInputDto input)
    {
        return await Rep.AsQueryable().OrderBuilder(input).Select<TPageOutputDto>().ToPagedListAsync(input.Page, input.PageSize);
    }
}
