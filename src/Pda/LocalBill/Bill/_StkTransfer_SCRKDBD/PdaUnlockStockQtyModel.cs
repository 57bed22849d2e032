/*
 * Lets a handheld user release locked stock by scanning a barcode. ScanBarcode resolves the
 * barcode, then finds the inventory rows for its material and batch that still have a locked
 * quantity in warehouse areas whose EsNumber is 1D1 or 5B2. It adds one scan detail and one linked
 * barcode entry per row, and the two share a generated DetailId. Submit walks those scan details
 * and passes each unexecuted stock task entry tied to the row's inventory id to ManualClose, then
 * reports the combined outcome and empties the transaction's lists. All methods share state
 * through the per-transaction data returned by GetPdaData(tranId).
 */
using Lanvirex.Application.Bd.Model;
/* *****************在此下面写逻辑***************** */

using Furion.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Mapster;
using Magicodes.ExporterAndImporter.Core.Models;
using Lanvirex.Application.Bill.Report.DeliveryOrderReport.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD
{
    public class PdaUnlockStockQtyModel : ProjPdaLocalBillModel<ProjDelivery, ProjDelivery, ProjDeliveryEntry,
        ProjDeliveryEntry>
    {
        public override string Key { get; } = nameof(PdaUnlockStockQtyModel);

        /// <summary>
        /// Over-source quantity and item are both allowed, so scanned rows are not limited by a
        /// source bill. The four summary fields below are replaced once Initialization runs.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new ProjPdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                IsOverSourceQty = true,
                IsOverSourceItem = true,
                SummaryOperationFields =
                [
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "SrcWhArea.Number",
                        ScanFieldName = "SrcWhAreaNumber"
                    },
                    new PdaLocalBillSummaryOperationField
                    {
                        FieldName = "SrcWhLoc.Number",
                        ScanFieldName = "SrcWhLocNumber"
                    }
                ],
                SummaryBillFields = new List<PdaLocalBillSummaryBillField>() { }
            }
        };

        public PdaUnlockStockQtyModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Runs after the base setup, so its settings override both the base defaults and the
        /// Config initializer.
        /// </summary>
        public override void Initialization()
        {
            base.Initialization();
            // The existing scan operations are cleared before one is added, so exactly one
            // PdaLocalBillScanBarcodeOperation remains however many the base registered.
            Config.BillParams.ScanBarcodeOperations.Clear();
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanBarcodeOperation(ServiceProvider));
            Config.BillParams.FirstStockType = FirstStockType.NoStock;
            // This replaces the material/batch/area/location grouping with a single field that
            // maps Barcode to MaterialName.
            Config.BillParams.SummaryOperationFields =
            [
                new PdaLocalBillSummaryOperationField
                {
                    FieldName = "Barcode",
                    ScanFieldName = "MaterialName"
                }
            ];
        }

        public override Task ScanBarcode(long tranId, string barcode, bool isRepeat)
        {
            // Only the part before the first semicolon is used for the lookup, so "A1;20;X"
            // searches for "A1". A null barcode becomes "" and searches for an empty code.
            var barStr = (barcode ?? "")?.Split(";")?.FirstOrDefault();
            BdBarcode _barcode;

            // Barcodes with Disable status are excluded from the match.
            _barcode = Rep.Change<BdBarcode>().AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Disable);

            var projLocalBillBarcodeOperationService =
                App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
            // SyncBarcode receives the full raw string, not only the first segment. Its return
            // value replaces the looked-up record, and a null result ends the scan with the error
            // below.
            _barcode = projLocalBillBarcodeOperationService.SyncBarcode(
                new PdaLocalBillScanBarcodeArgs { BarcodeString = barcode }, _barcode);
            if (_barcode is null)
            {
                throw Oops.Bah(L.Text["条码[{0}]不存在", barcode]);
            }

            var data = GetPdaData(tranId);

            var _mtrl =Rep.Change<BdMaterial>().AsQueryable().First(r => r.Id == _barcode.MaterialId);
            // Only areas whose EsNumber equals 1D1 or 5B2 are searched, ignoring case. If neither
            // exists, nothing is added, nothing is refreshed and no error is raised.
            var targetAreas = Rep.Change<BdWhArea>().AsQueryable().Where(f=>f.EsNumber.Equals("1D1", StringComparison.OrdinalIgnoreCase) || f.EsNumber.Equals("5B2", StringComparison.OrdinalIgnoreCase)).ToList();
            if (targetAreas != null && targetAreas.Count > 0)
            {
                // Only rows with the barcode's material and batch and a positive LockQty are kept,
                // so fully unlocked rows never show up. One barcode can yield several rows, one
                // per matching area or location.
                var stkInvList = Rep.Change<StkInventory>().AsQueryable()
                    .Where(f => f.MaterialId == _mtrl.Id &&
                                f.BatchNo == _barcode.BatchNo
                                && f.LockQty > 0
                                && targetAreas.Select(s => s.Id).Contains(f.WhAreaId))
                    .ToList();
                data = GetPdaData(data.TranId);


                foreach (var item in stkInvList)
                {
                    // A fresh id per inventory row becomes the DetailId that links this scan
                    // detail to its barcode entry.
                    var id = YitIdHelper.NextId();
                    string detailId = id.ToString();
                    // SrcBillId carries the inventory row's Id, which Submit matches against
                    // StkTaskEntry.RelLockInvId. ScanQty takes the locked amount and Qty the row's
                    // total: a row with Qty 100 and LockQty 30 gives Qty 100 and ScanQty 30.
                    data.ScanDetails.Add(new PdaLocalBillScanDetail
                    {
                        DetailId = detailId,
                        MaterialNumber = _barcode.Barcode,
                        MaterialName = _mtrl.Number,
                        MaterialId = _mtrl.Id + "",
                        BatchNo = item.BatchNo,
                        Qty = item.Qty,
                        ScanQty = item.LockQty,
                        SrcBillId = item.Id + "",
                        WhLocId = item.WhLocId + "",
                        WhAreaId = item.WhAreaId + ""
                    });
                    // OldQty records the locked amount, and CalcBarcode keeps the raw scanned
                    // string rather than the first segment.
                    data.BarcodeList.Add(new PdaLocalBillBarcode
                    {
                        Barcode = _barcode,
                        DetailId = detailId,
                        OldQty = item.LockQty,
                        CalcBarcode = new PdaLocalBillCalcBarcode
                        {
                            Barcode = barcode,
                            MaterialId = _mtrl.Id,
                            BatchNo = item.BatchNo
                        }
                    });
                }
                RefreshShow(tranId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds a "stock" cell attribute to the display, then refreshes it.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);
            var data = GetPdaData(pdaData.TranId);
            var show = GetPdaShow(pdaData.TranId);
            show.CellAttributes.Add(new PdaCellAttributes("stock", true, false));

            var config = GetUserConfig<Config_StkTransfer_ZJDBD>("").Result;

            RefreshShow(pdaData.TranId);
        }

        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            base.BeforeMatchingBarcode(tranId, barcode);
            PdaLocalBillData data = GetPdaData(tranId);
        }


        /// <summary>
        /// After the base matching, this finds the first scan detail whose MaterialName equals the
        /// barcode text and raises its ScanQty to its Qty, so 30 of 100 becomes 100. Nothing
        /// changes when no detail matches.
        /// </summary>
        protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
        {
            base.AfterMatchingBarcode(tranId, pdaBarcode);
            PdaLocalBillData data = GetPdaData(tranId);
            var scanDetail = data.ScanDetails.FirstOrDefault(f => f.MaterialName == pdaBarcode.Barcode.Barcode);
            if (scanDetail != null)
            {
                scanDetail.ScanQty = scanDetail.Qty;
            }
        }

        /// <summary>
        /// The empty body means no checks run before Submit for this model.
        /// </summary>
        protected override void VerifySubmit(long tranId)
        {
        }

        /// <summary>
        /// Loads a delivery bill by the input Id. An unknown id returns the transaction data
        /// untouched.
        /// </summary>
        public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
        {
            PdaLocalBillData data = GetPdaData(input.TranId);
            long id = Convert.ToInt64(input.Id);
            var bill = await SourceRep.AsQueryable().IncludeNavCol().FirstAsync(r => r.Id == id);
            if (bill is null)
            {
                return data;
            }

            var ancestors = bill.GetType();

            ILocalBillLinkParam param = GetLinkParam(input.TranId);
            List<PdaLocalBillSourceDetail> sourceDetails = new();
            var sourceEntryProperty = ancestors.GetProperty(param.SourceEntryName);
            PdaLocalBillSourceHead destHead = new PdaLocalBillSourceHead();


            // Entries are selected where the entry Id equals the bill's Id, and each one
            // contributes at most one source detail.
            foreach (var item in SourceRep.Change<ProjDeliveryEntry>().AsQueryable().Where(f => f.Id == bill.Id).ToList())
            {
                // Only barcodes marked sent and not yet received are taken. Any other entry is
                // skipped silently.
                var barcode = Rep.Change<BarBarcode>().GetFirst(f => f.Id == item.BarcodeId && f.IsSend == true && f.IsReceive == false);
                if (barcode != null)
                {
                    sourceDetails.Add(new PdaLocalBillSourceDetail
                    {
                        MaterialId = barcode.MaterialId,
                        MaterialName = barcode.Barcode,
                        MaterialNumber = barcode.MaterialNumber,
                        Qty = barcode.Qty,
                    });
                }
            }

            // The "SourceBillNo" key matches the lookup mapping in ProjPdaSchema.DestHead, so the
            // selected bill number shows in the head field.
            destHead["SourceBillNo"] = bill.BillNo;
            destHead.SrcBillId = bill.Id + "";
            destHead.SrcBillKey = "ProjDelivery";

            // VerifyScanDetails may throw when isException is true. If no details survive, no
            // source info is set.
            sourceDetails = VerifyScanDetails(input.TranId, sourceDetails, isException);
            if (sourceDetails.Count == 0)
            {
                return data;
            }

            SetSourceInfo(input.TranId, new List<PdaLocalBillSourceHead>()
            {
                destHead
            }, sourceDetails, null);
            return data;
        }

        /// <summary>
        /// Forces IsLocalBill on before the base lookup runs, whatever the caller sent.
        /// </summary>
        public override async Task<object> LocalBillLookupSelect(PdaLocalBillLookSelectInput input)
        {
            input.IsLocalBill = true;
            return await base.LocalBillLookupSelect(input);
        }


        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            var pdaData = GetPdaData(tranId);
            var returndata = new List<ExecResult>();
            //根据扫描的数据查询所有该标签的任务并关闭
            foreach (var item in pdaData.ScanDetails)
            {
                //查询所有当前锁
                var taskEntrys = Rep.Change<StkTaskEntry>().AsQueryable().Where(f => f.RelLockInvId + "" == item.SrcBillId && f.EntryStatus == StkTaskEntryStatus.Unexec).ToList();
                // Each entry is closed with its own awaited ManualClose call, one at a time, and
                // every result is appended so failures are not lost.
                if (taskEntrys.Count > 0)
                {
                    foreach (var taskEntry in taskEntrys)
                    {
                        returndata.AddRange(await App.GetRequiredService<StkTaskService>().ManualClose(new ProjEntryIdsInput()
                        {
                            EntryIds = new List<long>() { taskEntry.EntryId },
                            stkInvLockLogType = StkInvLockLogType.手工解除
                        }));
                    }
                }
            }

            // The results of every ManualClose call are gathered, so any failure is reported; when
            // nothing was closed the list is empty and the outcome counts as success.
            var isSuccess = returndata.All(x => x.IsSuccess);
            // Only the first failure's message is reported, even when several closes failed.
            var resultMessage = returndata.FirstOrDefault(f => !f.IsSuccess)?.Message;
            // Code is always P803. Only Message, Data and IsSuccess depend on the outcome.
            var result = new PdaExtrasRestfulResult<string>
            {
                Code = (int)PdaRestfulCode.P803,
                Message = isSuccess ? null:resultMessage,
                Data = isSuccess ? "解锁成功" : "解锁失败",
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                IsSuccess = isSuccess
            };
            // Submit returns no value, so the result reaches the response only through this
            // unified-result context.
            UnifyContext.Fill(result);

            // The lists are cleared whether or not every close succeeded, so rows that failed to
            // unlock must be scanned again.
            pdaData.ScanDetails.Clear();
            pdaData.SourceDetails.Clear();
            pdaData.BarcodeList.Clear();
            RefreshShow(tranId);
        }

        #region mode

        /// <summary>
        /// Screen layout for this model. BillDetail has no initializer and stays null.
        /// </summary>
        public class ProjPdaSchema : IPdaLocalBillSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; }

            /// <summary>
            /// The first column looks up a delivery record, writes into ScanHead.SourceBillNo and
            /// maps SourceBillNo to the bill's BillNo.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; } = new()
            {
                new PdaLocalBillColumn
                {
                    Fieldname = "sourceBillNo",
                    Caption = L.Text["解锁库存"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = nameof(BdDeliveryModel),
                        LookupDataKey = "ScanHead.SourceBillNo",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new("SourceBillNo", nameof(ProjDelivery.BillNo))
                        }
                    }
                },
                new PdaLocalBillColumn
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
            /// Columns of the barcode grid. Only scanQty is editable, and the id column is hidden.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn
                {
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "batchNo",
                    Caption = L.Text["批号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
            };

            public PdaBillLink BillLink { get; } = new PdaBillLink
            {
                SourceKey = "",
                SourceTitle = "",
                DestKey = "",
                DestTitle = "",
                Rob = 1
            };
        }

        /// <summary>
        /// User configuration shape that holds only a scan head.
        /// </summary>
        public class Config_StkTransfer_ZJDBD : IModelUserConfig
        {
            public PdaLocalBillScanHead ScanHead { get; set; }
        }

        #endregion
    }
}
