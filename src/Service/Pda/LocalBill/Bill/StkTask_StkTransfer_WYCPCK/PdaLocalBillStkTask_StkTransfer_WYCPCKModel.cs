/*
 * Sets up a stock-transfer variant of the task-to-transfer PDA bill model. It adds its own screen
 * schema, summary fields and scan operations on top of PdaLocalBillStkTask_StkTransferModel.
 * BeforeMatchingBarcode rejects a scan when no destination area is set, or when the source and
 * destination area and location are the same. AfterMatchingBarcode then copies the header's source
 * and destination onto every barcode of the matched detail, first taking the source from the label
 * when the label carries an area. The ScanHead dictionary, filled by the schema's lookups, is the
 * shared state these hooks read and write. GetBill adds one ProjIngredient record per bill with
 * the current user, and VerifySubmit has an empty body.
 */
using Admin.NET.Core;

using Furion;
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

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkTransfer_WYCPCK;

/// <summary>
/// Inherits the transfer model's flow and overrides its configuration, the two barcode-matching
/// hooks, submit verification and bill loading; per-scan state is always reached through the
/// transaction id.
/// </summary>
public class PdaLocalBillStkTask_StkTransfer_WYCPCKModel:PdaLocalBillStkTask_StkTransferModel
{
    /// <summary>
    /// Overrides the base model's key with this variant's own value, so this variant's key is not
    /// the parent's.
    /// </summary>
    public override string Key { get; }="StkTask_StkTransfer_WYCPCK";

    /// <summary>
    /// Replaces the inherited configuration. The schema is the nested ProjPdaSchema. The summary
    /// fields include every source and destination area and location field that
    /// AfterMatchingBarcode writes into each CalcBarcode, along with material, unit, batch, date
    /// and source-bill fields.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; }=new()
    {
        BillSchema=new ProjPdaSchema(),

        BillParams=new PdaLocalBillModelParams
        {
            SummaryBillFields=new List<PdaLocalBillSummaryBillField>
                              {
                                  new(){ FieldName="MaterialId"},
                                  new(){ FieldName="MaterialNumber"},
                                  new(){ FieldName="MaterialName"},
                                  new(){ FieldName="UnitId"},
                                  new(){ FieldName="UnitNumber"},
                                  new(){ FieldName="UnitName"},
                                  new(){ FieldName="BatchNo"},
                                  new(){ FieldName="ProduceDate"},
                                  new(){ FieldName="ExpPeriod"},
                                  new(){ FieldName="ExpUnit"},
                                  new(){ FieldName="ExpiryDate"},
                                  new(){ FieldName="SrcWhAreaId"},
                                  new(){ FieldName="SrcWhAreaNumber"},
                                  new(){ FieldName="SrcWhAreaName"},
                                  new(){ FieldName="SrcWhLocId"},
                                  new(){ FieldName="SrcWhLocNumber"},
                                  new(){ FieldName="SrcWhLocName"},
                                  new(){ FieldName="DestWhAreaId"},
                                  new(){ FieldName="DestWhAreaNumber"},
                                  new(){ FieldName="DestWhAreaName"},
                                  new(){ FieldName="DestWhLocId"},
                                  new(){ FieldName="DestWhLocNumber"},
                                  new(){ FieldName="DestWhLocName"},
                                  new(){ FieldName="SrcBillId"},
                                  new(){ FieldName="SourceBillEntryId"},
                                  new(){ FieldName="SrcBillKey"},
                              },
        },
    };

    /// <summary>
    /// Hands the service provider to the base; it is used later to build the scan operations and to
    /// resolve the repository in GetBill.
    /// </summary>
    public PdaLocalBillStkTask_StkTransfer_WYCPCKModel(IServiceProvider serviceProvider):base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        // The base initialization runs first, so anything it sets up exists before the scan
        // operation list is rebuilt below.
        base.Initialization();
        
