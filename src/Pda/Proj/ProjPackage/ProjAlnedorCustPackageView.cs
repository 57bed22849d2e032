/*
 * Drives a handheld-scanner packing screen that builds one outer box per session against a K3Cloud
 * delivery notice: the worker picks or scans a notice, scans a box code, then scans item codes
 * until the box quantity is reached, and submits. Per-session state lives in the
 * PdaProjPackageData returned by GetPdaData(tranId): the notice head, the current box (CurInfo),
 * the box-code parse Rule, ScanType and the Barcodes list. Each handler changes that state and
 * then calls RefreshShow to copy it into the display object. ScanType is chosen before any notice
 * or box and kept in user config. It decides how a box code is read, and whether scanned item
 * codes are existing barcodes or codes turned into new barcodes from the notice entry. Submit
 * requires the scanned total, with non-PCS units counted times 1000, to equal the box quantity,
 * then saves or updates the package, builds new barcodes and binds them all inside one unit of
 * work.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Proj.BoxCodeParseRule;
using Lanvirex.Application.Proj.BoxCodeParseRule.Dto;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Proj;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proj.ProjPackage
{
    /// <summary>
    /// 客户三码合一包装
    /// </summary>
    public partial class ProjAlnedorCustPackageView : PdaModelBillBase<PdaProjPackageShow, PdaProjPackageData>
    {
        /// <summary>
        /// K3Cloud接口
        /// </summary>
        protected K3CloudInterface K3CloudInterface => Furion.App.GetService<K3CloudInterface>(ServiceProvider);

        /// <summary>
        /// 当前用户Id
        /// </summary>
        protected long CurUserId => long.Parse(Furion.App.User.FindFirst("UserId")?.Value ?? "0");
        /// <summary>
        /// 当前用户名称
        /// </summary>
        protected string CurUserName => Furion.App.User.FindFirst("Account")?.Value;
        /// <summary>
        /// 视图关键字
        /// </summary>
        public override string Key { get; } = $"{nameof(ProjAlnedorCustPackageView)}";

        /// <summary>
        /// PDA视图处理架构
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public ProjAlnedorCustPackageView(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
        }

        /// <summary>
        /// 刷新显示数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <returns></returns>
        public override void RefreshShow(long tranId)
        {
            // Both objects are keyed by the session id. The show object is rebuilt from the data
            // on every call, so handlers only need to change the data and then call this.
            var pdaData = GetPdaData(tranId);
            var showDetail = GetPdaShow(tranId);
            showDetail.SourceCells["billNo"] = pdaData.HeadInfo?.FBillNo;
            showDetail.SourceCells["packageNo"] = pdaData.CurInfo?.PackageNo;
            showDetail.SourceCells["material"] = pdaData.CurInfo?.MaterialNumber;
            showDetail.SourceCells["custMaterial"] = pdaData.CurInfo?.FMapNumber;
            // Formatted with 0.###, so 1200.500 shows as 1200.5 and 1200 as 1200; with no current
            // box the whole expression gives null instead of text.
            showDetail.SourceCells["pcs"] = pdaData.CurInfo?.BoxQty.ToString("0.###");
            showDetail.SourceCells["rule"] = pdaData.Rule?.Name;
            // checkBill becomes true only when both a notice and a box are present; if either is
            // missing it stays false.
            showDetail.Properties["checkBill"] = false;
            if (pdaData.HeadInfo != null && pdaData.CurInfo != null)
            {
                showDetail.Properties["checkBill"] = true;
            }
            // The scan type shown comes from the data, where BillDataInitialization or
            // SelectFieldDataScanType put it.
            showDetail.ScanType = pdaData.ScanType;
            // The barcode rows are cleared and re-added from the data list each time, so the
            // display always follows list order.
            showDetail.Barcodes.Clear();
            foreach (var bar in pdaData.Barcodes)
            {
                // Saved barcodes use their database Id as the row key, while unsaved ones (Id 0)
                // use the negative one-based list position. For example, an unsaved third entry
                // gets -3, which DeleteDataDelBarcode maps back to index 2.
                showDetail.Barcodes.Add(new PdaApiVanCell() //行
                {
                    Id = bar.Id == 0 ? $"-{pdaData.Barcodes.IndexOf(bar) + 1}" : $"{bar.Id}",
                    Title = bar.Barcode,
                    Label = bar.MaterialName,
                    Value = $"{bar.Qty}",
                    SubLabel = bar.BatchNo,
                    SubValue = bar.ProduceDate?.ToString("yyyy-MM-dd"),
                    IsCheck = false
                });
            }
        }

        /// <summary>
        /// 视图数据数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        /// <param name="isNotReset"></param>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            // The stored user config is read by blocking on the task. With no saved config the
            // session keeps its default ScanType and the display is not refreshed here.
            var config = GetUserConfig<ProjAlnedorCustPackageViewConfig>().Result;
            if (config == null)
            {
                return;
            }
            var data = GetPdaData(pdaData.TranId);
            // Restores the scan type that SelectFieldDataScanType saved in an earlier session.
            data.ScanType = config.ScanType;
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// 字段设置客户简称
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataSetCustShortName(long tranId, string fieldValue)
        {
            // Only the session field is set; SelectFieldData refreshes the display afterwards.
            var pdaData = GetPdaData(tranId);
            pdaData.CustShortName = fieldValue;
        }

        /// <summary>
        /// 查询通知单
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQueryBillNo(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            // A notice is fixed once chosen for the session, because the box and its barcodes are
            // checked against it; choosing another needs a reset.
            if (pdaData.HeadInfo != null)
            {
                throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
            }
            var service = Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
            // Queries notice heads by the typed bill number and maps each row's K3Cloud fields to
            // head info, turning null fields into empty strings.
            var hs =( await service.PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
            {
                BillNo = lookupValue,
            })).Items;
            var his = hs.Select(r => new PdaProjPackageHeadInfo()
            {
                FInterId = r["FID"]?.ToString() ?? "",
                FBillNo = r["FBillNo"]?.ToString() ?? "",
                FDate = r["FDate"]?.ToString() ?? "",
                FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? ""
            }).ToList().Distinct();
            var outs = new List<PdaLookupOutput>();
            foreach (var hsrr in his)
            {
                // Key carries the notice FID that a selection passes on. The subtitle is the date
                // as yyyy-MM-dd followed by the customer name, or a leading space and the name
                // when the date is empty.
                outs.Add(new PdaLookupOutput()
                {
                    Key = hsrr.FInterId ?? "",
                    Title = hsrr.FBillNo ?? "",
                    SubTitle = $"{(string.IsNullOrEmpty(hsrr.FDate ?? "") ? "" : Convert.ToDateTime(hsrr.FDate).ToString("yyyy-MM-dd"))} {hsrr.FCustName}".ToString()
                });
            }
            // An empty list is returned when no notice matches the bill number.
            return outs;
        }

        private async Task<List<PdaLookupOutput>> LookupQueryTemplate(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            // The template lookup first requires a notice to be chosen.
            if (pdaData.HeadInfo == null)
            { throw Oops.Bah("请先选择收料通知单"); }
            return null;
        }

        /// <summary>
        /// 扫描箱码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataPackageNo(long tranId, string fieldValue)
        {
            // Handles a scanned box code: the package is looked up first, then
            // ExplainBarcodeCurInfo sets the current box according to the scan type.
            var pdaData = GetPdaData(tranId);

            // Only packages with status 在库 are found. A null result means the code is handled as a
            // new box, except in the 徕木外_客户内 scan type, where it is rejected.
            var package = await Furion.App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider).AsQueryable().Where(r => r.PackageBarcode == fieldValue && r.Status == PackageStatus.在库).FirstAsync();
            // Called even when package is null. Every rejection inside it throws before CurInfo is
            // replaced, so a failed scan leaves the previous box in place.
            ExplainBarcodeCurInfo(tranId, fieldValue, package);
            if (package != null)
            {
                // Material mapping runs before the package's barcodes are loaded, so a failed
                // mapping throws without replacing the scanned list.
                ExplainCurInfo(tranId);
                // For an existing package, the barcodes already inside it replace the session
                // list, so the box total starts from what was packed before.
                var barcodes = await Furion.App.GetService<BarPackageService>(ServiceProvider).QueryPackageBarcodeNotError(fieldValue);
                pdaData.Barcodes = barcodes;
                RefreshShow(tranId);
            }
            else
            {
                // A new box loads no barcodes; whatever list the session already holds is kept.
                ExplainCurInfo(tranId);
            }
        }

        /// <summary>
        /// 解释箱码信息
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="packageStr"></param>
        /// <param name="package"></param>
        protected virtual void ExplainBarcodeCurInfo(long tranId, string packageStr, BarPackage package)
        {
            var pdaData = GetPdaData(tranId);
            // The scan type decides where the box data comes from; any other type leaves CurInfo
            // unchanged.
            switch (pdaData.ScanType)
            {
                // For both 客户外 types the scanned text is parsed as an outer box code with the
                // session Rule.
                case ProjBridanorScanType.客户外_徕木内:
                    ExplainAction();
                    break;

                // For 徕木外_客户内 the code must be an in-stock package, and that package's own
                // customer material number and quantity are used.
                case ProjBridanorScanType.徕木外_客户内:
                    CheckPackNullAction();
                    break;

                case ProjBridanorScanType.客户外_客户内:
                    ExplainAction();
                    break;

                default:
                    break;
            }
            void CheckPackNullAction()
            {
                if (package == null)
                {
                    throw Oops.Bah($"徕木箱码[{packageStr}]没有找到");
                }
                // A new CurInfo replaces the old one and drops any material resolved earlier;
                // ExplainCurInfo fills the material again.
                pdaData.CurInfo = new PdaProjPackageCurInfo()
                {
                    FMapNumber = package.FMapNumber,
                    BoxQty = package.Qty,
                    PackageNo = packageStr,
                };
            }
            void ExplainAction()
            {
                var boxCodeRule = Furion.App.GetService<ProjBoxCodeParseRuleService>(ServiceProvider);
                // The rule chosen through the sources.billNoRepeat selection is passed in, and the
                // call blocks on the task. OutBox in the result carries the customer material
                // number and quantity.
                var outBoxCode = boxCodeRule.ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
                {
                    Id = 0L,
                    Code = packageStr,
                    Rule = pdaData.Rule,
                    BoxCodeType = BoxCodeType.外箱
                }).Result;

                // A null OutBox means the code could not be parsed with the rule, and the scan is
                // rejected before CurInfo changes.
                if (outBoxCode.OutBox == null)
                {
                    throw Oops.Bah($"箱码[{packageStr}]解释失败");
                }
                pdaData.CurInfo = new PdaProjPackageCurInfo()
                {
                    FMapNumber = outBoxCode.OutBox.CustomMaterialNumber,
                    BoxQty = outBoxCode.OutBox.Qty,
                    PackageNo = packageStr,
                };
            }
        }

        /// <summary>
        /// 解释箱码
        /// </summary>
        /// <param name="tranId"></param>
        private void ExplainCurInfo(long tranId)
        {
            // Resolves the internal material for the current box and checks it against the notice.
            // Callers rely on it either to fill MaterialId, MaterialNumber and MaterialName or to
            // throw.
            var pdaData = GetPdaData(tranId);
            // Without both a notice and a box there is nothing to map yet, so only the display is
            // refreshed; this is the path taken when a box is scanned before a notice.
            if (pdaData.HeadInfo == null || pdaData.CurInfo == null)
            {
                RefreshShow(tranId);
                return;
            }
            // The customer-material mapping is searched by the box's customer material number and
            // the notice's customer id, and only effective entries are included.
            var filters = new List<QueryFilter>()
            {
                new QueryFilter(){ FieldKey = "FCustMatNo",Op = QueryType.Equals, Value = pdaData.CurInfo.FMapNumber },
                new QueryFilter(){ FieldKey = "FCustomerId",Op = QueryType.Equals, Value = pdaData.HeadInfo.FCustId },
                new QueryFilter(){ FieldKey = "FEffective",Op = QueryType.Equals, Value = true }
            };
            // When the notice carries a material group, the mappings are narrowed to that group as
            // well.
            if (!pdaData.HeadInfo.IsMaterialGroupAllNull)
            {
                filters.Add(new QueryFilter(){ FieldKey = "F_asdf_BaseProperty_83g", Op = QueryType.Equals, Value = pdaData.HeadInfo.FMaterialGroup });
            }
            // Blocks on the K3Cloud query. Several mapping rows may come back, since one customer
            // code can map to more than one internal material.
            var cmms = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
            {
                FormId = "SAL_CustMatMapping",
                FieldKeys = new List<string>()
                {
                    "FMaterialId.FMasterId AS FItemId",
                    "FMaterialId.FNumber AS FNumber",
                    "FMaterialId.FName AS FName",
                    "FCustMatNo",
                    "FCustMatName",
                    "FID AS FID",
                    "FEntity_FEntryID AS FEntryID",
                    "FMaterialId.FMasterId  AS FMaterialId",
                },
                Filters = filters,
            }).Result;
            // The message values are captured before CurInfo is cleared. After this the worker has
            // to scan the box again, while the notice stays.
            if (cmms.Count <= 0)
            {
                var custNumber = pdaData.HeadInfo.FCustNumber;
                var mapNumber = pdaData.CurInfo.FMapNumber;
                pdaData.CurInfo = null;
                throw Oops.Bah($"客户物料:{mapNumber},客户:{custNumber}没有找到对应的物料");
            }
            var deliveryNoticeService = Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
            // Looks for entries of this notice whose material is any of the mapped internal
            // materials.
            var dnInfo = deliveryNoticeService.PageAsync(new K3CloudSalDeliveryNoticeInput()
            {
                InMaterialNumbers = cmms.Select(r => r["FNumber"]?.ToString() ?? "").ToList(),
                FInterID = pdaData.HeadInfo.FInterId,
            }).Result;
            // When no entry matches, only the box is cleared and rejected; the notice is kept.
            if (!dnInfo.Items.Any())
            {
                var billNo = pdaData.HeadInfo.FBillNo;
                pdaData.CurInfo = null;
                throw Oops.Bah($"发货通知单[{billNo}]没有物料[{cmms[0]["FNumber"]}]");
            }
            // Remaining quantity is summed over all matching entries as SourceQty minus MadeQty.
            // For example, entries of 1000-400 and 500-0 give 1100, so a box of 1200 is rejected
            // while a box of 1100 passes.
            var dnMaxQty = dnInfo.Items.Sum(r => Convert.ToDecimal(r["SourceQty"]) - Convert.ToDecimal(r["MadeQty"]));
            if (dnMaxQty < pdaData.CurInfo.BoxQty)
            {
                // Unlike the two checks above, this rejection keeps CurInfo set.
                throw Oops.Bah($"源单能制作数量[{dnMaxQty}], 箱数量为[{pdaData.CurInfo.BoxQty}]");
            }
            // The mapping row is chosen to match the first notice entry's material, so a customer
            // code with several mappings settles on the material the notice uses.
            var billMaterialNumber = dnInfo.Items.First()["FMaterialIDNumber"]?.ToString() ?? "";
            var cmmInfo = cmms.First(r => (r["FNumber"]?.ToString() ?? "") == billMaterialNumber);
            // MaterialId is taken from the master id column, which the query names FItemId.
            pdaData.CurInfo.MaterialId = cmmInfo["FItemId"]?.ToString() ?? "";
            pdaData.CurInfo.MaterialNumber = cmmInfo["FNumber"]?.ToString() ?? "";
            pdaData.CurInfo.MaterialName = cmmInfo["FName"]?.ToString() ?? "";
            RefreshShow(tranId);
        }

        /// <summary>
        /// 删除条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        private async Task DeleteDataDelBarcode(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);

            // The key comes from the cell Id, which is the barcode Id. Barcodes not yet saved have
            // Id 0, so their cell Id is the negative one-based position in the list.
            var key = Convert.ToInt64(valueKey);
            // Negative keys index into the list, so -2 selects the second entry; other keys match
            // a barcode by Id. If nothing matches, ss is null and Remove removes nothing.
            var ss = key < 0 ? pdaData.Barcodes.ElementAtOrDefault((int)(-key - 1)) : pdaData.Barcodes.FirstOrDefault(r => r.Id == key);
            // Only the session list changes; no database call is made here, and DeleteData
            // refreshes the display afterwards.
            pdaData.Barcodes.Remove(ss);
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <returns></returns>
        private async Task OnSumbit(long tranId)
        {
            // Saves the session's box: validation comes first, then the package write, barcode
            // build and binding inside one unit of work.
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);
            // An empty list is rejected before any database work.
            if (pdaData.Barcodes.Count <= 0)
            {
                throw Oops.Bah("没有可提交数据");
            }
            //验证每箱数量
            var barTotalQty = pdaData.Barcodes.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000);
            // The total must equal the box quantity exactly, not just stay under it. Non-PCS
            // units, compared ignoring case, count as 1000 each, so 500 PCS plus 2 of another unit
            // gives 500 + 2000 = 2500, which fails for a box of 3000.
            if (barTotalQty != pdaData.CurInfo.BoxQty)
            {
                throw Oops.Bah($"每箱数量(PCS)为[{pdaData.CurInfo.BoxQty.ToString("0.###")}],提交总数量为[{barTotalQty.ToString("0.###")}]");
            }
            var packageService = Furion.App.GetService<BarPackageService>(ServiceProvider);
            var sqlRep = Furion.App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            // The package is looked up again by box code among in-stock packages, as in
            // SelectFieldDataPackageNo, to choose between insert and update.
            var package = await sqlRep.AsQueryable().Where(r => r.PackageBarcode == pdaData.CurInfo.PackageNo && r.Status == PackageStatus.在库).FirstAsync();
            // The unit of work is created before any write. Commit is reached only after the
            // package write, barcode build and binding all succeed; otherwise the finally block
            // disposes it without a commit.
            var uow = sqlRep.RootContext.CreateContext(sqlRep.Context.Ado.IsNoTran());
            try
            {
                // A box code with no in-stock package becomes a new outer package that carries the
                // notice's head fields and the current user.
                if (package == null)
                {
                    package = new BarPackage()
                    {
                        Id = YitIdHelper.NextId(),
                        PackageBarcode = pdaData.CurInfo.PackageNo,
                        CreateTime = DateTime.Now,
                        CreateUserId = CurUserId,
                        CreateUserName = CurUserName,
                        Status = PackageStatus.在库,
                        ParentPackageId = 0,
                        ParentPackageIds = "[0],",
                        BuildTranId = tranId,
                        FInterId = pdaData.HeadInfo.FInterId,
                        FBillNo = pdaData.HeadInfo.FBillNo,
                        FDate = pdaData.HeadInfo.FDate,
                        FCustId = pdaData.HeadInfo.FCustId,
                        FCustNumber = pdaData.HeadInfo.FCustNumber,
                        FCustName = pdaData.HeadInfo.FCustName,
                        FCustShortName = pdaData.HeadInfo.FCustShortName,
                        Memo = "三码合一装箱",
                        PackageBarQty = pdaData.Barcodes.Sum(r => r.Qty),
                        PackageType = PackageType.外箱
                    };
                    // PackageBarQty above sums the raw Qty values, without the ×1000 conversion
                    // used in the box check.
                    await sqlRep.InsertAsync(package);
                }
                else
                {
                    package.PackageType = PackageType.外箱;
                    package.Memo = "三码合一装箱";
                    // An existing package keeps its notice fields; only its type and memo change.
                    await sqlRep.UpdateAsync(package);
                }

                try
                {
                    var barService = Furion.App.GetService<BarBarcodeService>(ServiceProvider);
                    // Barcodes with Id 0 came from generation during scanning and have no database
                    // row yet. They get a fixed batch number and today's date before being built.
                    var insertBarcodes = pdaData.Barcodes.Where(r => r.Id == 0).ToList();
                    insertBarcodes.ForEach(r =>
                    {
                        r.BatchNo = "tellaria_lot";
                        r.ProduceDate = DateTime.Now.Date;
                    });
                    // A fresh generator id is the default build id. When barcodes are built, the
                    // id that BuildAsync returns replaces it and is used to read the new rows back
                    // with their database Ids.
                    var barBuildTranId = YitIdHelper.NextId();
                    if (insertBarcodes.Count > 0)
                    {
                        barBuildTranId = await barService.BuildAsync(new BarBarcodeBuildInput()
                        {
                            Barcodes = insertBarcodes
                        });
                    }
                    // Barcodes that already had Ids are bound as they are, new ones by the Ids
                    // read back, and all go to the package in one bind call.
                    var packBarcodes = pdaData.Barcodes.Where(r => r.Id != 0).ToList();
                    var barcodes = await sqlRep.Change<BarBarcode>().AsQueryable().Where(r => r.BuildTranId == barBuildTranId).ToListAsync();
                    packBarcodes.AddRange(barcodes);
                    await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput()
                    {
                        PackageId = package.Id,
                        BarcodeIds = packBarcodes.Select(r => r.Id).ToList()
                    });
                    // The commit comes only after binding succeeds; the success message then shows
                    // the box code.
                    uow.Commit();
                    pdaShow.SubmitMessage = $"箱号[{package.PackageBarcode}]保存成功";
                }
                catch (Exception ex)
                {
                    // The message is logged and the exception is rethrown unchanged, so the caller
                    // still sees the failure.
                    Logger.LogError(ex.Message);
                    throw;
                }
            }
            finally
            {
                // Disposal runs on success and failure alike; on failure Commit was never called.
                uow?.Dispose();
            }
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            // One scan entry point whose meaning depends on session state. With no notice, the
            // code is first tried as a notice bill number; with no box, it is a box code;
            // otherwise it is an item code.
            var pdaData = GetPdaData(tranId);
            if (pdaData.HeadInfo == null)
            {
                //扫描的是发货通知单,直接查询显示数据
                var dnPageInfo = await Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider).PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
                {
                    BillNo = barcode
                });
                // The code is taken as a notice only when it matches one; otherwise it falls
                // through to the box or item handling below.
                if (dnPageInfo.Items.Any())
                {
                    if (pdaData.HeadInfo != null)
                    {
                        throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
                    }
                    // The first match's FID goes through the same selection handler that the
                    // sources.billNo lookup uses.
                    await SelectLookupDataBillNo(tranId, dnPageInfo.Items.First()["FID"]?.ToString() ?? "");
                    return;
                }
            }
            if (pdaData.CurInfo == null)
            {
                // With no current box, the scan is read as the box code.
                await SelectFieldDataPackageNo(tranId, barcode);
                return;
            }
            // Only barcodes with Normal status are found. A null result is passed on, and
            // CheckBarcode decides by scan type whether that is an error.
            var bar = await Furion.App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider).GetFirstAsync(r => r.Barcode == barcode && r.Status == BarcodeStatus.Normal);
            // CheckBarcode validates the scan and appends to the list, and it throws to reject the
            // scan.
            CheckBarcode(tranId, barcode, bar);
            //如果装够箱的数量
            var barTotalQty = pdaData.Barcodes.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000);
            // Reaching the box quantity is reported through a result with code 802 instead of an
            // exception, so the scan that filled the box is kept.
            if (barTotalQty >= pdaData.CurInfo.BoxQty)
            {
                UnifyContext.Fill(new PdaExtrasRestfulResult<string>()
                {
                    Code = 802,
                    Message = $"每箱数量[{pdaData.CurInfo.BoxQty}]已满箱",
                    Data = $"每箱数量[{pdaData.CurInfo.BoxQty}]已满箱",
                    Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                });
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// 检查扫描数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        /// <param name="bar"></param>
        protected virtual void CheckBarcode(long tranId, string barcode, BarBarcode bar)
        {
            // Validates one scanned item code against the current box and appends the resulting
            // barcode. Rejections throw before the list changes, except the missing notice entry
            // paths, which clear the whole session.
            var pdaData = GetPdaData(tranId);
            // The box is checked before the notice, so a session with neither asks for the box
            // first.
            if (pdaData.CurInfo == null)
            {
                throw Oops.Bah("请先扫描箱号");
            }
            if (pdaData.HeadInfo == null)
            {
                throw Oops.Bah("请先扫描收料通知单");
            }
            switch (pdaData.ScanType)
            {
                //扫描类型为:客户外_徕木内
                //客户外判断物料对应客户物料
                //扫描编码的必须为徕木内码,且物料一致
                case ProjBridanorScanType.客户外_徕木内:
                    // In 客户外_徕木内 the scan must be an existing barcode that is new to this box, in
                    // no package, of the box's material, and in stock.
                    if (bar == null)
                    {
                        throw Oops.Bah($"徕木内箱码[{barcode}]没有找到");
                    }
                    if (pdaData.Barcodes.Any(r => r.Id == bar.Id))
                    {
                        throw Oops.Bah($"条码[{bar.Barcode}]已扫描");
                    }
                    // A ParentPackageId of null or 0 is treated as not yet packed.
                    if (bar.ParentPackageId != null && bar.ParentPackageId != 0)
                    {
                        throw Oops.Bah($"条码[{bar.Barcode}]已装箱");
                    }
                    // Compares the barcode's material with the one ExplainCurInfo resolved for the
                    // box.
                    if (!pdaData.CurInfo.MaterialNumber.Equals(bar.MaterialNumber))
                    {
                        throw Oops.Bah($"条码[{bar.Barcode}]物料为{bar.MaterialNumber}与箱物料:{pdaData.CurInfo.MaterialNumber}不匹配");
                    }
                    //数量计算

                    var oldBarTotalQty = pdaData.Barcodes.Sum(r => r.UnitName.Equals("PCS") ? r.Qty : r.Qty * 1000);
                    // The new total includes this barcode and uses the same ×1000 rule for non-PCS
                    // units. With 2800 packed in a 3000 box, a barcode of 300 is rejected, while
                    // one of 200 fills the box exactly.
                    var barTotalQty = oldBarTotalQty + (bar.UnitName.Equals("PCS") ? bar.Qty : bar.Qty * 1000);
                    if (barTotalQty > pdaData.CurInfo.BoxQty)
                    {
                        throw Oops.Bah($"条码总数量已超每箱数量(pcs)");
                    }
                    // The stock check comes last, after the quantity check.
                    if (!bar.IsInStock)
                    {
                        throw Oops.Bah($"条码[{bar.Barcode}]状态为不在库");
                    }
                    // The barcode keeps its database Id, so on submit it is bound rather than
                    // built.
                    pdaData.Barcodes.Add(bar);
                    break;

                //徕木外_客户内
                //扫描的是客户内码,生成对应的内码条码
                case ProjBridanorScanType.徕木外_客户内:
                    // Here the scan is a customer inner-box code. A new internal barcode is
                    // generated from the notice entry for it, instead of an existing one being
                    // looked up.
                    if (string.IsNullOrEmpty(barcode))
                    {
                        throw Oops.Bah("扫描的条码不能为空");
                    }
                    var boxCodeRule = Furion.App.GetService<ProjBoxCodeParseRuleService>(ServiceProvider);
                    // Parsed as an inner box with the session Rule; InnerBox carries the customer
                    // material number and quantity.
                    var outBoxCode = boxCodeRule.ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
                    {
                        Id = 0L,
                        Code = barcode,
                        Rule = pdaData.Rule,
                        BoxCodeType = BoxCodeType.内箱
                    }).Result;
                    if (outBoxCode.InnerBox == null)
                    {
                        throw Oops.Bah($"条码[{barcode}]解释失败");
                    }
                    // The inner box must carry the same customer material number as the outer box.
                    if (outBoxCode.InnerBox.CustomMaterialNumber != pdaData.CurInfo.FMapNumber)
                    {
                        throw Oops.Bah($"条码客户物粒编码[{outBoxCode.InnerBox.CustomMaterialNumber}]与箱客户物粒编码[{pdaData.CurInfo.FMapNumber}]不一致");
                    }

                    // Same mapping query as in ExplainCurInfo, but without the material group
                    // filter.
                    var cmms = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                    {
                        FormId = "SAL_CustMatMapping",
                        FieldKeys = new List<string>()
                        {
                            "FMaterialId.FMasterId AS FItemId",
                            "FMaterialId.FNumber AS FNumber",
                            "FMaterialId.FName AS FName",
                            "FCustMatNo",
                            "FCustMatName",
                            "FID AS FID",
                            "FEntity_FEntryID AS FEntryID",
                            "FMaterialId.FMasterId  AS FMaterialId",
                        },
                        Filters = new List<QueryFilter>()
                        {
                            new QueryFilter(){ FieldKey = "FCustMatNo",Op = QueryType.Equals, Value = pdaData.CurInfo.FMapNumber },
                            new QueryFilter(){ FieldKey = "FCustomerId", Op = QueryType.Equals, Value = pdaData.HeadInfo.FCustId },
                            new QueryFilter(){ FieldKey = "FEffective", Op = QueryType.Equals, Value = true },
                        },
                    }).Result;
                    if (cmms.Count <= 0)
                    {
                        var custNumber = pdaData.HeadInfo.FCustNumber;
                        throw Oops.Bah($"客户物料:{pdaData.CurInfo.FMapNumber},客户:{custNumber}没有找到对应的物料");
                    }
                    var deliveryNoticeService = Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
                    // The first mapping's material is looked up among this notice's entries.
                    var dnInfo = deliveryNoticeService.PageAsync(new K3CloudSalDeliveryNoticeInput()
                    {
                        MaterialIdNumber = cmms[0]["FNumber"]?.ToString() ?? "",
                        FInterID = pdaData.HeadInfo.FInterId,
                    }).Result;
                    // ExplainCurInfo clears only the box in this situation, but this path resets
                    // the whole session.
                    if (!dnInfo.Items.Any())
                    {
                        var billNo = pdaData.HeadInfo.FBillNo;
                        // The notice, box and barcodes are cleared before throwing, so the worker
                        // has to select a notice again.
                        pdaData.HeadInfo = null;
                        pdaData.CurInfo = null;
                        pdaData.Barcodes.Clear();
                        throw Oops.Bah($"收料通知单[{billNo}]没有物料[{cmms[0]["FNumber"]}]");
                    }
                    // One barcode is requested from the first matching notice entry, with
                    // per-barcode and total quantity both equal to the inner box quantity; an
                    // inner box of 500 asks for one barcode of 500.
                    var newBars = deliveryNoticeService.NewBarcodeAsync(new ErpNewBarcodeInput()
                    {
                        ComboIds = new List<ErpComboId>()
                        {
                            new ErpComboId()
                            {
                                Id = dnInfo.Items.First()["FId"]?.ToString() ?? "",
                                EntryId = dnInfo.Items.First()["FEntryID"]?.ToString() ?? ""
                            }
                        },
                        PerQty = outBoxCode.InnerBox.Qty,
                        TotalQty = outBoxCode.InnerBox.Qty,
                        BatchNoPadding = null
                    }).Result;
                    // The generated barcode's material must equal the box's resolved material.
                    if (pdaData.CurInfo.MaterialNumber != newBars[0].MaterialNumber)
                    {
                        throw Oops.Bah($"内箱物料[{newBars[0].MaterialNumber}]与外箱物料[{pdaData.CurInfo.MaterialNumber}]不符");
                    }
                    // The generated barcode takes the scanned customer code as its barcode text.
                    newBars.ForEach(r => { r.Barcode = barcode; });
                    // Only a result of exactly one generated barcode is accepted.
                    if (newBars.Count <= 0)
                    {
                        throw Oops.Bah($"生成条码出错, 没有生成条码, FID[{dnInfo.Items.First()["FId"]}], FEntryID[{dnInfo.Items.First()["FEntryID"]}]");
                    }
                    if (newBars.Count > 1)
                    {
                        throw Oops.Bah($"生成条码出错, 生成数量大于1条, FID[{dnInfo.Items.First()["FId"]}], FEntryID[{dnInfo.Items.First()["FEntryID"]}]");
                    }
                    // Existing and new quantities are added with the PCS/×1000 rule; the total may
                    // reach the box quantity but not exceed it.
                    var totalBarcodeQty = pdaData.Barcodes.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000)
                        + newBars.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000);
                    if (totalBarcodeQty > pdaData.CurInfo.BoxQty)
                    {
                        throw Oops.Bah($"条码总数量已超每箱数量(pcs)");
                    }
                    // The new barcodes are appended as the generator returned them; on submit,
                    // those with Id 0 are built and then bound.
                    pdaData.Barcodes.AddRange(newBars);
                    break;

                //客户外_客户内
                //扫描的是客户内码,生成对应的内码条码
                case ProjBridanorScanType.客户外_客户内:
                    // 客户外_客户内 takes the same steps as 徕木外_客户内. Only the outer box data comes from
                    // a different source, which ExplainBarcodeCurInfo handles.
                    if (string.IsNullOrEmpty(barcode))
                    {
                        throw Oops.Bah("扫描的条码不能为空");
                    }
                    var boxCodeParseRule = Furion.App.GetService<ProjBoxCodeParseRuleService>(ServiceProvider);
                    var outBoxCodeKhnKhw = boxCodeParseRule.ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
                    {
                        Id = 0L,
                        Code = barcode,
                        Rule = pdaData.Rule,
                        BoxCodeType = BoxCodeType.内箱
                    }).Result;
                    if (outBoxCodeKhnKhw.InnerBox == null)
                    {
                        throw Oops.Bah($"条码[{barcode}]解释失败");
                    }
                    if (outBoxCodeKhnKhw.InnerBox.CustomMaterialNumber != pdaData.CurInfo.FMapNumber)
                    {
                        throw Oops.Bah($"条码客户物粒编码[{outBoxCodeKhnKhw.InnerBox.CustomMaterialNumber}]与箱客户物粒编码[{pdaData.CurInfo.FMapNumber}]不一致");
                    }
                    var cmmsKhcKhw = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                    {
                        FormId = "SAL_CustMatMapping",
                        FieldKeys = new List<string>()
                        {
                            "FMaterialId.FMasterId AS FItemId",
                            "FMaterialId.FNumber AS FNumber",
                            "FMaterialId.FName AS FName",
                            "FCustMatNo",
                            "FCustMatName",
                            "FID AS FID",
                            "FEntity_FEntryID AS FEntryID",
                            "FMaterialId.FMasterId  AS FMaterialId",
                        },
                        Filters = new List<QueryFilter>()
                        {
                            new QueryFilter(){ FieldKey = "FCustMatNo",Op = QueryType.Equals, Value = pdaData.CurInfo.FMapNumber },
                            new QueryFilter(){ FieldKey = "FCustomerId",Op = QueryType.Equals, Value = pdaData.HeadInfo.FCustId },
                            new QueryFilter(){ FieldKey = "FEffective",Op = QueryType.Equals, Value = true },
                        },
                    }).Result;
                    if (cmmsKhcKhw.Count <= 0)
                    {
                        var custNumber = pdaData.HeadInfo.FCustNumber;
                        throw Oops.Bah($"客户物料:{pdaData.CurInfo.FMapNumber},客户:{custNumber}没有找到对应的物料");
                    }
                    var deliveryNoticeServiceKhcKhw = Furion.App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
                    var dnInfoKhcKhw = deliveryNoticeServiceKhcKhw.PageAsync(new K3CloudSalDeliveryNoticeInput()
                    {
                        MaterialIdNumber = cmmsKhcKhw[0]["FNumber"]?.ToString() ?? "",
                        FInterID = pdaData.HeadInfo.FInterId,
                    }).Result;
                    if (!dnInfoKhcKhw.Items.Any())
                    {
                        var billNo = pdaData.HeadInfo.FBillNo;
                        pdaData.HeadInfo = null;
                        pdaData.CurInfo = null;
                        pdaData.Barcodes.Clear();
                        throw Oops.Bah($"收料通知单[{billNo}]没有物料[{cmmsKhcKhw[0]["FNumber"]}]");
                    }
                    // As in the case above, one barcode is requested for the inner box quantity
                    // from the first matching entry.
                    var newBarsKhcKhw = deliveryNoticeServiceKhcKhw.NewBarcodeAsync(new ErpNewBarcodeInput()
                    {
                        ComboIds = new List<ErpComboId>()
                        {
                            new ErpComboId()
                            {
                                Id = dnInfoKhcKhw.Items.First()["FId"]?.ToString() ?? "",
                                EntryId = dnInfoKhcKhw.Items.First()["FEntryID"]?.ToString() ?? ""
                            }
                        },
                        PerQty = outBoxCodeKhnKhw.InnerBox.Qty,
                        TotalQty = outBoxCodeKhnKhw.InnerBox.Qty,
                        BatchNoPadding = null
                    }).Result;
                    if (pdaData.CurInfo.MaterialNumber != newBarsKhcKhw[0].MaterialNumber)
                    {
                        throw Oops.Bah($"内箱物料[{newBarsKhcKhw[0].MaterialNumber}]与外箱物料[{pdaData.CurInfo.MaterialNumber}]不符");
                    }
                    newBarsKhcKhw.ForEach(r => { r.Barcode = barcode; });
                    if (newBarsKhcKhw.Count <= 0)
                    {
                        throw Oops.Bah($"生成条码出错, 没有生成条码, FID[{dnInfoKhcKhw.Items.First()["FId"]}], FEntryID[{dnInfoKhcKhw.Items.First()["FEntryID"]}]");
                    }
                    if (newBarsKhcKhw.Count > 1)
                    {
                        throw Oops.Bah($"生成条码出错, 生成数量大于1条, FID[{dnInfoKhcKhw.Items.First()["FId"]}], FEntryID[{dnInfoKhcKhw.Items.First()["FEntryID"]}]");
                    }
                    var totalBarcodeQtyKhcKhw = pdaData.Barcodes.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000)
                        + newBarsKhcKhw.Sum(r => r.UnitName.Equals("PCS", StringComparison.OrdinalIgnoreCase) ? r.Qty : r.Qty * 1000);
                    if (totalBarcodeQtyKhcKhw > pdaData.CurInfo.BoxQty)
                    {
                        throw Oops.Bah($"条码总数量已超每箱数量(pcs)");
                    }
                    pdaData.Barcodes.AddRange(newBarsKhcKhw);
                    break;

                // Any other scan type adds nothing and raises no error here.
                default:
                    break;
            }
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // Dispatches lookups by key; an unknown key throws NotImplementedException.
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
        /// 选择列表
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // sources.billNoRepeat selects a box-code rule and sources.billNo selects a notice;
            // the display is refreshed after either one.
            switch (lookupKey)
            {
                case "sources.billNoRepeat":
                    await SelectLookupDataBillNoRepeat(tranId, valueKey);
                    break;

                case "sources.billNo":
                    await SelectLookupDataBillNo(tranId, valueKey);
                    break;

                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// 选择项项
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Routes field keys to handlers and refreshes the display afterwards;
            // sources.packageNo matches the FieldDataKey of the packageNo column in PdaSchema.
            switch (fieldKey)
            {
                case "SetCustShortName":
                    await SelectFieldDataSetCustShortName(tranId, fieldValue);
                    break;

                case "sources.packageNo":
                    await SelectFieldDataPackageNo(tranId, fieldValue);
                    break;

                case "ScanType":
                    await SelectFieldDataScanType(tranId, fieldValue);
                    break;

                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// 选取扫描类型
        /// </summary>
        private async Task SelectFieldDataScanType(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            // The type can change only before a notice or box is set, because both box reading and
            // item checks depend on it.
            if (pdaData.CurInfo != null || pdaData.HeadInfo != null)
            {
                throw Oops.Bah("已选源单或扫描箱码, 不能修改扫描类型");
            }
            // The value is the enum's integer, so "2" gives the member with value 2; text that is
            // not a number makes int.Parse throw.
            pdaData.ScanType = (ProjBridanorScanType)System.Enum.ToObject(typeof(ProjBridanorScanType), int.Parse(fieldValue));
            // Saved as user config so that BillDataInitialization restores it in later sessions.
            await SetUserConfig(new ProjAlnedorCustPackageViewConfig()
            {
                ScanType = pdaData.ScanType,
            });
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="dataKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            // Only delBarcode is handled; any other key throws.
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

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // submitKey, submitData and isRepeat are not used; every submit runs the same save.
            await OnSumbit(tranId);
        }

        /// <summary>
        /// 提交并返回数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 选中规则
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        private async Task SelectLookupDataBillNoRepeat(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            // valueKey must be the numeric Id of a rule; otherwise long.Parse throws.
            var id = long.Parse(valueKey);
            var boxCodeRule = await Rep.Change<ProjBoxCodeParseRule>().AsQueryable().IncludeNavCol(false).FirstAsync(r => r.Id == id);
            pdaData.Rule = boxCodeRule;
        }

        /// <summary>
        /// PDA数据结构类
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// 来源数据列
            /// </summary>
            public List<PdaColumn> SourceCells { get; } = new()
            {
                new()
                {
                    // Fieldname values match the SourceCells keys that RefreshShow writes, and the
                    // billNo lookup keys match the sources.billNo cases in LookupQuery and
                    // SelectLookupData.
                    Fieldname = "billNo",
                    Caption = "发货通知单",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup()
                    {
                        LookupKey = "sources.billNo",
                        LookupDataKey = "sources.billNo",
                    },
                    FieldDataKey = "sources.billNo",
                },
                new()
                {
                    Fieldname = "rule",
                    Caption = "规则",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new()
                {
                    Fieldname = "packageNo",
                    Caption = "箱码",
                    Type = "string",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.packageNo"
                },
                new()
                {
                    Fieldname = "custMaterial",
                    Caption = "客户物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.custMaterial"
                },
                new()
                {
                    Fieldname = "material",
                    Caption = "ZR物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.material"
                },
                new()
                {
                    Fieldname = "pcs",
                    Caption = "每箱数量(PCS)",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.pcs"
                },
            };
        }

        /// <summary>
        /// 客户包装页面配置
        /// </summary>
        public class ProjAlnedorCustPackageViewConfig : IModelUserConfig
        {
            /// <summary>
            /// 扫描类型
            /// </summary>
            public ProjBridanorScanType ScanType { get; set; }
        }
    }
}
