/*
 * Base for paged production-order views. The view supplies the joined, non-cancelled query and the
 * projection. GetPageAsync adds the approval, keyword and caller filters between those two steps
 * and then pages the result.
 */
namespace Lanvirex.Application;

/// <summary>
/// 制令单的分页视图：生产制令单（bo）左连其排程单（kit），由子类投影成输出行。
/// </summary>
public abstract class PrdMiQueryView<TOutput>
{
    /// <summary>
    /// The left join keeps orders that have no schedule row; their kit columns are null.
    /// </summary>
    public virtual ISugarQueryable<PrdMi, ApsMi> Query(ISqlSugarClient db) =>
        db.Queryable<PrdMi>().LeftJoin<ApsMi>((bo, kit) => kit.MiId == bo.Id)
            .Where((bo, kit) => bo.IsCancel == false);

    public abstract ISugarQueryable<TOutput> Select(ISugarQueryable<PrdMi, ApsMi> query);
}

public static class PrdMiQueryViewExtension
{
    /// <summary>按视图分页：已审核的制令单，关键字匹配单号，再加调用方的条件</summary>
    public static async Task<SqlSugarPagedList<TOutput>> GetPageAsync<TView, TOutput>(this SqlSugarRepository<ApsMi> rep, BasePageInput page,
        Func<ISugarQueryable<PrdMi, ApsMi>, ISugarQueryable<PrdMi, ApsMi>> where = null) where TView : PrdMiQueryView<TOutput>, new()
    {
        // Each call builds a fresh view through the parameterless constructor that the new()
        // constraint requires.
        var view = new TView();
        // Keyword is a substring match on either bill number field, and a blank keyword adds no
        // filter.
        var query = view.Query(rep.Context)
            .Where((bo, kit) => bo.DocumentStatus == DocumentStatus.Approved)
            .WhereIF(!string.IsNullOrWhiteSpace(page.Keyword), (bo, kit) => bo.BillNo.Contains(page.Keyword) || bo.EsBillNo.Contains(page.Keyword));
        // The caller's filter receives the already-filtered query, after the standard conditions.
        if (where != null) query = where(query);
        // Projection and paging run last, so every filter applies before the page is cut.
        return await view.Select(query).ToPagedListAsync(page.Page, page.PageSize);
    }
}
