/*
 * Configures a PDA local-bill model that turns a stock task into a stock transfer, building on the
 * base stock task to transfer model. The Config object supplies the screen schema and the fields
 * to summarize, and Initialization swaps the base scan operations for three operations. Opening a
 * bill records a ProjIngredient row for it and fills the task's IngredientUserName when that is
 * blank. Entries and totals are filtered before display. Deleting a barcode rebuilds the scan
 * state by clearing it and re-scanning every barcode that remains, then refreshing the display.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using SqlSugar;
using System.Linq.Dynamic.Core;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_CJLLSQ
{
    /// <summary>
    /// 配料工单-配料领料出库
    /// </summary>
    public class PdaLocalBillStkTask_StkTransfer_CJLLSQModel : PdaLocalBillStkTask_StkTransferModel
    {
        /// <summary>
        /// DeleteBarcode also passes this key in each replayed scan, so the re-scans resolve to
        /// this model.
        /// </summary>
        public override string Key { get; } = "StkTask_StkTransfer_CJLLSQ";

        /// <summary>
        /// The summary fields cover the plain, Src and Dest variants of warehouse area and
        /// location, plus the source bill link fields, so each of these survives summarization.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new ProjPdaSchema(), //界面
            BillParams = new PdaLocalBillModelParams()//参数
            {
                SummaryBillFields = new()//汇总单据字段设置->在PDA-修改单号保存后->单据汇总 更新字段数据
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
                    new() { FieldName = "WhAreaId" },
                    new() { FieldName = "WhAreaNumber" },
                    new() { FieldName = "WhAreaName" },
                    new() { FieldName = "WhLocId" },
                    new() { FieldName = "WhLocNumber" },
                    new() { FieldName = "WhLocName" },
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

        /// <summary>
        /// The provider is kept by the base class as ServiceProvider, which later builds the scan
        /// operations and resolves repositories.
        /// </summary>
        public PdaLocalBillStkTask_StkTransfer_CJLLSQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {
            // The base setup runs first, so the Clear below discards whatever scan operations it
            // registered rather than having them overwritten later.
            base.Initialization();
            //扫描条形码
            Config.BillParams.ScanBarcodeOperations.Clear();
            // The operations are added in this order: warehouse area, task barcode, then source
            // bill.
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation(ServiceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
        }

        /// <summary>
        /// The base result is returned unchanged; this override only adds side effects. long.Parse
        /// throws if input.Id is not numeric.
        /// </summary>
        public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
        {
            object getBillObj = await base.GetBill(input, isException);
            long billId = long.Parse(input.Id);
            var rep = Furion.App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);
            // This is a synchronous lookup and gives null when no task has this id, which both
            // branches below check.
            var taskRep = SourceRep.Change<StkTask>().AsQueryable().Where(f => f.Id == billId).First();
            var first = await rep.GetFirstAsync(f => f.BillId == billId);
            // The name comes from the user stored on an existing ProjIngredient row, so a later
            // opener does not replace the first user; the current user is used only when no row
            // exists yet.
            var userId = first?.UserId ?? CurUserId;
            var sysUser = await SourceRep.Change<SysUser>().AsQueryable().Where(f => f.Id == userId).FirstAsync();
            if (first == null)
            {
                // The first open of a bill creates its ProjIngredient row with the current user,
                // so later calls take the else branch.
                await rep.InsertAsync(new ProjIngredient { BillId = billId, UserId = CurUserId, UserName = CurUserName });
                // IngredientUserName is written only while blank, so once set it is never
                // overwritten here.
                if (taskRep != null && string.IsNullOrWhiteSpace(taskRep.IngredientUserName))
                {
                    taskRep.IngredientUserName = sysUser.RealName;
                    await SourceRep.Change<StkTask>().UpdateAsync(taskRep);
                }
            }
            else
            {
                // The same fill-if-blank rule also covers tasks whose ProjIngredient row already
                // existed but whose name was never set.
                if (taskRep != null && string.IsNullOrWhiteSpace(taskRep.IngredientUserName))
                {
                    taskRep.IngredientUserName = sysUser.RealName;
                    await SourceRep.Change<StkTask>().UpdateAsync(taskRep);
                }
            }
            return getBillObj;
        }

        /// <summary>
        /// Only task entries still Pending or Processing are returned, so finished entries are not
        /// offered for scanning. Any result that is not a List of StkTaskEntry passes through
        /// untouched.
        /// </summary>
        protected override async Task<object> GetBillEntries(PdaLocalBillLookSelectInput input, object entries)
        {
            var obj = await base.GetBillEntries(input, entries);

            if (obj is not List<StkTaskEntry> tasks)
                return obj;

            return tasks.Where(r => r.EntryStatus is StkTaskEntryStatus.Pending or StkTaskEntryStatus.Processing).ToList();
        }

        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            var datas = base.GetTotalShowDetails(tranId, scanDetails);
            // A row is kept if it has no IsHidden key or its value converts to false. For example,
            // a row with IsHidden = true is dropped, and a row without the key is shown.
            return datas.Where(r => !r.Contains("IsHidden", true) || !Convert.ToBoolean(r["IsHidden"])).ToList();
        }

        /// <summary>
        /// An unknown detailId raises Pda1029 before any state is changed. For example, with
        /// barcodes A, B and C and B removed, all ScanQty values go to 0 and only A and C are
        /// scanned again, so the quantities reflect just the remaining barcodes.
        /// </summary>
        public override Task DeleteBarcode(long tranId, string detailId)
        {
            var data = GetPdaData(tranId);
            if (data.BarcodeList.Find(r => r.DetailId == detailId) is null) { throw Oops.Bah(PdaErrorCode.Pda1029, detailId); }
            List<PdaLocalBillBarcode> tmpPdaBarcodes = new();
            // The barcodes to keep are copied first, because BarcodeList is cleared next and the
            // replay reads from this copy.
            data.BarcodeList.ForEach(b => { if (b.DetailId != detailId) tmpPdaBarcodes.Add(b); });
            data.BarcodeList.Clear();
            // DetailIncludeBarcodes is cleared together with the barcode list, so the replayed
            // scans rebuild both from the start.
            data.DetailIncludeBarcodes.Clear();

            //清除数量
            data.ScanDetails.ForEach(r => { r.ScanQty = 0; });

            //循环扫描条码
            foreach (PdaLocalBillBarcode barcode in tmpPdaBarcodes)
            {
                // Every remaining barcode goes through the task barcode operation with IsRepeat
                // true and IsResult false, passing an empty Barcodes list for the operation to
                // fill.
                Furion.App.GetService<ProjPdaLocalBillTaskBarcodeOperation>(ServiceProvider).Operation(new PdaLocalBillScanBarcodeArgs()
                {
                    TranId = tranId,
                    Key = Key,
                    BarcodeString = barcode.Barcode.Barcode,
                    Barcodes = new List<BdBarcode>(),
                    IsResult = false,
                    IsRepeat = true,
                    Properties = new()
                });
            }
            //重新刷新显示
            RefreshShow(tranId);
            // All work above runs synchronously, so a completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The schema defines the destination header fields, the barcode grid columns, and the link
        /// from source task to destination transfer.
        /// </summary>
        public class ProjPdaSchema : IPdaLocalBillSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; }

            /// <summary>
            /// Choosing a destination area and location looks up BdWhAreaLocModel and maps its
            /// WhArea and WhLoc fields onto the Dest fields of ScanHead.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; } = new()
            {
                new PdaLocalBillColumn { Fieldname = "bin2D1", Caption = L.Text["2D1Bin"], Type = "string", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Bin2D1"},
                new PdaLocalBillColumn { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date"},
                new PdaLocalBillColumn { Fieldname = "destWhAreaLoc", Caption = L.Text["调入库区库位"], Type = "lookup", Readonly = false, IsShow = true, Lookup = new PdaLocalBillLookup(){
                    LookupKey = "BdWhAreaLocModel", LookupDataKey = "ScanHead.DestWhAreaLoc",
                    LookupMappings = new(){
                        new PdaLookupMapping("DestWhAreaId","WhAreaId"),
                        new PdaLookupMapping("DestWhAreaNumber","WhAreaNumber"),
                        new PdaLookupMapping("DestWhAreaName","WhAreaName"),
                        new PdaLookupMapping("DestWhLocId","WhLocId"),
                        new PdaLookupMapping("DestWhLocNumber","WhLocNumber"),
                        new PdaLookupMapping("DestWhLocName","WhLocName"),
                        new PdaLookupMapping("DestWhAreaLoc","WhAreaLoc"),
                    }
                }},
            };

            /// <summary>
            /// In the barcode grid only scanQty is editable, and it is bound to ScanQty; the id
            /// column is hidden.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; } = new()
            {
                new PdaLocalBillColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "material.Number", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "material.Name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "whAreaName", Caption = L.Text["库区名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "whLocName", Caption = L.Text["仓位名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaLocalBillColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, Lookup = null,FieldDataKey = "ScanQty"},
                new PdaLocalBillColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null},
            };

            /// <summary>
            /// The link goes from the StkTask source key to the StkTransfer destination key.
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
}
