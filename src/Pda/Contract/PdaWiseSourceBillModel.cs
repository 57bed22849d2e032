/*
 * Base for source-bill lookup models. SQL is built from the subclass's head and detail select
 * lists, a FROM clause chosen by the source type in BillLink, and a filter on checked bills of
 * that type, and then run through ErpInterface. Head queries add DISTINCT and a condition on bill
 * number or id; detail queries select the lines of the given head ids. GetLookupOutput maps head
 * rows to lookup items.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// K3Wise 源单选择模型基类: 源单头和明细的 SQL 为 SELECT 字段 FROM Form WHERE Where;
/// 表头别名 v1, 明细 u1, 供应商 t3, 物料 t14, 单位 t17
/// </summary>
public abstract class PdaWiseSourceBillModel : IPdaBillLookupModel, ITransient
{
    protected PdaWiseSourceBillModel(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    protected IServiceProvider ServiceProvider { get; }

    /// <summary>K3Wise 接口</summary>
    protected ErpInterface ErpInterface => ServiceProvider.GetService<ErpInterface>();

    /// <summary>源单类型_目标单类型</summary>
    public virtual string LookupKey => $"{BillLink.SourceKey}_{BillLink.DestKey}";

    public virtual LookupType LookupType => LookupType.bill;

    public abstract List<string> HeadSelect { get; }

    public abstract List<string> DetailSelect { get; }

    public abstract PdaBillLink BillLink { get; }

    /// <summary>源单的表(按源单类型)</summary>
    protected virtual string Form
    {
        get
        {
            // Source types not listed fall back to the stock-bill tables; the third item names the
            // head column joined to t_Item for the supplier or customer. Example: type "81"
            // selects SEOrder joined to SEOrderEntry, linked through FCustID.
            var (head, entry, supplier) = BillLink.SourceKey switch
            {
                "71" => ("POOrder", "POOrderEntry", "FSupplyID"),
                "72" or "73" => ("POInStock", "POInStockEntry", "FSupplyID"),
                "81" => ("SEOrder", "SEOrderEntry", "FCustID"),
                "82" or "83" => ("SEOutStock", "SEOutStockEntry", "FCustID"),
                "1007105" => ("ICSubContract", "ICSubContractEntry", "FSupplyID"),
                _ => ("ICStockBill", "ICStockBillEntry", "FSupplyID")
            };
            // Lines with FInterID 0 are excluded. The material and unit joins are inner, so lines
            // lacking either drop out, while the supplier join is outer and keeps bills without
            // one.
            return $@"{head} v1 INNER JOIN {entry} u1 ON v1.FInterID = u1.FInterID AND u1.FInterID <> 0
 LEFT OUTER JOIN t_Item t3 ON v1.{supplier} = t3.FItemID
 INNER JOIN t_ICItem t14 ON u1.FItemID = t14.FItemID
 INNER JOIN t_MeasureUnit t17 ON u1.FUnitID = t17.FItemID";
        }
    }

    /// <summary>源单的条件: 已审核(出入库单按单据类型)</summary>
    protected virtual string Where => $"v1.FCheckerID > 0 AND v1.FTranType = {BillLink.SourceKey}";

    protected virtual string OrderBy => "SourceBillNo";

    /// <summary>
    /// Head and detail queries share Form and Where, so every appended condition starts with AND.
    /// </summary>
    protected string GetHeadSqlString(long tranId) => $"SELECT DISTINCT {string.Join(",", HeadSelect)} FROM {Form} WHERE {Where}";

    protected string GetDetailSqlString(long tranId) => $"SELECT {string.Join(",", DetailSelect)} FROM {Form} WHERE {Where}";

    /// <summary>
    /// Wraps text in single quotes and doubles any quote inside, e.g. ab'c becomes 'ab''c'; null
    /// gives ''.
    /// </summary>
    protected static string Quote(string value) => $"'{value?.Replace("'", "''")}'";

    public virtual DataTable QuerySourceHead(long tranId, string filter)
    {
        // The head query becomes a subquery named nt, so OrderBy must name a column of the head
        // select list; the filter matches anywhere in the bill number.
        return ErpInterface.QueryData($"SELECT * FROM ({GetHeadSqlString(tranId)} AND v1.FBillNo LIKE {Quote($"%{filter}%")}) nt ORDER BY {OrderBy}");
    }

    public virtual DataTable GetSourceHeadForId(long tranId, string id) => ErpInterface.QueryData($"{GetHeadSqlString(tranId)} AND v1.FInterID = {Quote(id)}");

    public virtual DataTable GetSourceHeadForBillNo(long tranId, string billNo) => ErpInterface.QueryData($"{GetHeadSqlString(tranId)} AND v1.FBillNo = {Quote(billNo)}");

    public virtual DataTable GetSourceDetailForIds(long tranId, List<string> ids)
    {
        // An empty id list becomes '0', which keeps the IN clause valid and matches no lines,
        // since lines with FInterID 0 are excluded by the join.
        var inIds = ids.Count == 0 ? "'0'" : string.Join(",", ids.Select(Quote));
        return ErpInterface.QueryData($"{GetDetailSqlString(tranId)} AND v1.FInterID IN ({inIds})");
    }

    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        // Rows need SourceBillId and SourceBillNo columns; SupplierName is optional, and the
        // subtitle is empty when that column is absent.
        return table.Rows.Cast<DataRow>().Select(row => new PdaLookupOutput
        {
            Key = $"{row["SourceBillId"]}",
            Title = $"{row["SourceBillNo"]}",
            SubTitle = table.Columns.Contains("SupplierName") ? $"{row["SupplierName"]}" : ""
        }).ToList();
    }
}
