/*
 * Holds the paging filter for verification-record details and a service that pages those records.
 * DetailPageAsync joins each record to its product, rule, product barcode, barcode record,
 * material barcode and that barcode's material. It applies the optional filters, projects flat
 * rows and pages them. The two overrides supply default search columns and default field names for
 * the custom query, with the field names limited to columns that exist in columnInfos.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application;

/// <summary>
/// 按线配件核对记录输入参数
/// </summary>
public class PrdPartsVerificationRecordInput : BasePageInput
{
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品编码
    /// </summary>
    public string ProductNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 产品规格
    /// </summary>
    public string ProductSpecification { get; set; }

    /// <summary>
    /// 产品码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 物料条码
    /// </summary>
    public string MaterialBarcode { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }
}

/// <summary>
/// 按线配件核对记录服务
/// </summary>
[ApiDescriptionSettings(Name = nameof(PrdPartsVerificationRecordService), Tags = new[] { "配件核对记录服务" }, Order = 100)]
public class PrdPartsVerificationRecordService : PrdBaseBillService<PrdPartsVerificationRecord>
{
    protected readonly UserManager _userManager;
    // Both arguments go straight to the base bill service, which exposes the repository as Rep.
    public PrdPartsVerificationRecordService(IServiceProvider serviceProvider,
        SqlSugarRepository<PrdPartsVerificationRecord> rep) : base(serviceProvider, rep)
    {
        // Taken from the service provider instead of being a constructor parameter, so GetService
        // yields null when UserManager is not registered.
        _userManager = serviceProvider.GetService<UserManager>();
    }

    /// <summary>
    /// 按线配件核对明细分页
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("detailPage")]
    public async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> DetailPageAsync(PrdPartsVerificationRecordInput input)
    {
        // Aliases: a is the record, b its product material, c the rule, d the product barcode, e
        // the barcode record with the same Id as the record, f that record's barcode, and g f's
        // material. Left joins keep records with no match, with nulls in the joined columns. Each
        // filter runs only for a non-empty input and is a substring match, so Barcode "A1" matches
        // "XA12". A filter on a joined column drops rows where that join found nothing. Rows are
        // sorted by OrderBuilder(input), then paged by Page and PageSize.
        return await Rep.Change<PrdPartsVerificationRecord>().AsQueryable()
            .LeftJoin<BdMaterial>((a, b) => a.ProductId == b.Id)
            .LeftJoin<PrdPartsVerificationRule>((a, b, c) => c.Id == a.RuleId)
            .LeftJoin<BdBarcode>((a, b, c, d) => d.Id == a.BarcodeId)
            .LeftJoin<PrdPartsVerificationBarcodeRecord>((a, b, c, d, e) => e.Id == a.Id)
            .LeftJoin<BdBarcode>((a, b, c, d, e, f) => f.Id == e.BarcodeId)
            .LeftJoin<BdMaterial>((a, b, c, d, e, f, g) => g.Id == f.MaterialId)
            .WhereIF(!string.IsNullOrEmpty(input.ProductName), (a, b, c, d, e, f, g) => b.Name.Contains(input.ProductName))
            .WhereIF(!string.IsNullOrEmpty(input.ProductNumber), (a, b, c, d, e, f, g) => b.Number.Contains(input.ProductNumber))
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), (a, b, c, d, e, f, g) => d.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (a, b, c, d, e, f, g) => g.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, d, e, f, g) => g.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialBarcode), (a, b, c, d, e, f, g) => f.Barcode.Contains(input.MaterialBarcode))
            .WhereIF(!string.IsNullOrEmpty(input.BillNo), (a, b, c, d, e, f, g) => c.BillNo.Contains(input.BillNo))
            .Select<dynamic>((a, b, c, d, e, f, g) => new
            {
                a.Id,
                ProductNumber = b.Number,
                ProductName = b.Name,
                c.BillNo,
                c.Name,
                a.CreateTime,
                a.CreateUserName,
                ProductBarcode = d.Barcode,
                MaterialBarcode = f.Barcode,
                MaterialNumber = g.Number,
                MaterialName = g.Name,
                f.Qty,
            })
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    // Default filter controls for the custom query; unlike the field names below, these are not
    // checked against columnInfos.
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // nameof yields only the member name, so mixing PrdPartsVerification and
        // PrdPartsVerificationRecord still gives plain names such as "BillNo". Text fields use
        // Like with an input box, and Date uses Between with a date range.
        return [
         new(){FieldName = nameof(PrdPartsVerification.BillNo), Op =DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
        new(){FieldName = nameof(PrdPartsVerificationRecord.Date), Op =DataQueryOp.Between,InputCtrl=InputCtrlType.DateRange},
        new(){FieldName = nameof(PrdPartsVerificationRecord.MaterialNumber), Op =DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
        new(){FieldName = nameof(PrdPartsVerificationRecord.MaterialName), Op =DataQueryOp.Like,InputCtrl=InputCtrlType.Input},
        ];
    }

    // Default visible columns, kept in the listed order.
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Where(columnInfos.ContainsKey) drops names absent from columnInfos. If "BatchNo" has no
        // entry, the result skips it and keeps the other eleven.
        return new List<string>([
        nameof(PrdPartsVerification.BillNo),
         nameof(PrdPartsVerification.Date),
         nameof(PrdPartsVerification.DocumentStatus),
         nameof(PrdPartsVerification.Status),
         nameof(PrdPartsVerification.MaterialNumber),
         nameof(PrdPartsVerification.MaterialName),
         nameof(PrdPartsVerification.MaterialSpecification),
         nameof(PrdPartsVerification.BatchNo),
         nameof(PrdPartsVerification.UnitNumber),
         nameof(PrdPartsVerification.UnitName),
         nameof(PrdPartsVerification.Qty),
         nameof(PrdPartsVerification.UpdateTime),
        ]).Where(columnInfos.ContainsKey).ToList();
    }
}
