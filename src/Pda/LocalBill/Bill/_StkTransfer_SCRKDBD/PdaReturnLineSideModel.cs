/*
 * Implements a handheld-terminal bill for returning production material from the line side, built
 * on the shared project local-bill base class. Each scanned barcode is looked up, synced through
 * the project barcode service, and required to sit in a warehouse area numbered 2D1. It then
 * becomes one scan detail plus one barcode-list entry, linked by a shared detail id. Submit turns
 * the barcode list into a new StkReturnLineSide document with one entry per barcode. It saves that
 * document, reports a P803 result and clears the transaction's lists for the next batch.
 */
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using SqlSugar;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD;

/// <summary>
/// 生产退料单
/// </summary>
public class PdaReturnLineSideModel : ProjPdaLocalBillModel<ProjDelivery, ProjDelivery, ProjDeliveryEntry, ProjDeliveryEntry>
{
    /// <summary>
    /// Identifier under which this bill model is registered and selected.
    /// </summary>
    public override string Key => "PdaReturnLineSideModel";
    /// <summary>
    /// Static bill settings: allow exceeding source quantities and items, and use the schema
    /// defined below.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
    {
        BillSchema = new ProjPdaSchema(),
        BillParams = new PdaLocalBillModelParams()
        {
            IsOverSourceQty = true,
            IsOverSourceItem = true,
            SummaryOperationFields = new()
            {
                new PdaLocalBillSummaryOperationField()
                {
                    // These four summary keys are overwritten in Initialization, so they only
                    // apply if that method is never run.
                    FieldName = "Material.Number",
                    ScanFieldName="MaterialNumber"
                },
                new PdaLocalBillSummaryOperationField()
                {
                    FieldName = "BatchNo",
                    ScanFieldName="BatchNo"
                },
                new PdaLocalBillSummaryOperationField()
                {
                    FieldName = "SrcWhArea.Number",
                    ScanFieldName="SrcWhAreaNumber"
                },
                new PdaLocalBillSummaryOperationField()
                {
                    FieldName = "SrcWhLoc.Number",
                    ScanFieldName="SrcWhLocNumber"
                }

            },
            SummaryBillFields = new()
           
        }

    };
  
    public PdaReturnLineSideModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Replaces the inherited scan operations with a single local-bill operation, sets
    /// FirstStockType to NoStock, and swaps the summary keys. Calls base first so these settings
    /// win over whatever the base sets.
    /// </summary>
    public override void Initialization()
    {
        base.Initialization();
        Config.BillParams.ScanBarcodeOperations.Clear();
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanBarcodeOperation(ServiceProvider));
        Config.BillParams.FirstStockType = FirstStockType.NoStock;

