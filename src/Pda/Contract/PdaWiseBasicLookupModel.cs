/*
 * Base for basic-data lookup models that query through ErpInterface. Subclasses give the lookup
 * key and the two queries, QueryCustomData reuses the keyword query unless overridden, and
 * GetLookupOutput turns the result rows into lookup items.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// K3Wise 基础资料选择模型基类: 子类以 SQL 查询 K3Wise 数据库
/// </summary>
public abstract class PdaWiseBasicLookupModel : IPdaBasicLookupModel, ITransient
{
    protected PdaWiseBasicLookupModel(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>K3Wise 接口</summary>
    protected ErpInterface ErpInterface => ServiceProvider.GetService<ErpInterface>();

    public abstract string LookupKey { get; }

    public virtual LookupType LookupType => LookupType.basic;

    public abstract DataTable QueryBasicData(long tranId, string filter);

    public abstract DataTable GetBasicData(long tranId, string filter);

    /// <summary>按编码查询(默认同关键字查询)</summary>
    public virtual DataTable QueryCustomData(long tranId, string filter) => QueryBasicData(tranId, filter);

    /// <summary>默认取 FItemID, FNumber, FName 列</summary>
    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        // Each row needs FItemID, FNumber and FName columns, or the row indexer throws; null cells
        // become empty text.
        return table.Rows.Cast<DataRow>().Select(row => new PdaLookupOutput
        {
            Key = $"{row["FItemID"]}",
            Title = $"{row["FNumber"]}",
            SubTitle = $"{row["FName"]}"
        }).ToList();
    }
}
