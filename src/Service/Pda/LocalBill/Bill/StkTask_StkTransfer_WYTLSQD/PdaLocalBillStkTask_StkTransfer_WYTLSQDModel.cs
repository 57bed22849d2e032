/*
 * Sets up a handheld scanning bill that builds a stock transfer (StkTransfer) from a task source
 * (StkTask), on top of the base transfer model. Initialization swaps in its own ordered list of
 * scan operations. Each scanned barcode then passes BeforeMatchingBarcode, which checks the source
 * and destination areas and bins held in ScanHead. It then passes AfterMatchingBarcode, which
 * copies those head values onto the computed fields of the matched barcode and of every included
 * barcode with the same detail. Source bills are listed from SourceRep at status C, and opening
 * one stores at most one ingredient record per bill.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IServiceProvider = System.IServiceProvider;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkTransfer_WYTLSQD;

/// <summary>
/// 扫描库存调拨单
/// </summary>
public class PdaLocalBillStkTask_StkTransfer_WYTLSQDModel : PdaLocalBillStkTask_StkTransferModel
{
    /// <summary>
    /// 标识key
    /// </summary>
    public override string Key => "StkTask_StkTransfer_WYTLSQD";

    /// <summary>
    /// The summary field names cover material, unit, batch and expiry, the source and destination
    /// area and bin (id, number and name), and the source bill keys; the area and bin names match
    /// the CalcBarcode properties that AfterMatchingBarcode fills.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new ProjPdaSchema(),
        BillParams = new()
        {
            SummaryBillFields = new()
            {
                new PdaLocalBillSummaryBillField { FieldName = "MaterialId" },
                new PdaLocalBillSummaryBillField { FieldName = "MaterialNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "MaterialName" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitId" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitName" },
                new PdaLocalBillSummaryBillField { FieldName = "BatchNo" },
                new PdaLocalBillSummaryBillField { FieldName = "ProduceDate" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpPeriod" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpUnit" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpiryDate" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaName" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocName" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaId" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaName" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocId" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocName" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcBillId" },
                new PdaLocalBillSummaryBillField { FieldName = "SourceBillEntryId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcBillKey" }
            }
        }
    };

    /// <summary>
    /// The provider is kept by the base as ServiceProvider, which the scan operations and the
    /// ingredient repository lookup in GetBill both use.
    /// </summary>
    public PdaLocalBillStkTask_StkTransfer_WYTLSQDModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 单据初始化 
    /// </summary>
    public override void Initialization()
    {
        // The base runs first, and then Clear drops whatever scan operations it registered, so
        // only the three added below take part in scanning.
        base.Initialization();
        //扫描条码行为 清除事件
        Config.BillParams.ScanBarcodeOperations.Clear();
        //扫描解析
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider));
        // The list keeps insertion order, so the area operation comes first, then the task barcode
        // operation, then the source bill scan.
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
        //扫描源单
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
    }

    /// <summary>
    /// 单据初始化 
    /// </summary>
    /// <param name="pdaData"></param>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The base setup runs first so the show state for this TranId exists before the extra cell
        // attribute is added to it.
        base.BillDataInitialization(pdaData);
        // Adds a "stock" entry with the flags true and false to the cell attributes of this
        // transaction's show state.
        GetPdaShow(pdaData.TranId).CellAttributes.Add(new("stock", true, false));
    }

    /// <summary>
    /// 条码匹配校验
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        // The base checks run first, and an exception there stops the scan before any of the area
        // checks below.
        base.BeforeMatchingBarcode(tranId, barcode);
        // The checks below read ScanHead values that the two head lookups in
        // ProjPdaSchema.DestHead fill in.
        PdaLocalBillData pdaData = GetPdaData(tranId);
        // A destination area is needed for every barcode, whether or not the barcode carries its
        // own area.
        if (IsEmptyValue(pdaData.ScanHead["DestWhAreaId"])) throw Oops.Bah(L.Text["请先选择调入库区"]);
        //非库区任务,进行库区验证
        if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
        {
            // A barcode with a null or zero area has no source of its own, so the head must supply
            // one. Ids are compared as strings, with null read as "". For example, a destination
            // area of 5 and a source area of 5 with no bin on either side gives "" == "", which
            // counts as the same bin and throws.
            if (IsEmptyValue(pdaData.ScanHead["SrcWhAreaId"])) throw Oops.Bah(L.Text["请先选择调出库区"]);
            //库区相同,库位相同则报错
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? ""))
            {
                //库位相同报错
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? ""))
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
        }
        else
        {
            //库区相同,库位相同则报错
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (barcode.WhAreaId.ToString() ?? ""))
            {
                //库位相同报错
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (barcode.WhLocId.ToString() ?? ""))
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
        }

    }

    /// <summary>
    /// 条码匹配后
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="pdaBarcode"></param>
    protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
    {
        // The base matching step runs first, so the barcode is already in BarcodeList when it is
        // looked up below.
        base.AfterMatchingBarcode(tranId, pdaBarcode);
        PdaLocalBillData pdaData = GetPdaData(tranId);
        // Takes the stored entry for this detail from BarcodeList, so the updates land on the
        // list's own instance. First throws if no entry has this DetailId.
        PdaLocalBillBarcode curPdaBarcode = pdaData.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);
        // Collects the included barcodes, across every detail entry, whose DetailId equals the
        // scanned one; all of them get the same head values below.
        List<PdaLocalBillBarcode> pdaBarcodeList = new List<PdaLocalBillBarcode>();
        foreach (var item in pdaData.DetailIncludeBarcodes)
        {
            foreach (var incItem in item.Value)
            {
                // Only the nested PdaBarcode is gathered. A barcode included under several entries
                // is added once for each entry, which does no harm because the writes below are
                // the same each time.
                if (incItem.PdaBarcode.DetailId == pdaBarcode.DetailId) pdaBarcodeList.Add(incItem.PdaBarcode);
            }
        }
        // Only a barcode that carries its own area overwrites the head source; otherwise the
        // source picked on the head is kept. The area name is read without a null check, so an
        // area id with no loaded area would throw here; a missing bin leaves the bin empty.
        if (!IsEmptyValue(curPdaBarcode.Barcode.WhAreaId))
        {
            pdaData.ScanHead["SrcWhAreaId"] = curPdaBarcode.Barcode.WhAreaId;
            pdaData.ScanHead["SrcWhAreaNumber"] = curPdaBarcode.Barcode.WhArea.Number;
            pdaData.ScanHead["SrcWhAreaName"] = curPdaBarcode.Barcode.WhArea.Name;
            pdaData.ScanHead["SrcWhLocId"] = curPdaBarcode.Barcode.WhLocId;
            pdaData.ScanHead["SrcWhLocNumber"] = curPdaBarcode.Barcode.WhLoc?.Number;
            pdaData.ScanHead["SrcWhLocName"] = curPdaBarcode.Barcode.WhLoc?.Name;
            // Builds the display text used by the SrcWhAreaLoc lookup. For example, area name A1
            // and bin name L3 give "A1[L3]", and no bin gives "A1[]".
            pdaData.ScanHead["SrcWhAreaLoc"] = curPdaBarcode.Barcode.WhArea.Name + "[" + curPdaBarcode.Barcode.WhLoc?.Name + "]";
        }
        // By this point ScanHead holds the barcode's own source, or the source picked on the head
        // when the barcode had no area.
        foreach (var item in pdaBarcodeList)
        {
            // Every value is stored as a string, and a null head value becomes "". For example, an
            // area id of 12 becomes "12".
            item.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
            // The destination always comes from the head, since a barcode only ever overrides the
            // source side.
            item.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }

        // The matched barcode gets the same values as the included ones. If it is also in that
        // list, it is written twice with the same result.
        curPdaBarcode.CalcBarcode.SrcWhAreaId = pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.SrcWhAreaNumber = pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.SrcWhAreaName = pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.SrcWhLocId = pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.SrcWhLocNumber = pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.SrcWhLocName = pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhAreaId = pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhAreaNumber = pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhAreaName = pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhLocId = pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhLocNumber = pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        curPdaBarcode.CalcBarcode.DestWhLocName = pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }


    /// <summary>
    /// 校验提交
    /// </summary>
    /// <param name="tranId"></param>
    protected override void VerifySubmit(long tranId)
    {
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // Lists source bills with DocumentStatus C only. A non-empty keyword filters by substring
        // of BillNo. Key is the bill id as text, which GetBill parses back. Title reads
        // "BillNo[SrcBillNo]", and SubTitle puts the yyyy-MM-dd date with the work bill number,
        // then the group, then the ingredient user, on lines separated by \r\n.
        return (await SourceRep.AsQueryable()
            .Where(r => r.DocumentStatus == DocumentStatus.C)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), r => r.BillNo.Contains(input.Keyword))
            .Select<PdaLookupOutput>(r => new PdaLookupOutput()
            {
                Key = r.Id.ToString() ?? "",
                Title = r.BillNo + "[" + r.SrcBillNo + "]",
                SubTitle = $"{r.Date:yyyy-MM-dd} - {r.WorkBillNo}\r\n班组: {r.WorkGroup}\r\n配料人: {r.IngredientUserName}"
            }).ToPagedListAsync(input.Page, input.PageSize));
    }

    /// <summary>
    /// 扫码业务单据明细
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
    {
        // The base load runs first, so a failure there (thrown when isException is set) happens
        // before any ingredient record is written.
        object obj = await base.GetBill(input, isException);
        // input.Id is the Key from QueryBillList. long.Parse throws on text that is not a whole
        // number.
        long billId = long.Parse(input.Id);
        var rep = App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);
        // Only one ingredient record is kept per bill. If a row for this BillId already exists,
        // the bill is returned without writing a new one, so the first user to open it stays
        // recorded.
        if (await rep.IsAnyAsync(r => r.BillId == billId)) return obj;
        // Records the current user's id and name against the bill, then returns the same object
        // the base produced.
        await rep.InsertAsync(new() { BillId = billId, UserId = CurUserId, UserName = CurUserName });

        return obj;
    }

    /// <summary>
    /// Describes the screen for this bill: the head lookup and date columns, the barcode grid
    /// columns, and the link from the task source to the transfer.
    /// </summary>
    public class ProjPdaSchema : IPdaLocalBillSchema
    {
        public List<PdaLocalBillColumn> BillDetail { get; }


        /// <summary>
        /// Both lookups use BdWhAreaLocModel. Each mapping pairs a ScanHead key with a field of the
        /// picked row, so choosing a row fills the Src or Dest area and bin keys that the matching
        /// checks read.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>()
    {
      new PdaLocalBillColumn()
      {
       // LookupDataKey points at ScanHead.SrcWhAreaLoc, the same key that AfterMatchingBarcode
       // overwrites when a barcode carries its own area, so the shown text follows the scan.
       Fieldname = "srcWhAreaLoc",
       Caption = (string) L.Text[("调出库区库位")],
       Type = "lookup",
       Readonly = false,
       IsShow = true,
       Lookup = new PdaLocalBillLookup()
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
      new PdaLocalBillColumn()
      {
       Fieldname = "destWhAreaLoc",
       Caption = (string) L.Text[("调入库区库位")],
       Type = "lookup",
       Readonly = false,
       IsShow = true,
       Lookup = new PdaLocalBillLookup()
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
       Caption = (string) L.Text[("日期")],
       Type = "date",
       Readonly = false,
       IsShow = true,
       Lookup = null,
       FieldDataKey = "ScanHead.Date"
      }
    };

        /// <summary>
        /// In the barcode grid, scanQty is the only editable column and is bound to ScanQty. qty
        /// shows the barcode's own quantity as read-only.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
    {
      new PdaLocalBillColumn()
      {
       // The internal barcode id is kept in the grid but hidden and read-only.
       Fieldname = "id",
       Caption = (string) L.Text[("条形码内码")],
       Type = "string",
       Readonly = true,
       IsShow = false,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "barcode",
       Caption = (string) L.Text[("条形码")],
       Type = "string",
       Readonly = true,
       IsShow = true,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "material.Number",
       Caption = (string) L.Text[("物料代码")],
       Type = "string",
       Readonly = true,
       IsShow = true,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "material.Name",
       Caption = (string) L.Text[("物料名称")],
       Type = "string",
       Readonly = true,
       IsShow = true,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "whAreaName",
       Caption = (string) L.Text[("库区名称")],
       Type = "string",
       Readonly = true,
       IsShow = true,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "whLocName",
       Caption = (string) L.Text[("仓位名称")],
       Type = "string",
       Readonly = true,
       IsShow = true,
       Lookup = null
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "scanQty",
       Caption = (string) L.Text[("数量")],
       Type = "number",
       Readonly = false,
       IsShow = true,
       Lookup = null,
       FieldDataKey = "ScanQty"
      },
      new PdaLocalBillColumn()
      {
       Fieldname = "qty",
       Caption = (string) L.Text[("条码数量")],
       Type = "number",
       Readonly = true,
       IsShow = true,
       Lookup = null
      }
    };

        /// <summary>
        /// Links the StkTask source to the StkTransfer destination, with the titles run through
        /// L.Text for localization.
        /// </summary>
        public PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "StkTask",
            SourceTitle = (string)L.Text[("任务")],
            DestKey = "StkTransfer",
            DestTitle = (string)L.Text[("库存调拨单")],
            Rob = 1
        };
    }
}
