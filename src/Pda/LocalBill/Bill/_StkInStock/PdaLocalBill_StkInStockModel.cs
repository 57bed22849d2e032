/*
 * Provides the PDA local-bill model keyed "_StkInStock", typed over StkTask, StkInStock,
 * StkTaskEntry and StkInStockEntry. On initialization it runs the base setup, writes today's date
 * into the scan head and refreshes the display. When the bill type is needed it reads it back from
 * the scan head. The nested PdaSchema describes the head columns and barcode grid columns shown on
 * the PDA, and its BillLink names StkInStock as the destination.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkInStock;

/// <summary>
/// Config sets IsOverSourceItem and IsOverSourceQty to true and FirstStockType to Select, with a
/// fresh PdaSchema as BillSchema.
/// </summary>
public class PdaLocalBill_StkInStockModel : PdaLocalBillModel<StkTask, StkInStock, StkTaskEntry, StkInStockEntry>
{
    /// <summary>
    /// The service provider is only passed on to the base.
    /// </summary>
    public PdaLocalBill_StkInStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 唯一标识
    /// </summary>
    public override string Key { get; } = "_StkInStock";

    /// <summary>
    /// 配置
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(), //表结构定义
        BillParams = new PdaLocalBillModelParams
        {
            IsOverSourceItem = true,
            IsOverSourceQty = true,
            FirstStockType = FirstStockType.Select
        }
    };

    /// <summary>
    /// Base setup runs before the local data is read by TranId, and RefreshShow runs last so the
    /// display reflects the date just written.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        var pdaLocalBillData = GetPdaData(pdaData.TranId);
        // The key "date" matches the Fieldname of the first DestHead column. DateTime.Now.Date
        // drops the time of day, so a call at 14:35 stores midnight of the same day.
        SetScanHeadValue(pdaLocalBillData.TranId, "date", DateTime.Now.Date);
        RefreshShow(pdaData.TranId);
    }

    protected override Task<string> GetBillType(long tranId)
    {
        // Returns a completed task holding the value that the destBillTypeName lookup wrote into
        // ScanHead.DestBillType.
        return Task.FromResult(GetPdaData(tranId).ScanHead.DestBillType);
    }

    public override Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // Returns a completed task holding null for every input.
        return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Describes the layout the PDA renders for this bill: head columns, detail columns, barcode
    /// grid columns and the bill link.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// FieldDataKey and LookupDataKey are built with nameof, giving "ScanHead.Date" and
        /// "ScanHead.DestBillType", while the supplier key is written out as "ScanHead.Supplier".
        /// Each LookupMappings pair links a scan head field name with a field of the looked-up
        /// record. The bill type lookup also passes EntityName set to StkInStock.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } =
        [
            new()
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = $"{nameof(PdaLocalBillData.ScanHead)}.{nameof(PdaLocalBillData.ScanHead.Date)}"
            },
            new()
            {
                Fieldname = "destBillTypeName",
                Caption = L.Text["单据类型"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "BdBillTypeModel",
                    LookupDataKey =
                        $"{nameof(PdaLocalBillData.ScanHead)}.{nameof(PdaLocalBillData.ScanHead.DestBillType)}",
                    LookupMappings =
                    [
                        new(nameof(PdaLocalBillData.ScanHead.DestBillType), nameof(BdBillType.Number)),
                        new("DestBillTypeName", nameof(BdBillType.Name))
                    ],
                    Properties =
                    {
                        ["EntityName"] = nameof(StkInStock)
                    }
                }
            },
            new()
            {
                Fieldname = "supplierName",
                Caption = L.Text["供应商"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "BdSupplierModel",
                    LookupDataKey =
                        $"{nameof(PdaLocalBillData.ScanHead)}.Supplier",
                    LookupMappings =
                    [
                        new(nameof(PdaLocalBillData.ScanHead.SupplierId), nameof(BdSupplier.Id)),
                        new(nameof(PdaLocalBillData.ScanHead.SupplierNumber), nameof(BdSupplier.Number)),
                        new(nameof(PdaLocalBillData.ScanHead.SupplierName), nameof(BdSupplier.Name))
                    ]
                }
            }
        ];

        /// <summary>
        /// Has no initializer, so it stays null unless something assigns it.
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; set; }

        /// <summary>
        /// Only scanQty is editable, and it is bound through FieldDataKey to
        /// PdaBarcodeOutput.ScanQty. The qty column is read-only and id is hidden.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } =
        [
            new()
            {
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
                Fieldname = "material." + nameof(BdMaterial.Number),
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material." + nameof(BdMaterial.Name),
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["库区名称"],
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
                FieldDataKey = nameof(PdaBarcodeOutput.ScanQty)
            },
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <summary>
        /// SourceKey and SourceTitle are empty strings. DestKey is nameof(StkInStock), and
        /// DestTitle is localized through L.Text.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = nameof(StkInStock),
            DestTitle = L.Text["入库单"],
            Rob = 1
        };
    }
}
