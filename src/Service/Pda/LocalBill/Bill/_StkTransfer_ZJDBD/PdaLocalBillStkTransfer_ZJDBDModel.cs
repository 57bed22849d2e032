/*
 * Configures a direct stock-transfer bill for handheld scanning, built on the production-receipt
 * transfer model it inherits from. Its header schema gives source and destination area/location
 * lookups, a date, an owner and a bill-type lookup. Before a barcode is matched, the code requires
 * a destination and rejects a destination equal to the source. After a match, it writes the
 * header's source and destination into every matching barcode's CalcBarcode, taking the source
 * from the barcode when the barcode carries an area. The chosen bill type is saved as a per-user
 * config and written back into the header each time bill data is initialised, and totals are
 * grouped by material, batch and location number.
 */
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill._StkTransfer_ZJDBD
{
    /// <summary>
    /// 直接调拨单 
    /// </summary>
    public class PdaLocalBillStkTransfer_ZJDBDModel : PdaLocalBillStkTransfer_SCRKDBDModel
    {
        /// <summary>
        /// The Key is overridden so this model reports its own key rather than the inherited one;
        /// the same string is not reused elsewhere in this class.
        /// </summary>
        public override string Key { get; } = "_StkTransfer_ZJDBD";

        /// <summary>
        /// 本地单据配置
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            BillSchema = new ProjPdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                IsOverSourceQty = true,
                IsOverSourceItem = true,

                SummaryOperationFields = new List<PdaLocalBillSummaryOperationField> {
                    new PdaLocalBillSummaryOperationField { FieldName = "Material.Number", ScanFieldName = "MaterialNumber"} ,
                    new PdaLocalBillSummaryOperationField { FieldName = "BatchNo", ScanFieldName = "BatchNo"} ,
                    new PdaLocalBillSummaryOperationField { FieldName = "WhArea.Number", ScanFieldName = "WhAreaNumber"} ,
                    new PdaLocalBillSummaryOperationField { FieldName = "WhLoc.Number", ScanFieldName = "WhLocNumber"}
                },
                SummaryBillFields = new List<PdaLocalBillSummaryBillField>
                {
                    new PdaLocalBillSummaryBillField { FieldName = "MaterialId"},
                    new PdaLocalBillSummaryBillField { FieldName = "MaterialNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "MaterialName"},
                    new PdaLocalBillSummaryBillField { FieldName = "UnitId"},
                    new PdaLocalBillSummaryBillField { FieldName = "UnitNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "UnitName"},
                    new PdaLocalBillSummaryBillField { FieldName = "BatchNo"},
                    new PdaLocalBillSummaryBillField { FieldName = "ProduceDate"},
                    new PdaLocalBillSummaryBillField { FieldName = "ExpPeriod"},
                    new PdaLocalBillSummaryBillField { FieldName = "ExpUnit"},
                    new PdaLocalBillSummaryBillField { FieldName = "ExpiryDate"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaId"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaName"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocId"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocName"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaId"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaName"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhLocId"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhLocNumber"},
                    new PdaLocalBillSummaryBillField { FieldName = "DestWhLocName"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcBillId"},
                    new PdaLocalBillSummaryBillField { FieldName = "SourceBillEntryId"},
                    new PdaLocalBillSummaryBillField { FieldName = "SrcBillKey"},
                }
            }
        };

        /// <summary>
        /// The service provider goes to the base class and is read back through ServiceProvider
        /// when Initialization builds the scan operations.
        /// </summary>
        public PdaLocalBillStkTransfer_ZJDBDModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 单据初始化 (解析对应的单据数据 、 组装本地单据配置)
        /// </summary>
        public override void Initialization()
        {
            // Base initialisation must run first: the Clear that follows throws away any scan
            // operations it registered, so this class fully decides the operation list.
            base.Initialization();
            // 添加扫描条码逻辑
            Config.BillParams.ScanBarcodeOperations.Clear();
            // The area/location operation comes from the SCRKDBD namespace and is reused here; the
            // comment describes it as allowing scanning and reverse scanning by warehouse.
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider)); // 仓库仓位条码(允许按仓库扫描与反扫描) 
            // The stock-barcode operation is the one whose matches reach BeforeMatchingBarcode and
            // AfterMatchingBarcode below.
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanBarcodeOperation(ServiceProvider)); // 库存条码扫码  
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider)); // 源单条码扫码   


            // This is set after base.Initialization, so it replaces whatever first stock type the
            // base configured.
            Config.BillParams.FirstStockType = FirstStockType.NoStock; //首选库位类型   
        }

        /// <summary>
        /// 单据数据初始化 (一般用于设置默认表头数据)
        /// </summary>
        /// <param name="pdaData"></param>
        public override void BillDataInitialization(IPdaData pdaData)
        {

            // Base data initialisation runs before the header defaults, so the values written
            // below win over any the base set for the same keys.
            base.BillDataInitialization(pdaData);

            // 设置表头数据   
            PdaLocalBillData localBillData = GetPdaData(pdaData.TranId);
            // ZJDBD is the default bill type; a saved user config read further down overwrites it,
            // so the default only remains when nothing is saved.
            this.SetScanHeadValue(localBillData.TranId, "DestBillType", "ZJDBD");
            this.SetScanHeadValue(localBillData.TranId, "DestBillTypeName", "直接调拨单");

            // 隐藏调出物料信息
            GetPdaShow(pdaData.TranId).CellAttributes.Add(new PdaCellAttributes("stock", true, false));


            // 加载用户本地配置,并设在表头上面 
            Config_StkTransfer_ZJDBD config = GetUserConfig<Config_StkTransfer_ZJDBD>("destBillType").Result;
            // The config is null when this user has never picked a bill type, because
            // LocalBillLookupSelect is the only place here that saves it. In that case the
            // defaults above stay.
            if (config != null && config.ScanHead != null)
            {
                // Only DestBillType and DestBillTypeName are taken from the saved header, even
                // though LocalBillLookupSelect stores the whole ScanHead; other saved fields such
                // as areas are not restored.
                SetScanHeadValue(pdaData.TranId, "DestBillType", config.ScanHead["DestBillType"]);
                SetScanHeadValue(pdaData.TranId, "DestBillTypeName", config.ScanHead["DestBillTypeName"]);
            }
            // Refreshing last makes the display pick up both header values and the added cell
            // attribute hiding the stock columns.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// Runs before a scanned barcode is matched; any Oops.Bah thrown here stops the scan with
        /// the localised message.
        /// </summary>
        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            // Base checks run first, so its errors take precedence over the area checks below.
            base.BeforeMatchingBarcode(tranId, barcode);

            // The header is read fresh from the bill data so lookups chosen since the last scan
            // are seen.
            PdaLocalBillData localBillData = GetPdaData(tranId);

            // A destination area is required for every barcode, whether or not the barcode carries
            // its own area.
            if (IsEmptyValue(localBillData.ScanHead["DestWhAreaId"])) throw Oops.Bah(L.Text["请先选择调入库区"]);
            // A null or zero area on the barcode means the source must come from the header, so
            // the header source is checked instead of the barcode.
            if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
            {
                // Without a barcode area and without a header source area there is nothing to
                // transfer from, so the scan is refused.
                if (IsEmptyValue(localBillData.ScanHead["SrcWhAreaId"])) throw Oops.Bah(L.Text["请先选择调出库区"]);

                // Ids are compared as strings, with null turned into an empty string. Example:
                // destination area 5 with no location and source area 5 with no location give "5"
                // = "5" and "" = "", so the scan is rejected. Area 5 with locations 7 and 8
                // passes.
                if ((localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (localBillData.ScanHead["SrcWhAreaId"]?.ToString() ?? "")
                    && (localBillData.ScanHead["DestWhLocId"]?.ToString() ?? "") == (localBillData.ScanHead["SrcWhLocId"]?.ToString() ?? ""))
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
            else
            {
                // Here the barcode's own area and location act as the source, matching
                // AfterMatchingBarcode, which copies them into the header source. Example: header
                // destination area 5, location 7 and a barcode in area 5, location 7 are rejected.
                if ((localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "") == barcode.WhAreaId.ToString()
                    && (localBillData.ScanHead["DestWhLocId"]?.ToString() ?? "") == barcode.WhLocId.ToString())
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);

            }

        }


        /// <summary>
        /// 获取合计显示的明细数据
        /// 如果使用了分批才会调用此接口
        /// 根据表头自定义分批的合计数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="scanDetails">本次条码包含的明细</param>
        /// <returns></returns>
        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            // When IsMakeBill is set, the caller's list is returned unchanged: no grouping and no
            // hiding of finished rows.
            if (Config.BillParams.IsMakeBill) return scanDetails; // 强制转单,不显示合计数据 直接返回 

            // 合计数据  
            List<PdaLocalBillScanDetail> totalScanDetails = new List<PdaLocalBillScanDetail>();


            // Rows are grouped by material number, batch number and location number only; the area
            // is not part of the key. Example: two rows M1/B1/L1 with qty 10, scan 4 and qty 5,
            // scan 5 become one row with qty 15, scan 9.
            foreach (var scanDetail in scanDetails)
            {
                // 判断是否将扫描的明细 可以累加到合计 
                if (totalScanDetails.Exists(r => r.MaterialNumber == scanDetail.MaterialNumber && r.BatchNo == scanDetail.BatchNo
                    && r.WhLocNumber == scanDetail.WhLocNumber)) // 满足累加条件  
                {
                    // 找到满足数据
                    var totalDetail = totalScanDetails.FirstOrDefault(r => r.MaterialNumber == scanDetail.MaterialNumber && r.BatchNo == scanDetail.BatchNo
                        && r.WhLocNumber == scanDetail.WhLocNumber);
                    // totalDetail is the Mapster copy made when the group was first seen, so these
                    // additions change the copy and leave the caller's scanDetails untouched.
                    totalDetail.Qty += scanDetail.Qty; // 将本次转单的明细累加 
                    // Scanned quantity adds up in the same way as Qty, so the finished-row test
                    // below compares group totals.
                    totalDetail.ScanQty += scanDetail.ScanQty; // 将本次转单的扫描数量累加
                }
                else
                {
                    // 明细不存在,则添加新的明细
                    totalScanDetails.Add(scanDetail.Adapt<PdaLocalBillScanDetail>());
                }
            }


            // 如果配置了。隐藏已完成的行  
            if (GetPdaData(tranId).IsHideFinishScanQty)
            {
                // ToList takes a snapshot before any removal, so the list is not changed while it
                // is being enumerated. A row counts as finished when scanned quantity reaches or
                // exceeds Qty. Example: 15/15 and 16/15 are removed, while 9/15 is kept.
                totalScanDetails.Where(detail => detail.ScanQty >= detail.Qty).ToList().ForEach(r =>
                {
                    // Removal is by reference on the copies held in totalScanDetails, so the
                    // caller's rows are not affected.
                    totalScanDetails.Remove(r);
                });
            }


            // An empty input gives an empty list; with hiding on, the result can also be empty
            // when every group is finished.
            return totalScanDetails;
        }

        /// <summary>
        /// 扫描条码匹配之后操作
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="pdaBarcode"></param>
        protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
        {
            // Base matching logic runs first, so the barcode entries searched below already exist
            // and the values written here override any the base set.
            base.AfterMatchingBarcode(tranId, pdaBarcode);


            // 获取单据数据    
            PdaLocalBillData billData = GetPdaData(tranId);
            // First throws if no barcode in BarcodeList has this DetailId, so the base must
            // already have registered the matched barcode.
            var pdaBarcodeItem = billData.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);
            // 获取拆分的条码  
            List<PdaLocalBillBarcode> pdaBarcodeList = new List<PdaLocalBillBarcode>();

            // DetailIncludeBarcodes maps each parent to a list of included barcodes; every entry
            // across all parents with this DetailId is collected so split parts get the same
            // areas.
            foreach (var parent in billData.DetailIncludeBarcodes)
            {
                foreach (var item in parent.Value)
                {
                    // Matching is on DetailId alone, so one barcode split over several parents
                    // yields several entries.
                    if (item.PdaBarcode.DetailId == pdaBarcode.DetailId)
                    {
                        pdaBarcodeList.Add(item.PdaBarcode);
                    }
                }
            }


            // 如果条码有库区 , 则覆盖调出库区库位  
            if (!IsEmptyValue(pdaBarcodeItem.Barcode.WhAreaId))
            {
                // A barcode carrying an area replaces the header source, and the change stays in
                // the header, so later barcodes without an area use this source.
                billData.ScanHead["SrcWhAreaId"] = pdaBarcodeItem.Barcode.WhAreaId;
                // WhArea is dereferenced without a null check while WhLoc uses ?., so a barcode
                // with an area id is expected to carry its area object; the location is optional.
                billData.ScanHead["SrcWhAreaNumber"] = pdaBarcodeItem.Barcode.WhArea.Number;
                billData.ScanHead["SrcWhAreaName"] = pdaBarcodeItem.Barcode.WhArea.Name;
                billData.ScanHead["SrcWhLocId"] = pdaBarcodeItem.Barcode.WhLocId;
                billData.ScanHead["SrcWhLocNumber"] = pdaBarcodeItem.Barcode.WhLoc?.Number;
                billData.ScanHead["SrcWhLocName"] = pdaBarcodeItem.Barcode.WhLoc?.Name;
                // The display text is the area name followed by the location name in brackets.
                // Example: "A1[L3]", or "A1[]" when the barcode has no location.
                billData.ScanHead["SrcWhAreaLoc"] = pdaBarcodeItem.Barcode.WhArea.Name + "[" + pdaBarcodeItem.Barcode.WhLoc?.Name + "]";
            }

            // Each split barcode gets the current header source and destination as strings, with
            // null stored as an empty string.
            foreach (var item in pdaBarcodeList)
            {
                // These values come from the header after the possible override above, so they are
                // either the barcode's own area or the area chosen in the lookup.
                item.CalcBarcode.SrcWhAreaId = billData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
                item.CalcBarcode.SrcWhAreaNumber = billData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
                item.CalcBarcode.SrcWhAreaName = billData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
                item.CalcBarcode.SrcWhLocId = billData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
                item.CalcBarcode.SrcWhLocNumber = billData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
                item.CalcBarcode.SrcWhLocName = billData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
                // The destination always comes from the header; BeforeMatchingBarcode has already
                // made sure a destination area is present.
                item.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
                item.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
                item.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";
            }
            // The matched barcode item receives the same values, since it lives in BarcodeList and
            // may not be one of the DetailIncludeBarcodes entries. The scan details are then
            // sorted by DetailId as strings in descending order.
            pdaBarcodeItem.CalcBarcode.SrcWhAreaId = billData.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.SrcWhAreaNumber = billData.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.SrcWhAreaName = billData.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.SrcWhLocId = billData.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.SrcWhLocNumber = billData.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.SrcWhLocName = billData.ScanHead["SrcWhLocName"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            pdaBarcodeItem.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            // Up to this point only header values are copied, so editing the header later does not
            // change barcodes that were already matched.
            pdaBarcodeItem.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";

            // 重新排序(新扫描的行调整到最前方)  
            billData.ScanDetails.Sort((a, b) => string.Compare(b.DetailId, a.DetailId));

        }



        /// <summary>
        /// 本地单据整单保存验证
        /// 保存前一定调用的方法
        /// </summary>
        /// <param name="tranId"></param>
        protected override void VerifySubmit(long tranId)
        {
        }


        /// <summary>
        /// 本地单据下拉列表选择
        /// </summary>
        /// <returns></returns>
        public override async Task<object> LocalBillLookupSelect(PdaLocalBillLookSelectInput input)
        {

            // The base call runs first, so the header already holds the newly selected values when
            // they are saved below.
            var result = await base.LocalBillLookupSelect(input);

            // Only the bill-type lookup saves the user config; choosing areas, owner or date does
            // not.
            if (input.LookupDataKey == "ScanHead.DestBillType")
            {
                // The whole current ScanHead is stored under the "destBillType" key, the same key
                // BillDataInitialization reads.
                PdaLocalBillData pdaLocalBillData = GetPdaData(input.TranId);
                // 设置用户配置
                await SetUserConfig<Config_StkTransfer_ZJDBD>(new Config_StkTransfer_ZJDBD
                {
                    ScanHead = pdaLocalBillData.ScanHead
                }, "destBillType");
            }




            // The base result is returned unchanged; saving the config does not alter what the
            // caller receives.
            return result;
        }


        /// <summary>
        /// 调用 PdaSelectQuery 方法之前触发
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="input"></param>
        protected override void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
        {
            // Base preparation of the query input runs before the extra parameter is added.
            base.BeforeLookupBdQuery(tranId, input);

            // Both header area/location columns use this LookupKey, so the source and destination
            // lookups both get the parameter.
            if (input.LookupKey == "BdWhAreaLocModel")
            {
                // The NoWhAreaNumber key is set to a fixed area number for every area/location
                // lookup of this bill.
                input["NoWhAreaNumber"] = "3D1-100";
            }
        }

        /// <summary>
        /// 本地单据 Schema 定义
        /// </summary>
        public class ProjPdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// 表明细字段定义
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; } = null;

            /// <summary>
            /// 表头字段定义
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; } = new List<PdaLocalBillColumn> {
                 new PdaLocalBillColumn { 
                     // The source lookup writes WhAreaId, WhLocId and their numbers and names into
                     // the Src* header keys that BeforeMatchingBarcode and AfterMatchingBarcode
                     // read. The destination column fills the Dest* keys the same way, and the
                     // bill-type column limits its choices to SCTLDBD and ZJDBD.
                     Fieldname = "srcWhAreaLoc",
                     Caption = L.Text["调出库区库位"], 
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
                             new PdaLookupMapping("SrcWhAreaLoc", "WhAreaLoc"),
                         }
                     }
                 }, 
                 new PdaLocalBillColumn {
                     Fieldname = "destWhAreaLoc",
                     Caption = L.Text["调入库区库位"], 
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
                             new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc"),
                         }
                     }
                 }, 
                 new PdaLocalBillColumn {
                     Fieldname = "date",
                     Caption = L.Text["日期"], 
                     Type = "date", 
                     Readonly = false, 
                     IsShow = true, 
                     Lookup = null ,
                     FieldDataKey = "ScanHead.Date" 
                 },
                 new PdaLocalBillColumn {
                     Fieldname = "ownerName",
                     Caption = L.Text["货主"], 
                     Type = "lookup", 
                     Readonly = false, 
                     IsShow = true, 
                     Lookup = new PdaLocalBillLookup()
                     {
                         LookupKey = "BdOwnerModel",
                         LookupDataKey = "ScanHead.OwnerName",
                         LookupMappings = new List<PdaLookupMapping>()
                         {
                             new PdaLookupMapping("OwnerId", "Id"),
                             new PdaLookupMapping("OwnerNumber", "Number"),
                             new PdaLookupMapping("OwnerName", "Name"),
                         },
                         Properties={
                             {"EntityName","StkTransfer" },
                         }
                     }
                 }, 
                 new PdaLocalBillColumn { 
                     Fieldname = "destBillTypeName",
                     Caption = L.Text["单据类型"],
                     Type = "lookup",
                     Readonly = false,
                     IsShow = true,
                     Lookup = new PdaLocalBillLookup()
                     {
                         LookupKey = "BdBillTypeModel",
                         LookupDataKey = "ScanHead.DestBillType",
                         LookupMappings = new List<PdaLookupMapping>()
                         {
                             new PdaLookupMapping("DestBillType", "Number"),
                             new PdaLookupMapping("DestBillTypeName", "Name"),
                         },
                         Properties={
                             {"EntityName","StkTransfer" },
                             {"Number","SCTLDBD,ZJDBD" },
                         }
                     }
                 }
            };


            /// <summary>
            /// 条码匹配列表字段定义
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; } = new List<PdaLocalBillColumn> {
                new PdaLocalBillColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "material.Number", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "material.Name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "batchNo", Caption = L.Text["批号"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "whAreaName", Caption = L.Text["调出库区名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "whLocName", Caption = L.Text["调出仓位名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "destWhAreaName", Caption = L.Text["调入库区名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "destWhLocName", Caption = L.Text["调入仓位名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn {
                    Fieldname = "scanQty", 
                    Caption = L.Text["数量"], 
                    Type = "number", 
                    Readonly = false, 
                    IsShow = true, 
                    Lookup = null , 
                    FieldDataKey = "ScanQty" 
                },
                new PdaLocalBillColumn {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                }
            };

            /// <summary>
            /// 转单映射
            /// </summary>
            public PdaBillLink BillLink { get; } = new PdaBillLink()
            {
                SourceKey = "",
                SourceTitle = "",

                DestKey = "StkTransfer",
                DestTitle = L.Text["库存调拨单"],
                Rob = 1
            };

        }


        /// <summary>
        /// 本地配置类
        /// </summary>
        public class Config_StkTransfer_ZJDBD : IModelUserConfig
        {
            /// <summary>
            /// 表头数据
            /// </summary>
            public PdaLocalBillScanHead ScanHead { get; set; }
        }

    }
}