        // ScanBarcode stores the barcode text in MaterialName, so summarizing on that field keys
        // each detail to its own barcode instead of merging by material or batch.
        Config.BillParams.SummaryOperationFields
            = new()
        {
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "Barcode",
                ScanFieldName="MaterialName"
            }
        };
    }

    /// <summary>
    /// 扫条码
    /// </summary>
    public override Task ScanBarcode(long tranId, string barcode, bool isRepeat)
    {
        // Hidden barcodes are excluded from the lookup; navigation properties are loaded so later
        // code can read the barcode's related data.
        var _barcode = Rep.Change<BdBarcode>().AsQueryable().IncludeNavCol().First(r => r.Barcode == barcode && r.Status != BdBarcodeStatus.Hide);
        var comScan = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);

        // SyncBarcode may return a different or null barcode, so the null check comes after the
        // sync, not after the query.
        _barcode = comScan.SyncBarcode(new PdaLocalBillScanBarcodeArgs()
        {
            BarcodeString = barcode
        }, _barcode);

        if (null == _barcode)
            throw Oops.Bah(L.Text["条码[{0}]不存在"], barcode);

        var pdaData = GetPdaData(tranId);

        var mat = Rep.Change<BdMaterial>().AsQueryable().First(r => r.Id == _barcode.MaterialId);

        // Collects every warehouse area whose EsNumber matches 2D1 ignoring case, e.g. "2d1" also
        // matches, because several areas may share that number.
        List<long> whAreaIds = Rep.Change<BdWhArea>().AsQueryable().Where(f => f.EsNumber.Equals("2D1", StringComparison.OrdinalIgnoreCase)).Select(x => x.Id).ToList();

        // A barcode with no area, or an area outside that list, is rejected before anything is
        // added to the transaction.
        if (_barcode.WhAreaId == null || !whAreaIds.Contains(_barcode.WhAreaId.Value))
            throw Oops.Bah("扫描的标签必须是2D1的标签");

        var pdaData2 = GetPdaData(pdaData.TranId);

        // Duplicates are detected by barcode entity id, so scanning the same label twice fails
        // instead of doubling its quantity.
        if (pdaData2.BarcodeList.Any(b => b.Barcode?.Id == _barcode.Id))
            throw Oops.Bah(L.Text["条码[{0}]已扫描"], barcode);
        // The same generated id goes on the scan detail and the barcode entry, which is how the
        // two lists stay paired.
        var detailId = YitIdHelper.NextId().ToString();
        // Qty and ScanQty both start at the barcode's full quantity, and MaterialName deliberately
        // carries the barcode text rather than the material name.
        pdaData2.ScanDetails.Add(
            new PdaLocalBillScanDetail()
            {
                DetailId = detailId,
                MaterialNumber = mat.Number,
                MaterialName = _barcode.Barcode,
                MaterialId = mat.Id.ToString(),
                BatchNo = _barcode.BatchNo,
                Qty = _barcode.Qty,
                ScanQty = _barcode.Qty,
                WhLocId = _barcode.WhLocId.ToString(),
                WhAreaId = _barcode.WhAreaId.ToString()
            }
            );

        // OldQty keeps the barcode quantity as it was at scan time; CalcBarcode carries the raw
        // scanned string with material and batch.
        pdaData2.BarcodeList.Add(new PdaLocalBillBarcode()
        {
            Barcode = _barcode,
            DetailId = detailId,
            OldQty = _barcode.Qty,
            CalcBarcode = new PdaLocalBillCalcBarcode
            {
                Barcode = barcode,
                MaterialId = mat.Id,
                BatchNo = _barcode.BatchNo
            }
        });

        // Pushes the updated lists to the terminal display.
        RefreshShow(tranId);

        return Task.CompletedTask;
    }

    /// <summary>
    /// After base initialization, marks the "stock" cell attribute on the display and loads the
    /// user's saved scan-head config synchronously.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        var pdaData2 = GetPdaData(pdaData.TranId);

        var show = GetPdaShow(pdaData.TranId);
        show.CellAttributes.Add(new PdaCellAttributes("stock", true, false));
        var cfg = GetUserConfig<Config_StkTransfer_ZJDBD>().Result;
        if (cfg != null)
        {
            var head = cfg.ScanHead;
        }

        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// Empty override: this model adds no submit-time validation and does not call the base
    /// version.
    /// </summary>
    protected override void VerifySubmit(long tranId)
    {

    }

    /// <summary>
    /// Builds and saves one return document from the current barcode list, then resets the
    /// transaction.
    /// </summary>
    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);

        List<ExecResult> submitResult = new List<ExecResult>();

        StkReturnLineSide doc = new StkReturnLineSide();

        // The document gets a snowflake id and creation time here, before the service call.
        doc.Id = YitIdHelper.NextId();
        doc.Entries = new List<StkReturnLineSideEntry>();
        doc.CreateTime = DateTime.Now;

        var s = App.GetRequiredService<StkReturnLineSideService>();

        // One entry per scanned barcode; quantity, batch, container, supplier and unit all come
        // from the barcode record, not from the edited ScanQty.
        foreach (var info in pdaData.BarcodeList)
        {
            doc.Entries.Add(new StkReturnLineSideEntry()
            {
                 EntryId=YitIdHelper.NextId(),
                 BarcodeId=info.Barcode.Id,
                 MaterialId=info.Barcode.MaterialId,
                 BatchNo=info.Barcode.BatchNo,
                 ContainerId=info.Barcode.ContainerId,
                 Qty=info.Barcode.Qty,
                 SupplierId=info.Barcode.SupplierId,
                 UnitId=info.Barcode.UnitId,
            });
        }

        // The lists are cleared only after this save completes, so a failed save leaves the
        // scanned data in place for a retry.
        await s.AddAsync(doc);

        var restCode = PdaRestfulCode.P803;

        // Writes the response into the unified result wrapper, reporting success with the P803
        // code and a fixed "return succeeded" message.
        UnifyContext.Fill(new PdaExtrasRestfulResult<string>()
        {
            Code = (int)restCode,
            Message = submitResult.FirstOrDefault(f => f.IsSuccess == false)?.Message,
            Data = "退料成功",
            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            IsSuccess = true
        });

        // Clearing all three lists empties the bill for the next batch on the same transaction.
        pdaData.ScanDetails.Clear();
        pdaData.SourceDetails.Clear();
        pdaData.BarcodeList.Clear();

        RefreshShow(tranId);
    }

    /// <summary>
    /// 抬头表结构
    /// 定义抬头的结构
    /// </summary>
    public class ProjPdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// 目标单抬头字段列表
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            {
                // The single editable head field, bound to the scan head's Date.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey="ScanHead.Date"
            }
        };

        /// <summary>
        /// 来源单明细
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; }

        /// <summary>
        /// 条码列表字段
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            {
                // Barcode grid columns: only scanQty is editable, and it is bound to ScanQty; the
                // hidden id column holds the barcode's internal id.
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
                 Fieldname = "batchNo",
                 Caption = L.Text["批号"],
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
                FieldDataKey="ScanQty"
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
        /// 默认单据关联关系
        /// </summary>
        public PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "",
            DestTitle = "",
            Rob = 1
        };
    }

    /// <summary>
    /// Per-user saved settings for this model, holding a scan head that BillDataInitialization
    /// reads.
    /// </summary>
    public class Config_StkTransfer_ZJDBD : IModelUserConfig
    {
        public PdaLocalBillScanHead ScanHead { get; set; }
    }
} 
