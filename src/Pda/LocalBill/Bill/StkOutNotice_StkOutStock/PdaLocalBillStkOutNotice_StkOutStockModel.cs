/*
 * Drives the handheld screen that builds a sales stock-out (StkOutStock) from a delivery notice
 * (StkOutNotice). Config supplies the page schema: editable target-head fields bound to ScanHead
 * paths, with customer and department chosen through lookups, a barcode list where only scanQty
 * can be edited, and a link from the notice key to the stock-out key. State for each session is
 * fetched by TranId through GetPdaData and GetPdaShow. Initialization defaults the head date to
 * today, then refreshes the display. Source notices can be browsed page by page, or looked up by
 * number and then loaded through GetBill.
 */
using Admin.NET.Core;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using NewLife;
using System.Dynamic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock;

/// <summary>
/// 发货通知单生成销售出库单
/// </summary>
public class PdaLocalBillStkOutNotice_StkOutStockModel(IServiceProvider serviceProvider) : PdaLocalBillModel<StkOutNotice, StkOutStock, StkOutNoticeEntry, StkOutStockEntry>(serviceProvider)
{
    /// <inheritdoc />
    public override string Key { get; } = "StkOutNotice_StkOutStock";

    /// <summary>
    /// 单据配置
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema { },
        BillParams = new PdaLocalBillModelParams
        {
        }
    };

    /// <summary>
    /// 页面配置
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<PdaLocalBillColumn>? BillDetail { get; set; }

        /// <summary>
        /// 目标单据头
        /// </summary>
        public List<PdaLocalBillColumn>? DestHead { get; set; } = new()
        {
            new() { Fieldname = "date",  Caption=L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null , FieldDataKey = "ScanHead.Date"},
            new() { Fieldname = "customerName",  Caption=L.Text["客户"], Type = "lookup", Readonly = false,IsShow = true, Lookup = new() { LookupKey = "BdCustomerModel", LookupDataKey = "ScanHead.Customer",LookupMappings = new() { new PdaLookupMapping( "CustomerId", "Id"), new PdaLookupMapping( "CustomerNumber", "Number"), new PdaLookupMapping( "CustomerName", "Name") } } },
            new() { Fieldname = "departmentName",  Caption=L.Text["部门"], Type = "lookup", Readonly = false,IsShow = true, Lookup = new() { LookupKey = "BdDepartmentModel", LookupDataKey = "ScanHead.Department",LookupMappings = new() { new PdaLookupMapping( "DepartmentId", "Id"), new PdaLookupMapping( "DepartmentNumber", "Number"), new PdaLookupMapping( "DepartmentName", "Name") } } },
        };

        /// <summary>
        /// 条码清单
        /// </summary>
        public List<PdaLocalBillColumn>? Barcode { get; set; } = new()
        {
            new() { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
            new() { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },

            new() { Fieldname = "material.Number", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
            new() { Fieldname = "material.Name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
            new() { Fieldname = "whAreaName", Caption = L.Text["库区名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
            new() { Fieldname = "whLocName", Caption = L.Text["仓位名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
            new() { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanQty" },
            new() { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null },
        };

        /// <summary>
        /// 单据链接
        /// </summary>
        public PdaBillLink? BillLink { get; set; } = new() { SourceKey = "StkOutNotice", SourceTitle = L.Text["发货通知单"], DestKey = "StkOutStock", DestTitle = L.Text["出库单"], Rob=1};
    }

    /// <inheritdoc />
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The base initialization runs first, so the date set below replaces any value the base
        // step writes to the same field.
        base.BillDataInitialization(pdaData);

        var data = GetPdaData(pdaData.TranId);
        // Stores the local date with the time cut off, so 14:35 becomes 00:00 of the same day. The
        // "date" field matches the DestHead column bound to ScanHead.Date.
        SetScanHeadValue(data.TranId, "date", DateTime.Now.Date);

        // Refreshes after the default date is set, so the first display already includes it.
        RefreshShow(pdaData.TranId);
    }

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // Pages over all source notices with no filter or sort added here. input.Page and
        // input.PageSize are passed through unchanged.
        var list = await SourceRep.AsQueryable().ToPagedListAsync(input.Page, input.PageSize);
        // Each notice becomes one lookup row. With BillNo "A1" and EsBillNo "B2" the title is
        // "A1[B2]". The subtitle is the date formatted as yyyy-MM-dd, or null when Date is null.
        // The paging totals are copied across as they are.
        return new SqlSugarPagedList<PdaLookupOutput>
        {
            Items = list.Items.Select(r => new PdaLookupOutput { Key = r.Id.ToString() ?? "", Title = $"{r.BillNo}[{r.EsBillNo}]", SubTitle = r.Date?.ToString("yyyy-MM-dd") }).ToList(),
            Total = list.Total,
            Page = list.Page,
            PageSize = list.PageSize,
            TotalPages = list.TotalPages
        };
    }

    /// <inheritdoc />
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        var data = GetPdaData(tranId);
        // Replaces the SourceBill list set by the base refresh with one entry per source head,
        // such as "A1 - B2". EsSrcBillNo is read through the indexer; the link configuration fills
        // it from the notice's EsBillNo.
        GetPdaShow(tranId).SourceBill = data.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    /// <inheritdoc />
    public override async Task<object?> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // The number typed in may be either BillNo or EsBillNo. The first notice that matches
        // either one is taken.
        var sour = await SourceRep.AsQueryable().FirstAsync(r => r.BillNo == input.BillNo || r.EsBillNo == input.BillNo);

        if (sour == null)
        {
            // An unknown number yields null rather than an error.
            return null;
        }

        // Loads the found notice by its Id through GetBill, with the lookup fields and DetailIndex
        // left null and IsLocalBill false. Key and TranId are carried over from the request.
        return await GetBill(new() { Key = input.Key, TranId = input.TranId, LookupDataKey = null, LookupKey = null, Id = sour.Id.ToString() ?? "", DetailIndex = null, IsLocalBill = false }, true);
    }
}
