// Stand-in for Admin.NET.Core: the page result and the paging/sorting extensions on queries.
namespace Admin.NET.Core;

/// <summary>One page of rows.</summary>
public class SqlSugarPagedList<TEntity>
{
    public int Page { get; set; }

    public int PageSize { get; set; }

    public int Total { get; set; }

    public int TotalPages { get; set; }

    public IEnumerable<TEntity> Items { get; set; }

    public bool HasPrevPage { get; set; }

    public bool HasNextPage { get; set; }
}

public static class SqlSugarPagedExtensions
{
    public static SqlSugarPagedList<T> ToPagedList<T>(this ISugarQueryable<T> query, int pageIndex, int pageSize)
    {
        var total = 0;
        var items = query.ToPageList(pageIndex, pageSize, ref total);
        return CreatePage(items, total, pageIndex, pageSize);
    }

    public static async Task<SqlSugarPagedList<T>> ToPagedListAsync<T>(this ISugarQueryable<T> query, int pageIndex, int pageSize)
    {
        RefAsync<int> total = 0;
        var items = await query.ToPageListAsync(pageIndex, pageSize, total);
        return CreatePage(items, total, pageIndex, pageSize);
    }

    public static SqlSugarPagedList<T> ToPagedList<T>(this IEnumerable<T> list, int pageIndex, int pageSize)
    {
        var all = list as IList<T> ?? list.ToList();
        return CreatePage(all.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList(), all.Count, pageIndex, pageSize);
    }

    private static SqlSugarPagedList<T> CreatePage<T>(IEnumerable<T> items, int total, int pageIndex, int pageSize)
    {
        var totalPages = pageSize > 0 ? (int)Math.Ceiling(total / (double)pageSize) : 0;
        return new SqlSugarPagedList<T>
        {
            Page = pageIndex,
            PageSize = pageSize,
            Items = items,
            Total = total,
            TotalPages = totalPages,
            HasNextPage = pageIndex < totalPages,
            HasPrevPage = pageIndex > 1,
        };
    }

    /// <summary>
    /// Sorts by the input's Field/Order when given (Order equal to DescStr sorts descending),
    /// else by defaultSortField; prefix is put before the field (e.g. "t1.").
    /// </summary>
    public static ISugarQueryable<T> OrderBuilder<T>(this ISugarQueryable<T> query, BasePageInput pageInput,
        string prefix = "", string defaultSortField = "Id", bool descSort = true)
    {
        var orderStr = string.IsNullOrWhiteSpace(defaultSortField) ? "" : $"{prefix}{defaultSortField} {(descSort ? "desc" : "asc")}";
        if (!string.IsNullOrWhiteSpace(pageInput?.Field) && !string.IsNullOrWhiteSpace(pageInput.Order))
            orderStr = $"{prefix}{pageInput.Field} {(pageInput.Order == pageInput.DescStr ? "desc" : "asc")}";
        return query.OrderByIF(!string.IsNullOrWhiteSpace(orderStr), orderStr);
    }
}
