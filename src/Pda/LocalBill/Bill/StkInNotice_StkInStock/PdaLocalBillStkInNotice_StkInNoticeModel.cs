/*
 * Sets up the PDA screen for receiving-notice bills. When a transaction starts, it sets the
 * scan-head date to today and refreshes the display. It turns the base paged bill query into
 * lookup rows built from fresh repository reads. The nested PdaSchema declares the head columns,
 * the barcode columns and the bill link that the screen works from. The head date written during
 * initialization is the same "date" field that the first DestHead column shows. The scanQty column
 * is the only barcode column the user can edit.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;

/// <summary>
/// 收料通知=》外购入库
/// </summary>
public class PdaLocalBillStkInNotice_StkInNoticeModel : PdaLocalBillModel<StkInNotice, StkInNotice, StkInNoticeEntry, StkInNoticeEntry>
{
    /// <summary>
    /// 单据标识
    /// </summary>
    public override string Key { get; } = "StkInNotice_StkInNotice";
    /// <summary>
    /// 单据配置对象
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams()
        {
        },
    };

    /// <summary>
    /// Takes no dependencies of its own; the service provider goes straight to the base model,
    /// which owns Repository and the transaction helpers used below.
    /// </summary>
    public PdaLocalBillStkInNotice_StkInNoticeModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }


    /// <summary>
    /// 单据初始化
    /// </summary>
    /// <param name="pdaData"></param>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The base initialization runs first, so the default date set below is applied on top of
        // whatever the base prepares for this transaction and is not overwritten by it.
        base.BillDataInitialization(pdaData);
        // Looks up the transaction data by the incoming TranId; its TranId is what the head value
        // is written against.
        var tranData = GetPdaData(pdaData.TranId);

        // DateTime.Now.Date keeps only the local calendar day with the time set to midnight. The
        // key "date" matches the Fieldname of the first DestHead column, so the value shows up
        // there.
        SetScanHeadValue(tranData.TranId, "date", DateTime.Now.Date);

        // Refreshes after the head value is written so the screen shows the new date; calling it
        // earlier would show the date unset.
        RefreshShow(pdaData.TranId);
    }

    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // The base query decides paging and which bill ids make up this page; this method only
        // changes how each row is presented.
        var list = await base.QueryBillList(input);
        // On a null result, an empty page is built that echoes the requested Page and PageSize
        // with Total 0, so callers always get a non-null list.
        if (list == null)
        {
            // Items uses a collection expression, so the empty page has an empty list rather than
            // null.
            list = new SqlSugarPagedList<PdaLookupOutput>()
            {
                Items = [],
                Page = input.Page,
                PageSize = input.PageSize,
                Total = 0
            };
        }
        else
        {
            // Rebuilds Items from repository rows whose Id, as a string, matches a Key from the
            // base page; Page, PageSize and Total from the base result are kept. For example, base
            // keys "101" and "102" give rows titled "BillNo[EsBillNo]" with SubTitle such as
            // "2024-05-01". A key with no matching row simply drops out. A null Date gives a null
            // SubTitle.
            list.Items = (await base.Repository.GetListAsync(q => list.Items.Select(p => p.Key).Contains(q.Id.ToString()))).Select(p => new PdaLookupOutput()
            {
                Key = p.Id.ToString() ?? "",
                Title = $"{p.BillNo}[{p.EsBillNo}]",
                SubTitle = p.Date?.ToString("yyyy-MM-dd"),
            }).ToList();
        }

        // The list returned is either the empty page or the base page with its Items replaced.
        return list;
    }

    /// <summary>
    /// 配置单
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// 单据明细信息
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; set; }
        /// <summary>
        /// 单据信息
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } =
        [
            new()
            {
                // The date column is editable and bound through FieldDataKey to the Date field
                // under ScanHead. The supplier column that follows opens the BdSupplierModel
                // lookup and copies its Id, Number and Name into SupplierId, SupplierNumber and
                // SupplierName under the ScanHead supplier key.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = LocalBillConst.ScanHead + "." + LocalBillConst.Date
            },
            new()
            {
                Fieldname = "supplierName",
                Caption = L.Text["供应商"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdSupplierModel",
                    LookupDataKey = LocalBillConst.ScanHead + "." + LocalBillConst.Supplier,
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("SupplierId", "Id"),
                        new PdaLookupMapping("SupplierNumber", "Number"),
                        new PdaLookupMapping("SupplierName", "Name"),
                    }
                }
            },
        ];
        /// <summary>
        /// 明细条码(一维码)信息
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } =
        [
            new()
            {
                // The barcode columns are read-only display fields except scanQty, which is
                // editable and bound to "ScanQty" through FieldDataKey. The id column is kept but
                // hidden (IsShow false), and qty shows the barcode's own quantity beside the
                // scanned one.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Number",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Name",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whLocName",
                Caption = L.Text["仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        ];
        /// <summary>
        /// 单据的关联关系
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new PdaBillLink
        {
            SourceKey = HarbourConst.StkInNotice,
            SourceTitle = L.Text["收料通知单"],
            DestKey = HarbourConst.StkInNotice,
            DestTitle = L.Text["收料通知单"],
            Rob = 1
        };
    }

}
