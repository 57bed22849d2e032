/*
 * Drives the handheld screen for receiving a stock-in notice into a stock-in bill. The screen is
 * keyed by the same string as the link configuration. QueryBillList and GetBillForBillNo find a
 * notice, and GetBill loads it. AfterSetSourceInfo then checks the source bill type and writes its
 * name into the scan head. RefreshShow rebuilds the list of source bills on display. All state is
 * reached by tranId, through GetPdaData, GetPdaShow and SetScanHeadValue. PdaSchema describes the
 * head fields, the barcode columns and the source-to-target link that the screen renders.
 */
using Lanvirex.Application.Bd.Model;
using Admin.NET.Core;
using Furion.FriendlyException;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;

/// <summary>
/// The generic arguments give the source bill, the target bill and their entry types, in that
/// order.
/// </summary>
public class PdaLocalBillStkInNotice_StkInStockModel
    : PdaLocalBillModel<StkInNotice, StkInStock, StkInNoticeEntry, StkInStockEntry>
{
    public override string Key { get; } = "StkInNotice_StkInStock";

    /// <summary>
    /// The schema object and FirstStockType.Select are fixed when each instance is created.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams
        {
            FirstStockType = FirstStockType.Select
        }
    };

    public PdaLocalBillStkInNotice_StkInStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Runs base initialization, defaults the scan head "date" field, and then refreshes the
    /// display so the new date is shown. DateTime.Now.Date drops the time of day, so the local date
    /// is stored at midnight.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        var data = GetPdaData(pdaData.TranId);
        SetScanHeadValue(data.TranId, "date", DateTime.Now.Date);
        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// 查询业务单据数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // Only approved notices are offered; newest first by Id.
        var source = await SourceRep.AsQueryable()
            .Where(r => r.DocumentStatus == DocumentStatus.Approved)
            .OrderByDescending(r => r.Id)
            .ToPagedListAsync(input.Page, input.PageSize);
        // Page, PageSize, Total and TotalPages are copied unchanged, so the client pages through
        // the source query as it stands. Title is "BillNo[EsBillNo]", and a null EsBillNo
        // interpolates as empty, giving, for example, "R1[]". Key is the Id as text, which is the
        // form GetBill later receives as Id.
        return new SqlSugarPagedList<PdaLookupOutput>
        {
            Page = source.Page,
            PageSize = source.PageSize,
            Total = source.Total,
            TotalPages = source.TotalPages,
            Items = source.Items.Select(r => new PdaLookupOutput
            {
                Key = $"{r.Id}",
                Title = $"{r.BillNo}[{r.EsBillNo}]",
                SubTitle = $"{r.Date:yyyy-MM-dd}"
            }).ToList()
        };
    }

    /// <summary>
    /// 刷新输出结果
    /// </summary>
    /// <param name="tranId"></param>
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);

        // Runs after base.RefreshShow and replaces SourceBill outright, giving one "SrcBillNo -
        // EsSrcBillNo" line per source head. EsSrcBillNo is read through the row indexer.
        var data = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        // 提供来源单信息
        show.SourceBill = data.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    /// <summary>
    /// 按单据编号或外部单据编号加载通知单
    /// </summary>
    public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // A single input is matched against both BillNo and EsBillNo, so the operator can type
        // either number. The query gives no ordering, so if several rows match, the one returned
        // depends on the database.
        var notice = await SourceRep.AsQueryable()
            .FirstAsync(r => r.BillNo == input.BillNo || r.EsBillNo == input.BillNo)
            ;
        // When no notice matches, null is returned without calling GetBill.
        if (notice == null) return null;
        // Reuses the lookup-selection path, passing the notice Id as text with IsLocalBill false.
        // Lookup keys and detail index are left null because no lookup row was picked.
        return (await GetBill(new PdaLocalBillLookSelectInput()
        {
            Key = input.Key,
            TranId = input.TranId,
            LookupDataKey = null,
            LookupKey = null,
            Id = notice.Id.ToString(),
            DetailIndex = null,
            IsLocalBill = false
        }, true));
    }

    /// <summary>
    /// Returns without doing anything when there are no source heads or no source details. Only the
    /// first detail's SrcBillKey is used, so all details are taken to share one bill type.
    /// </summary>
    public override void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands,
        List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode barcode)
    {
        if (hands.Count <= 0) return;
        if (sourceDetails.Count <= 0) return;
        var billKey = sourceDetails[0].SrcBillKey;
        if (string.IsNullOrEmpty(billKey))
        {
            // An empty bill type stops processing with a localized error before any head value is
            // set.
            throw Oops.Bah("单据类型为空".L());
        }

        // The StkBillType is matched on both EntityName StkInNotice and Number, so a code with the
        // same Number under another entity is not picked up. The Name found is written to the
        // "billtypename" head field.
        var billType = Furion.App.GetService<SqlSugarRepository<StkBillType>>(ServiceProvider).GetFirst(r =>
            r.EntityName == nameof(StkInNotice)
            && r.Number == billKey);
        SetScanHeadValue(tranId, "billtypename", billType.Name);
    }

    /// <summary>
    /// BillDetail has no initializer, so it stays null unless something assigns it.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
    {
        public List<PdaLocalBillColumn> BillDetail { get; set; }

        /// <summary>
        /// The date column writes to ScanHead.Date, which is the field BillDataInitialization
        /// defaults. The supplier lookup copies the Id, Number and Name of the chosen row into
        /// SupplierId, SupplierNumber and SupplierName, which are the head fields that
        /// SubmitMappings and Mappings use.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } =
        [
            new PdaLocalBillColumn()
            {
                Fieldname = "date",
                Caption = "日期".L(),
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "supplierName",
                Caption = "供应商".L(),
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = nameof(BdSupplierModel),
                    LookupDataKey = "ScanHead.Supplier",
                    LookupMappings =
                    [
                        new PdaLookupMapping("SupplierId", "Id"),
                        new PdaLookupMapping("SupplierNumber", "Number"),
                        new PdaLookupMapping("SupplierName", "Name")
                    ]
                }
            }
        ];

        /// <summary>
        /// Grid columns for scanned barcodes. Only scanQty is editable, and it is bound to ScanQty,
        /// the field submitted as the entry quantity. qty shows the barcode's own quantity and is
        /// read-only.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } =
        [
            new PdaLocalBillColumn()
            {
                // The barcode Id is hidden from view but still kept as a column.
                Fieldname = "id",
                Caption = "条形码内码".L(),
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "barcode",
                Caption = "条形码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Number",
                Caption = "物料代码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Name",
                Caption = "物料名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whAreaName",
                Caption = "库区名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whLocName",
                Caption = "仓位名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "scanQty",
                Caption = "数量".L(),
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "qty",
                Caption = "条码数量".L(),
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <summary>
        /// Ties the source key StkInNotice to the destination key StkInStock, using the entity
        /// names of the model's generic source and target types.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new PdaBillLink
        {
            SourceKey = nameof(StkInNotice),
            SourceTitle = "收料通知单".L(),
            DestKey = nameof(StkInStock),
            DestTitle = "入库单".L(),
            Rob = 1
        };
    }
}
