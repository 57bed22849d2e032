/*
 * Lists warehouse places, one row per place joined to its warehouse through the place group, both
 * for paging and for print templates. Both paths build their SQL from the shared Sql helper, so
 * they return the same columns. Creating a barcode from this list throws NotSupportedException.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 仓库仓位-Erp服务：仓库的每个仓位一行(Fid 为仓位内码)；只查询与打印，不生成条码
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Stock", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseStockService : K3WiseBaseService<K3WiseStockInput>, ITransient, IReportDataSet
{
    public K3WiseStockService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The WHERE condition t2.FDeleted = 0 rejects rows without a place, so a warehouse with no
    /// places produces no row despite the LEFT JOIN.
    /// </summary>
    private static string Sql(string whereSql) => $@"SELECT
    t2.FSPID AS Fid,
    t1.FItemID AS FStockID,
    t1.FNumber As FStockNumber,
    t1.FName As FStockName,
    t2.FSPID As FSpID,
    t2.FNumber As FSpNumber,
    t2.FName As FSpName
FROM t_Stock t1
    LEFT JOIN t_StockPlace t2 ON (t2.FSPGroupID = t1.FSPGroupID)
WHERE
    (t1.FDeleted = 0) AND (t2.FDeleted = 0)
    {whereSql}";

    /// <inheritdoc />
    public override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseStockInput input)
    {
        var parameters = new List<SugarParameter>();
        // Fid is the place id, so selections match on t2.FSPID.
        var whereSql = ComboIdsWhere(parameters, input.ComboIds, "t2.FSPID")
            + Like(parameters, "t1.FNumber", "StockNumber", input.StockNumber)
            + Like(parameters, "t1.FName", "StockName", input.StockName)
            + Like(parameters, "t2.FNumber", "StockLocNumber", input.StockLocNumber)
            + Like(parameters, "t2.FName", "StockLocName", input.StockLocName);
        var orderByStr = GetOrderBy(input) ?? "FStockNumber ASC, FSpNumber ASC";
        return Task.FromResult(PageQuery(Sql(whereSql), orderByStr, input.PageSize, input.Page, [.. parameters]));
    }

    // 仓库仓位只用于查询与打印，不能由它生成条码
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 打印模板数据集：所选仓位(Fid)的行
    /// </summary>
    [NonAction]
    public DataSet GetReportDataSet(SysReportTemplate reportTemplate, StringIdsInput input)
    {
        var parameters = new List<SugarParameter>();
        // Print ids are wrapped as combos with only Id set, reusing the same place-id filter.
        var whereSql = ComboIdsWhere(parameters, input.Ids.Select(u => new ErpComboId { Id = u }).ToList(), "t2.FSPID");
        // The query is wrapped as a subquery so ORDER BY can use the output aliases. There is no
        // paging, so every selected place is returned.
        var dt = ErpInterface.QueryData($"SELECT * FROM ({Sql(whereSql)}) AS table1 ORDER BY FStockNumber, FSpNumber", [.. parameters]);
        // 打印模板按表名 "数据表" 与下列中文列名取数
        dt.TableName = "数据表";
        // The non-null assertions hold because Sql always selects these seven aliases.
        dt.Columns["Fid"]!.ColumnName = "主键Id";
        dt.Columns["FStockID"]!.ColumnName = "仓库Id";
        dt.Columns["FStockNumber"]!.ColumnName = "仓库编码";
        dt.Columns["FStockName"]!.ColumnName = "仓库名称";
        dt.Columns["FSpID"]!.ColumnName = "仓位Id";
        dt.Columns["FSpNumber"]!.ColumnName = "仓位编码";
        dt.Columns["FSpName"]!.ColumnName = "仓位名称";
        var ds = new DataSet();
        ds.Tables.Add(dt);
        return ds;
    }
}
