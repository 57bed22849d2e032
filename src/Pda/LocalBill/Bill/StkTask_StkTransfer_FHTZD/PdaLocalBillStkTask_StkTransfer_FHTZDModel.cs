/*
 * Configures a PDA stock-transfer bill that is scanned against a task. It defines the head,
 * barcode and summary fields, the scan operations and the link from a task source to a transfer
 * destination. Before a barcode is matched, the scan head must hold a destination area, and the
 * source must not be the same area and location as the destination. The source comes from the
 * barcode's own area when it has one, otherwise from the head. After a match, a barcode carrying
 * an area becomes the head's new source, and the head's source and destination are copied as
 * strings onto every barcode of the matched detail. GetBill also records one ProjIngredient row
 * per bill, with the current user, the first time that bill is loaded.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_FHTZD;

/// <summary>
/// Reuses the stock-transfer model and changes only the key, schema, scan operations, barcode
/// checks, submit checks and bill loading.
/// </summary>
public class PdaLocalBillStkTask_StkTransfer_FHTZDModel : PdaLocalBillStkTask_StkTransferModel
{
    public override string Key { get; } = "StkTask_StkTransfer_FHTZD";
    /// <summary>
    /// The summary field names include the source and destination area and location fields next to
    /// the material, unit, batch and source-bill fields. These names match the CalcBarcode
    /// properties that AfterMatchingBarcode fills.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
    {
        BillSchema = new ProjPdaSchema(),
        BillParams = new PdaLocalBillModelParams()
        {
            SummaryBillFields = new List<PdaLocalBillSummaryBillField>()
            {
                new() { FieldName = "MaterialId" },
                new() { FieldName = "MaterialNumber" },
                new() { FieldName = "MaterialName" },
                new() { FieldName = "UnitId" },
                new() { FieldName = "UnitNumber" },
                new() { FieldName = "UnitName" },
                new() { FieldName = "BatchNo" },
                new() { FieldName = "ProduceDate" },
                new() { FieldName = "ExpPeriod" },
                new() { FieldName = "ExpUnit" },
                new() { FieldName = "ExpiryDate" },
                new() { FieldName = "SrcWhAreaId" },
                new() { FieldName = "SrcWhAreaNumber" },
                new() { FieldName = "SrcWhAreaName" },
                new() { FieldName = "SrcWhLocId" },
                new() { FieldName = "SrcWhLocNumber" },
                new() { FieldName = "SrcWhLocName" },
                new() { FieldName = "DestWhAreaId" },
                new() { FieldName = "DestWhAreaNumber" },
                new() { FieldName = "DestWhAreaName" },
                new() { FieldName = "DestWhLocId" },
                new() { FieldName = "DestWhLocNumber" },
                new() { FieldName = "DestWhLocName" },
                new() { FieldName = "SrcBillId" },
                new() { FieldName = "SourceBillEntryId" },
                new() { FieldName = "SrcBillKey" }
            }
        }
    };

    public PdaLocalBillStkTask_StkTransfer_FHTZDModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }

    /// <summary>
    /// Replaces the inherited scan operations so that the list holds only the three added here, in
    /// this order.
    /// </summary>
    public override void Initialization()
    {
        // The base runs first, so anything it put into ScanBarcodeOperations is removed by the
        // Clear that follows.
        base.Initialization();

        Config.BillParams.ScanBarcodeOperations.Clear();
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);

        // Adds a "stock" cell attribute to the display state of this transaction once the base has
        // set up the bill data.
        GetPdaShow(pdaData.TranId).CellAttributes.Add(new PdaCellAttributes("stock", true, false));
    }

    /// <summary>
    /// Rejects a scan before matching when no destination area is chosen, or when the transfer
    /// would start and end at the same area and location. Throwing here stops the barcode from
    /// being matched at all.
    /// </summary>
    protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        // The inherited checks run before the ones below, so their errors take precedence.
        base.BeforeMatchingBarcode(tranId, barcode);

        var pdaData = GetPdaData(tranId);
        // The destination area is required in every case, even when the barcode supplies its own
        // source area.
        if (IsEmptyValue(pdaData.ScanHead["DestWhAreaId"]))
        {
            throw Oops.Bah(L.Text["请先选择调入库区"]);
        }

        // A null or zero area id both count as "no area", so the source must then come from the
        // scan head.
        if (barcode.WhAreaId is null or default(long))
        {
            if (IsEmptyValue(pdaData.ScanHead["SrcWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调出库区"]);
            }

            // Ids are compared as strings with null turned into "". For example, head source area
            // 12 and destination area 12, with both location ids null, gives "" == "" for the
            // locations and throws. An area without locations therefore counts as the same place.
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? ""))
            {
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? ""))
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }
        else
        {
            // The barcode's own area and location stand in for the source here, while the head's
            // source fields are ignored. A nullable id with no value formats as "", so it matches
            // a null destination location.
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (barcode.WhAreaId.ToString() ?? ""))
            {
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (barcode.WhLocId.ToString() ?? ""))
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }
    }

    /// <summary>
    /// Writes the source and destination of the scan head onto the matched barcode and onto every
    /// barcode grouped under the same detail, so they all carry one shared pair of locations.
    /// </summary>
    protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
    {
        base.AfterMatchingBarcode(tranId, pdaBarcode);

        var pdaData = GetPdaData(tranId);
        // First throws if BarcodeList holds no entry with this DetailId.
        var pdaLocalBillBarcode = pdaData.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);

        var pdaMaterialIncludeBarcodeList = new List<PdaLocalBillBarcode>();
        // Collects the barcode of each entry, across all details, whose DetailId equals the
        // matched one. The matched barcode can appear here too.
        foreach (var dic in pdaData.DetailIncludeBarcodes)
        {
            foreach (var item in dic.Value)
            {
                if (item.PdaBarcode.DetailId == pdaBarcode.DetailId)
                {
                    pdaMaterialIncludeBarcodeList.Add(item.PdaBarcode);
                }
            }
        }

        // When the scanned barcode has an area, the head's source is overwritten with it. Later
        // barcodes without an area then use this location. This step reads WhArea, so it must be
        // loaded whenever WhAreaId is set; a missing WhLoc leaves the location empty.
        if (!IsEmptyValue(pdaLocalBillBarcode.Barcode.WhAreaId))
        {
            pdaData.ScanHead["SrcWhAreaId"] = pdaLocalBillBarcode.Barcode.WhAreaId;
            pdaData.ScanHead["SrcWhAreaNumber"] = pdaLocalBillBarcode.Barcode.WhArea.Number;
            pdaData.ScanHead["SrcWhAreaName"] = pdaLocalBillBarcode.Barcode.WhArea.Name;
            pdaData.ScanHead["SrcWhLocId"] = pdaLocalBillBarcode.Barcode.WhLocId;
            pdaData.ScanHead["SrcWhLocNumber"] = pdaLocalBillBarcode.Barcode.WhLoc?.Number;
            pdaData.ScanHead["SrcWhLocName"] = pdaLocalBillBarcode.Barcode.WhLoc?.Name;
            // The combined label is "AreaName[LocName]". A barcode with an area "A1" and no
            // location gives "A1[]".
            pdaData.ScanHead["SrcWhAreaLoc"] = $"{pdaLocalBillBarcode.Barcode.WhArea.Name}[{pdaLocalBillBarcode.Barcode.WhLoc?.Name}]";
        }

        // The head has already been updated, so barcodes scanned earlier for this detail are
        // overwritten with the latest source, even if they came from another area.
        foreach (var barcode in pdaMaterialIncludeBarcodeList)
        {
            // Every value is stored as a string, and a missing or null head entry becomes "".
            barcode.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            barcode.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            barcode.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            barcode.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            barcode.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            barcode.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";

            barcode.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            barcode.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            barcode.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            barcode.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            barcode.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            barcode.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }

        // The matched barcode is updated directly as well, so it gets the values even if it is not
        // among the collected list. If it is in the list, the same values are written twice.
        pdaLocalBillBarcode.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";

        pdaLocalBillBarcode.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        pdaLocalBillBarcode.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }

    /// <summary>
    /// The empty body means the inherited submit checks do not run for this bill.
    /// </summary>
    protected override void VerifySubmit(long tranId)
    {
    }

    /// <summary>
    /// Loads the bill through the base first, then makes sure one ProjIngredient row exists for it.
    /// The loaded object is returned whether or not a row was added.
    /// </summary>
    public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
    {
        // If the base load throws, nothing below runs, so no ProjIngredient row is written for a
        // bill that failed to load.
        object billObj = await base.GetBill(input, isException);
        // long.Parse throws when the id is not a plain integer.
        long billId = long.Parse(input.Id);

        var rep = App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);
        // An existing row for this bill stops the insert, so reloading the bill adds no
        // duplicates. The stored user stays the one who loaded it first.
        bool isAny = await rep.IsAnyAsync(r => r.BillId == billId);
        if (isAny)
        {
            return billObj;
        }

        // The new row records only the bill id and the current user's id and name.
        await rep.InsertAsync(new ProjIngredient()
        {
            BillId = billId,
            UserId = CurUserId,
            UserName = CurUserName
        });

        return billObj;
    }

    /// <summary>
    /// Describes the screen layout: head lookups, barcode grid columns and the
    /// source-to-destination bill link.
    /// </summary>
    public class ProjPdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// BillDetail has no initializer, so it stays null.
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; }
        /// <summary>
        /// Each area-and-location lookup writes its chosen WhArea and WhLoc values into the
        /// matching Src or Dest keys of ScanHead. BeforeMatchingBarcode and AfterMatchingBarcode
        /// read those keys.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            { Fieldname = "srcWhAreaLoc", Caption = L.Text["调出库区库位"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdWhAreaLocModel", LookupDataKey = "ScanHead.SrcWhAreaLoc",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("SrcWhAreaId", "WhAreaId"),
                        new PdaLookupMapping("SrcWhAreaNumber", "WhAreaNumber"),
                        new PdaLookupMapping("SrcWhAreaName", "WhAreaName"),
                        new PdaLookupMapping("SrcWhLocId", "WhLocId"),
                        new PdaLookupMapping("SrcWhLocNumber", "WhLocNumber"),
                        new PdaLookupMapping("SrcWhLocName", "WhLocName"),
                        new PdaLookupMapping("SrcWhAreaLoc", "WhAreaLoc"),
                    }
                }
            },
            new PdaLocalBillColumn()
            { Fieldname = "destWhAreaLoc", Caption = L.Text["调入库区库位"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdWhAreaLocModel", LookupDataKey = "ScanHead.DestWhAreaLoc",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("DestWhAreaId", "WhAreaId"),
                        new PdaLookupMapping("DestWhAreaNumber", "WhAreaNumber"),
                        new PdaLookupMapping("DestWhAreaName", "WhAreaName"),
                        new PdaLookupMapping("DestWhLocId", "WhLocId"),
                        new PdaLookupMapping("DestWhLocNumber", "WhLocNumber"),
                        new PdaLookupMapping("DestWhLocName", "WhLocName"),
                        new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc"),
                    }
                }
            },
            new PdaLocalBillColumn()
            { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
        };

        /// <summary>
        /// Only the scan quantity is editable. It is bound through FieldDataKey "ScanQty", while
        /// the barcode's own quantity is shown read-only beside it.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "material.Number", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "material.Name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "whAreaName", Caption = L.Text["库区名称"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "whLocName", Caption = L.Text["仓位名称"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new PdaLocalBillColumn()
            { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true,
                Lookup = null
            },
        };

        /// <summary>
        /// Links a StkTask source bill to a StkTransfer destination bill, with the captions shown
        /// for each.
        /// </summary>
        public PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "StkTask",
            SourceTitle = L.Text["任务"],
            DestKey = "StkTransfer",
            DestTitle = L.Text["库存调拨单"],
            Rob = 1
        };
    }

}
