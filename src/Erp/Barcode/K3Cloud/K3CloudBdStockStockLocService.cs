/*
 * Reads stock-location base data (form BD_StockStockLoc) from the K3 Cloud client in two ways: as
 * a paged, filtered and sorted list through the inherited PageQuery, and as an unpaged DataSet for
 * print templates. Both paths request the same ten field keys, so API rows and report columns come
 * from the same fields. The barcode mapping override throws, so this form cannot be used as a
 * barcode source.
 */
using System.Data;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// BaseData 仓位服务（旧架构，已废弃）
/// </summary>
[ApiDescriptionSettings(new[] { "Erp K3 Cloud" }, Name = "BdStockStockLoc", Module = "erp/k3Cloud", Order = 100)]
[NonController]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudBdStockStockLocService(IServiceProvider serviceProvider) : K3CloudBaseService<K3CloudBdStockStockLocInput>(serviceProvider), ITransient, IReportDataSet
{
    /// <summary>
    /// 分页查询金蝶 基础资料 仓位
    /// </summary>
    /// <param name="input">查询条件，传入的是 接口约定的中文键值对 而不是 英文键值对，主键 FieldKey 必须要填写</param>
    /// <returns>金蝶 仓位 对象的英文键值对，相当于自定义金蝶对象实体类</returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudBdStockStockLocInput input)
    {
        // The field keys carry no AS aliases, so result rows use these raw keys. GetOrderBy is
        // handed this same list when resolving the caller's sort column.
        var queryParam = new QueryBillParam
        {
            FormId = "BD_StockStockLoc", // 表单ID
            // 查询字段
            FieldKeys =
            [
                "FID", // 主键
                "FStockId", // 仓库ID
                "FStockIdNumber", // 仓库编码
                "FStockIdName", // 仓库名称
                "FStockLocId", // 仓位ID
                "FStockLocIdNumber", // 仓位编码
                "FStockLocIdName", // 仓位名称
                "FUseOrgId", // 使用组织ID
                "FUseOrgIdNumber", // 使用组织编码
                "FUseOrgIdName", // 使用组织名称
            ],
            PageNo = input.Page, PageSize = input.PageSize
        };
        // 查询条件
        if (!string.IsNullOrWhiteSpace(input.StockIdNumber))
            queryParam.Filters.Add(new QueryFilter("FStockIdNumber", QueryType.Contains, input.StockIdNumber));
        // A filter is added only for a non-blank input, so an input with every text field empty
        // pages through all stock locations. Every filter uses Contains, which matches part of a
        // code or name rather than the exact value.
        if (!string.IsNullOrWhiteSpace(input.StockIdName))
            queryParam.Filters.Add(new QueryFilter("FStockIdName", QueryType.Contains, input.StockIdName));
        if (!string.IsNullOrWhiteSpace(input.StockLocIdNumber))
            queryParam.Filters.Add(new QueryFilter("FStockLocIdNumber", QueryType.Contains, input.StockLocIdNumber));
        if (!string.IsNullOrWhiteSpace(input.UseOrgIdNumber))
            queryParam.Filters.Add(new QueryFilter("FUseOrgIdNumber", QueryType.Contains, input.UseOrgIdNumber));
        if (!string.IsNullOrWhiteSpace(input.UseOrgIdName))
            queryParam.Filters.Add(new QueryFilter("FUseOrgIdName", QueryType.Contains, input.UseOrgIdName));

        // 查询排序
        var orderByCol = GetOrderBy(input, queryParam.FieldKeys);
        // When GetOrderBy yields null, the query falls back to ordering by stock code, so paging
        // always has a defined order. PageQuery gets "FID" and an empty string where the bill
        // services pass an entry-row key.
        queryParam.Orders.Add(orderByCol ?? new QueryOrder("FStockIdNumber"));

        // 服务器执行查询返回
        return await PageQuery(queryParam, "FID", "");
    }
    
    // This override throws instead of calling the base mapping, so no barcode can be built from a
    // stock-location row.
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        throw new NotSupportedException();
    }
    
    /// <summary>
    /// 打印模板数据集
    /// </summary>
    /// <param name="reportTemplate"></param>
    /// <param name="input"></param>
    [NonAction]
    public DataSet GetReportDataSet(SysReportTemplate reportTemplate, StringIdsInput input)
    {
        // Uses the same field keys as PageAsync, but fetches a single page of up to 10000 rows
        // restricted by an StdIn filter on FID to input.Ids. The interface method returns DataSet
        // synchronously, so the client call below is waited on with GetAwaiter().GetResult(),
        // which blocks the calling thread until K3 Cloud responds.
        var queryParam = new QueryBillParam
        {
            FormId = "BD_StockStockLoc", // 表单ID
            // 查询字段
            FieldKeys =
            [
                "FID", // 主键
                "FStockId", // 仓库ID
                "FStockIdNumber", // 仓库编码
                "FStockIdName", // 仓库名称
                "FStockLocId", // 仓位ID
                "FStockLocIdNumber", // 仓位编码
                "FStockLocIdName", // 仓位名称
                "FUseOrgId", // 使用组织ID
                "FUseOrgIdNumber", // 使用组织编码
                "FUseOrgIdName", // 使用组织名称
            ],
            PageNo = 1, PageSize = 10000,
            Filters =
            [
                new QueryFilter() { FieldKey = "FID", Op = QueryType.StdIn, Value = input.Ids }
            ],
        };
        // 查询排序
        queryParam.Orders.Add(new QueryOrder("FStockIdNumber"));
        // 服务器执行查询返回
        var rows = K3CloudInterface.GetK3CloudClient().QueryBillData(queryParam).GetAwaiter().GetResult();
        
        // 转换数据集
        var ds = new DataSet();
        // 一级数据表
        var dt = rows.ToDataTable();
        // A print template reading this DataSet sees the table under this name and the columns
        // under the Chinese names set below. Renaming any of them changes what a template has to
        // bind to.
        dt.TableName = "数据表";
        ds.Tables.Add(dt);
        // 数据表主键列
        dt.Columns["FId"]!.ColumnName = "主键Id";
        // Each rename goes through the null-forgiving column indexer. Every queried column must
        // therefore exist in the table built by ToDataTable, because a missing name returns null
        // and the assignment throws NullReferenceException.
        dt.Columns["FStockId"]!.ColumnName = "仓库Id";
        dt.Columns["FStockIdNumber"]!.ColumnName = "仓库编码";
        dt.Columns["FStockIdName"]!.ColumnName = "仓库名称";
        dt.Columns["FStockLocId"]!.ColumnName = "仓位Id";
        dt.Columns["FStockLocIdNumber"]!.ColumnName = "仓位编码";
        dt.Columns["FStockLocIdName"]!.ColumnName = "仓位名称";
        dt.Columns["FUseOrgId"]!.ColumnName = "使用组织Id";
        dt.Columns["FUseOrgIdNumber"]!.ColumnName = "使用组织编码";
        dt.Columns["FUseOrgIdName"]!.ColumnName = "使用组织名称";

        // The DataSet holds only this single table.
        return ds;
    }

}
