/*
 * Lets a PDA user check a production material-issue document (PrdMi) against its stored
 * verification entries by scanning barcodes. SelectLookupData finds the document by one of several
 * numbers and loads each verification entry's remaining quantity as a scan detail. It also stores
 * the document id in ExtendArgs["prdMiId"], which BeforeScanBarcode and Submit read, so a source
 * must be selected before scanning or submitting. A scan is rejected if the barcode was already
 * scanned or recorded for that document, or if it would exceed the remaining quantity. Submit adds
 * the scanned quantities to the entries, marks entries that are fully covered, and stores one
 * record per barcode.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan;


using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Mapster;
using Newtonsoft.Json;
using System.Data;
using Yitter.IdGenerator;
using Lanvirex.Core.Entity.Prd;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Lanvirex.Application.Service.Pda.BOMVerification
{
    /// <summary>
    /// 物料核对检验单
    /// </summary>
    public class PdaBOMVerificationModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// 单据模型配置
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams
            {
                FirstStockType = FirstStockType.NoStock, // 无库存校验
                SummaryOperationFields = new List<PdaSummaryOperationField> {
                    new PdaSummaryOperationField(){FieldName="MaterialNumber"},

                },
                IsDeductShowModifyQty = false, // 减单只减下发数量
                OpType = BarOpType.BOMVerification // 执行数量的同时还会执行不同的操作
            }
        };
        #region 单据参数配置
        /// <summary>
        /// 单据参数
        /// </summary>
        class BillParams : PdaBillModelParams
        {
            public BillParams()
            {
                // The Config initializer assigns OpType = BOMVerification after this constructor
                // runs, so that value replaces Check for this bill's parameters.
                OpType = BarOpType.Check;
                // The cap against the remaining quantity is checked separately in
                // BeforeScanBarcode.
                IsOverSourceQty = true;
            }

        }

        #endregion
        #region 单据模型
        /// <summary>
        /// 单据页面样式
        /// </summary>
        class BillSchema : IPdaBillSchema
        {

            /// <summary>
            /// 表头
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>
            {
        new PdaColumn(){ Fieldname="date",Caption=L.Text["日期"],Type="date", Readonly= false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date" },
                new PdaColumn(){ Fieldname="orderBillNo",Caption=L.Text["生产订单编号"],Type="string", Readonly= true,IsShow=true ,Lookup=null, FieldDataKey="ScanHead.OrderBillNo"},
                new PdaColumn(){ Fieldname = "saleOrderBillNo", Caption = L.Text["销售订单编号"],Type="string",Readonly = true, IsShow=true ,Lookup = null, FieldDataKey="ScanHead.SaleOrderBillNo"},
                new PdaColumn(){ Fieldname="materialName",Caption=L.Text["物料名称"],Type="string", Readonly= true,IsShow=true,Lookup=null , FieldDataKey="ScanHead.MaterialName"},
            };
            /// <summary>
            /// 条形码详情
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn> {
                new PdaColumn() { Fieldname="id",Caption=L.Text["条形码内码"],Type="string", Readonly= true,IsShow=false,Lookup=null },
                new PdaColumn() { Fieldname="barcode",Caption=L.Text["条形码"],Type="string", Readonly= true,IsShow=true,Lookup=null },
                new PdaColumn() { Fieldname="materialNumber",Caption=L.Text["物料代码"],Type="string", Readonly= true,IsShow=true,Lookup=null },
                new PdaColumn() { Fieldname="materialName",Caption=L.Text["物料名称"],Type="string", Readonly= true,IsShow=true,Lookup=null },
                new PdaColumn() { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number" , Readonly = false, IsShow = true, Lookup =null, FieldDataKey="BarcodeList.ScanQty"},

            };
            /// <summary>
            /// 明细
            /// </summary>
            public List<PdaColumn> BillDetail { get; }

            /// <summary>
            /// 上下游配置
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink { SourceKey = "PrdBomVerification", SourceTitle = "", DestKey = "PrdBomVerification", DestTitle = "物料核对校验", Rob = 1 };
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaBOMVerificationModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 获取单据唯一标识
        /// </summary>
        public override string Key => "BOMVerification";
        #endregion


        #region 设置单据源信息前
        public override void BeforeSetSourceInfo(PdaBillData billData, List<PdaSourceHead> headDics, List<PdaSourceDetail> detailDics)
        {
            // Only one source document is allowed: the call throws when a head already exists and
            // more heads are being added.
            if (billData.SourceHeads.Count > 0 && headDics.Count > 0)
                throw Oops.Bah("只能选择一张单据");

            base.BeforeSetSourceInfo(billData, headDics, detailDics);
        }
        #endregion

        #region 设置提交的数据行
        /// <summary>
        /// 设置提交的数据行
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
        }
        #endregion
        #region 提交数据行生成
        /// <summary>
        /// 订单提交 数据表头结构
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            // The submit table stays empty and SetSubmitRowValue does nothing, because Submit
            // writes the verification results straight to the database.
            return new();
        }
        #endregion
        #region 创建单据数据
        /// <summary>
        /// 初始化单据数据
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            // 添加单元格属性，可以自定义更多属性
            billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false)
            {
            });
            // The custom cell attribute is added before the base initialization runs.
            base.BillDataInitialization(billData);
        }


        #endregion
        /// <summary>
        /// 处理查询键
        /// </summary>
        /// <returns></returns>
        protected override string HandleLookupKey(string lookupKey)
        {
            // Every lookup key, whatever its value, maps to the PrdBomVerification lookup.
            switch (lookupKey)
            {
                default:
                    return "PrdBomVerification";
            }

        }
        #region  修改关联项的动作
        /// <summary>
        ///修改关联项的动作
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldDataKey"></param>
        /// <param name="value"></param>
        public override void SetFieldModifyAction(long tranId, string fieldDataKey, string value)
        {
            // SelectLookupData calls this to fill the header fields once a document is chosen.
            base.SetFieldModifyAction(tranId, fieldDataKey, value);

        }

        #endregion
        #region 用户从列表选择来源数据
        /// <summary>
        /// 用户从列表选择来源数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="key"></param>
        /// <param name="lookupDataKey"></param>
        /// <param name="queryType"></param>
        /// <returns></returns>
        public override bool SelectLookupData(long tranId, string lookupKey, string key, string lookupDataKey, QueryType queryType = QueryType.Id)
        {
            // Only the SourceInfo lookup is handled here; any other lookup data key skips this
            // block and still returns true.
            if (lookupDataKey == "SourceInfo")
            {
                //获取提交数据
                var billData = PdaCacheService.GetBillData(tranId);
                // The key is matched against EsId, EsBillNo, BillNo or PpBomBillNo, and the first
                // matching document is used; the async call is waited on synchronously.
                var prdMi = App.GetRequiredService<SqlSugarRepository<PrdMi>>().GetFirstAsync(f => f.EsId == key || f.EsBillNo == key || f.BillNo == key || f.PpBomBillNo == key).GetAwaiter().GetResult();
                if (prdMi == null)
                    return false;
                // This check comes after the lookup, so an unknown key returns false even when a
                // source is already selected.
                if (billData.SourceHeads.Count > 0)
                    throw Oops.Bah("只能选择一张单据");

                // Submit and BeforeScanBarcode read this id back later.
                billData.ExtendArgs["prdMiId"] = prdMi.Id;

               // Joins every verification header of this document to its entries and then to
               // materials. Qty is the remaining quantity, with a null ValidateQty counted as 0:
               // entry Qty 10 with ValidateQty 4 gives 6. Entries that are already fully verified
               // are still returned, with a remaining quantity of 0 or less.
               var entriesWithMaterial = App.GetRequiredService<SqlSugarRepository<PrdBomVerification>>().AsQueryable() // 使用 LeftJoin
                 .LeftJoin<PrdBomVerificationEntry>((v, e) => v.Id == e.Id) // 通过单据内码关联
                 .LeftJoin<BdMaterial>((v, e, m) => m.Id == e.MaterialId) // 进一步通过 MaterialId 关联
                 .Where((v, e, m) => v.PrdMiId == prdMi.Id)
                 .Select((v, e, m) => new
                 {
                     MaterialId = m.Id, // 物料 ID
                     MaterialNumber = m.Number, // 物料编码
                     MaterialName = m.Name, // 物料名称
                     Qty = e.Qty-(e.ValidateQty??0), // 核对的数量
                     e.IsVerified,
                     e.Status  // 状态
                 })
                 .ToList(); // 执行查询

                // A document with no verification rows is not loaded.
                if (entriesWithMaterial.Count()<=0)
                    return false;
                // The material of the document header supplies the material name shown in the
                // header.
                var mtrl = App.GetRequiredService<SqlSugarRepository<BdMaterial>>().AsQueryable().First(f=>f.Id==prdMi.MaterialId);

                if(mtrl == null)
                    throw Oops.Bah("物料不存在");
                // The anonymous rows go to a DataTable and then to dictionaries, and Mapster maps
                // them to scan details by property name. This carries over MaterialId,
                // MaterialNumber, MaterialName, Qty, IsVerified and Status.
                var scanDetails = entriesWithMaterial.ToDataTable().ToDictionary().Adapt<List<PdaSourceDetail>>().Adapt<List<PdaScanDetail>>();
                scanDetails.ForEach(r =>
                {
                    // Each detail gets a new unique id; SetDetailValueShow uses DetailId as the
                    // key for the barcodes included in a detail.
                    r.DetailId = $"{YitIdHelper.NextId()}";

                });
                //加入或生成列表
                billData.ScanDetails.AddRange(scanDetails);
                // Records the document's BillNo as the single source head.
                if (billData.SourceHeads.Count == 0)
                    billData.SourceHeads.Add(new PdaSourceHead() { SourceBillNo = prdMi.BillNo });

                // The date is passed as text from ToString, so its format follows the current
                // culture.
                SetFieldModifyAction(tranId, "ScanHead.Date", prdMi.Date.ToString());
                SetFieldModifyAction(tranId, "ScanHead.OrderBillNo", prdMi.EsBillNo);
                SetFieldModifyAction(tranId, "ScanHead.MaterialName", mtrl.Name);




                // Pushes the newly added details and header values to the client display.
                RefreshShow(tranId);
            }
            // Reached only when the lookup data key is not SourceInfo, or when a document has been
            // loaded.
            return true;
        }
        #endregion
        #region 扫条码产生作用
        /// <summary>
        /// 用户扫条码产生作用
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="inPutPdaBarcode"></param>
        /// <param name="modifyQty"></param>

        public override void MatchingBarcode(long tranId, PdaBarcode inPutPdaBarcode, decimal? modifyQty = null)
        {
            // The duplicate and quantity checks for scans are made in BeforeScanBarcode.
            base.MatchingBarcode(tranId, inPutPdaBarcode, modifyQty);
        }

        #endregion

        #region 客户端显示数据
        /// <summary>
        /// Merges scan details by MaterialId and sums Qty and ScanQty. For example, two rows of one
        /// material with Qty 3 and 5 and ScanQty 1 and 2 become one row of Qty 8 and ScanQty 3.
        /// </summary>
        public override List<PdaScanDetail> GetTotalShowDetails(long tranId, List<PdaScanDetail> scanDetails)
        {
            //生单方式，汇总
            if (Config.BillParams.IsMakeBill == true) return scanDetails;

            // 声明汇总缓存
            var total = new List<PdaScanDetail>();

            //缓存里已有记录
            foreach (var scanDetail in scanDetails)
            {
                if (total.Exists(r => r.MaterialId == scanDetail.MaterialId))
                {
                    // The running total is the copy added to total, so the cached scan details are
                    // not changed by this summing.
                    var totalDetai = total.FirstOrDefault(r => r.MaterialId == scanDetail.MaterialId);
                    totalDetai.Qty += scanDetail.Qty;
                    totalDetai.ScanQty += scanDetail.ScanQty;
                }
                else
                {
                    // Mapster Adapt creates a new object, so later additions change only the copy.
                    total.Add(scanDetail.Adapt<PdaScanDetail>());
                }
            }

            // When finished rows are hidden, any row whose scanned quantity has reached the
            // required quantity is removed.
            if (PdaCacheService.GetBillData(tranId).IsHideFinishScanQty)
            {
                // 删除扫描数量已达到下发数量的行
                total.Where(detail => detail.ScanQty >= detail.Qty).ToList().ForEach(r => { total.Remove(r); });
            }

            return total;
        }
        public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
        {
            // Reads the cached bill data for this transaction; it is also the source of the
            // document id.
            var billData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
            // Depends on SelectLookupData having stored the document id.
            var prdId = Convert.ToInt64(billData.ExtendArgs["prdMiId"]);
          // A barcode is refused if it is already in this session's list, or if it was saved by an
          // earlier Submit for the same document. The same barcode can still be used against a
          // different document.
          if (billData.BarcodeList.Any(f => f.Barcode.Id == barcode.Id)|| App.GetRequiredService<SqlSugarRepository<PrdBomVerificationBarcodeRecord>>().AsQueryable().Any(f => f.PrdMiId ==prdId && f.BarcodeId==barcode.Id))
                throw Oops.Bah("条码已核对");
            // The quantity cap is applied per material, and only when a detail has the barcode's
            // material.
            var scanDetail = scanDetails.FirstOrDefault(f => f.MaterialId == barcode.MaterialId);
            if (scanDetail != null)
            {
                // For example, with Qty 6 and ScanQty 4, a barcode of 3 gives 7 > 6 and is
                // refused, while a barcode of 2 reaches exactly 6 and is allowed.
                if(scanDetail.ScanQty + barcode.Qty > scanDetail.Qty)
                {
                    throw Oops.Bah("不能超过通知数量");
                }
            }
            base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);

        }

        /// <summary>
        /// Builds the card shown for one detail: a title of [number]name, a subtitle, quantities,
        /// and the DetailIds of any barcodes included in the detail.
        /// </summary>
        public override PdaDetailShowInfo SetDetailValueShow(long tranId, Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaScanDetail pdaScandDetail)
        {
            var pdaDetailShowInfo = new PdaDetailShowInfo();

            // A missing InventoryShow value becomes an empty string, and the subtitle then shows
            // only the material spec instead of "spec||value".
            var inventoryShow = pdaScandDetail["InventoryShow"]?.ToString() ?? "";//身份标识
            //明细ID
            pdaDetailShowInfo.DetailId = pdaScandDetail.DetailId;
            //首行标题
            pdaDetailShowInfo.Title = "[" + pdaScandDetail.MaterialNumber + "]" + pdaScandDetail.MaterialName;
            //次行标题
            pdaDetailShowInfo.SubTitle = !string.IsNullOrEmpty(inventoryShow) ? $"{pdaScandDetail.MaterialSpec}||{inventoryShow}" : $"{pdaScandDetail.MaterialSpec}";

            //数量
            pdaDetailShowInfo.ScanQty = pdaScandDetail.ScanQty;
            pdaDetailShowInfo.Qty = pdaScandDetail.Qty;
            //新增 不允许修改删除
            pdaDetailShowInfo.IsNew = pdaScandDetail.IsNew;

            //需要手动加载包装条码明细数据
            if (detailIncludeBarcodes.ContainsKey(pdaScandDetail.DetailId))
            {
                // The null-conditional guards against a null barcode list stored under this
                // DetailId.
                var includeBarcodes = detailIncludeBarcodes[pdaScandDetail.DetailId]?.ToList().Select(r => r.PdaBarcode.DetailId).ToList();
                if (includeBarcodes is not null)
                {
                    var barcodes = includeBarcodes.ToList();
                    if (barcodes.Any())
                    {
                        pdaDetailShowInfo.IncludeBarcodes.AddRange(barcodes);
                    }
                }

            }
            return pdaDetailShowInfo;
        }
        #endregion

        #region 初始化交互
        public override void Initialization()
        {
            // Each operation is inserted at index 0, so PdaScanBomVerificationOperation, inserted
            // second, runs first. This one comes next, and both run ahead of the operations
            // already in the list.
            Config.BillParams.ScanBarcodeOperations.Insert(0, App.GetService<PdaScanBomVerificationBarcodeOperation>()); // 扫描物料核对校验
            Config.BillParams.ScanBarcodeOperations.Insert(0, App.GetService<PdaScanBomVerificationOperation>(_serviceProvider)); // 扫描目标单据物料

            base.Initialization();
        }

        #endregion


        #region 提交回调
        /// <summary>
        /// 提交后调用
        /// </summary>
        /// <param name="tranId">缓存键</param>
        /// <param name="billData">数据模型</param>
        /// <param name="isRepeat">是否重复提交</param>
        /// <param name="properties"></param>
        public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
        {
            var pdaCacheService = App.GetService<PdaCacheService>(_serviceProvider);
            var barcodeList = billData.BarcodeList;
            // The document id stored when the source was selected.
            var prdId = Convert.ToInt64(billData.ExtendArgs["prdMiId"]);
            // Loads the first verification header of the document together with its first-layer
            // navigation data, including Entries; only this header is updated.
            var prdbomverification = App.GetRequiredService<SqlSugarRepository<PrdBomVerification>>().AsQueryable().IncludesAllFirstLayer().FirstAsync(f => f.PrdMiId == prdId).GetAwaiter().GetResult();

            foreach (var entry in prdbomverification.Entries)
            {
                // Materials are read one entry at a time, which costs one query per entry.
                var mtrl = App.GetRequiredService<SqlSugarRepository<BdMaterial>>().GetById(entry.MaterialId);
                entry.Material = mtrl;
                // A null ValidateQty is set to 0 first; otherwise the nullable addition below
                // would stay null.
                entry.ValidateQty = entry.ValidateQty ?? 0;
                if (mtrl != null)
                {
                    var matchedQty = barcodeList.Select(f => f.Barcode.MaterialNumber).ToList();
                    if (matchedQty.Contains((mtrl.Number)))
                    {

                        // Barcodes are matched to the entry by material number, and their
                        // CalcBarcode.ScanQty values are summed. For example, entry Qty 10,
                        // ValidateQty 4 and two barcodes of 3 give 10 >= 10, so the entry is
                        // marked verified and 合格. A single barcode of 3 gives 7, which leaves
                        // IsVerified and Status unchanged.
                        var calSumQty = barcodeList.Where(f => f.Barcode.MaterialNumber == mtrl.Number).Sum(s => s.CalcBarcode.ScanQty);
                        entry.ValidateQty += calSumQty;
                        if (entry.ValidateQty >= entry.Qty)
                        {
                            entry.IsVerified = true;
                            entry.Status = BOMVerificationStatus.合格;
                        }
                    }

                }
                // The current user and time are written to every entry, including entries that no
                // barcode matched.
                entry.OpUserId = _userManager.UserId;
                entry.VerificationTime = DateTime.Now;
            }
           // The header and its entries are saved through PrdBOMVerificationService before the
           // barcode records are inserted; both calls wait synchronously.
           App.GetRequiredService<PrdBOMVerificationService>().UpdateAsync(prdbomverification).GetAwaiter().GetResult();
            List<PrdBomVerificationBarcodeRecord> prdBomVerificationBarcodeRecords = new List<PrdBomVerificationBarcodeRecord>();
            foreach (var item in barcodeList)
            {
                // The entry MaterialId is turned into a string because the barcode's MaterialId is
                // compared as text. When no entry matches, the record is stored with entry id 0.
                var prdEntry = prdbomverification.Entries.FirstOrDefault(f => f.MaterialId + "" == item.Barcode.MaterialId);
              // One record is created per scanned barcode, with its own generated id, the document
              // id and the scanned quantity.
              prdBomVerificationBarcodeRecords.Add(new PrdBomVerificationBarcodeRecord
                {
                    Id= YitIdHelper.NextId(),
                    BarcodeId = item.Barcode.Id,
                    BomVerificationId = prdbomverification.Id,
                    PrdBomVerificationEntryId = prdEntry ==null ? 0:prdEntry.EntryId,
                    CreateTime = DateTime.Now,
                    PrdMiId = prdId,
                    Qty = Convert.ToDecimal(item.CalcBarcode.ScanQty),
                    OpUserId= _userManager.UserId,
                    VerificationTime=DateTime.Now,
                    CreateUserId= _userManager.UserId,
                    CreateUserName= _userManager.RealName,
                    TenantId = _userManager.TenantId

                });
            }
            // These rows are what BeforeScanBarcode queries to refuse a barcode that was already
            // checked for this document.
            App.GetRequiredService<SqlSugarRepository<PrdBomVerificationBarcodeRecord>>().InsertRangeAsync(prdBomVerificationBarcodeRecords).GetAwaiter().GetResult();

            // An empty string is returned once the update and insert have finished.
            return "";
        }

        #endregion

        #region 下拉框设置值

        /// <summary>
        /// 为下拉框设置值的动作
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="table"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupDataKey"></param>
        /// <returns></returns>
        public override bool SetLookupValueAction(long tranId, System.Data.DataTable table, string lookupKey, string lookupDataKey)
        {
            // Lookup value setting is left entirely to the base model.
            return base.SetLookupValueAction(tranId, table, lookupKey, lookupDataKey);
        }

        #endregion
    }

}
