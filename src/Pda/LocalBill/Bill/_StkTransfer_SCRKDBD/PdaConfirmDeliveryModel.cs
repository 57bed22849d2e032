/*
 * Drives the handheld flow for confirming a ProjDelivery against its barcodes. Scanning a barcode
 * tied to a delivery entry loads that delivery through GetBill, whose source details are the
 * delivery's sent but not yet received barcodes, with each barcode's text kept in MaterialName.
 * ScanBarcode rejects barcodes already received with a delivery number and barcodes with no
 * delivery link, and AfterMatchingBarcode counts each matched barcode's full quantity at once.
 * Submit warns with code 803 about entry barcodes not scanned; when repeated, or when none are
 * left, it writes receive flags to BarBarcode and confirm flags to the entries and delivery. All
 * state is shared through GetPdaData and GetPdaShow, keyed by tranId.
 */
using Lanvirex.Application.Bd.Model;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto; 
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD
{
    /// <summary>
    /// PDA-送货单确认(剔除自动出库单生成想用功能)
    /// </summary>
    public class PdaConfirmDeliveryModel : ProjPdaLocalBillModel<ProjDelivery, ProjDelivery, ProjDeliveryEntry, ProjDeliveryEntry>
    {
        /// <summary>
        /// Model key string under which this bill model is identified.
        /// </summary>
        public override string Key => "PdaConfirmDeliveryModel";

        /// <summary>
        /// Default configuration; IsOverSourceQty and IsOverSourceItem are both true, so the
        /// source-quantity and source-item matching parameters are switched on for this model. The
        /// SummaryOperationFields list set here is replaced in Initialization after
        /// base.Initialization runs, so the four material, batch and source-location keys below are
        /// not the ones in force once the model is initialized.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            BillSchema = new ProjPdaSchema(),
            BillParams = new PdaLocalBillModelParams()
            {
                IsOverSourceQty = true,
                IsOverSourceItem = true,
                SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
                        {
                            new PdaLocalBillSummaryOperationField
                            {
                                // Key field pairing the bill's Material.Number with the scan's
                                // MaterialNumber when rows are summed.
                                FieldName = "Material.Number",  // Key.
                                ScanFieldName = "MaterialNumber",
                            },
                            new PdaLocalBillSummaryOperationField
                            {
                                FieldName = "BatchNo",  // Key.
                                ScanFieldName = "BatchNo",
                            },
                            new PdaLocalBillSummaryOperationField
                            {
                                FieldName = "SrcWhArea.Number",  // Key.
                                ScanFieldName = "SrcWhAreaNumber",
                            },
                            new PdaLocalBillSummaryOperationField
                            {
                                FieldName = "SrcWhLoc.Number",  // Key.
                                ScanFieldName = "SrcWhLocNumber",
                            },
                        },
                SummaryBillFields = new List<PdaLocalBillSummaryBillField>
                        {
                            new PdaLocalBillSummaryBillField
                            {
                                // SummaryBillFields lists the fields carried onto a summarized
                                // row: material, unit, batch and expiry data, source and
                                // destination warehouse area and location, and the source bill and
                                // entry ids.
                                FieldName = "MaterialId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "MaterialNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "MaterialName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "UnitId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "UnitNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "UnitName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "BatchNo",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "ProduceDate",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "ExpPeriod",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "ExpUnit",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "ExpiryDate",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhAreaId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhAreaNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhAreaName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhLocId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhLocNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcWhLocName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhAreaId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhAreaNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhAreaName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhLocId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhLocNumber",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "DestWhLocName",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcBillId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SourceBillEntryId",
                            },
                            new PdaLocalBillSummaryBillField
                            {
                                FieldName = "SrcBillKey",
                            },
                        },
            }
        };

        public PdaConfirmDeliveryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// 模型初始化
        /// </summary>
        public override void Initialization()
        {
            // The base setup runs first, so each change below overrides whatever the base put into
            // Config.BillParams.
            base.Initialization();
            // The operations are cleared and re-added, so only these two run for a scan, in this
            // order: source-bill lookup first, then barcode matching.
            Config.BillParams.ScanBarcodeOperations.Clear();
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanBarcodeOperation(ServiceProvider));
            // NoStock is set as the first stock type for this model.
            Config.BillParams.FirstStockType = FirstStockType.NoStock;
            // Replaces the summary keys with a single key: scanned rows are grouped by barcode.
            // ScanFieldName points at MaterialName because GetBill stores the barcode text in
            // MaterialName for every source detail.
            Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>
            {
                new PdaLocalBillSummaryOperationField
                {
                    // Barcode is the bill-side field name; it is paired with the scan-side
                    // MaterialName that holds the barcode text.
                    FieldName = "Barcode",  // Key.
                    ScanFieldName = "MaterialName",
                },
            };
        }
        /// <summary>
        /// 初始化单据数据
        /// </summary>        
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Base initialization runs first; GetPdaData is then called for the tranId before the
            // show object is modified.
            base.BillDataInitialization(pdaData);
            // 单据数据 初始化.
            GetPdaData(pdaData.TranId);
            // Adds a "stock" cell attribute to the display before the first RefreshShow, so the
            // initial screen already carries it.
            GetPdaShow(pdaData.TranId).CellAttributes.Add(new PdaCellAttributes("stock", true, false));
            // Builds the first display from the freshly initialized data.
            RefreshShow(pdaData.TranId);
        }
        /// <summary>
        /// 扫描条码.
        /// </summary>
        public override void ScanBarcode(long tranId, BdBarcode barcode,
            decimal? modifyQty = null, Dictionary<string, object> properties = null, List<PdaLocalBillScanDetail> scanDetails = null)
        {
            // Per-transaction data; SourceDetails here is the list GetBill filled, one row per
            // delivery barcode.
            var pdaData = GetPdaData(tranId);

            // A barcode is only checked further when it is not yet among the loaded source
            // details, matched by barcode text stored in MaterialName. A barcode already in the
            // list goes straight to the base scan.
            if (pdaData.SourceDetails.FirstOrDefault(f=>f.MaterialName ==barcode.Barcode) == null)
            {
                // Reads the barcode record by its text to inspect its receive state and delivery
                // number.
                var b = Rep.Change<BarBarcode>().GetFirst(f => f.Barcode == barcode.Barcode);
                // A barcode already received and stamped with a delivery number has been confirmed
                // by an earlier Submit, which sets both fields together.
                if (b != null && b.IsReceive && !string.IsNullOrEmpty(b.DeliveryNo))
                {
                    throw Oops.Bah($"条码已复核，不允许扫描");
                }
                // With no delivery loaded yet, the scanned barcode decides which delivery is
                // loaded.
                if (pdaData.SourceHeads.Count == 0)
                {             
                    // Finds the delivery entry that owns this barcode by barcode id.
                    var entry = Rep.Change<ProjDeliveryEntry>().GetFirst(f => f.BarcodeId == barcode.Id);
                    if (entry!=null)
                    {    
                        // Loads the delivery synchronously, passing the entry's Id as the bill id.
                        // GetBill matches it against ProjDelivery.Id and fills SourceHeads and
                        // SourceDetails before the base scan below tries to match the barcode.
                        GetBill(new PdaLocalBillLookSelectInput() { TranId = tranId,Id= entry.Id.ToString() }).GetAwaiter().GetResult();
                    }
                    else
                    {
                        // No delivery entry refers to this barcode, so there is no delivery to
                        // load and the scan is refused.
                        throw Oops.Bah($"条码[{barcode.Barcode}没有关联送货单]");
                    }
                }else if (b != null && string.IsNullOrEmpty(b.DeliveryNo))
                {
                    // A delivery is already loaded, but this barcode record carries no delivery
                    // number, so it is refused. A barcode with no record at all (b null) is not
                    // refused here and falls through to the base scan.
                    throw Oops.Bah($"条码[{barcode.Barcode}没有关联送货单]");
                }
    
            };
            // The base scan is always reached unless an exception was thrown; scanDetails is
            // passed as null whatever the caller supplied.
            base.ScanBarcode(tranId, barcode, modifyQty, properties, null);
        }
    
        /// <summary>
        /// 匹配条码前.
        /// </summary>
        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            // Only the base behaviour applies before matching.
            base.BeforeMatchingBarcode(tranId, barcode);


            var pdaData = GetPdaData(tranId);
        }

        /// <summary>
        /// 匹配条码后.
        /// </summary>
        protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
        {
            // The base matching runs first, so the scan detail for this barcode already exists
            // when it is looked up below.
            base.AfterMatchingBarcode(tranId, pdaBarcode);

            var pdaData = GetPdaData(tranId);
            // Finds the scan row for this barcode by its text, which is held in MaterialName.
            var detail = pdaData.ScanDetails.FirstOrDefault(f => f.MaterialName == pdaBarcode.Barcode.Barcode);
            if (detail != null)
            {
                // Counts the barcode's whole quantity at once, whatever was scanned. Submit only
                // marks a barcode as received when ScanQty equals Qty, so this step makes every
                // matched barcode qualify.
                detail.ScanQty = detail.Qty;
            }         
        }


        /// <summary>
        /// 校验提交时
        /// </summary>
        /// <param name="tranId"></param>
        protected override void VerifySubmit(long tranId)
        {
        }

        /// <summary>
        /// 单据查询.
        /// </summary>
        public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
        {
            // 获取数据.
            var pdaData = GetPdaData(input.TranId);
            var id=Convert.ToInt64(input.Id);
            // Loads the delivery head without navigation collections; an id that matches nothing
            // returns the data unchanged, with no error.
            ProjDelivery? bill = await SourceRep.AsQueryable().IncludeNavCol(false).FirstAsync(r => r.Id == id);
            if (bill == null)
                return pdaData;

            var link = GetLinkParam(input.TranId);
            // 循环即将读取来源单据的分录明细实体赋值.
            var sourceDetails = new List<PdaLocalBillSourceDetail>();
            var sourceEntryProp = bill.GetType().GetProperty(link.SourceEntryName);

            // A single source head is built for the delivery; its values are set after the details
            // are collected.
            var sourceHead = new PdaLocalBillSourceHead();

            // Loads entries whose Id equals the delivery's Id and turns each into a source detail
            // through its barcode.
            foreach (var item in SourceRep.Change<ProjDeliveryEntry>().AsQueryable().Where(f => f.Id == bill.Id).ToList())
            {
                // Only barcodes that are sent but not yet received become scannable; entries whose
                // barcode is missing or already received are skipped.
                var proDelBarconde = Rep.Change<BarBarcode>().GetFirst(f => f.Id == item.BarcodeId&&f.IsSend==true&&f.IsReceive==false );
                if (proDelBarconde != null)
                {
                    // Each detail reuses the material fields of the PDA base. MaterialName carries
                    // the barcode text, which ScanBarcode, AfterMatchingBarcode and Submit compare
                    // against. MaterialNumber is a display string; for example, barcode B1, batch
                    // P7, order SO9 and material M3 give "条码:B1_批次:P7_订单号:SO9_物料:M3".
                    // SrcBillEntryId holds the barcode id, not an entry id.
                    sourceDetails.Add(new PdaLocalBillSourceDetail
                    {
                        MaterialId = proDelBarconde.MaterialId, // 此处需要以表体行实体的物料字段赋值给PDA条码基类的物料ID字段值.
                        MaterialName = proDelBarconde.Barcode,// 此处需要以表体行实体的物料名称字段赋值给PDA条码基类的物料名称字段值.
                        MaterialNumber = $"条码:{proDelBarconde.Barcode}_批次:{proDelBarconde.BatchNo}_订单号:{proDelBarconde.SourceBillNo}_物料:{proDelBarconde.MaterialNumber}",// 此处需要以表体行实体的物料编码字段赋值给PDA条码基类的物料编码字段值.
                        Qty = proDelBarconde.Qty,   // 此处需要以表体行实体的数量字段赋值给PDA条码基类的物料的数量字段值.
                        SrcBillEntryId = proDelBarconde.Id.ToString(),// 此处需要以表体行实体的主键字段赋值给PDA基类的来源单据行ID字段值.
                    });
                }
            }

            pdaData.SourceHeads.Select(x => x.SrcBillNo).ToList().Add(bill.BillNo);

            // The bill number is also stored under the extension key SourceBillNo, which the
            // DestHead lookup reads as ScanHead.SourceBillNo.
            sourceHead["SourceBillNo"] = bill.BillNo;// 此模型是自动生成不会有额外的字段扫描; 那么需要赋值单据编码在 扩展对象中以便后面取值.
            // SrcBillId is the string form of the delivery id; Submit compares entry and bill ids
            // against it as strings.
            sourceHead.SrcBillId = bill.Id.ToString();// 赋值单据ID.
            // Records the source bill's class name.
            sourceHead.SrcBillKey = "ProjDelivery";// 赋值单据的类名; 

            // SrcBillNo feeds the sourceBillNo head field and the SourceBill list in RefreshShow.
            sourceHead.SrcBillNo = bill.BillNo;// 赋值单据编码.

            // 校验来源明细子物料集合(如果可扫描数量等于0 那么会移除,  反之则会更新数据); 如果后(以上6个)根据匹配参数配置，是否允许来源单调明细中的物料(超过上限)、(低于下限)、（不在单据中）都不能扫描的话， 也会从这里移除该物料。
            sourceDetails = VerifyScanDetails(input.TranId, sourceDetails, isException);
            // isException 主要是给精确查找时候人为触发后它会向前端抛出异常. 

            if (sourceDetails.Count == 0) // 如果变量经过周期验证后的集合数量等于0, 那么可能是可扫描数量等于0 或者 匹配参数配置并且满足那些不允许物料在没有的情况下 那么不返回数据.
                return pdaData;
            // Source info is set only when at least one detail survives VerifyScanDetails; the
            // head and details are passed as one delivery.
            SetSourceInfo(input.TranId, new List<PdaLocalBillSourceHead> { sourceHead }, sourceDetails, null);

            return pdaData; // 返回查询或扫描单据后的单据数据. 前端会绑定数据.
        }


        /// <summary>
        /// 刷新显示.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            // RefreshShow rebuilds the whole display from the transaction data each time, so it
            // can be called after any change.
            var pdaData = GetPdaData(tranId);
            // The show object for the same transaction; every list on it is cleared or replaced
            // below.
            var pdaShow = GetPdaShow(tranId);
            // Each configured head field is copied from ScanHead and formatted by its column type,
            // for example the date column.
            Config.BillSchema.DestHead.ForEach(b =>
            {
                // Reads ScanHead by the schema's Fieldname; sourceBillNo is overwritten further
                // down with the joined bill numbers.
                pdaShow.DestData.Head[b.Fieldname] = GetFormatTypeValue(b, pdaData.ScanHead[b.Fieldname]);
            });

            // Cleared first, so a refresh does not append to the previous output.
            pdaShow.SourceBill.Clear(); // 先清空来源单据显示数据, 保证后面是依次赋值.
            pdaShow.DestData.Details.Clear(); // 先清空单据列表显示数据, 保证后面是依次赋值.

            // With no scanned rows the detail list stays empty.
            if (pdaData.ScanDetails.Count > 0)  // 目标单据详情必须大于0, 代表可能有扫描到物料的数据.
            {
                // 扫描的信息显示.
                foreach (var sd in GetTotalShowDetails(tranId, pdaData.ScanDetails))
                {
                    // Each summed row is turned into display values together with the barcodes
                    // attached to it.
                    var showData = SetDetailValueShow(tranId, pdaData.DetailIncludeBarcodes, sd);
                    pdaShow.DestData.Details.Add(showData);
                }
            }
            // One entry per loaded delivery, in SourceHeads order.
            pdaShow.SourceBill = pdaData.SourceHeads.Select(r => r.SrcBillNo).ToList();
            // Joins all delivery numbers with commas; for example, two deliveries D1 and D2 show
            // "D1,D2".
            pdaShow.DestData.Head["sourceBillNo"] =string.Join(',',  pdaData.SourceHeads.Select(r => r.SrcBillNo).ToList());
            // 队列.
            pdaShow.Barcodes.Clear();
            // Builds one queue card per scanned barcode from the Barcode schema columns.
            pdaData.BarcodeList.ForEach(b =>
            {
                var bcodeShow = new PdaBarcodeShowInfo();
                foreach (var item in Config.BillSchema.Barcode)
                {
                    // Each column value is read from the calculated barcode by field name and
                    // formatted by the column's type.
                    var val = GetExtensionObj(b.CalcBarcode, item.Fieldname);
                    bcodeShow[item.Fieldname] = GetFormatTypeValue(item, val);
                }
                // The format "0.######" keeps up to six decimals and drops trailing zeros, so
                // 12.500000 shows as "12.5" and 3 shows as "3".
                bcodeShow.ScanQty =  $"{b.CalcBarcode.ScanQty:0.######}";  // 显示在前端的 队列计算条码 扫描数量.
                bcodeShow.Qty =$"{b.Barcode.Qty:0.######}"; // 显示在前端的 队列计算条码 条码数量.
                bcodeShow.BarcodeId = $"{b.Barcode.Id}"; // Id.
                bcodeShow.DetailId = b.DetailId; // DetailId.
                bcodeShow.Title = b.Barcode.Barcode;
                // The subtitle reads the barcode's material name through the Material navigation.
                bcodeShow.SubTitle = b.Barcode.Material.Name;

                // The stock key joins area id and location id with an underscore, for example
                // "5_12".
                bcodeShow.StockKey = b.CalcBarcode.WhAreaId + "_" + b.CalcBarcode.WhLocId;
                bcodeShow.StockValue = $"{b.CalcBarcode.WhAreaName}[{b.CalcBarcode.WhLocName}]";
                // Shows scanned against barcode quantity, for example "数量:10/10" once
                // AfterMatchingBarcode has set ScanQty to Qty.
                bcodeShow.Value = $"数量:{b.CalcBarcode.ScanQty:0.######}/{b.Barcode.Qty:0.######}";

                pdaShow.Barcodes.Add(bcodeShow);
            });
            // Empty when no warehouse area is chosen (empty or "0"); otherwise, for example, area
            // A1 Main and location L2 Shelf give "[A1]Main - [L2]Shelf".
            pdaShow.Stock = string.IsNullOrEmpty(pdaData.StockInfo.WhAreaId) || pdaData.StockInfo.WhAreaId == "0" ? "" : $"[{pdaData.StockInfo.WhAreaNumber}]{pdaData.StockInfo.WhAreaName} - [{pdaData.StockInfo.WhLocNumber}]{pdaData.StockInfo.WhLocName}";

            // 隐藏选项
            pdaShow.IsHideFinishScanQty = pdaData.IsHideFinishScanQty; // 是否隐藏完成扫描数量选项.

            // Only barcodes not already in the scan queue are offered for printing, compared by
            // Id.
            pdaShow.PrintsBarcodes = pdaData.PrintsBarcodes.Where(m => pdaData.BarcodeList.All(r=>r.Barcode.Id!=m.Id)).ToList(); // 可以打印的条码记录.
            // Concatenating with an empty string turns a missing EsSrcBillNo into an empty string
            // rather than null.
            pdaShow.PrintsBarcodes.ForEach(r => { r.EsSrcBillNo = pdaData.ScanHead["EsSrcBillNo"]+""; });
        }

        /// <summary>
        /// Lookup查询框选择(创建选择后默认填充数据查询数据专用)
        /// </summary>
        public override async Task<dynamic> LocalBillLookupSelect(PdaLocalBillLookSelectInput input)
        {
            // Marks the lookup as a local-bill query before the base lookup runs.
            input.IsLocalBill = true;
            return await base.LocalBillLookupSelect(input);
        }


        /// <summary>
        /// 确认送货单，修改条码及送货单确认情况
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, dynamic submitData, bool isRepeat)
        {
            // Submit uses the deliveries and barcodes gathered during scanning in this
            // transaction.
            var pdaData = GetPdaData(tranId);
            // Delivery ids are strings here, so the entry query compares the entry Id in string
            // form.
            var deliveryIds = pdaData.SourceHeads.Select(x => x.SrcBillId);

            // Collects entries of the loaded deliveries that are not confirmed (null or false) and
            // whose barcode was not scanned in this transaction. The Barcode navigation is
            // included for the warning text.
            var entries = await Rep.Change<ProjDeliveryEntry>().AsQueryable()
                .Includes(f=>f.Barcode)
                .Where(f => deliveryIds.Contains(f.Id + "") && (!f.IsCompleteConfirm.HasValue || f.IsCompleteConfirm == false)
                    && !pdaData.BarcodeList.Select(x => x.Barcode.Id).ToList().Contains(f.BarcodeId))
                .ToListAsync();
            // On the first submit, any such entry stops the write and asks the client to confirm.
            // A call with isRepeat true skips this and writes anyway.
            if (!isRepeat&&entries.Count > 0)
            {
                PdaExtrasRestfulResult<string> result = new PdaExtrasRestfulResult<string>();
                // Code 803 is the result code of this prompt; nothing is written to the database
                // on this path.
                result.Code = 803;
                result.Message = "以下条码未复核，是否确认提交？";
                // Lists each unscanned barcode on its own line, adding ExtStr01 when present; for
                // example, B1 with ExtStr01 X gives "B1-X".
                result.Data = string.Join("\r\n", entries.Select(x => string.IsNullOrEmpty(x.Barcode.ExtStr01) ? (x.Barcode.Barcode) : x.Barcode.Barcode + "-" + x.Barcode.ExtStr01));
                result.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // The result is placed in the unified result context and the method returns
                // without throwing.
                UnifyContext.Fill(result);
                return;
            }
         
            // The delivery number stamped on barcodes comes from the scan head's SrcBillNo.
            var deliveryNo = pdaData.ScanHead.SrcBillNo;
            //设置条码复核状态及送货单号
            await Rep.Context.Updateable<BarBarcode>().SetColumns(u => u.IsReceive == true)
                .SetColumns(u => u.DeliveryNo == deliveryNo)
                .Where(u => pdaData.ScanDetails.Where(f => f.ScanQty == f.Qty).Select(f=>f.MaterialName).ToList().Contains(u.Barcode))
                .ExecuteCommandAsync();
            //设置送货单条码复核状态
            await Rep.Context.Updateable<ProjDeliveryEntry>().SetColumns(u => u.IsCompleteConfirm == true)
                .Where(u => pdaData.BarcodeList.Select(x => x.Barcode.Id).ToList().Contains(u.BarcodeId))
                .ExecuteCommandAsync();
            //单据复核情况
            foreach (var del in pdaData.SourceHeads)
            {
                // Matches the delivery by comparing its Id in string form with SrcBillId; a
                // delivery that no longer exists is skipped.
                var bill = await Rep.Change<ProjDelivery>().GetFirstAsync(f => f.Id+""==del.SrcBillId);
                if (bill == null)
                    continue;
                // Uses the same entry rule as GetBill (entry Id equal to the delivery Id). The
                // delivery is marked confirmed only when none of its entries is still unconfirmed.
                if (!await Rep.Change<ProjDeliveryEntry>().IsAnyAsync(f => f.Id == bill.Id && ( !f.IsCompleteConfirm.HasValue || f.IsCompleteConfirm ==false)))
                {
                    await Rep.Context.Updateable<ProjDelivery>().SetColumns(u => u.IsConfirmed == true)
                        .Where(u => u.Id == bill.Id)
                    .ExecuteCommandAsync();
                }
            }
        }
 
        /// <summary>
        /// PDA-本地单据合单.
        /// </summary>
        public class ProjPdaSchema : IPdaLocalBillSchema
        {
            /// <summary>
            /// 目标单据表体分录字段
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; }

            /// <summary>
            /// 目标单据头部字段.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; } = new()
            {
                new PdaLocalBillColumn
                {
                    // Head lookup field: it picks a delivery through the BdDeliveryModel lookup
                    // and maps the chosen bill's BillNo into ScanHead.SourceBillNo.
                    Fieldname = "sourceBillNo",
                    Caption = L.Text["送货单"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = nameof(BdDeliveryModel),
                        LookupDataKey = "ScanHead.SourceBillNo",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("SourceBillNo", "BillNo"),

                        },

                    },
                },
                new PdaLocalBillColumn
                {
                    Fieldname ="date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup =null,
                    FieldDataKey = "ScanHead.Date"
                },
            };


            /// <summary>
            /// 目标条码表头字段.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; } = new()
            {
                new PdaLocalBillColumn{
                    // Barcode queue columns; RefreshShow reads each Fieldname from the calculated
                    // barcode. The id column is hidden and only scanQty is editable, bound through
                    // FieldDataKey ScanQty.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup =null,
                },
                new PdaLocalBillColumn{
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup =null,
                },

                new PdaLocalBillColumn{
                    Fieldname = "material.Number",
                    Caption =L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },

                new PdaLocalBillColumn{
                    Fieldname="material.Name",
                    Caption =L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },

                 new PdaLocalBillColumn{
                    Fieldname="batchNo",
                    Caption =L.Text["批号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup =null,
                },

                 new PdaLocalBillColumn{
                    Fieldname="scanQty",
                    Caption =L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup =null,
                    FieldDataKey="ScanQty"
                },
                 new PdaLocalBillColumn{
                    Fieldname="qty",
                    Caption =L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup =null,
                },
            };
            /// <summary>
            /// 查询的进销存单据和目标单据的关系
            /// </summary>
            public PdaBillLink BillLink { get; } = new()
            {
                SourceKey = "",
                SourceTitle = "",
                DestKey = "",
                DestTitle = "",
                Rob = 99

            };
        }
    }
}
