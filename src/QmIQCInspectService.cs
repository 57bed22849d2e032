/*
 * Serves the incoming-inspection (IQC) screens: it picks an inspection plan for a material
 * category, plus reference image links scraped from a photo portal page, and records inspection
 * results, uploaded photos and their deletion. IQCInspectSubmit is the main flow. It may save a
 * new plan, then either updates the open inspection report or creates a new one, and opens an MRB
 * workflow when an adjudication code is sent. Without such a code it also adjusts the receipt
 * entry quantities and barcode statuses. It then updates the material's inspection category,
 * commits one unit of work, and only afterwards pushes the report status through
 * QmInspectionReportService. Image uploads decode base64 data and store each file either in OSS or
 * under the web root, depending on the OSS options read in the constructor. They record a SysFile
 * row and a QmInspectionReportImage row. The two code dictionaries and the current-user claims are
 * shared by the builders that create plans, reports and workflows.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Aliyun.OSS.Util;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.RemoteRequest.Extensions;
using Furion.VirtualFileServer;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using OnceMi.AspNetCore.OSS;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// iqc检验
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "QmIQCInspect", Order = 100)]
    public class QmIQCInspectService : StkBaseBillService<QmInspectPlan, QmIQCInspectInput, Dictionary<string, object>>
    {
        /// <summary>
        /// Read by HandleUploadImgFile for the MD5 switch, the default path template, the allowed
        /// content types and the maximum size in KB.
        /// </summary>
        private readonly UploadOptions _uploadOptions;
        /// <summary>
        /// IsEnable picks OSS storage or local web-root storage in HandleUploadImgFile; Bucket,
        /// Endpoint, Provider and IsEnableHttps build the stored URL.
        /// </summary>
        private readonly OSSProviderOptions _OSSProviderOptions;
        /// <summary>
        /// Only created when OSS is enabled and otherwise stays null; it is used only in the OSS
        /// branch of HandleUploadImgFile.
        /// </summary>
        private readonly IOSSService _OSSService;
        /// <summary>
        /// Turns the two-letter MRBAdjudicationResultStr sent by the client into the
        /// MRBAdjudicationResult enum. A non-blank code not in this table makes the indexer throw
        /// KeyNotFoundException, which IQCInspectSubmit's catch returns as a failure message.
        /// </summary>
        protected Dictionary<string, int> mrbResult { get; set; } = new()
        {
            {"TX", (int)MRBAdjudicationResult.TX},
            {"TC", (int)MRBAdjudicationResult.TC},
            {"TH", (int)MRBAdjudicationResult.TH},
            {"GL", (int)MRBAdjudicationResult.GL},
            {"FG", (int)MRBAdjudicationResult.FG},
            {"BF", (int)MRBAdjudicationResult.BF},
        };

        /// <summary>
        /// Turns each detail row's JudgmentResult code into the enum in InspectionReportAdd. A
        /// blank code gives null, and an unknown code throws from the indexer.
        /// </summary>
        protected Dictionary<string, int> judgmentDic { get; set; } = new()
        {
            {"OK",(int)JudgmentResult.OK},
            {"NG",(int)JudgmentResult.NG},
            {"MI",(int)JudgmentResult.MI},
            {"MA",(int)JudgmentResult.MA},
            {"CR",(int)JudgmentResult.CR}
        };

        /// <summary>
        /// Resolves the option values once; the OSS client is built here so that every upload on
        /// this instance uses the same provider.
        /// </summary>
        public QmIQCInspectService(IServiceProvider serviceProvider,
SqlSugarRepository<QmInspectPlan> rep,
IOptions<UploadOptions> uploadOptions,
IOptions<OSSProviderOptions> oSSProviderOptions,
IOSSServiceFactory ossServiceFactory
            ) : base(serviceProvider, rep)
        {
            _uploadOptions = uploadOptions.Value;
            _OSSProviderOptions = oSSProviderOptions.Value;
            // The factory receives the provider enum's name, for example the name of
            // OSSProvider.Minio, so it can pick the matching client.
            if (_OSSProviderOptions.IsEnable)
                _OSSService = ossServiceFactory.Create(Enum.GetName(_OSSProviderOptions.Provider));
        }

        /// <summary>
        /// Without a user or a UserId claim this falls back to "0", giving 0. A non-numeric claim
        /// value would make long.Parse throw.
        /// </summary>
        protected long CurUserId => long.Parse(App.User?.FindFirst(v => v.Type == ClaimConst.UserId)?.Value ?? "0");

        /// <summary>
        /// Null when there is no user or no RealName claim; it is copied as-is into the creator and
        /// inspector name fields.
        /// </summary>
        protected string CurUserName => App.User?.FindFirst(v => v.Type == ClaimConst.RealName)?.Value;

        /// <summary>
        /// 获取检验类别下拉
        /// </summary>
        /// <returns></returns>
        public async Task<List<BdInspectMaterialCategory>> QueryMaterialCategory()
        {
            // Only categories that are neither forbidden nor deleted are offered, in the order the
            // database returns them.
            return await Rep.Context.Queryable<BdInspectMaterialCategory>(Rep.Change<BdInspectMaterialCategory>().AsQueryable()
                 .Where(f => f.IsForbid == false && f.IsDelete == false)).ToListAsync();
        }

        /// <summary>
        /// 获取抽样百分比
        /// </summary>
        /// <returns></returns>
        [HttpGet("getSamplingPercentage")]
        public async Task<decimal> SamplingPercentage()
        {
            // The sampling percentage lives in the Remark column of the SamplingRatio dictionary
            // type, not in the dictionary's items.
            var samplingData = await Rep.Change<SysDictType>().AsQueryable().FirstAsync(f => f.Code == "SamplingRatio" && f.IsDelete == false);
            if (samplingData == null) throw Oops.Bah("请添加数据字典编码为[SamplingRatio]的抽样百分比！");
            // Remark is trimmed and then converted, so " 10 " yields 10m. A non-numeric Remark
            // throws FormatException instead of the friendly message above.
            return Convert.ToDecimal(samplingData.Remark.Trim());
        }

        /// <summary>
        /// IQC检验方案明细表查询
        /// </summary>
        /// <returns></returns>
        [HttpGet("inspectPlanEntryQuery")]
        public async Task<QmIQCinspectPlantOutput> InspectPlanEntryQueryAsync([FromQuery] string materialId, string inspectMaterialCategoryId, bool isTaskList, long supplierId, string warehouseId)
        {
            // Loads every enabled, uncancelled plan of the category, optionally limited to one
            // warehouse, newest first. Each later FirstOrDefault therefore picks the most recently
            // created plan. inspectMaterialCategoryId must parse as a long, or long.Parse throws.
            var list = await Rep.AsQueryable()
               .Where(t1 => t1.InspectMaterialCategoryId == long.Parse(inspectMaterialCategoryId) && t1.IsCancel == false && t1.Status == QmInspectPlanStatus.Enable)
               .WhereIF(!string.IsNullOrEmpty(warehouseId), t1 => t1.WarehouseId == long.Parse(warehouseId))
               .OrderByDescending(g => g.CreateTime).ToListAsync();
            // Placeholder only; both branches below overwrite it, possibly with null.
            QmInspectPlan plan = new QmInspectPlan();
            //如果是收货清单则过滤出供应商的检验方案
            if (isTaskList == true)
            {
                // Task-list requests prefer plans bound to the exact material; materialId must
                // parse as a long here.
                var data = list.Where(t1 => t1.MaterialId == long.Parse(materialId)).ToList();
                if (data.Count > 0)
                {
                    // Supplier narrowing is a preference, not a filter. Suppose material A has
                    // plans for suppliers 5 and 7. supplierId 5 keeps only supplier 5's plans,
                    // while supplierId 9 or 0 keeps all of A's plans, and the newest one wins.
                    if (supplierId != 0)
                    {
                        var data1 = data.Where(t1 => t1.SupplierId == supplierId).ToList();
                        if (data1.Any())
                            data = data1;
                    }
                }
                else
                {
                    // With no material-specific plan, the task list falls back to generic plans,
                    // meaning those with MaterialId 0 or null.
                    data = list.Where(t1 => t1.MaterialId == 0 || t1.MaterialId == null).ToList();
                }
                // Newest plan of the chosen set, or null when the set is empty.
                plan = data.FirstOrDefault();

            }
            else
            {
                // Outside the task list only generic plans count; materialId and supplierId are
                // ignored.
                plan = list.FirstOrDefault(t1 => t1.MaterialId == 0 || t1.MaterialId == null);
            }


            // Reached when no plan matched in either branch; the request fails with a business
            // error.
            if (plan == null)
                throw Oops.Bah("未找到相对应的检验方案");

            // Plan entries share the header's Id as their foreign key and carry the category id in
            // InspectMaterialCategoryEntryId, the same way InspectPlanAdd writes them. Both
            // conditions must match. IncludeNavCol fills their navigation properties.
            var qryEntries = (await Rep.Change<QmInspectPlanEntry>().AsQueryable()
                .Where(e => e.InspectMaterialCategoryEntryId == long.Parse(inspectMaterialCategoryId) && e.Id == plan.Id).IncludeNavCol().ToListAsync());

            // Looks up the plan's own material, not the requested materialId. For a generic plan
            // no material is found, the number stays empty and no images are fetched.
            var materialById = await Rep.Change<BdMaterial>().AsQueryable().FirstAsync(m => m.Id == plan.MaterialId);
            var materialNumber = materialById?.Number ?? "";
            // 获取qm_iqc_item_image的验证图片
            var iqcItemImage = string.IsNullOrWhiteSpace(materialNumber)
                ? new List<string>()
                : GetImageUrl(materialNumber);

            // Entries are sorted by Seq, so they show in the order they were entered.
            return new()
            {
                plan = plan,
                entries = qryEntries.OrderBy(e => e.Seq).ToList(),
                Urls = iqcItemImage
            };
        }
        /// <summary>
        /// Fetches the portal page for one item number and returns absolute image URLs, or an empty
        /// list when nothing matches. It blocks on the HTTP call and the body read through .Result.
        /// The base address comes from PhotoServer:PortalUrl, with a built-in fallback.
        /// </summary>
        private List<string> GetImageUrl(string materialNumber)
        {
            var server = App.GetConfig<string>("PhotoServer:PortalUrl") ?? "http://portal.example:8067";
            var getDocument = (server + "/su/item2photo.asp?ItemNO=" + materialNumber).GetAsync().Result;
            var body = getDocument.Content.ReadAsStringAsync().Result;
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(body);
            List<string> urls = new List<string>();

            // The XPath compares the whole class attribute, so an element with class
            // "double-border big" is not matched. SelectNodes returns null, not an empty
            // collection, when nothing matches.
            var imageNode = doc.DocumentNode.SelectNodes("//*[@class='double-border']");
            if (imageNode == null)
                return urls;
            foreach (var item in imageNode)
            {
                //实际请求接口的时候因为图片链接是有误的，需要做兼容，所以给它将上层级的.去掉。以单图展示界面图片。
                var fileRead = item.GetAttributeValue("src", "");
                // Skipping empty src values also guarantees the Substring below has at least one
                // character to drop.
                if (string.IsNullOrEmpty(fileRead))
                {
                    continue;
                }
                // Substring(1) drops only the first character of src.
                var urlStr = server + "/su" + fileRead.Substring(1, fileRead.Length - 1);
                // For a src of "./pics/1.jpg", urlStr becomes the server base followed by
                // "/su/pics/1.jpg".
                urls.Add(urlStr);
            }
            return urls;
        }


        /// <summary>
        /// iqc检验提交
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("iqcInspectSubmit")]
        public async Task<string> IQCInspectSubmit([FromBody] QmIQCInspectSubmitInput input)
        {
            // These two checks run before the try block, so their exceptions reach the caller
            // instead of becoming the failure string below.
            if (input == null)
                throw new Exception("数据不正确");

            if (input.headData == null)
                throw Oops.Oh("检验单数据不完整，请检查提交数据");

            // All database writes below are committed together only at uow.Commit. An exception
            // before it skips the commit and leaves the finally block to dispose the context.
            var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            try
            {
                // The report and MRB workflow link to this plan id; it switches to the freshly
                // saved plan when isSavePlan is true.
                var planId = input.headData.InspectPlanId;
                //非免检产品才保存新的方案
                if (input.isSavePlan == true)
                {
                    // The header is inserted before its entries, which reuse the header Id
                    // generated in InspectPlanAdd.
                    var inspectPlan = InspectPlanAdd(input).Result;
                    await Rep.InsertAsync(inspectPlan);
                    await Rep.Change<QmInspectPlanEntry>().InsertRangeAsync(inspectPlan.Entries);
                    planId = inspectPlan.Id;
                }
                // reportId is the report written in this call. erpReportId becomes non-zero only
                // for non-FREE reports, and it decides whether the status upload runs after
                // commit.
                long reportId = 0;
                long erpReportId = 0;
                // There are three paths. An existing report not yet InventoryConfirmed is updated
                // in place. An existing but InventoryConfirmed report is left alone and a new
                // report is created. No report id also creates a new report.
                if (input.headData.InspectionReportId != null && input.headData.InspectionReportId != 0)
                {
                    if (input.headData.ReportStatus != QmInspectionReportStatus.InventoryConfirmed)
                    {
                        var qmInspectionReport = Rep.Change<QmInspectionReport>().AsQueryable().Where(f => f.Id == input.headData.InspectionReportId).First();
                        qmInspectionReport.DefectiveQty = Convert.ToDecimal(input.headData.DefectiveQty);
                        // The report is in MRB mode exactly when an adjudication code was sent.
                        qmInspectionReport.IsEnableMRB = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? false : true;
                        qmInspectionReport.MRBAdjudicationResult = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? null : (MRBAdjudicationResult)this.mrbResult[input.headData.MRBAdjudicationResultStr];
                        // Resubmitting returns the report to NoInventorConfirmed and Draft,
                        // whatever its earlier state.
                        qmInspectionReport.Status = QmInspectionReportStatus.NoInventorConfirmed;
                        qmInspectionReport.DocumentStatus = DocumentStatus.Draft;
                        qmInspectionReport.DefectiveImage = input.headData.DefectiveImage;
                        qmInspectionReport.DefectiveImageId = input.headData.DefectiveImageId;
                        qmInspectionReport.Memo = input.headData.Memo;
                        qmInspectionReport.InspectorId = CurUserId;
                        qmInspectionReport.InspectorUserName = CurUserName;
                        qmInspectionReport.InspectionTime = DateTime.Now;
                        // With an MRB code the result is always MRB. Otherwise "0" gives OK, "1"
                        // gives NG, "5" gives Retest, and any other code, such as "4", gives
                        // MiDle. InspectionReportAdd uses the same mapping.
                        qmInspectionReport.IQCResult = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? (input.headData.IQCResult == "0" ? IQCResult.OK : (input.headData.IQCResult == "1" ? IQCResult.NG : (input.headData.IQCResult == "5" ? IQCResult.Retest : IQCResult.MiDle))) : IQCResult.MRB;
                        qmInspectionReport.SupplierPartNumber = input.headData.Code;
                        reportId = qmInspectionReport.Id;
                        await Rep.Change<QmInspectionReport>().UpdateAsync(qmInspectionReport);
                        // Any not-yet-audited workflow already open for this report blocks a
                        // second one, so repeated submissions with an MRB code create at most one
                        // open workflow.
                        var existMrbWorkFlow = await Rep.Change<QmMrbWorkFlow>().AsQueryable().Where(f => f.QmInspectReportId == reportId && f.DocumentStatus != DocumentStatus.Audit).FirstAsync();
                        if (existMrbWorkFlow == null && !string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr))
                        {
                            // A null planId is passed as 0.
                            var mrbWorkFlow = MrbWorkFlowtAdd(input, reportId, planId.GetValueOrDefault()).Result;
                            await Rep.Change<QmMrbWorkFlow>().InsertAsync(mrbWorkFlow);
                        }
                        // BusinessType was fixed when the report was created; FREE reports are
                        // never pushed by the status upload.
                        if (qmInspectionReport.BusinessType != QmInspectionReportBusinessType.FREE)
                        {
                            erpReportId = qmInspectionReport.Id;
                        }
                    }
                    else
                    {
                        // A confirmed report is kept unchanged, and the new submission becomes a
                        // separate report with its own entries.
                        var qmInspectionReport = InspectionReportAdd(input).Result;
                        await Rep.Change<QmInspectionReport>().InsertAsync(qmInspectionReport);
                        await Rep.Change<QmInspectionReportEntry>().InsertRangeAsync(qmInspectionReport.Entries);
                        reportId = qmInspectionReport.Id;
                        if (qmInspectionReport.BusinessType != QmInspectionReportBusinessType.FREE)
                        {
                            erpReportId = qmInspectionReport.Id;
                        }
                        if (!string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr))
                        {
                            var mrbWorkFlow = MrbWorkFlowtAdd(input, reportId, planId.GetValueOrDefault()).Result;
                            await Rep.Change<QmMrbWorkFlow>().InsertAsync(mrbWorkFlow);
                        }
                    }
                }
                else
                {
                    var qmInspectionReport = InspectionReportAdd(input).Result;
                    await Rep.Change<QmInspectionReport>().InsertAsync(qmInspectionReport);
                    await Rep.Change<QmInspectionReportEntry>().InsertRangeAsync(qmInspectionReport.Entries);
                    reportId = qmInspectionReport.Id;
                    if (qmInspectionReport.BusinessType != QmInspectionReportBusinessType.FREE)
                    {
                        erpReportId = qmInspectionReport.Id;
                    }
                    if (!string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr))
                    {
                        var mrbWorkFlow = MrbWorkFlowtAdd(input, reportId, planId.GetValueOrDefault()).Result;
                        await Rep.Change<QmMrbWorkFlow>().InsertAsync(mrbWorkFlow);
                    }
                }



                // Receipt quantities and barcode statuses change only when no MRB code was sent;
                // under MRB they stay as they were until the workflow decides.
                if (string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr))
                {
                    //更改物料检验类别
                    var stkReceiveEntrys = await Rep.Change<StkReceive>().AsQueryable()
                      .InnerJoin<StkReceiveEntry>((t1, t2) => t2.Id == t1.Id)
                      .Where((t1, t2) => t1.BillNo == input.headData.BillNo && t2.NoticeEsBillNo == input.headData.NoticeEsBillNo && t2.MaterialId == input.headData.MaterialId && t2.EntryId == input.headData.ReceiveEntryId)
                      .Select((t1, t2) => t2).Distinct().ToListAsync();

                    // Thrown inside the try, so the caller gets a failure string and nothing from
                    // this submission is committed.
                    if (stkReceiveEntrys.Count() <= 0)
                        throw Oops.Oh("未找到相对应的收料单");


                    var relEntryIds = stkReceiveEntrys.Select(x => x.EntryId).Distinct().ToList();


                    // Collects the barcodes tied to the matched receipt entries through
                    // RelEntryId.
                    var relBarcodes = await Rep.Change<StkReceiveBarcodeEntry>().AsQueryable()
                        .Where(f => relEntryIds.Contains(f.RelEntryId))
                        .Select(f => f.BarcodeId).Distinct().ToListAsync();

                    // NG ("1") and retest ("5") clear the checked, refused and received
                    // quantities, so the receipt counts as not yet accepted.
                    if (input.headData.IQCResult == "1" || input.headData.IQCResult == "5")
                    {

                        foreach (var bar in stkReceiveEntrys)
                        {
                            bar.CheckQty = 0;
                            bar.RefuseQty = 0;
                            bar.ReceiveQty = 0;
                        }
                    }
                    else
                    {
                        // For any other code the whole quantity counts as checked. Refused is 0
                        // for OK ("0"), otherwise DefectiveQty. Example: Qty 100, code "4",
                        // DefectiveQty "3" gives CheckQty 100, RefuseQty 3 and ReceiveQty 97.
                        foreach (var bar in stkReceiveEntrys)
                        {
                            bar.CheckQty = bar.Qty;
                            bar.RefuseQty = input.headData.IQCResult == "0" ? 0 : Convert.ToDecimal(input.headData.DefectiveQty);
                            bar.ReceiveQty = bar.Qty - bar.RefuseQty;
                        }
                    }
                    await Rep.Change<StkReceiveEntry>().UpdateRangeAsync(stkReceiveEntrys);

                    // Barcodes whose status is 非条码 are never changed.
                    var barcode = await Rep.Change<BdBarcode>().AsQueryable().Where(f => relBarcodes.Contains(f.Id) && f.Status != BdBarcodeStatus.非条码).ToListAsync();

                    if (barcode.Count() > 0)
                    {
                        // The status moves by result code. "0" turns 待检 or 不良 into IQC检验合格, "4"
                        // turns 待检 or IQC检验合格 into 不良, and "1" or "5" send 不良 or IQC检验合格 back to
                        // 待检. Other codes change nothing, but the update below still runs.
                        if (input.headData.IQCResult == "0")
                        {
                            barcode.Where(f => f.Status == BdBarcodeStatus.待检 || f.Status == BdBarcodeStatus.不良).ToList().ForEach(f => f.Status = BdBarcodeStatus.IQC检验合格);
                        }
                        if (input.headData.IQCResult == "4")
                        {
                            barcode.Where(f => f.Status == BdBarcodeStatus.待检 || f.Status == BdBarcodeStatus.IQC检验合格).ToList().ForEach(f => f.Status = BdBarcodeStatus.不良);
                        }
                        if (input.headData.IQCResult == "1" || input.headData.IQCResult == "5")
                        {
                            barcode.Where(f => f.Status == BdBarcodeStatus.不良 || f.Status == BdBarcodeStatus.IQC检验合格).ToList().ForEach(f => f.Status = BdBarcodeStatus.待检);
                        }
                        await Rep.Change<BdBarcode>().UpdateRangeAsync(barcode);
                    }
                }

                // The material's inspection category, sample and drawing links are updated on
                // every path, including MRB.
                var material = await Rep.Change<BdMaterial>().AsQueryable().Where(f => f.Id == input.headData.MaterialId).FirstAsync();

                material.InspectionCategoryId = input.headData.InspectMaterialCategoryId;
                material.InspectionCategoryNumber = input.headData.InspectMaterialCategoryNumber;
                material.InspectionCategoryName = input.headData.InspectMaterialCategoryName;
                material.SampleUrl = input.headData.SampleUrl;
                material.DrawingUrl = input.headData.DrawingUrl;
                await Rep.Change<BdMaterial>().UpdateAsync(material);

                // The commit happens before the status upload. An exception thrown by the upload
                // still produces the failure string, while the committed rows remain saved.
                uow.Commit();

                var InspectionReportService = App.GetService<QmInspectionReportService>(ServiceProvider);
                // When erpReportId is positive it equals reportId, so the report just written is
                // the one pushed.
                if (erpReportId > 0)
                {
                    await InspectionReportService.UploadInspectStatus(new IdsInput() { Ids = new List<long>() { reportId } });
                }

            }
            catch (Exception ex)
            {
                // Failures are returned as a normal string holding the exception message, so
                // callers must read the text rather than rely on an error response.
                return "质检失败," + ex.Message;
            }
            finally
            {
                uow?.Dispose();
            }

            return "质检成功";
        }

        /// <summary>
        /// 提交入库信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [NonAction]
        public async Task<QmInspectPlan> InspectPlanAdd(QmIQCInspectSubmitInput input)
        {
            // The new plan is saved as Enable and Audit, so InspectPlanEntryQueryAsync can select
            // it right away. DataSource marks it as customer-created, and WarehouseId and
            // InspectMaterialCategoryId are cast to long.
            var entity = new QmInspectPlan()
            {
                Id = YitIdHelper.NextId(),
                BillNo = "",
                WarehouseId = (long)input.headData.WarehouseId,
                InspectMaterialCategoryId = (long)input.headData.InspectMaterialCategoryId,
                Date = DateTime.Now.Date,
                Status = QmInspectPlanStatus.Enable,
                DocumentStatus = DocumentStatus.Audit,
                Standard = input.headData.InspectionStandard,
                DataSource = QmInspectPlanDataSource.Customer,
                MaterialId = input.headData.MaterialId,
                InspectionBasis = input.headData.InspectionBasis,
                SupplierId = input.headData.SupplierId,
                VersionNumber = input.headData.VersionNumber,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                Memo = input.headData.PlanMemo,
                Entries = new()
            };
            // Seq is 1-based: the first detail row gets 1, the second gets 2, and so on.
            int seq = 0;
            foreach (var item in input.detailsData)
            {
                // Each entry reuses the header Id and stores the category id in
                // InspectMaterialCategoryEntryId, which are the two keys
                // InspectPlanEntryQueryAsync filters on.
                entity.Entries.Add(new QmInspectPlanEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Id = entity.Id,
                    Seq = seq + 1,
                    InspectItemSeq = (int)item.InspectItemSeq, // ,无法为空
                    InspectMaterialCategoryEntryId = entity.InspectMaterialCategoryId,
                    InspectContent = item.InspectContent,
                    InspectStdValue = item.InspectStdValue,
                    InspectItem = (int)item.InspectItem, // 无法为空
                    InspectWay = InspectWay.Detailed_Degree,  //100%检测
                    Tool = item.Tool,
                    InspectToplimit = item.InspectToplimit,
                    InspectLowlimit = item.InspectLowlimit,
                    UnitId = item.UnitId,
                    Memo = item.Memo,
                    Image = item.Image,
                    EntryCreateTime = DateTime.Now,
                    EntryCreateUserId = CurUserId,
                    EntryCreateUserName = CurUserName
                });
                seq++;
            }
            // BillNo is set to empty above, so a number is always generated from the base class's
            // code rule.
            if (string.IsNullOrWhiteSpace(entity.BillNo))
                entity.BillNo = await GenerateBillNoAsync(entity);
            // The entity is already built, so Task.FromResult only wraps it.
            return await Task.FromResult(entity);
        }
        /// <summary>
        /// 保存检验单操作
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [NonAction]
        public async Task<QmInspectionReport> InspectionReportAdd(QmIQCInspectSubmitInput input)
        {
            // BillType "QTRKSH" makes the report FREE, which keeps it out of the status upload;
            // anything else is IQCTEST. IsExamination is true only for result "0" without an MRB
            // code. IsNew is read through .Value.
            var entity = new QmInspectionReport()
            {
                Id = YitIdHelper.NextId(),
                BillNo = "",
                WarehouseId = (long)input.headData.WarehouseId,
                DocumentStatus = DocumentStatus.Draft,
                Date = DateTime.Now.Date,
                //已建
                Status = QmInspectionReportStatus.NoInventorConfirmed,
                QmInspectPlan = input.headData.InspectPlan,
                BusinessType = input.headData.BillType == "QTRKSH" ? QmInspectionReportBusinessType.FREE : QmInspectionReportBusinessType.IQCTEST,
                MaterialId = input.headData.MaterialId,
                InspectMaterialCategoryId = (long)input.headData.InspectMaterialCategoryId,
                Standard = input.headData.InspectionStandard,
                InspectionBasis = input.headData.InspectionBasis,
                SupplierId = input.headData.SupplierId,
                PurchaseOrderBillNo = input.headData.NoticeEsBillNo,
                ReceiveBillNo = input.headData.ReceiveBillNo,
                IncomingQty = input.headData.IncomingQty,
                IsEnableMRB = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? false : true,
                IsNew = input.headData.IsNew.Value,
                InspectorId = CurUserId,
                InspectorUserName = CurUserName,
                InspectionTime = DateTime.Now,
                SamplingQty = Convert.ToDecimal(input.headData.SamplingQty),
                MRBAdjudicationResult = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? null : (MRBAdjudicationResult)this.mrbResult[input.headData.MRBAdjudicationResultStr],
                IQCResult = string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr) ? (input.headData.IQCResult == "0" ? IQCResult.OK : (input.headData.IQCResult == "1" ? IQCResult.NG : (input.headData.IQCResult == "5" ? IQCResult.Retest : IQCResult.MiDle))) : IQCResult.MRB,
                DefectiveQty = Convert.ToDecimal(input.headData.DefectiveQty),
                ReceiveDate = input.headData.ReceiveDate,
                ProductionDate = input.headData.ProductionDate,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                StkReceiveBillNo = input.headData.BillNo,
                ReceiveEntryId = input.headData.ReceiveEntryId,
                DefectiveImage = input.headData.DefectiveImage,
                DefectiveImageId = input.headData.DefectiveImageId,
                InspectPlanId = input.headData.InspectPlanId,
                Memo = input.headData.Memo,
                IsExamination = (input.headData.IQCResult == "0" && string.IsNullOrWhiteSpace(input.headData.MRBAdjudicationResultStr)) ? true : false,
                SupplierPartNumber = input.headData.Code,
                Entries = new()
            };




            // Checked after the header is built but before any entry, so a submission without
            // detail rows creates no report.
            if (input.detailsData.Count() <= 0)
                throw Oops.Oh("检验单数据不完整，请检查提交数据");


            int seq = 0;
            // Entries follow the same 1-based Seq and shared-Id pattern as plan entries.
            // JudgmentResult codes are mapped through judgmentDic.
            foreach (var item in input.detailsData)
            {
                entity.Entries.Add(new QmInspectionReportEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Id = entity.Id,
                    Seq = seq + 1,
                    InspectMaterialCategoryEntryId = entity.InspectMaterialCategoryId,
                    InspectStdValue = item.InspectStdValue,
                    InspectContent = item.InspectContent,
                    ActualTest = item.ActualTest,
                    JudgmentResult = string.IsNullOrWhiteSpace(item.JudgmentResult) ? null : (JudgmentResult)this.judgmentDic[item.JudgmentResult],
                    InspectItem = (int)item.InspectItem, // 无法为空
                    InspectWay = InspectWay.Detailed_Degree,  //100%检测
                    Tool = item.Tool,
                    InspectToplimit = item.InspectToplimit,
                    InspectLowlimit = item.InspectLowlimit,
                    UnitId = item.UnitId,
                    Memo = item.Memo,
                    EntryCreateTime = DateTime.Now,
                    EntryCreateUserId = CurUserId,
                    EntryCreateUserName = CurUserName
                }); ; seq++;

            }

            // The bill number is always generated here because BillNo starts empty.
            if (string.IsNullOrWhiteSpace(entity.BillNo))
                entity.BillNo = await GetReportBillNoAsync(entity);
            return await Task.FromResult(entity);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [NonAction]
        protected Task<string> GetReportBillNoAsync(QmInspectionReport entity)
        {
            // The code rule key is the runtime type name plus "_BillNo", for example
            // "QmInspectionReport_BillNo" for a QmInspectionReport.
            return App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(entity.GetType().Name + "_" + nameof(QmInspectionReport.BillNo), entity);
        }


        /// <summary>
        /// 进货检验不良品处置流程
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [NonAction]
        public async Task<QmMrbWorkFlow> MrbWorkFlowtAdd(QmIQCInspectSubmitInput input, long reportId, long planId)
        {
            // A new workflow starts as an internal Draft waiting for processing, linked to both
            // the report and the plan. The warehouse is copied from the head data.
            var entity = new QmMrbWorkFlow()
            {
                Id = YitIdHelper.NextId(),
                BillNo = "",
                IsInner = true,
                BdWarehouseId = input.headData.WarehouseId,
                DocumentStatus = DocumentStatus.Draft,
                JudgeStatus = JudgeStatus.WaitingProcess,
                QmInspectPlanId = planId,
                QmInspectReportId = reportId,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
            };
            // The detail rows are not copied into the workflow, but a submission without them is
            // still rejected here.
            if (input.detailsData.Count() <= 0)
                throw Oops.Oh("检验单数据不完整，请检查提交数据");
            // BillNo starts empty, so the MRB code rule always supplies the number.
            if (string.IsNullOrWhiteSpace(entity.BillNo))
                entity.BillNo = await GetMrbWorkFlowBillNoAsync(entity);
            return await Task.FromResult(entity);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [NonAction]
        protected Task<string> GetMrbWorkFlowBillNoAsync(QmMrbWorkFlow entity)
        {
            // The code rule key is built the same way, giving "QmMrbWorkFlow_BillNo" for a
            // QmMrbWorkFlow.
            return App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(entity.GetType().Name + "_" + nameof(QmMrbWorkFlow.BillNo), entity);
        }

        /// <summary>
        /// Stores each base64 image, records one QmInspectionReportImage row per file, and returns
        /// the stored paths joined by commas.
        /// </summary>
        [HttpPost("uploadImage")]
        public async Task<string> UploadImage([FromBody] List<string> base64, long MaterialId, long SupplierId, long ReceiveEntryId, string ReceiveBillNo, string StkReceiveBillNo)
        {
            List<string> imgs = new List<string>();

            List<ImageFileOutput> imageFileOutputs = new();

            var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            try
            {


                foreach (var bulk in base64)
                {
                    // Each item is expected as a data URL; the text after the first comma is
                    // decoded. "data:image/png;base64,AAAA" yields "AAAA". An item without a comma
                    // throws and ends in the generic failure below.
                    string strBase64 = bulk.Split(",")[1];

                    // FileName and ContentType are passed as null, so every image is stored under
                    // a generated .jpg name with the image/jpg type.
                    ImageFileOutput newFile = await ProjUploadFileFromBase64(new UploadFileFromBase64Input()
                    {
                        FileDataBase64 = strBase64,
                        ContentType = null,
                        FileName = null,
                        Path = @"Upload/QmInspectReport"
                    });

                    string img = newFile.FilePath + "/" + newFile.Name;
                    imgs.Add(img);
                    imageFileOutputs.Add(newFile);
                }





                //遍历分割，截取数据
                if (imageFileOutputs.Count() > 0)
                {
                    List<QmInspectionReportImage> imagesList = new();
                    foreach (var file in imageFileOutputs)
                    {
                        // The rows are saved as non-defective, which is the set that
                        // GetIQCInspectionImageAsync lists and DelUpLoadImage deletes from.
                        var imageEntity = new QmInspectionReportImage
                        {
                            Id = YitIdHelper.NextId(),
                            ImageName = file.FileName,
                            ImagePath = file.FilePath + "/" + file.Name,
                            Suffix = file.Suffix,
                            ImageUrl = file.Url,
                            MaterialId = MaterialId,
                            SupplierId = SupplierId,
                            ReceiveBillNo = ReceiveBillNo,
                            StkReceiveBillNo = StkReceiveBillNo,
                            ReceiveEntryId = ReceiveEntryId,
                            IsDefective = false,

                            CreateTime = DateTime.Now,
                            CreateUserId = CurUserId,
                            CreateUserName = CurUserName
                        };
                        imagesList.Add(imageEntity);
                    }
                    await Rep.Change<QmInspectionReportImage>().InsertRangeAsync(imagesList);
                }
                // The returned string uses the same path/name form as each row's ImagePath.
                string imalist = string.Join(',', imgs);
                uow.Commit();
                return imalist;
            }
            catch (Exception)
            {
                // Any failure, including bad base64 or a rejected type or size, is replaced by one
                // generic message, and the original exception text is dropped.
                throw Oops.Oh("图片上传失败！");
            }
            finally
            {
                uow?.Dispose();
            }
        }

        /// <summary>
        /// base64位字符串上传文件
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisplayName("上传文件Base64")]
        [HttpPost]

        public async Task<ImageFileOutput> ProjUploadFileFromBase64(UploadFileFromBase64Input input)
        {
            // The public endpoint unpacks the input and delegates to the private overload.
            return await ProjUploadFileFromBase64(input.FileDataBase64, input.FileName, input.ContentType, input.Path);
        }

        /// <summary>
        /// base64位字符串上传文件
        /// </summary>
        /// <param name="strBase64"></param>
        /// <param name="fileName"></param>
        /// <param name="contentType"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        [NonAction]
        private async Task<ImageFileOutput> ProjUploadFileFromBase64(string strBase64, string fileName, string contentType, string path)
        {
            // Invalid base64 throws FormatException here. The stream is rewound so the FormFile
            // below reads from its first byte.
            byte[] fileByteData = Convert.FromBase64String(strBase64);
            var stream = new MemoryStream();
            stream.Write(fileByteData);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            // Without a name the file gets a generated "QmInspectReport+<id>.jpg" name, and
            // without a type it gets "image/jpg". HandleUploadImgFile then requires "image/jpg"
            // and the type its provider maps to ".jpg" to both be allowed.
            if (string.IsNullOrEmpty(fileName))
                fileName = $"QmInspectReport+{YitIdHelper.NextId()}.jpg";

            if (string.IsNullOrEmpty(contentType))
                contentType = "image/jpg";


            // The form file covers the whole buffer, from offset 0 for fileByteData.Length bytes.
            var newFile = new FormFile(stream, 0, fileByteData.Length, "file", fileName)
            {
                Headers = new HeaderDictionary(),
                ContentType = contentType,
            };
            ImageFileOutput upload = await UploadImgFile(newFile, path);


            return upload;
        }

        [NonAction]
        [DisplayName("上传图片")]
        public virtual async Task<ImageFileOutput> UploadImgFile([Required] IFormFile file, [FromQuery] string path)
        {


            // Copies the stored SysFile fields into the output.
            SysFile newFile = await HandleUploadImgFile(file, path);
            return new ImageFileOutput()
            {
                Id = newFile.Id,
                Url = newFile.Url,
                SizeKb = newFile.SizeKb,
                Suffix = newFile.Suffix,
                FilePath = newFile.FilePath,
                FileName = newFile.FileName
            };

        }



        [NonAction]
        private async Task<SysFile> HandleUploadImgFile(IFormFile file, string savePath)
        {
            if (file == null)
            {
                throw Oops.Oh(ErrorCodeEnum.D8000);
            }

            // Size is in whole KB, truncated: 1536 bytes gives 1, and anything under 1024 bytes
            // gives 0.
            long size = (long)(file.Length / 1024d);    //单位Kb

            string fileMd5 = string.Empty;
            // The MD5 is read from its own stream, which is disposed right away; storage later
            // opens a fresh read stream.
            if (_uploadOptions.EnableMd5)
            {
                await using var stream = file.OpenReadStream();
                fileMd5 = OssUtils.ComputeContentMd5(stream, stream.Length);
            }

            //检查自定义保存目录
            var path = savePath;
            // With no explicit path, the configured template is used, and each {…} part is a
            // DateTime format replaced by the current time. For example, {yyyy} becomes the
            // four-digit year.
            if (string.IsNullOrWhiteSpace(savePath))
            {
                path = _uploadOptions.Path;
                Regex regex = new Regex(@"(\{.+?\})");
                regex.Matches(path).ToList().ForEach(a =>
                {
                    var val = DateTime.Now.ToString(a.ToString()[1..^1]);
                    path = path.Replace(a.ToString(), val);
                });
            }

            //上传文件类型过滤
            if (!_uploadOptions.ContentType.Contains(file.ContentType))
            {
                throw Oops.Oh(ErrorCodeEnum.D8001);
            }

            //上传文件大小过滤
            if (size > _uploadOptions.MaxSize)
            {
                throw Oops.Oh(ErrorCodeEnum.D8002);
            }
            //获取文件后缀名
            var ext = Path.GetExtension(file.FileName).ToLower();
            //根据客户端上传的contentType获取后缀名
            if (string.IsNullOrWhiteSpace(ext))
            {
                ext = FS.GetFileExtensionContentTypeProvider().Mappings.FirstOrDefault(u => u.Value == file.ContentType).Key;
                if (ext == ".jpe")
                    ext = ".jpg";
            }
            //如果上传文件后缀为空
            if (string.IsNullOrWhiteSpace(ext))
            {
                throw Oops.Oh(ErrorCodeEnum.D8003);
            }
            // The extension must also map to an allowed type. The declared type and the
            // extension-derived type are therefore both checked.
            if (!FS.GetFileExtensionContentTypeProvider().Mappings.TryGetValue(ext, out var extContentType)
                || !_uploadOptions.ContentType.Contains(extContentType))
            {
                throw Oops.Oh(ErrorCodeEnum.D8001);
            }

            // BucketName "Local" marks files kept on disk.
            var newFile = new SysFile()
            {
                Id = YitIdHelper.NextId(),
                BucketName = _OSSProviderOptions.IsEnable ? _OSSProviderOptions.Bucket : "Local",
                FileName = Path.GetFileNameWithoutExtension(file.FileName),
                Suffix = ext,
                SizeKb = size.ToString(),
                FilePath = path,
                FileMd5 = fileMd5,
            };
            // The stored name is the new Id plus the extension. The client's name is kept only in
            // FileName, without its extension.
            var fileName = newFile.Id + ext;
            if (_OSSProviderOptions.IsEnable == true)//oss
            {
                newFile.Provider = Enum.GetName(_OSSProviderOptions.Provider);
                string filePath = path + "/" + fileName;
                // The object key is the save path plus the stored name.
                await _OSSService.PutObjectAsync(newFile.BucketName, filePath, file.OpenReadStream());
                // The URL format depends on the provider. Minio uses endpoint/bucket/key, and
                // Aliyun uses bucket.endpoint/key. Other providers leave Url unset.
                switch (_OSSProviderOptions.Provider)
                {
                    case OSSProvider.Minio:
                        newFile.Url = $"{(_OSSProviderOptions.IsEnableHttps ? "https" : "http")}://{_OSSProviderOptions.Endpoint}/{newFile.BucketName}/{filePath}";
                        break;
                    case OSSProvider.Aliyun:
                        newFile.Url = $"{(_OSSProviderOptions.IsEnableHttps ? "https" : "http")}://{newFile.BucketName}.{_OSSProviderOptions.Endpoint}/{filePath}";
                        break;
                    default:
                        break;
                }
            }
            else //本地file
            {
                newFile.Provider = "";
                // Both paths are made absolute before comparing. Only the web root itself or a
                // folder inside it is accepted, so a path such as "../x" that resolves outside is
                // rejected.
                var webRootDir = Path.TrimEndingDirectorySeparator(Path.GetFullPath(App.WebHostEnvironment.WebRootPath));
                var wwwFileDir = Path.GetFullPath(Path.Combine(webRootDir, path ?? string.Empty));//文件上传目录
                if (!string.Equals(Path.TrimEndingDirectorySeparator(wwwFileDir), webRootDir, StringComparison.Ordinal)
                    && !wwwFileDir.StartsWith(webRootDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    throw Oops.Oh("上传目录不正确");
                }
                if (!Directory.Exists(wwwFileDir))//检查上传目录是否存在
                {
                    Directory.CreateDirectory(wwwFileDir);//不存在则创建目录
                }
                // The file is written under the resolved folder with its stored name.
                var filePath = Path.Combine(wwwFileDir, fileName);//文件完整目录地址

                await using var stream = File.Create(filePath);
                await file.CopyToAsync(stream);

                // The local URL is built from the host base, the relative FilePath and the stored
                // name.
                newFile.Url = $"{CommonUtil.GetLocalhost()}/{newFile.FilePath}/{newFile.Id}{newFile.Suffix}";
            }

            //将上传的文件存储到”File“数据表
            await Rep.Change<SysFile>().AsInsertable(newFile).ExecuteCommandAsync();
            // The returned SysFile has already been inserted into the File table.
            return newFile;
        }

        /// <summary>
        /// 获取QM_IQC检验图片
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="supplierId"></param>
        /// <param name="ReceiveEntryId"></param>
        /// <returns></returns>
        [HttpGet("getIQCInspectionImage")]
        public async Task<dynamic> GetIQCInspectionImageAsync([FromQuery] long materialId, long supplierId, long ReceiveEntryId)
        {
            // Lists stored paths of non-defective, undeleted images for one material and supplier.
            // A ReceiveEntryId of 0 means images from all receive entries.
            return await Rep.Change<QmInspectionReportImage>().AsQueryable()
               .Where(f => f.MaterialId == materialId && f.SupplierId == supplierId && f.IsDelete == false && f.IsDefective == false)
                .WhereIF(ReceiveEntryId != 0, f => f.ReceiveEntryId == ReceiveEntryId)
               .Select(f => f.ImagePath).ToListAsync();
        }

        /// <summary>
        /// 重新上传图片
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="supplierId"></param>
        /// <param name="ReceiveEntryId"></param>
        /// <param name="imagePath"></param>
        /// <param name="StkReceiveBillNo"></param>
        /// <returns></returns>
        [HttpGet("getDelUpLoadImage")]
        public async Task DelUpLoadImage([FromQuery] long materialId, long supplierId, long ReceiveEntryId, string imagePath, string StkReceiveBillNo)
        {
            // Only the exact "%2F" sequence is turned back into "/" before matching the stored
            // ImagePath.
            string path = imagePath.Replace("%2F", "/");
            // The receive entry and bill number filters apply only when given. The first matching
            // row is the one removed.
            var image = await Rep.Change<QmInspectionReportImage>().AsQueryable()
              .Where(f => f.MaterialId == materialId && f.SupplierId == supplierId && f.IsDelete == false && f.ImagePath == path && f.IsDefective == false)
               .WhereIF(ReceiveEntryId != 0, f => f.ReceiveEntryId == ReceiveEntryId)
                .WhereIF(!string.IsNullOrWhiteSpace(StkReceiveBillNo), f => f.StkReceiveBillNo == StkReceiveBillNo)
              .FirstAsync();

            // No match means the path, material or supplier does not line up with a stored
            // non-defective image.
            if (image == null)
                throw Oops.Bah("未找到对应[" + path + "]位置的图片信息");

            // Only the database row is deleted here; this method does not touch the stored file.
            await Rep.Change<QmInspectionReportImage>().DeleteAsync(image);

        }
    }
}
