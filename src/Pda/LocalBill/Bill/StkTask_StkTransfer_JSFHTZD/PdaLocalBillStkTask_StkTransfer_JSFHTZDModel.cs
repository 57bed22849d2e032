/*
 * Drives PDA scanning for a stock transfer bill created from a task, linking "StkTask" to
 * "StkTransfer". Initialization swaps in three scan operations, and the nested schema defines
 * header lookups that fill the source and destination area and location keys in ScanHead. Before a
 * barcode is matched, those keys are checked so the destination never equals the source. After a
 * match, the barcode's own area and location become the source, and the header values are copied
 * onto every barcode of the same detail. Opening a bill records the first user who opened it, and
 * the bill list shows that user as the picker.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_JSFHTZD;

/// <summary>
/// 调拨单接收废弃类别通知单
/// </summary>
public class PdaLocalBillStkTask_StkTransfer_JSFHTZDModel: PdaLocalBillStkTask_StkTransferModel
{
    /// <summary>
    /// Identifies this model among local bill models; it must differ from the base transfer model's
    /// key so both can be registered side by side.
    /// </summary>
    public override string Key { get; } = "StkTask_StkTransfer_JSFHTZD";

    /// <summary>
    /// Replaces the inherited config with a new schema and a fixed list of summary field names. The
    /// list covers material, unit, batch and expiry data, source and destination area and location,
    /// and source bill references.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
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
                new() { FieldName = "SrcBillKey" },
            }
        }
    };

    public PdaLocalBillStkTask_StkTransfer_JSFHTZDModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Runs the base setup first so that the replacement below acts on the config it has filled in.
    /// </summary>
    public override void Initialization()
    {
        base.Initialization();
        // Clearing drops every scan operation the base registered; only the three added below
        // remain, stored in this order.
        Config.BillParams.ScanBarcodeOperations.Clear();
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        // Adds a cell attribute named "stock" to the transaction's display; this runs after base
        // data setup so the display object already exists.
        GetPdaShow(pdaData.TranId).CellAttributes.Add(new PdaCellAttributes("stock", true, false));
    }

    /// <summary>
    /// 扫码条码前事件。
    /// 如果入库库区为空，或者入库库区 == 出库库区，则禁止保管员 扫描条码
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    /// <exception cref="Furion.FriendlyException.AppFriendlyException"></exception>
    protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        // Base checks run first, and any exception they throw stops the area checks below.
        base.BeforeMatchingBarcode(tranId, barcode);
        var pdaData = GetPdaData(tranId);
        // A destination area is always required, whether or not the barcode carries its own area.
        if (IsEmptyValue(pdaData.ScanHead["DestWhAreaId"]))
        {
            throw Oops.Bah(L.Text["请先选择调入库区"]);
        }
        // With no area on the barcode, the header's source area is the real source. With an area
        // on the barcode, the barcode's area and location are the source instead.
        if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
        {
            if (IsEmptyValue(pdaData.ScanHead["SrcWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调出库区"]);
            }
            // Ids are compared as strings, with null treated as "". Example: destination area 5,
            // location 12 and source area 5, location 12 is rejected, while area 5, location 13
            // passes. If both locations are empty and the areas match, "" == "" also rejects.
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
            // Compares the destination with the barcode's own area and location, because
            // AfterMatchingBarcode will overwrite the header source with these values.
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (barcode.WhAreaId.ToString() ?? ""))
            {
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (barcode.WhLocId.ToString() ?? ""))
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }
    }

    #region 新扫码框架
    /// <summary>
    /// Runs after the base match has placed the barcode. It rewrites the location fields of each
    /// barcode that shares the matched detail, so all of them carry the same source and
    /// destination.
    /// </summary>
    protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
    {
        base.AfterMatchingBarcode(tranId, pdaBarcode);
        var pdaData = GetPdaData(tranId);
        // Takes the first list entry with this DetailId, which may not be the same object as
        // pdaBarcode; First throws if none exists.
        var mainBarcode = pdaData.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);
        var otherBarcodes = new List<PdaLocalBillBarcode>();
        // Collects every barcode under any detail key whose DetailId matches, so items nested
        // under other entries are updated too. The main barcode may appear here as well, and is
        // then written twice with the same values.
        foreach(var kv in pdaData.DetailIncludeBarcodes)
        {
            foreach(var kv2 in kv.Value)
            {
                if(kv2.PdaBarcode.DetailId == pdaBarcode.DetailId)
                {
                    otherBarcodes.Add(kv2.PdaBarcode);
                }
            }
        }
        // Source fields in ScanHead are overwritten only when the barcode carries an area.
        // Otherwise, the values the user chose in the header lookup stay in place.
        if (!IsEmptyValue(mainBarcode.Barcode.WhAreaId))
        {
            pdaData.ScanHead["SrcWhAreaId"] = mainBarcode.Barcode.WhAreaId;
            // WhArea is read without a null check, so it must be loaded whenever WhAreaId is
            // non-empty. WhLoc may be absent, which leaves the location number and name null.
            pdaData.ScanHead["SrcWhAreaNumber"] = mainBarcode.Barcode.WhArea.Number;
            pdaData.ScanHead["SrcWhAreaName"] = mainBarcode.Barcode.WhArea.Name;

            pdaData.ScanHead["SrcWhLocId"] = mainBarcode.Barcode.WhLocId;
            pdaData.ScanHead["SrcWhLocNumber"] = mainBarcode.Barcode.WhLoc?.Number;
            pdaData.ScanHead["SrcWhLocName"] = mainBarcode.Barcode.WhLoc?.Name;
            // Builds the display text "AreaName[LocName]"; a missing location yields "AreaName[]".
            // This is the value the source header lookup shows through its SrcWhAreaLoc data key.
            pdaData.ScanHead["SrcWhAreaLoc"] = mainBarcode.Barcode.WhArea.Name + "[" + mainBarcode.Barcode.WhLoc?.Name + "]";
        }
        foreach(var other in otherBarcodes)
        {
            // Header values are stored as strings, and null becomes "", so an unset location
            // appears as an empty id rather than null.
            other.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            other.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            other.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            other.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            other.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            other.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
            other.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            other.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            other.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            other.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            other.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            other.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }
        // The main barcode gets the same header snapshot as the others, so every barcode of the
        // detail ends up identical in these twelve fields.
        mainBarcode.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        mainBarcode.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }
    #endregion

    /// <summary>
    /// The empty body does not call the base, so no base submit validation runs for this model.
    /// </summary>
    protected override void VerifySubmit(long tranId)
    {

    }

    /// <summary>
    /// Nested schema used as BillSchema in Config. BillDetail has no initializer and stays null;
    /// the header and barcode columns are fixed lists built once per schema instance.
    /// </summary>
    public class ProjPdaSchema : IPdaLocalBillSchema, IPdaSchema
    {
        public List<PdaLocalBillColumn> BillDetail { get; }

        /// <summary>
        /// Holds two header lookup columns and a date column bound to ScanHead.Date.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn() {
                Fieldname = "srcWhAreaLoc",
                Caption = L.Text["调出库区库位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new()
                {
                    LookupKey = "BdWhAreaLocModel",
                    LookupDataKey = "ScanHead.SrcWhAreaLoc",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("SrcWhAreaId", "WhAreaId"),
                        new PdaLookupMapping("SrcWhAreaNumber", "WhAreaNumber"),
                        new PdaLookupMapping("SrcWhAreaName", "WhAreaName"),
                        new PdaLookupMapping("SrcWhLocId", "WhLocId"),
                        new PdaLookupMapping("SrcWhLocNumber", "WhLocNumber"),
                        new PdaLookupMapping("SrcWhLocName", "WhLocName"),
                        new PdaLookupMapping("SrcWhAreaLoc", "WhAreaLoc")
                    }
                }
            },
            new PdaLocalBillColumn() {
                Fieldname = "destWhAreaLoc",
                Caption = L.Text["调入库区库位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new()
                {
                    LookupKey = "BdWhAreaLocModel",
                    LookupDataKey = "ScanHead.DestWhAreaLoc",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("DestWhAreaId", "WhAreaId"),
                        new PdaLookupMapping("DestWhAreaNumber", "WhAreaNumber"),
                        new PdaLookupMapping("DestWhAreaName", "WhAreaName"),
                        new PdaLookupMapping("DestWhLocId", "WhLocId"),
                        new PdaLookupMapping("DestWhLocNumber", "WhLocNumber"),
                        new PdaLookupMapping("DestWhLocName", "WhLocName"),
                        new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc")
                    }
                }
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            }
        };

        /// <summary>
        /// Columns for each scanned barcode row. Only scanQty is editable, bound to ScanQty, and
        /// the id column is hidden.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            {
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Number",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Name",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whLocName",
                Caption = L.Text["仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Declares the link from the task bill to the stock transfer bill that this model
        /// produces.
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

    /// <summary>
    /// Lists only approved tasks of the request types of this model's link (QueryBillList(input, selector)).
    /// The subtitle joins date, work bill, work group, picker, customer and address on separate lines.
    /// </summary>
    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // Passes a selector that turns each source row into a lookup entry. The key is the row id,
        // and the title is the bill number followed by the source bill number in brackets.
        return await QueryBillList(input, r =>
        {
            // The subtitle runs one ProjIngredient query per listed row to find the picker. If no
            // record exists yet, meaning the bill has not been opened through GetBill, the picker
            // line is blank.
            return new PdaLookupOutput()
            {
                Key = r.Id.ToString() ?? "",
                Title = r.BillNo + "[" + r.SrcBillNo + "]",
                SubTitle = $"{r.Date:yyyy-MM-dd} - {r.WorkBillNo}\r\n班组: {r.WorkGroup}\r\n配料人: {App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider).GetFirst(u => u.BillId == r.Id)?.UserName}\r\n客户: {r.CustomerName}\r\n地址: {r.ReceiveAddress}",
            };
        });
    }

    public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
    {
        // Loads the bill through the base first, so a missing bill raises its error, when
        // isException is true, before any record is written.
        var rs = await base.GetBill(input, isException);
        // input.Id must be numeric; long.Parse throws a FormatException otherwise.
        var billId = long.Parse(input.Id);
        var rep = App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);
        // Only the first opener is recorded. Later calls by any user return the bill without
        // changing the stored user, so QueryBillList keeps showing that first user as the picker.
        if (await rep.IsAnyAsync(r => r.BillId == billId))
        {
            return rs;
        }
        // Records the current user against the bill id. This row supplies the picker name in the
        // list subtitle.
        await rep.InsertAsync(new ProjIngredient()
        {
            BillId = billId,
            UserId = CurUserId,
            UserName = CurUserName
        });

        return rs;
    }
}
