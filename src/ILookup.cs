using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>A service whose records can be picked from a paged list (lookupQuery) and loaded for the pick (getLookupData).</summary>
public interface ILookup<TLookupInputDto, TLookupOutputDto>
{
    Task<SqlSugarPagedList<TLookupOutputDto>> LookupQueryAsync(TLookupInputDto input);
    Task<object> GetLookupDataAsync(StringIdInput input);
}