        // Clearing drops every barcode operation the base registered, so the list ends up holding
        // exactly the three operations added below, in this order. Adding without clearing would
        // keep the inherited operations alongside them.
        Config.BillParams.ScanBarcodeOperations.Clear();
        
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider));

        //按照条码配置采集
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
        
        //归集扫源单
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        // The base bill data setup runs before the screen object for this transaction is fetched
        // and changed.
        base.BillDataInitialization(pdaData);

        // Fetches the screen object for this transaction and adds a cell attribute named "stock"
        // with the flags true and false.
        var pdaShow=GetPdaShow(pdaData.TranId);
        
        pdaShow.CellAttributes.Add(new PdaCellAttributes("stock",
                                                         true,
                                                         false));
    }

    /// <summary>
    /// Checks made before a scanned label is matched to a detail, after the base checks. Any
    /// failure throws a message for the user, and the scan goes no further.
    /// </summary>
    protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        base.BeforeMatchingBarcode(tranId,
                                   barcode);

        var pdaData=GetPdaData(tranId);

        #region 判断

        // A destination area is required in every case, whether or not the label carries its own
        // area.
        if (IsEmptyValue(pdaData.ScanHead["DestWhAreaId"]))
        {
            throw Oops.Bah(L.Text["请先选择调入库区"]);
        }

        // A label with no area (null or 0) takes its source from the header, so the header source
        // must be set and must differ from the destination.
        if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
        {
            if (IsEmptyValue(pdaData.ScanHead["SrcWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调出库区"]);
            }

            // Area and location are compared as strings, and a missing header value counts as
            // empty. Example: destination area 5 with no location and source area 5 with no
            // location give "5"=="5" and ""=="", so the scan is rejected. Source area 5 with
            // destination area 6 passes without comparing locations.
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
            // A label with its own area becomes the source (see AfterMatchingBarcode), so the
            // destination is compared with the label's area and location instead of the header
            // source. Only an identical area and location pair is rejected; the same area with a
            // different location passes.
            if ((pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (barcode.WhAreaId.ToString() ?? ""))
            {
                if ((pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (barcode.WhLocId.ToString() ?? ""))
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Runs after a label has been matched to a detail line and stamps the transfer's source and
    /// destination onto the barcode records of that detail.
    /// </summary>
    protected override void AfterMatchingBarcode(long                tranId,
                                                 PdaLocalBillBarcode pdaBarcode)
    {
        base.AfterMatchingBarcode(tranId,
                                  pdaBarcode);

        var pdaData=GetPdaData(tranId);

        // First throws if BarcodeList has no entry with the matched DetailId, so the base matching
        // must already have added the barcode there.
        var cur=pdaData.BarcodeList.First(r => r.DetailId==pdaBarcode.DetailId);

        var detailBarcodes=new List<PdaLocalBillBarcode>();

        // Gathers, from every entry of DetailIncludeBarcodes, the barcodes that belong to the same
        // detail as the matched one, so barcodes scanned earlier for that detail are updated too.
        foreach (var key in pdaData.DetailIncludeBarcodes)
        {
            foreach (var item in key.Value)
            {
                if (item.PdaBarcode.DetailId==pdaBarcode.DetailId)
                {
                    detailBarcodes.Add(item.PdaBarcode);
                }
            }
        }

        // The header source is overwritten only when the label carries an area. In that case the
        // label's WhArea navigation object must be loaded, or the Number and Name reads
        // throw. Otherwise the source chosen on screen is kept.
        if (!IsEmptyValue(cur.Barcode.WhAreaId))
        {
            // The header is updated before the loop below, so every barcode of the detail takes
            // the label's source, not just the current one.
            pdaData.ScanHead["SrcWhAreaId"]     =cur.Barcode.WhAreaId;
            pdaData.ScanHead["SrcWhAreaNumber"] =cur.Barcode.WhArea.Number;
            pdaData.ScanHead["SrcWhAreaName"]   =cur.Barcode.WhArea.Name;

            pdaData.ScanHead["SrcWhLocId"]     =cur.Barcode.WhLocId;
            pdaData.ScanHead["SrcWhLocNumber"] =cur.Barcode.WhLoc?.Number;
            pdaData.ScanHead["SrcWhLocName"]   =cur.Barcode.WhLoc?.Name;

            // Display text for the source lookup is the area name followed by the location name in
            // brackets. Example: area "A1" and location "L3" give "A1[L3]"; with no location it
            // becomes "A1[]".
            pdaData.ScanHead["SrcWhAreaLoc"]=cur.Barcode.WhArea.Name+"["+cur.Barcode.WhLoc?.Name+"]";
        }

        // Every value is written as a string taken from the header, and a null header entry
        // becomes an empty string rather than null.
        for (var index=0;index<detailBarcodes.Count;index++)
        {
            var item=detailBarcodes[index];

            item.CalcBarcode.SrcWhAreaId     =pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaNumber =pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaName   =pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocId      =pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocNumber  =pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocName    =pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";

            item.CalcBarcode.DestWhAreaId     =pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaNumber =pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaName   =pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocId      =pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocNumber  =pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocName    =pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }

        // The matched barcode comes from BarcodeList rather than from DetailIncludeBarcodes, so it
        // is given the same header values separately.
        cur.CalcBarcode.SrcWhAreaId     =pdaData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
        cur.CalcBarcode.SrcWhAreaNumber =pdaData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
        cur.CalcBarcode.SrcWhAreaName   =pdaData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
        cur.CalcBarcode.SrcWhLocId      =pdaData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
        cur.CalcBarcode.SrcWhLocNumber  =pdaData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
        cur.CalcBarcode.SrcWhLocName    =pdaData.ScanHead["SrcWhLocName"]?.ToString() ?? "";

        cur.CalcBarcode.DestWhAreaId     =pdaData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        cur.CalcBarcode.DestWhAreaNumber =pdaData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        cur.CalcBarcode.DestWhAreaName   =pdaData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        cur.CalcBarcode.DestWhLocId      =pdaData.ScanHead["DestWhLocId"]?.ToString() ?? "";
        cur.CalcBarcode.DestWhLocNumber  =pdaData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        cur.CalcBarcode.DestWhLocName    =pdaData.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }

    /// <summary>
    /// The empty body means none of the base model's submit verification runs for this bill type.
    /// </summary>
    protected override void VerifySubmit(long tranId)
    {
    }

    public override async Task<object> GetBill(PdaLocalBillLookSelectInput input,bool isException=true)
    {
        // The bill is loaded through the base model first, and its result is returned unchanged on
        // both paths below.
        var result=await base.GetBill(input,isException);

        // input.Id must parse as a long; a null or non-numeric id throws here, after the base load
        // has already run.
        var billId=long.Parse(input.Id);

        var rep=App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);

        // If any ProjIngredient row already has this BillId, nothing is written, so this method
        // inserts at most one row per bill.
        if (await rep.IsAnyAsync(r => r.BillId==billId))
        {
            return result;
        }

        // Records the bill id with the current user's id and name the first time a bill without
        // such a row is fetched through this model.
        await rep.InsertAsync(new ProjIngredient
                              {
                                  BillId   =billId,
                                  UserId   =CurUserId,
                                  UserName =CurUserName,
                              });

        return result;
    }

    /// <summary>
    /// Screen definition for this variant: the header fields, the barcode grid columns and the link
    /// from the task source bill to the stock transfer bill.
    /// </summary>
    public class ProjPdaSchema:IPdaLocalBillSchema,IPdaSchema
    {
        public List<PdaLocalBillColumn> BillDetail { get; }

        /// <summary>
        ///     目标信息
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; }=
        [
            new()
            {
                // The first header field is free text stored under ScanHead.Bin2D1. The two lookup
                // fields after it write the chosen area and location into ScanHead under the SrcWh
                // and DestWh keys, which are the keys the matching hooks read. The date field is
                // stored under ScanHead.Date.
                Fieldname   ="bin2D1",
                Caption     =L.Text["2D1Bin"],
                Type        ="string",
                Readonly    =false,
                IsShow      =true,
                Lookup      =null,
                FieldDataKey="ScanHead.Bin2D1",
            },

            new()
            {
                Fieldname="srcWhAreaLoc",
                Caption  =L.Text["调出库区库位"],
                Type     ="lookup",
                Readonly =false,
                IsShow   =true,
                Lookup   =new PdaLocalBillLookup
                          {
                              LookupKey       ="BdWhAreaLocModel",
                              LookupDataKey   ="ScanHead.SrcWhAreaLoc",
                              LookupMappings=
                              [
                                  new PdaLookupMapping("SrcWhAreaId","WhAreaId"),
                                  new PdaLookupMapping("SrcWhAreaNumber","WhAreaNumber"),
                                  new PdaLookupMapping("SrcWhAreaName","WhAreaName"),
                                  new PdaLookupMapping("SrcWhLocId","WhLocId"),
                                  new PdaLookupMapping("SrcWhLocNumber","WhLocNumber"),
                                  new PdaLookupMapping("SrcWhLocName","WhLocName"),
                                  new PdaLookupMapping("SrcWhAreaLoc","WhAreaLoc"),
                              ],
                          },
            },
            new()
            {
                Fieldname="destWhAreaLoc",
                Caption  =L.Text["调入库区库位"],
                Type     ="lookup",
                Readonly =false,
                IsShow   =true,
                Lookup   =new PdaLocalBillLookup
                          {
                              LookupKey       ="BdWhAreaLocModel",
                              LookupDataKey   ="ScanHead.DestWhAreaLoc",
                              LookupMappings=
                              [
                                  new PdaLookupMapping("DestWhAreaId","WhAreaId"),
                                  new PdaLookupMapping("DestWhAreaNumber","WhAreaNumber"),
                                  new PdaLookupMapping("DestWhAreaName","WhAreaName"),
                                  new PdaLookupMapping("DestWhLocId","WhLocId"),
                                  new PdaLookupMapping("DestWhLocNumber","WhLocNumber"),
                                  new PdaLookupMapping("DestWhLocName","WhLocName"),
                                  new PdaLookupMapping("DestWhAreaLoc","WhAreaLoc"),
                              ],
                          },
            },
            new()
            {
                Fieldname   ="date",
                Caption     =L.Text["日期"],
                Type        ="date",
                Readonly    =false,
                IsShow      =true,
                Lookup      =null,
                FieldDataKey="ScanHead.Date",
            },
        ];

        /// <summary>
        ///     条码信息
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; }=
        [
            new()
            {
                // In the barcode grid, scanQty is the only editable column and is bound to
                // ScanQty, qty shows the barcode quantity read-only, and the id column is hidden.
                Fieldname="id",
                Caption  =L.Text["条形码内码"],
                Type     ="string",
                Readonly =true,
                IsShow   =false,
                Lookup   =null,
            },

            new()
            {
                Fieldname="barcode",
                Caption  =L.Text["条形码"],
                Type     ="string",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },

            new()
            {
                Fieldname="material.Number",
                Caption  =L.Text["物料代码"],
                Type     ="string",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },

            new()
            {
                Fieldname="material.Name",
                Caption  =L.Text["物料名称"],
                Type     ="string",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },

            new()
            {
                Fieldname="whAreaName",
                Caption  =L.Text["库区名称"],
                Type     ="string",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },
            new()
            {
                Fieldname="whLocName",
                Caption  =L.Text["仓位名称"],
                Type     ="string",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },

            new()
            {
                Fieldname   ="scanQty",
                Caption     =L.Text["数量"],
                Type        ="number",
                Readonly    =false,
                IsShow      =true,
                Lookup      =null,
                FieldDataKey="ScanQty",
            },

            new()
            {
                Fieldname="qty",
                Caption  =L.Text["条码数量"],
                Type     ="number",
                Readonly =true,
                IsShow   =true,
                Lookup   =null,
            },
        ];

        /// <summary>
        ///     单据关联关系
        /// </summary>
        public PdaBillLink BillLink { get; }=new()
                                             {
                                                 SourceKey  ="StkTask",
                                                 SourceTitle=L.Text["任务"],
                                                 DestKey    ="StkTransfer",
                                                 DestTitle  =L.Text["库存调拨单"],
                                                 Rob        =1,
                                             };
    }
}
