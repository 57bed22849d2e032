/*
 * Drives a handheld rework-registration bill. For each tranId it keeps state in the base class:
 * header cells, scanned barcodes and material-list detail rows, and it rebuilds the display model
 * from that state after each edit. Scanning a barcode into the SourceBill field finds its
 * production order in K3 Cloud and the order's material list, fills the header and replaces the
 * details. Later barcodes are checked against the local barcode table and matched to a detail by
 * material and batch. Submit needs the order to be set. With no barcodes it saves one local
 * ProjReWork row; otherwise it pushes a feed-material bill to K3 Cloud, updates barcode stock and
 * logs, and saves one row per barcode.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Mapster;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proj.ProjReWork
{
    public class PdaProjReWorkModel : PdaModelBillBase<PdaProjReWorkShow, PdaProjReWorkData>
    {
        /// <summary>
        /// Resolved through App.GetService on every access rather than held in a field.
        /// </summary>
        protected K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);
        /// <summary>
        /// Reads the UserId claim and falls back to "0" when it is absent, giving 0; a claim that
        /// is not a number makes long.Parse throw.
        /// </summary>
        protected long CurUserId => long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");
        /// <summary>
        /// Null when the current user has no Account claim.
        /// </summary>
        protected string CurUserName => App.User.FindFirst("Account")?.Value;
        /// <summary>
        /// SubmitErp also writes this value as OpFuncKey into every barcode log row.
        /// </summary>
        public override string Key { get; } = "PdaProjReWorkModel";
        /// <summary>
        /// Supplies the header column definitions from the nested PdaSchema class.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();
        public PdaProjReWorkModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

        /// <summary>
        /// Does no setup; defaults are applied in BillDataInitialization.
        /// </summary>
        public override void Initialization()
        {
        }

        /// <summary>
        /// Rebuilds the display model for one transaction from its data model: the header cells, a
        /// flat list of all scanned barcodes, and one row per material-list detail with the
        /// barcodes matched to it. The methods that edit data call it as their last step.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            // A new Mapster config with FromCamelCase name matching is built on each call and is
            // used only for the header-cell copy below.
            var ematAdapter = new Mapster.TypeAdapterConfig();
            ematAdapter.Default.NameMatchingStrategy(Mapster.NameMatchingStrategy.FromCamelCase);

            // The header cells become a string-to-string dictionary for the display.
            pdaShow.SourceCells = Mapster.TypeAdapter.Adapt<Dictionary<string, string>>(pdaData.SourceCells, ematAdapter);

            // Both display lists are cleared before they are refilled, so repeated refreshes do
            // not add duplicate rows.
            pdaShow.Barcodes.Clear();
            pdaData.Barcodes.ForEach(r =>
            {
                // Each barcode cell is keyed by the barcode's numeric Id, which
                // DeleteDataDelBarcode parses back. Quantities use the "0.###" format, so 2.5000
                // shows as "2.5" and 3 as "3".
                pdaShow.Barcodes.Add(new PdaApiVanCell()
                {
                    Id = r.Id.ToString() ?? "",
                    Title = r.Barcode,
                    Label = r.MaterialName,
                    Value = r.Qty.ToString("0.###"),
                    SubLabel = null,
                    SubValue = null,
                    IsCheck = false
                });
            });

            pdaShow.Details.Clear();
            pdaData.SourceDetails.ForEach(r =>
            {
                // The row value is the summed quantity of the detail's matched barcodes; for
                // example, 2 and 1.5 give "3.5". The sub-label shows how many barcodes matched. Id
                // is the DetailId generated when the details were loaded.
                pdaShow.Details.Add(new PdaReWorkApiVanCell()
                {
                    Id = r.DetailId ?? "",
                    Title = $"[{r.MaterialNumber}]{r.MaterialName}",
                    Label = r.BatchNo,
                    Value = r.Barcodes.Sum(n => n.Qty).ToString("0.###"),
                    SubLabel = $"匹配条码: {r.Barcodes.Count}个",
                    SubValue = null,
                    IsCheck = false,
                    Barcodes = r.Barcodes.Select(m => new PdaApiVanCell()
                    {
                        Id = m.Id.ToString() ?? "",
                        Title = m.Barcode,
                        Label = m.MaterialName,
                        Value = m.Qty.ToString("0.###"),
                        SubLabel = null,
                        SubValue = null,
                        IsCheck = false
                    }).ToList()
                });
            });
        }

        /// <summary>
        /// Sets HandleMode to the first schema option and BadQty to 1, then refreshes the display.
        /// BadQty is stored as the integer 1, and Submit reads it back through ToString, so it is
        /// saved as 1 unless the user edits it.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            var billData = GetPdaData(pdaData.TranId);

            billData.SourceCells["HandleMode"] = "返工";
            billData.SourceCells["BadQty"] = 1;

            RefreshShow(pdaData.TranId);
        }

        #region private method

        #region 表头字段 - 查询订单号
        /// <summary>
        /// Returns a null list for every lookup value.
        /// </summary>
        private async Task<List<PdaLookupOutput>> LookupQueryBillNo(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            return await Task.FromResult<List<PdaLookupOutput>>(null);
        }

        /// <summary>
        /// Returns a null list for every lookup value.
        /// </summary>
        private async Task<List<PdaLookupOutput>> LookupQueryTemplate(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            return await Task.FromResult<List<PdaLookupOutput>>(null);
        }

        /// <summary>
        /// Completes without changing the transaction state; SelectLookupData still refreshes the
        /// display afterwards.
        /// </summary>
        private async Task SelectLookupDataBillNo(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            await Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Removes the barcode whose Id equals the parsed valueKey from the flat list and from
        /// every detail that holds it. A valueKey that is not a number makes Convert.ToInt64 throw.
        /// An Id that matches nothing leaves both lists unchanged, because Remove on the null
        /// result only returns false.
        /// </summary>
        private async Task DeleteDataDelBarcode(long tranId, string valueKey)
        {
            var billData = GetPdaData(tranId);
            var idValue = Convert.ToInt64(valueKey);
            var barcode = billData.Barcodes.FirstOrDefault(r => r.Id == idValue);

            billData.Barcodes.Remove(barcode);
            foreach (var r in billData.SourceDetails)
            {
                // Loops over a copy, so removing items from r.Barcodes does not break the
                // enumeration.
                foreach (var m in r.Barcodes.ToList())
                {
                    if (m.Id == idValue)
                    {
                        r.Barcodes.Remove(m);
                    }
                }
            }

            await Task.CompletedTask;
        }

        #region 其他方法
        /// <summary>
        /// Reads the transaction state and completes; Submit awaits it before running its own
        /// checks.
        /// </summary>
        private async Task OnSubmit(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            await Task.CompletedTask;
        }
        #endregion

        #endregion

        #region 虚函数重写

        #region 扫描条码
        /// <summary>
        /// Checks a scanned barcode without adding it to the bill. The production order must be
        /// set, and the barcode must have Normal status, be in stock with a warehouse, not be
        /// scanned yet, and match a detail. On success the barcode record is returned in the
        /// response; only SelectFieldData's Barcode case adds barcodes to the lists.
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);

            if (!IsScanMoBillNo(tranId)) { throw Oops.Bah("请先扫描生产订单号"); }
            var barService = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            var bar = await barService.GetFirstAsync(r => r.Barcode == barcode && r.Status == BarcodeStatus.Normal);
            if (bar == null) { throw Oops.Bah($"找不到条码[{barcode}]"); }
            if (!bar.IsInStock) { throw Oops.Bah($"条码不在库[{barcode}]"); }
            // A StockId that is null, empty or "0" counts as having no warehouse.
            if (string.IsNullOrEmpty(bar.StockId) || bar.StockId == "0") { throw Oops.Bah($"条码没有仓库[{barcode}]"); }
            // Duplicates are detected by comparing barcode Ids against the flat list.
            if (pdaData.Barcodes.Any(r => r.Id == bar.Id)) { throw Oops.Bah($"条码已扫描"); }

            var materialNumber = bar.MaterialNumber;
            var batchNo = bar.BatchNo;
            // Picks the first detail with the same material number whose batch is empty or equal
            // to the barcode's batch; a null batch compares as empty. A detail with an empty batch
            // accepts a barcode of any batch, while a detail with batch B1 accepts only B1.
            var detail = pdaData.SourceDetails.FirstOrDefault(r => r.MaterialNumber == materialNumber && (string.IsNullOrEmpty(r.BatchNo) || (r.BatchNo ?? "") == (batchNo ?? "")));
            if (detail == null) { throw Oops.Bah($"条码[{bar.Barcode}],没有匹配的明细"); }
            // Attaches the checked barcode record to the response through UnifyContext.Fill, using
            // code 999.
            UnifyContext.Fill(new PdaExtrasRestfulResult<BarBarcode>()
            {
                Code = 999,
                Message = null,
                Data = bar,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });

            RefreshShow(tranId);
        }
        #endregion

        #region 搜索查询
        /// <summary>
        /// Dispatches lookups by key. Both handled keys return a null list, and any other key
        /// throws NotImplementedException.
        /// </summary>
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            switch (lookupKey)
            {
                case "sources.billNo":
                    return await LookupQueryBillNo(tranId, lookupValue);
                case "sources.template":
                    return await LookupQueryTemplate(tranId, lookupValue);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only the sources.billNo key is handled; the display is refreshed only when no exception
        /// was thrown.
        /// </summary>
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            if (lookupKey == "sources.billNo")
            {
                await SelectLookupDataBillNo(tranId, valueKey);
            }
            else
            {
                throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }
        #endregion

        #region 字段类型选择
        /// <summary>
        /// Routes a field edit. Keys whose first dot-separated part is "sources" in any case are
        /// header edits stored as strings. SourceBill loads the production order and its material
        /// list, and Barcode adds a barcode with a chosen quantity. A null key reaches the switch
        /// and throws NotImplementedException, as any other key does.
        /// </summary>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            if ((fieldKey ?? "").Split(".")[0].ToLower() == "sources")
            {
                // Strips the prefix, so "sources.Memo" is stored under "Memo", the name Submit
                // reads back.
                await SelectFieldDataSource(tranId, fieldKey.Replace("sources.", ""), fieldValue);
                RefreshShow(tranId);
                return;
            }

            switch (fieldKey)
            {
                case "SourceBill":
                    await SelectFieldDataSourceBill(tranId, fieldValue);
                    break;
                case "Barcode":
                    {
                        var pdaData = GetPdaData(tranId);
                        // The field value is a JSON barcode object. Only its Barcode text and Qty
                        // are used; every other field comes from the database row.
                        var bar = JsonConvert.DeserializeObject<BarBarcode>(fieldValue!);
                        var barService = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
                        var barData = await barService.GetFirstAsync(r => r.Barcode == bar.Barcode && r.Status == BarcodeStatus.Normal);
                        if (barData == null) { throw Oops.Bah($"找不到条码[{bar.Barcode}]"); }
                        if (!barData.IsInStock) { throw Oops.Bah($"条码不在库[{barData.Barcode}]"); }
                        if (string.IsNullOrEmpty(barData.StockId) || barData.StockId == "0") { throw Oops.Bah($"条码没有仓库[{barData.Barcode}]"); }
                        if (pdaData.Barcodes.Any(r => r.Id == barData.Id)) { throw Oops.Bah($"条码已扫描"); }
                        // The chosen quantity must be positive and no larger than the stored
                        // quantity. With 10 on record, 4 is accepted, while 0 or 12 is rejected.
                        if (bar.Qty <= 0 || bar.Qty > barData.Qty) { throw Oops.Bah($"条码[{barData.Barcode}]数量无效"); }
                        var materialNumber = barData.MaterialNumber;
                        var batchNo = barData.BatchNo;
                        var detail = pdaData.SourceDetails.FirstOrDefault(r => r.MaterialNumber == materialNumber && (string.IsNullOrEmpty(r.BatchNo) || (r.BatchNo ?? "") == (batchNo ?? "")));
                        if (detail == null) { throw Oops.Bah($"条码[{barData.Barcode}],没有匹配的明细"); }

                        // The quantity of the loaded row is replaced in memory with the chosen
                        // amount, so the detail sum and SubmitErp both use that amount. SubmitErp
                        // reloads the row from the database before it changes stock.
                        barData.Qty = bar.Qty;
                        // The same instance goes into the detail and into the flat list.
                        detail.Barcodes.Add(barData);
                        pdaData.Barcodes.Add(barData);
                        break;
                    }
                default:
                    throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// Stores the value as a string, replacing whatever type the cell held before. A BadQty
        /// entered here must parse as a long when Submit runs.
        /// </summary>
        private async Task SelectFieldDataSource(long tranId, string key, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            pdaData.SourceCells[key] = fieldValue;
        }

        /// <summary>
        /// Loads the order behind a scanned barcode: the barcode's SourceBillNo names the
        /// production order, which is read from K3 Cloud, and the order's material list supplies
        /// the detail rows. It throws if an order is already set, so scanning a second order needs
        /// a reset first.
        /// </summary>
        private async Task SelectFieldDataSourceBill(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            if (IsScanMoBillNo(tranId)) { throw Oops.Bah($"生产订单号已扫描, 如需重新扫描请先重置"); }

            var moBarService = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            // Any status except Boxing is accepted here, unlike the barcode checks that require
            // Normal status.
            var barcode = await moBarService.AsQueryable().FirstAsync(r => r.Barcode == fieldValue && r.Status != BarcodeStatus.Boxing);
            if (barcode == null) { throw Oops.Bah($"找不到条码[{fieldValue}]"); }
            var moBillNo = barcode.SourceBillNo;
            if (string.IsNullOrEmpty(moBillNo)) { throw Oops.Bah($"条码[{fieldValue}]未关联生产订单"); }

            var moClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
            // Queries the production order form by exact bill number; the aliases set the column
            // names read below.
            var moData = await moClient.QueryBillData(new QueryBillParam()
            {
                FormId = "PRD_MO",
                FieldKeys = new List<string>() { "FBillNo", "FMaterialId.FNumber AS FMaterialIdNumber", "FMaterialId.FName AS FMaterialIdName", "FMaterialId.FSpecification AS FSpecification", "FMaterialId", "F_asdf_Combo" },
                Filters = new List<QueryFilter>() { new QueryFilter() { FieldKey = "FBillNo", Op = QueryType.Equals, Value = moBillNo, OrGroup = "group1" } },
                CustomFilter = null,
                Orders = new List<QueryOrder>(),
                PageNo = 0,
                PageSize = 0
            });

            // Only the first returned row is used.
            if (moData == null || moData.Count <= 0) { throw Oops.Bah($"找不到生产订单[{moBillNo}]"); }

            var pdaModel = App.GetService<PdaCloudPrdPpbom_PrdFeedMtrlModel>(ServiceProvider);
            // The material-list header is fetched by order number through the feed-material model.
            var sourceHead = pdaModel.GetSourceHeadForBillNo(tranId, moData[0]?["FBillNo"]?.ToString() ?? "");
            if (sourceHead == null || sourceHead.Rows.Count == 0) { throw Oops.Bah("没有找到生产用料清单"); }

            var sourceBillNo = sourceHead.AsEnumerable().Select(r => r.Field<string>("SourceBillNo")).Distinct().ToList();
            // More than one distinct material-list number for one order is rejected; the detail
            // rows are then loaded by the SourceBillId of the first header row.
            if (sourceBillNo.Count > 1) { throw Oops.Bah($"找到多个用料清单[{string.Join(",", sourceBillNo)}]"); }

            var sourceDetail = pdaModel.GetSourceDetailForId(tranId, sourceHead.Rows[0]["SourceBillId"]?.ToString() ?? "");
            if (sourceDetail == null || sourceDetail.Rows.Count == 0) { throw Oops.Bah($"[{sourceBillNo[0]}]没有用料清单明细"); }

            // The loaded rows replace any earlier details, and each row gets a newly generated id
            // that RefreshShow uses as the display row Id.
            pdaData.SourceDetails = sourceDetail.ToDictionary().Adapt<List<PdaReWorkScanDetail>>();
            pdaData.SourceDetails.ForEach(r => { r.DetailId = YitIdHelper.NextId().ToString() ?? ""; });
            // Setting MoBillNo is what IsScanMoBillNo checks, so this lets scanning and Submit
            // proceed.
            pdaData.SourceCells["MoBillNo"] = moData[0]?["FBillNo"]?.ToString() ?? "";
            pdaData.SourceCells["LineBrandId"] = moData[0]?["FMaterialId"]?.ToString() ?? "";
            pdaData.SourceCells["LineBrandNumber"] = moData[0]?["FMaterialIdNumber"]?.ToString() ?? "";
            pdaData.SourceCells["LineBrandName"] = moData[0]?["FMaterialIdName"]?.ToString() ?? "";
            pdaData.SourceCells["LineBrandSpec"] = moData[0]?["FSpecification"]?.ToString() ?? "";
            pdaData.SourceCells["Classes"] = moData[0]?["F_asdf_Combo"]?.ToString() ?? "";
            // LineBrand and LineBrandNumber both hold the material number; the schema shows
            // LineBrand, while Submit saves LineBrandNumber.
            pdaData.SourceCells["LineBrand"] = moData[0]?["FMaterialIdNumber"]?.ToString() ?? "";

            var sysCodeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
            // Generates the rework number from the ProjReWorkNumber code rule, passing an entity
            // whose only set field is the current time.
            pdaData.SourceCells["ReWorkBrand"] = await sysCodeRuleService.GenerateNoAsync("ProjReWorkNumber", new Lanvirex.Core.Entity.ProjReWork() { CreateTime = DateTime.Now });

            // The scanned barcode text is also used as the rework card number.
            pdaData.SourceCells["ReWorkCardNo"] = barcode.Barcode;

            RefreshShow(tranId);
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// Only delBarcode is handled; any other key throws before the refresh.
        /// </summary>
        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            if (dataKey == "delBarcode")
            {
                await DeleteDataDelBarcode(tranId, valueKey);
            }
            else
            {
                throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }
        #endregion

        #region 单据提交
        /// <summary>
        /// Checks and saves the rework bill. The unit of work is committed only when every step
        /// before the Commit call finishes without throwing.
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            await OnSubmit(tranId);

            //提交判断
            if (!IsScanMoBillNo(tranId)) { throw Oops.Bah($"请先扫描生产订单号"); }

            //标准实现:提交K3,保存本地
            var pdaData = GetPdaData(tranId);
            var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
            // Opens a unit of work on the code-rule repository's context; the ProjReWork inserts
            // below go through that repository.
            using var uow = codeRuleService.Rep.RootContext.CreateContext(codeRuleService.Rep.Context.Ado.IsNoTran());

            // With no scanned barcodes, one header-only row is written with empty material and
            // barcode fields, and K3 Cloud is not called.
            if (pdaData.Barcodes.Count <= 0)
            {
                long idValue = YitIdHelper.NextId();
                // Number and Name reuse the generated id as text. Classes maps the order's combo
                // code: "1" gives the day-shift label, "2" gives the night-shift label, and
                // anything else gives an empty string. BadQty falls back to 1 when blank and must
                // otherwise parse as a long.
                await codeRuleService.Rep.Change<Lanvirex.Core.Entity.ProjReWork>().InsertAsync(new Lanvirex.Core.Entity.ProjReWork()
                {
                    Id = idValue,
                    Number = idValue.ToString() ?? "",
                    Name = idValue.ToString() ?? "",
                    Date = DateTime.Now,
                    Classes = (pdaData.SourceCells["Classes"]?.ToString() ?? "") == "1" ? "白班" : ((pdaData.SourceCells["Classes"]?.ToString() ?? "") == "2" ? "夜班" : ""),
                    ReWorkBrand = pdaData.SourceCells["ReWorkBrand"]?.ToString() ?? "",
                    LineBrand = pdaData.SourceCells["LineBrandNumber"]?.ToString() ?? "",
                    LineBrandName = pdaData.SourceCells["LineBrandName"]?.ToString() ?? "",
                    LineBrandSpec = pdaData.SourceCells["LineBrandSpec"]?.ToString() ?? "",
                    OperNo = pdaData.SourceCells["OperNo"]?.ToString() ?? "",
                    DefectNo = pdaData.SourceCells["DefectNo"]?.ToString() ?? "",
                    FindDefect = pdaData.SourceCells["FindDefect"]?.ToString() ?? "",
                    DefectPosition = pdaData.SourceCells["DefectPosition"]?.ToString() ?? "",
                    DefectDescription = pdaData.SourceCells["DefectDescription"]?.ToString() ?? "",
                    BadQty = string.IsNullOrEmpty(pdaData.SourceCells["BadQty"]?.ToString() ?? "") ? 1 : long.Parse(pdaData.SourceCells["BadQty"]?.ToString() ?? ""),
                    HandleMode = pdaData.SourceCells["HandleMode"]?.ToString() ?? "",
                    Memo = pdaData.SourceCells["Memo"]?.ToString() ?? "",
                    MaterialId = 0,
                    MaterialNumber = "",
                    MaterialName = "",
                    MaterialSpec = "",
                    BatchNo = "",
                    Barcode = "",
                    BarcodeId = 0,
                    ReWorkCardNo = pdaData.SourceCells["ReWorkCardNo"]?.ToString() ?? "",
                    Operator = pdaData.SourceCells["Operator"]?.ToString() ?? "",
                    MoBillNo = pdaData.SourceCells["MoBillNo"]?.ToString() ?? "",
                });
            }
            else
            {
                // The ERP push runs before any ProjReWork row is written in this branch, so a
                // nonzero ErrCode throws without inserting rows.
                var sbmitMsg = await SubmitErp(tranId);
                if (sbmitMsg.ErrCode == 0)
                {
                    // Writes one row per scanned barcode with its material, batch and barcode id;
                    // MaterialId must parse as a long.
                    foreach (var r in pdaData.Barcodes)
                    {
                        long idValue = YitIdHelper.NextId();
                        await codeRuleService.Rep.Change<Lanvirex.Core.Entity.ProjReWork>().InsertAsync(new Lanvirex.Core.Entity.ProjReWork()
                        {
                            Id = idValue,
                            Number = idValue.ToString() ?? "",
                            Name = idValue.ToString() ?? "",
                            Date = DateTime.Now,
                            Classes = (pdaData.SourceCells["Classes"]?.ToString() ?? "") == "1" ? "白班" : ((pdaData.SourceCells["Classes"]?.ToString() ?? "") == "2" ? "夜班" : ""),
                            ReWorkBrand = pdaData.SourceCells["ReWorkBrand"]?.ToString() ?? "",
                            LineBrand = pdaData.SourceCells["LineBrandNumber"]?.ToString() ?? "",
                            LineBrandName = pdaData.SourceCells["LineBrandName"]?.ToString() ?? "",
                            LineBrandSpec = pdaData.SourceCells["LineBrandSpec"]?.ToString() ?? "",
                            OperNo = pdaData.SourceCells["OperNo"]?.ToString() ?? "",
                            DefectNo = pdaData.SourceCells["DefectNo"]?.ToString() ?? "",
                            FindDefect = pdaData.SourceCells["FindDefect"]?.ToString() ?? "",
                            DefectPosition = pdaData.SourceCells["DefectPosition"]?.ToString() ?? "",
                            DefectDescription = pdaData.SourceCells["DefectDescription"]?.ToString() ?? "",
                            BadQty = string.IsNullOrEmpty(pdaData.SourceCells["BadQty"]?.ToString() ?? "") ? 1 : long.Parse(pdaData.SourceCells["BadQty"]?.ToString() ?? ""),
                            HandleMode = pdaData.SourceCells["HandleMode"]?.ToString() ?? "",
                            MaterialId = long.Parse(r.MaterialId),
                            MaterialNumber = r.MaterialNumber,
                            MaterialName = r.MaterialName,
                            MaterialSpec = r.MaterialSpec,
                            BatchNo = r.BatchNo,
                            Barcode = r.Barcode,
                            BarcodeId = r.Id,
                            Memo = pdaData.SourceCells["Memo"]?.ToString() ?? "",
                            Operator = pdaData.SourceCells["Operator"]?.ToString() ?? "",
                            ReWorkCardNo = pdaData.SourceCells["ReWorkCardNo"]?.ToString() ?? "",
                            MoBillNo = pdaData.SourceCells["MoBillNo"]?.ToString() ?? "",
                        });
                    }

                    // On success the response carries the ERP message under code P999.
                    PdaRestfulCode c = PdaRestfulCode.P999;
                    UnifyContext.Fill(new PdaExtrasRestfulResult<string>()
                    {
                        Code = (int)c,
                        Message = null,
                        Data = sbmitMsg.Message,
                        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                    });
                }
                else
                {
                    // The ERP message becomes the error text.
                    throw Oops.Bah(sbmitMsg.Message);
                }
            }

            uow.Commit();
        }

        /// <summary>
        /// Pushes the scanned barcodes to K3 Cloud as a feed-material bill converted from the
        /// material list. If every commit result succeeded, it then updates the barcodes' stock
        /// state, writes logs, and submits and audits the new bills. The client calls are run
        /// synchronously through GetAwaiter().GetResult().
        /// </summary>
        private async Task<PdaSubmitMessage> SubmitErp(long tranId)
        {
            var pdaData = GetPdaData(tranId);

            var datas = new List<Dictionary<string, object>>();
            List<PdaProjReWorkSubmitInfo> submitInfoList = new();
            foreach (var detail in pdaData.SourceDetails)
            {
                // Within each detail, barcodes that share material, warehouse, location, batch and
                // dates are combined into one entry with their summed quantity; two barcodes of 3
                // and 2 with the same keys give one entry of 5. The source bill and entry ids come
                // from the detail, not from the barcode group.
                var subInfoList = detail.Barcodes.GroupBy(r => new
                {
                    r.MaterialNumber,
                    r.StockNumber,
                    r.StockLocNumber,
                    r.StockLocId,
                    r.BatchNo,
                    r.ProduceDate,
                    r.ExpiryDate,
                    r.SourceBillId,
                    r.SourceBillEntryId,
                }).Select(r => new PdaProjReWorkSubmitInfo()
                {
                    MaterialNumber = r.Key.MaterialNumber,
                    StockNumber = r.Key.StockNumber,
                    StockLocNumber = r.Key.StockLocNumber,
                    StockLocId = r.Key.StockLocId,
                    BatchNo = r.Key.BatchNo,
                    ProduceDate = r.Key.ProduceDate,
                    ExpiryDate = r.Key.ExpiryDate,
                    SourceBillId = detail.SourceBillId,
                    SourceBillEntryId = detail.SourceBillEntryId,
                    ScanQty = r.Sum(m => m.Qty),
                }).ToList();

                submitInfoList.AddRange(subInfoList);
            }

            // Each entry becomes one dictionary row for the push, and the applied and actual
            // quantities both take the summed scan quantity.
            foreach (var r in submitInfoList)
            {
                var entryDict = new Dictionary<string, object>();
                entryDict.Add("FDate", DateTime.Now);
                entryDict.Add("[FEntity].FMaterialId.FNumber", r.MaterialNumber);
                entryDict.Add("[FEntity].FStockId.FNumber", r.StockNumber);
                entryDict.Add("[FEntity].FStockLocId.{stockLoc}.FNumber", r.StockLocId);
                entryDict.Add("[FEntity].FAppQty", r.ScanQty);
                entryDict.Add("[FEntity].FActualQty", r.ScanQty);
                entryDict.Add("[FEntity].FLot.FNumber", r.BatchNo);
                entryDict.Add("[FEntity].FProduceDate", r.ProduceDate);
                entryDict.Add("[FEntity].FExpiryDate", r.ExpiryDate);
                entryDict.Add("[FEntity]._SourceBillId_", r.SourceBillId);
                entryDict.Add("[FEntity]._SourceBillEntryId_", r.SourceBillEntryId);

                datas.Add(entryDict);
            }

            var k3CloudClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
            // Converts material-list rows into a feed-material bill through the named conversion
            // rule.
            var saveBillParam = new SaveBillParam()
            {
                SourceFormId = "PRD_PPBOM",
                TargetFormId = "PRD_FeedMtrl",
                RuleId = "PRD_PPBOM2FEEDMTRL",
                Data = datas
            };

            var saveBillResult = k3CloudClient.SaveBill(saveBillParam, false, tranId).GetAwaiter().GetResult();
            // Bill numbers and internal ids are each joined into a comma-separated list of
            // distinct non-empty values, so two results for the same bill give one number.
            var billId1 = string.Join(",", saveBillResult.CommitResults.Select(u => u.TargetBillNo).Where(u => !string.IsNullOrEmpty(u)).Distinct());
            var billId2 = string.Join(",", saveBillResult.CommitResults.Select(u => u.TargetFId).Where(u => u != 0).Distinct());
            // Collects the messages of actions other than the save action; when there are none,
            // the overall result message is used.
            var result = string.Join(",", saveBillResult.CommitResults.Where(u => u.FromActionName != "保存").Select(u => u.Message));
            if (string.IsNullOrEmpty(result))
            {
                result = saveBillResult.Message;
            }

            // ErrCode is 0 only when the overall save reports success, and Submit checks only this
            // field. The commit results are also stored under the CommitResults key.
            var pdaSubmitMessage = new PdaSubmitMessage()
            {
                ErrCode = saveBillResult.IsSuccess ? 0 : -1,
                BillNo = billId1,
                InterId = billId2,
                Message = result,
                ["CommitResults"] = saveBillResult.CommitResults,
            };

            // Stock updates run only when every commit result succeeded; an empty result list also
            // passes this check, because All returns true for an empty sequence.
            if (saveBillResult.CommitResults.All(r => r.IsSuccess))
            {
                List<BarBarcodeLog> logs = new();

                var barIds = pdaData.Barcodes.Select(r => r.Id).ToList();
                // Barcodes are reloaded from the database, so the stock fields start from their
                // stored values, while the scanned quantity comes from the in-memory copy.
                var barList = await Rep.Change<BarBarcode>().AsQueryable().Where(r => barIds.Contains(r.Id)).ToListAsync();

                foreach (var r in barList)
                {
                    // Captures the scanned quantity and the stored stock state before any change,
                    // so the log can show both the before and after values.
                    var scanQty = pdaData.Barcodes.First(m => m.Id == r.Id).Qty;
                    var originQty = r.Qty;
                    var originIsInStock = r.IsInStock;
                    var originIsOnceInStock = r.IsOnceInStock;
                    var originStockId = r.StockId;
                    var originStockNumber = r.StockNumber;
                    var originStockName = r.StockName;
                    var originStockLocId = r.StockLocId;
                    var originStockLocNumber = r.StockLocNumber;
                    var originStockLocName = r.StockLocName;

                    // InStock barcodes leave stock completely whatever quantity was scanned.
                    if (r.BarcodeType == BarcodeType.InStock)
                    {
                        r.IsInStock = false;
                        r.StockId = "";
                        r.StockNumber = "";
                        r.StockName = "";
                        r.StockLocId = "";
                        r.StockLocNumber = "";
                        r.StockLocName = "";
                    }

                    // Qty barcodes are reduced by the scanned amount and leave stock only when
                    // nothing is left. With 10 on record, scanning 4 leaves 6 in stock, while
                    // scanning 10 leaves 0 and clears the warehouse fields.
                    if (r.BarcodeType == BarcodeType.Qty)
                    {
                        r.Qty -= scanQty;
                        if (r.Qty <= 0)
                        {
                            r.IsInStock = false;
                            r.StockId = "";
                            r.StockNumber = "";
                            r.StockName = "";
                            r.StockLocId = "";
                            r.StockLocNumber = "";
                            r.StockLocName = "";
                        }
                    }

                    // Value barcodes have their quantity set to zero but keep their stock fields.
                    if (r.BarcodeType == BarcodeType.Value)
                    {
                        r.Qty -= r.Qty;
                    }

                    // The log records the state captured before the update as its origin and
                    // source, and the state after the update as its target.
                    logs.Add(new BarBarcodeLog()
                    {
                        Id = YitIdHelper.NextId(),
                        OpTranId = tranId,
                        OpFuncKey = this.Key,
                        BarcodeId = r.Id,
                        Barcode = r.Barcode,
                        OriginQty = originQty,
                        OpQty = Convert.ToDecimal(scanQty),
                        BatchNo = r.BatchNo ?? "",
                        ProduceDate = r.ProduceDate,
                        ExpiryDate = r.ExpiryDate,
                        OpType = BarOpType.ProcurementOrder,
                        IsInStockOrigin = originIsInStock,
                        IsOnceInStockOrigin = originIsOnceInStock,
                        IsInStock = r.IsInStock,
                        IsOnceInStock = r.IsOnceInStock,
                        TargetBillKey = "PRD_FeedMtrl",
                        TargetBillId = pdaSubmitMessage.InterId,
                        TargetBillEntryId = "",
                        TargetBillNo = pdaSubmitMessage.BillNo,
                        TargetBillEntrySeq = "",
                        SourceStockId = originStockId,
                        SourceStockNumber = originStockNumber,
                        SourceStockName = originStockName,
                        SourceStockLocId = originStockLocId,
                        SourceStockLocNumber = originStockLocNumber,
                        SourceStockLocName = originStockLocName,
                        TargetStockId = r.StockId,
                        TargetStockNumber = r.StockNumber,
                        TargetStockName = r.StockName,
                        TargetStockLocId = r.StockLocId,
                        TargetStockLocNumber = r.StockLocNumber,
                        TargetStockLocName = r.StockLocName,
                    });

                    // A PdaSaveBillLog row is inserted for each barcode inside this loop, and
                    // every row carries the same target bill ids and message.
                    var userManager = App.GetService<UserManager>(ServiceProvider);
                    await Rep.Change<PdaSaveBillLog>().InsertAsync(new PdaSaveBillLog()
                    {
                        CreateTime = DateTime.Now,
                        UpdateTime = null,
                        CreateUserId = userManager.UserId,
                        CreateUserName = userManager.Account,
                        UpdateUserId = null,
                        UpdateUserName = null,
                        IsDelete = false,
                        TranId = tranId,
                        SourceKey = "PRD_PPBOM",
                        TargetKey = "PRD_FeedMtrl",
                        TargetBillId = pdaSubmitMessage.InterId,
                        TargetBillNo = pdaSubmitMessage.BillNo,
                        Result = pdaSubmitMessage.Message ?? "",
                        Extra1 = "",
                        Extra2 = "",
                        Extra3 = "",
                    });
                }

                // Barcode updates and log rows are written in bulk after the loop.
                await Rep.Change<BarBarcode>().UpdateRangeAsync(barList);
                await Rep.Change<BarBarcodeLog>().InsertRangeAsync(logs);

                // The joined internal ids are split back into numbers to submit and audit the new
                // bills, and the audit message is appended to the save message after a semicolon.
                var interIds = pdaSubmitMessage.InterId.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(u => Convert.ToInt64(u)).ToList();
                var submitAndAuditResult = k3CloudClient.SubmitAndAudit("PRD_FeedMtrl", interIds, tranId).GetAwaiter().GetResult();
                pdaSubmitMessage.Message = $"{pdaSubmitMessage.Message};{submitAndAuditResult.Message}";
            }

            return pdaSubmitMessage;
        }
        #endregion

        #region 表头选择型字段
        /// <summary>
        /// The order counts as scanned once MoBillNo is non-empty. SelectFieldDataSourceBill sets
        /// it, and ScanBarcode and Submit require it.
        /// </summary>
        private bool IsScanMoBillNo(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var moBillNo = pdaData.SourceCells["MoBillNo"]?.ToString() ?? "";
            return !string.IsNullOrEmpty(moBillNo);
        }
        #endregion

        #region 提交并返回数据
        /// <summary>
        /// Always throws NotImplementedException.
        /// </summary>
        public override Task<object?> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }
        #endregion

        #endregion

        #region Schema

        /// <summary>
        /// Header columns shown on the device. Each FieldDataKey starts with "sources.", so edits
        /// go through SelectFieldData's header branch and are stored under the part after the
        /// prefix.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// The first two columns are read-only and filled from the production order. handleMode
            /// offers two fixed options, and its first option is the default set in
            /// BillDataInitialization.
            /// </summary>
            public List<PdaColumn> SourceCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn(){Fieldname = "reWorkBrand", Caption = "返工牌号", Type = "string", Readonly = true, IsShow = true, FieldDataKey = "sources.ReWorkBrand", },
                new PdaColumn(){Fieldname = "lineBrand", Caption = "物料编码", Type = "string", Readonly = true, IsShow = true, FieldDataKey = "sources.LineBrand" },
                new PdaColumn(){Fieldname = "operNo", Caption = "工序组号/机器号", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.OperNo" },
                new PdaColumn(){Fieldname = "defectNo", Caption = "缺陷工位", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.DefectNo" },
                new PdaColumn(){Fieldname = "operator", Caption = "返工人", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.Operator" },
                new PdaColumn(){Fieldname = "findDefect", Caption = "发现缺陷的工序", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.FindDefect" },
                new PdaColumn(){Fieldname = "defectPosition", Caption = "缺陷位置&孔号", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.DefectPosition" },
                new PdaColumn(){Fieldname = "defectDescription", Caption = "缺陷详细描述", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.DefectDescription" },
                new PdaColumn(){Fieldname = "badQty", Caption = "不良数量", Type = "number", Readonly = false, IsShow = true, FieldDataKey = "sources.BadQty" },
                new PdaColumn(){Fieldname = "handleMode", Caption = "处理方式", Type = "select", Readonly = false, IsShow = true, FieldDataKey = "sources.HandleMode", Options = new Dictionary<string, string>()
                {
                    {"返工","返工"},
                    {"报废","报废" }
                } },
                new PdaColumn(){Fieldname = "memo", Caption = "备注", Type = "string", Readonly = false, IsShow = true, FieldDataKey = "sources.Memo" },
            };
        }
        #endregion
    }
}
