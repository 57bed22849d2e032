/*
 * Base for lookups over a local repository table T: subclasses implement keyword and exact queries
 * that return DataTables, and this class maps the rows to lookup items. LookupKey defaults to the
 * concrete class name, and code search falls back to keyword search unless a subclass overrides
 * it.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Model.Basic.Local;

namespace Lanvirex.Application.Pda.Bill.Model.Basic;

/// <summary>
/// 本地基础资料选择模型基类: 子类查询本系统的表 T
/// </summary>
public abstract class PdaLocalBasicLookupModel<T> : PdaLocalModelBase<T>, IPdaBasicLookupModel, ITransient where T : class, new()
{
    protected PdaLocalBasicLookupModel(IServiceProvider serviceProvider, SqlSugarRepository<T> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// With the default, renaming a subclass changes its lookup key.
    /// </summary>
    public virtual string LookupKey => GetType().Name;

    /// <summary>
    /// Keyword search within the transaction's context. Each subclass decides which columns it
    /// matches and returns.
    /// </summary>
    public abstract DataTable QueryBasicData(long tranId, string filter);

    /// <summary>
    /// Fetches rows for a given filter value. What "filter" matches is left to each subclass.
    /// </summary>
    public abstract DataTable GetBasicData(long tranId, string filter);

    /// <summary>默认取 Id, Number(或 Code), Name 列</summary>
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        // Returns the value of the first listed column that exists in the table, or "" when none
        // do. For a table with Code and Name but no Number, Title is the Code value.
        string Value(DataRow row, params string[] names) => names.Where(table.Columns.Contains).Select(n => $"{row[n]}").FirstOrDefault() ?? "";
        return table.Rows.Cast<DataRow>().Select(row => new PdaLookupOutput
        {
            Key = Value(row, "Id"), Title = Value(row, "Number", "Code", "Name"), SubTitle = Value(row, "Name")
        }).ToList();
    }

    /// <summary>按编码查询(默认同关键字查询)</summary>
    public virtual DataTable QueryCustomData(long tranId, string filter) => QueryBasicData(tranId, filter);
}
