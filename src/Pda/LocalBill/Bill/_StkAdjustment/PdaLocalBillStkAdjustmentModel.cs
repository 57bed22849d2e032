/*
 * Defines the handheld local-bill model for stock adjustment, with stock tasks and their entries
 * as the source side and adjustment bills and entries as the target. On initialization it sets the
 * scan head date to today and refreshes the display. Each refresh lists the source heads as
 * "SrcBillNo - EsSrcBillNo". The bill type used on submit is read from the scan head's
 * DestBillType, which the user picks through the schema's lookup column; it is required. The
 * nested schema declares the head columns, the barcode grid columns and the link to the adjustment
 * bill.
 */
using Lanvirex.Application.Bd.Model;
namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment;

/// <summary>
/// 库存调整单
/// </summary>
public class PdaLocalBillStkAdjustmentModel : PdaLocalBillModel<StkTask, StkAdjustment, StkTaskEntry, StkAdjustmentEntry>
{
    /// <summary>
    /// 本地单据类型
    /// </summary>
    public override string Key { get; } = "_StkAdjustment";

    /// <inheritdoc />
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams { IsOverSourceItem = true, IsOverSourceQty = true },
    };

    /// <summary>
    /// The service provider is only handed to the base model; this class keeps no injected services
    /// of its own.
    /// </summary>
    public PdaLocalBillStkAdjustmentModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    #region 事件
    /// <inheritdoc />
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The base setup runs first, so the date written below is applied after it.
        base.BillDataInitialization(pdaData);

        var pdaLocalBillData = GetPdaData(pdaData.TranId);

        // Only the date part of the local clock is kept, so a scan at 14:35 stores midnight of
        // that day. The key "date" matches the Fieldname of the first head column in DestHead.
        SetScanHeadValue(pdaLocalBillData.TranId, "date", DateTime.Now.Date);

        // Refreshing here rebuilds the show object, including the source bill list, for this
        // transaction.
        RefreshShow(pdaData.TranId);
    }
    #endregion

    /// <inheritdoc />
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);

        var pdaLocalBillData = GetPdaData(tranId);
        var pdaLocalBillShow = GetPdaShow(tranId);

        // Produces one string per source head, using the indexer for EsSrcBillNo, which the link
        // parameters pair with the local bill's SrcBillNo. A head with SrcBillNo "A1" and
        // EsSrcBillNo "B2" shows as "A1 - B2". With no source heads, the list is empty.
        pdaLocalBillShow.SourceBill = pdaLocalBillData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    /// <inheritdoc />
    public override Task<object?> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // Looking up a bill by number is not supported here, so the task always completes with
        // null.
        return Task.FromResult<object?>(null);
    }

    protected override Task<string> GetBillType(long tranId)
    {
        var pdaLocalBillData = GetPdaData(tranId);

        // A null or empty DestBillType, as when the bill-type lookup was never used, stops the
        // submit with a localized message rather than returning an empty type.
        if (string.IsNullOrEmpty(pdaLocalBillData.ScanHead.DestBillType))
        {
            throw Oops.Bah("请选择单据类型".L());
        }

        return Task.FromResult(pdaLocalBillData.ScanHead.DestBillType);
    }

    /// <summary>
    /// BillDetail is left null, and BillLink has empty source keys while naming StkAdjustment as
    /// the destination.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// Head columns are an editable date bound to ScanHead.Date and a bill-type lookup on
        /// BdAdjustmentBillTypeModel that passes EntityName "StkAdjustment". The lookup copies the
        /// picked Number into DestBillType and Name into DestBillTypeName.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } = new()
        {
            new()
            {
                Fieldname = "date",
                Caption = "日期".L(),
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new()
            {
                Fieldname = "destBillTypeName",
                Caption = "单据类型".L(),
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = nameof(BdAdjustmentBillTypeModel),
                    LookupDataKey = "ScanHead.DestBillType",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("DestBillType", "Number"),
                        new("DestBillTypeName", "Name"),
                    },
                    Properties = { { "EntityName", "StkAdjustment" } }
                },
            },
        };

        /// <inheritdoc />
        public List<PdaLocalBillColumn>? BillDetail { get; set; }

        /// <summary>
        /// In the barcode grid only scanQty is editable, and it is bound to ScanQty. The id column
        /// is hidden. The qty column shows the barcode's own quantity read-only, next to the
        /// quantity being scanned.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } = new()
        {
            new()
            {
                Fieldname = "id",
                Caption = "条形码内码".L(),
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = "条形码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Number",
                Caption = "物料代码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Name",
                Caption = "物料名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "batchNo",
                Caption = "批号".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "produceDate",
                Caption = "生产日期".L(),
                Type = "date",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whAreaName",
                Caption = "库区名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whLocName",
                Caption = "库位名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "destWhAreaName",
                Caption = "调入库区名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "destWhLocName",
                Caption = "调入库位名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = "数量".L(),
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = "条码数量".L(),
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        };

        /// <inheritdoc />
        public PdaBillLink BillLink { get; set; } = new()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = nameof(StkAdjustment),
            DestTitle = "库存调整单".L(),
            Rob = 1,
        };
    }
}
