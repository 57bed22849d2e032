/*
 * Base for K3Cloud base-data lookups. Subclasses give FormId and may override the three parameter
 * builders. Each public query method builds a QueryBillParam, runs it synchronously through the
 * K3Cloud client in Query and returns a DataTable. GetLookupOutput then turns the rows into Key,
 * Title and SubTitle. The default builders select FID, FNumber and FName, which are the columns
 * GetLookupOutput reads.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// K3Cloud 基础资料选择模型基类: 按子类给的查询参数查询 K3Cloud(LookupKey 默认为 FormId)
/// </summary>
public abstract class PdaCloudBasicLookupModel : PdaCloudModelBase, IPdaBasicLookupModel, ITransient
{
    protected PdaCloudBasicLookupModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>K3Cloud 表单</summary>
    protected abstract string FormId { get; }

    public virtual string LookupKey => FormId;

    public virtual LookupType LookupType => LookupType.basic;

    /// <summary>按关键字查询(编码或名称包含关键字)</summary>
    protected virtual QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword) => new()
    {
        FormId = FormId,
        FieldKeys = new() { "FID AS FID", "FNumber AS FNumber", "FName AS FName" },
        Filters = new() { new("FNumber", QueryType.Contains, keyword, "group1"), new("FName", QueryType.Contains, keyword, "group1") },
        Orders = new() { new("FNumber") }
    };

    /// <summary>按内码查询</summary>
    protected virtual QueryBillParam CreateGetBasicDataParam(long tranId, string id) => new()
    {
        FormId = FormId,
        FieldKeys = new() { "FID AS FID", "FNumber AS FNumber", "FName AS FName" },
        Filters = new() { new("FID", QueryType.Equals, id) }
    };

    /// <summary>按编码查询</summary>
    protected virtual QueryBillParam CreateQueryCustomDataParam(long tranId, string filter)
    {
        // Starts from the keyword query and drops its grouped Contains filters, leaving an exact
        // FNumber match; filter "A01" yields only FNumber = A01.
        var param = CreateQueryBasicDataParam(tranId, filter);
        param.Filters.RemoveAll(r => !string.IsNullOrEmpty(r.OrGroup));
        param.Filters.Add(new QueryFilter("FNumber", QueryType.Equals, filter));
        return param;
    }

    /// <summary>
    /// A null lookup value becomes empty before it reaches the Contains filters.
    /// </summary>
    public virtual DataTable QueryBasicData(long tranId, string lookupValue) => Query(CreateQueryBasicDataParam(tranId, lookupValue ?? ""));

    /// <summary>按内码取一行(只留选择结果 Key 等于内码的行)</summary>
    public virtual DataTable GetBasicData(long tranId, string valueKey)
    {
        var table = Query(CreateGetBasicDataParam(tranId, valueKey));
        // Keys line up with rows by index because GetLookupOutput yields one item per row, in
        // order. If no key equals valueKey, the table is returned unfiltered.
        var keys = GetLookupOutput(tranId, table).Select(r => r.Key).ToList();
        if (!keys.Contains(valueKey)) return table;
        // Loops backwards so that removals don't shift rows not yet visited. For example, keys 100
        // and 101 with valueKey 101 keep only the second row.
        for (var i = table.Rows.Count - 1; i >= 0; i--)
        {
            if (keys[i] != valueKey) table.Rows.RemoveAt(i);
        }

        return table;
    }

    public virtual DataTable QueryCustomData(long tranId, string filter) => Query(CreateQueryCustomDataParam(tranId, filter));

    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        return table.Rows.Cast<DataRow>().Select(row => new PdaLookupOutput
        {
            Key = $"{row["FID"]}",
            Title = $"{row["FNumber"]}",
            SubTitle = $"{row["FName"]}"
        }).ToList();
    }

    protected DataTable Query(QueryBillParam param)
    {
        // Field keys are copied before the call and passed, together with the result, to
        // ConvertToDataTable.
        var fieldKeys = param.FieldKeys.ToList();
        var result = K3CloudInterface.GetK3CloudClient().QueryBillData(param).GetAwaiter().GetResult();
        return ConvertToDataTable(result, fieldKeys);
    }

    /// <summary>当前单据的目标单表单(用于单据类型)</summary>
    protected string GetScanHeadBillType(long tranId)
    {
        // Returns the target form of the model behind this transaction's bill.
        var cacheService = App.GetService<PdaCacheService>(ServiceProvider);
        return cacheService.GetPdaBillModel(cacheService.GetBillData(tranId).BillModelKey).BillSchema.BillLink.DestKey;
    }
}
