/*
 * Serves IQC inspection reports through a filtered, paged listing joined to warehouse, category,
 * material and supplier data, and through the bill hooks that the base bill service calls on add,
 * update, audit and unaudit. The update and audit hooks find the matching receipt entries and
 * their barcodes. When MRB is disabled, they write inspected, refused and accepted quantities and
 * move barcode statuses according to the IQC result. After an update, a report with MRB enabled
 * opens an MRB workflow, and every business type except IcIn pushes its IQC result to the ERP
 * receipt through K3CloudInterface. Further endpoints upload, list and delete defective images,
 * look up IQC units, and change or restore a report's supplier.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using System.Security.Cryptography;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// IQC管理服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "QmInspectionReport", Order = 100)]
    public class QmInspectionReportService : StkBaseBillService<QmInspectionReport, QmInspectionReportInput, Dictionary<string, object>>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// IQC基础服务
        /// </summary>
        private readonly QmIQCInspectService _iqcService;

        /// <summary>
        /// ERP client factory used only by UploadInspectStatus, which opens a K3Cloud client from
        /// it for each report it pushes.
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; }

        /// <summary>
        /// The service provider and report repository go to the base bill service, which supplies
        /// Rep, ServiceProvider, the current user and the bill hooks overridden below.
        /// </summary>
        public QmInspectionReportService(IServiceProvider serviceProvider, SqlSugarRepository<QmInspectionReport> rep
,K3CloudInterface k3CloudInterface) : base(serviceProvider, rep)
        {
            // The IQC base service is resolved from the provider rather than injected, so it is
            // null when the container has no registration for it; only UploadDefectiveImage uses
            // it.
            _iqcService = serviceProvider.GetService<QmIQCInspectService>();
            K3CloudInterface=k3CloudInterface;
        }

        /// <summary>
        /// 分页查询IQC检验报告
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(QmInspectionReportInput input)
        {
            // The query runs through the context returned by AddWarehouseFilter, keyed on the
            // report's WarehouseId. Left joins keep a report whose warehouse, category, material
            // or supplier row is missing, with those projected columns null. Each filter applies
            // only when its input is set: text filters are substring matches, enum filters compare
            // as nullable ints, and date and inspection-time ranges include both ends.
            // ProductionDate and ReceiveDate are matched as text. The flat projection is then
            // sorted by OrderBuilder(input) and paged by Page and PageSize.
            return await Rep.Context.AddWarehouseFilter<QmInspectionReport>(ServiceProvider, u => u.WarehouseId).Queryable(Rep.AsQueryable()
            .LeftJoin<BdWarehouse>((t, t1) => t.WarehouseId == t1.Id)
            .LeftJoin<BdInspectMaterialCategory>((t, t1,t2) => t.InspectMaterialCategoryId == t2.Id)
            .LeftJoin<BdMaterial>((t, t1, t2, t3) => t.MaterialId == t3.Id)
            .LeftJoin<BdSupplier>((t, t1, t2, t3,t4) => t.SupplierId == t4.Id)
            .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t, t1, t2, t3, t4) => t.BillNo.Contains(input.BillNo))
             .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t, t1, t2, t3, t4) => t1.Number.Contains(input.WarehouseNumber))
              .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), (t, t1, t2, t3, t4) => t1.Name.Contains(input.WarehouseName))
              .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryNumber), (t, t1, t2, t3, t4) => t2.Number.Contains(input.InspectMaterialCategoryNumber))
              .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryName), (t, t1, t2, t3, t4) => t2.Name.Contains(input.InspectMaterialCategoryName))
              .WhereIF(input.DateBegin != null, (t, t1, t2, t3, t4) => t.Date >= input.DateBegin)
                 .WhereIF(input.DateEnd != null, (t, t1, t2, t3, t4) => t.Date <= input.DateEnd)
                 .WhereIF(input.DocumentStatus!=null,(t, t1, t2, t3, t4) => (int?)t.DocumentStatus == (int?)input.DocumentStatus)
                    .WhereIF(!string.IsNullOrEmpty(input.Standard), (t, t1, t2, t3, t4) => t.Standard.Contains(input.Standard))
                    .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t, t1, t2, t3, t4) => t3.Number.Contains(input.MaterialNumber))
                    .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, t1, t2, t3, t4) => t3.Name.Contains(input.MaterialName))
                    .WhereIF(!string.IsNullOrEmpty(input.InspectionBasis), (t, t1, t2, t3, t4) => t.InspectionBasis.Contains(input.InspectionBasis))
                    .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t, t1, t2, t3, t4) => t4.Number.Contains(input.SupplierNumber))
                    .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t, t1, t2, t3, t4) => t4.Name.Contains(input.SupplierName))
                    .WhereIF(!string.IsNullOrEmpty(input.Memo), (t, t1, t2, t3, t4) => t.Memo.Contains(input.Memo))
                    .WhereIF(!string.IsNullOrEmpty(input.QmInspectPlan), (t, t1, t2, t3, t4) => t.QmInspectPlan.Contains(input.QmInspectPlan))
                    .WhereIF(!string.IsNullOrEmpty(input.PurchaseOrderBillNo), (t, t1, t2, t3, t4) => t.PurchaseOrderBillNo.Contains(input.PurchaseOrderBillNo))
                    .WhereIF(!string.IsNullOrEmpty(input.ReceiveBillNo), (t, t1, t2, t3, t4) => t.ReceiveBillNo.Contains(input.ReceiveBillNo))
                    .WhereIF(!string.IsNullOrEmpty(input.MRBBillNo), (t, t1, t2, t3, t4) => t.MRBBillNo.Contains(input.MRBBillNo))
                     .WhereIF(input.MRBAdjudicationResult!=null, (t, t1, t2, t3, t4) => (int?)t.MRBAdjudicationResult == (int?)input.MRBAdjudicationResult)
                    .WhereIF(!string.IsNullOrEmpty(input.InspectorUserName), (t, t1, t2, t3, t4) => t.InspectorUserName.Contains(input.InspectorUserName))
                    .WhereIF(input.IsEnableMRB != null, (t, t1, t2, t3, t4) => t.IsEnableMRB == input.IsEnableMRB)
                    .WhereIF(input.IsNew != null, (t, t1, t2, t3, t4) => t.IsNew == input.IsNew)
                    .WhereIF(input.BusinessType != null, (t, t1, t2, t3, t4) => (int?)t.BusinessType == (int?)input.BusinessType)
                     .WhereIF(input.InspectionTimeBegin != null, (t, t1, t2, t3, t4) => t.InspectionTime >= input.InspectionTimeBegin)
                 .WhereIF(input.InspectionTimeEnd != null, (t, t1, t2, t3, t4) => t.InspectionTime <= input.InspectionTimeEnd)
                    .WhereIF(input.IQCResult!=null, (t, t1, t2, t3, t4) => (int?)t.IQCResult==(int?)input.IQCResult)
                    .WhereIF(!string.IsNullOrEmpty(input.ProductionDate), (t, t1, t2, t3, t4) => t.ProductionDate.Contains(input.ProductionDate))
                    .WhereIF(!string.IsNullOrEmpty(input.ReceiveDate), (t, t1, t2, t3, t4) => t.ReceiveDate.Contains(input.ReceiveDate)).WhereIF(!string.IsNullOrEmpty(input.SupplierPartNumber), (t, t1, t2, t3, t4) => t.SupplierPartNumber.Contains(input.SupplierPartNumber))
                    
                    .Select<object>((t, t1, t2, t3, t4) => new
                    {
                        Id = t.Id,
                        BillNo = t.BillNo,
                        MaterialId = t3.Id,
                        MaterialNumber = t3.Number,
                        MaterialName = t3.Name,
                        WarehouseNumber = t1.Number,
                        WarehouseName = t1.Name,
                        InspectorUserName = t.InspectorUserName,
                        IQCResult = t.IQCResult,
                        BusinessType = t.BusinessType,
                        QmInspectPlan = t.QmInspectPlan,
                        InspectionTime = t.InspectionTime,
                        InspectMaterialCategoryNumber = t2.Number,
                        InspectMaterialCategoryName = t2.Name,
                        Date=t.Date,
                        Standard = t.Standard,
                        InspectionBasis = t.InspectionBasis,
                        SupplierId = t4.Id,
                        SupplierNumber = t4.Number,
                        SupplierName = t4.Name,
                        PurchaseOrderBillNo = t.PurchaseOrderBillNo,
                        ReceiveBillNo = t.ReceiveBillNo,
                        IncomingQty = t.IncomingQty,
                        MRBBillNo = t.MRBBillNo,
                        MRBAdjudicationResult = t.MRBAdjudicationResult,
                        IsEnableMRB = t.IsEnableMRB,
                        IsNew = t.IsNew,
                        SamplingQty = t.SamplingQty,
                        DefectiveQty = t.DefectiveQty,
                        ProductionDate = t.ProductionDate,
                        ReceiveDate = t.ReceiveDate,
                        DocumentStatus = t.DocumentStatus,
                        Memo = t.Memo,
                        CreateTime = t.CreateTime,
                        CreateUserName = t.CreateUserName,
                        UpdateTime = t.UpdateTime,
                        UpdateUserName = t.UpdateUserName,
                        Status = t.Status,
                        IsExamination = t.IsExamination,
                        ReceiveEntryId = t.ReceiveEntryId,
                        ApproveTime = t.ApproveTime,
                        ApproveUserName = t.ApproveUserName,
                        SupplierPartNumber=t.SupplierPartNumber,
                        BeforeSupplierId=t.BeforeSupplierId
                    })).Clone()
                   .OrderBuilder(input).ToPagedListAsync(input.Page,input.PageSize);
        }
              

        /// <summary>
        /// 增加前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnBeforeAdd(QmInspectionReport entity)
        {
            // Stamps the bill with today's date and no time part, so every report added on one day
            // carries the same Date whatever the hour.
            entity.Date = DateTime.Now.Date;
            // New reports start in Create status, and OnBeforeUnAudit allows unaudit only while
            // the status is still Create.
            entity.Status = QmInspectionReportStatus.Create;
            // The creator becomes the default inspector; OnBeforeUpdate may later replace it with
            // a user found by real name.
            entity.InspectorId = entity.CreateUserId;
            entity.InspectorUserName = entity.CreateUserName;
            if (entity.Entries.Count() > 0)
            {
                // Each entry copies the header's creation audit fields, so entry and header show
                // the same creator and time.
                entity.Entries.ForEach(e =>
                {
                    e.EntryCreateTime = entity.CreateTime;
                    e.EntryCreateUserId = entity.CreateUserId;
                    e.EntryCreateUserName = entity.CreateUserName;
                });
            }
            // The base add hook runs after these defaults are assigned, so it sees them.
            base.OnBeforeAdd(entity);
        }
        /// <summary>
        /// 增加后处理
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnAfterAdd(QmInspectionReport entity)
        {
            // The base hook runs first, then the defective images uploaded before the report
            // existed are linked. DefectiveImageId holds comma-separated image ids, the same form
            // UploadDefectiveImage returns as ImageId.
            base.OnAfterAdd(entity);
            if (!string.IsNullOrWhiteSpace(entity.DefectiveImageId) && entity.DefectiveImageId.Split(',').ToList().Count() > 0)
            {
                var imgIds = entity.DefectiveImageId.Split(',').ToList();
                // Ids are compared as strings against each image's Id, and only rows flagged
                // IsDefective are taken. For example, "123,456" links at most those two defective
                // images, and unknown ids are skipped without error.
                var imgs = Rep.Change< QmInspectionReportImage>().AsQueryable().Where(f => imgIds.Contains(f.Id.ToString()) && f.IsDefective == true).ToList();
                if (imgs.Count > 0)
                {
                    imgs.ForEach(f =>
                    {
                        // Setting ReportId and ReportBillNo ties the image to this report; the
                        // query does not check an existing ReportId, so an image already linked
                        // elsewhere is reassigned.
                        f.ReportId = entity.Id;
                        f.ReportBillNo = entity.BillNo;
                    });
                    Rep.Change<QmInspectionReportImage>().UpdateRange(imgs);
                }
            }
        }
        /// <summary>
        /// 修改前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnBeforeUpdate(QmInspectionReport entity)
        {
            // A Return result needs a defective quantity above zero, because that quantity becomes
            // the refused quantity written to the receipt entries below.
            if (entity.IQCResult == IQCResult.Return && Convert.ToDecimal(entity.DefectiveQty) <= 0)
            {
                throw Oops.Oh("IQC结果为“退货”，请填写不良数量！");
            }
            if (!string.IsNullOrWhiteSpace(entity.InspectorUserName))
            {
                // Resolves the typed inspector name to a system user by exact real name, taking
                // the first match when several users share it. When no user matches, the typed
                // name stays and InspectorId keeps its previous value.
                var user = Rep.Context.Queryable<SysUser>().Where(u => u.RealName == entity.InspectorUserName).First();
                if (user is not null)
                {
                    entity.InspectorUserName = user.RealName;
                    entity.InspectorId = user.Id;
                }
            }
            if (entity.Entries.Count() > 0)
            {
                // Entries receive the header's update audit fields, as OnBeforeAdd does for the
                // creation fields.
                entity.Entries.ForEach(e =>
                {
                    e.EntryUpdateTime = entity.UpdateTime;
                    e.EntryUpdateUserId = entity.UpdateUserId;
                    e.EntryUpdateUserName = entity.UpdateUserName;
                });
            }
          
            // The base update hook runs before the receipt lookup, so a missing receipt entry
            // throws only after that hook has run.
            base.OnBeforeUpdate(entity);
            //获取收料单
            var stkReceiveEntrys = GetStkReceiveEntrys(entity);
            if (stkReceiveEntrys.Count() <= 0)
            {
                throw Oops.Oh("未找到相对应的收料单");
            }
            //修改收料单检验数量，退货数量，接受数量
            var relBarcodes = GetBdBarcodes(stkReceiveEntrys);
            // Receipt quantities and barcodes are synchronised only when MRB is disabled. With MRB
            // enabled the report leaves them as they are, and OnAfterUpdate opens an MRB workflow
            // instead.
            if (!entity.IsEnableMRB)
            {
                if (entity.IQCResult == IQCResult.Receive || entity.IQCResult == IQCResult.Return)
                {
                    foreach (var stk in stkReceiveEntrys)
                    {
                        // Example: an entry with Qty 100 and a Return result with DefectiveQty 5
                        // gets CheckQty 100, RefuseQty 5 and ReceiveQty 95, while a Receive result
                        // gives 100, 0 and 100. The report's whole DefectiveQty is written to each
                        // matched entry.
                        stk.CheckQty = stk.Qty;
                        stk.RefuseQty = entity.IQCResult == IQCResult.Receive ? 0 : Convert.ToDecimal(entity.DefectiveQty);
                        stk.ReceiveQty = stk.Qty - stk.RefuseQty;
                    }
                }
                else
                {
                    foreach (var stk in stkReceiveEntrys)
                    {
                        // Any other result, such as ToBeConfirmed or TBD, returns all three
                        // quantities to zero.
                        stk.CheckQty = 0;
                        stk.RefuseQty = 0;
                        stk.ReceiveQty = 0;
                    }
                }
                if (relBarcodes.Count() > 0)
                {
                    // Barcode statuses follow the result: Receive turns Release and NotApplicable
                    // into Qualified, Return turns Release and Qualified into NotApplicable, and
                    // ToBeConfirmed or TBD turn NotApplicable and Qualified back into Release.
                    // Barcodes in any other status keep it.
                    if (entity.IQCResult == IQCResult.Receive)
                    {
                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.Release || f.Status == BdBarcodeStatus.NotApplicable).ToList().ForEach(f =>
                        {
                            f.Status = BdBarcodeStatus.Qualified;
                        });
                    }
                    if (entity.IQCResult == IQCResult.Return)
                    {
                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.Release || f.Status == BdBarcodeStatus.Qualified).ToList().ForEach(f =>
                        {
                            f.Status = BdBarcodeStatus.NotApplicable;
                        });
                    }
                    if (entity.IQCResult == IQCResult.ToBeConfirmed || entity.IQCResult == IQCResult.TBD)
                    {
                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.NotApplicable || f.Status == BdBarcodeStatus.Qualified).ToList().ForEach(f =>
                        {
                            f.Status = BdBarcodeStatus.Release;
                        });
                    }
                    // The whole barcode list is written back, including barcodes whose status did
                    // not change.
                    Rep.Change<BdBarcode>().UpdateRange(relBarcodes);
                }
                // Quantities are saved for every matched entry, whichever result branch ran.
                Rep.Change<StkReceiveEntry>().UpdateRange(stkReceiveEntrys);
            }

        }
        /// <summary>
        /// 修改后处理
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnAfterUpdate(QmInspectionReport entity)
        {
            // Repeats the defective-image linking of OnAfterAdd, so images uploaded while an
            // existing report is edited are attached when it is saved.
            base.OnAfterUpdate(entity);
            if (!string.IsNullOrWhiteSpace(entity.DefectiveImageId) && entity.DefectiveImageId.Split(',').ToList().Count() > 0)
            {
                var imgIds = entity.DefectiveImageId.Split(',').ToList();
                var imgs = Rep.Change<QmInspectionReportImage>().AsQueryable().Where(f => imgIds.Contains(f.Id.ToString()) && f.IsDefective == true).ToList();
                if (imgs.Count > 0)
                {
                    imgs.ForEach(f =>
                    {
                        f.ReportId = entity.Id;
                        f.ReportBillNo = entity.BillNo;
                    });
                    Rep.Change<QmInspectionReportImage>().UpdateRange(imgs);
                }
            }
            
            // A save with MRB enabled adds a new MRB workflow linked to this report, unless an
            // unaudited one already exists for it.
            if (entity.IsEnableMRB && !Rep.Change<QmMrbWorkFlow>().AsQueryable().Any(f => f.QmInspectReportId == entity.Id && f.DocumentStatus != DocumentStatus.Audit))
            {
                // The MRB bill starts as an internal draft with JudgeStatus Create and carries the
                // report's warehouse and inspection plan. It is stamped with the current user, not
                // with the report's creator.
                var mrb = new QmMrbWorkFlow
                {
                    Id = YitIdHelper.NextId(),
                    BillNo = "",
                    IsInner = true,
                    BdWarehouseId = entity.WarehouseId,
                    DocumentStatus = DocumentStatus.Draft,
                    JudgeStatus = JudgeStatus.Create,
                    QmInspectPlanId = entity.InspectPlanId,
                    QmInspectReportId = entity.Id,
                    CreateTime = DateTime.Now,
                    CreateUserId = CurUserId,
                    CreateUserName = CurUserName,
                };
                // BillNo was just set to an empty string, so a number is generated from the
                // QmMrbWorkFlow code rule before the workflow is saved.
                if (string.IsNullOrWhiteSpace(mrb.BillNo))
                {
                    // The calls below block synchronously on async work.
                    mrb.BillNo = GetMrbWorkFlowBillNoAsync(mrb).GetAwaiter().GetResult();
                }
                // The workflow is saved through AddAsync of QmMbrWorkFlowService, resolved from
                // the application container, and the hook waits for it to finish.
                App.GetRequiredService<QmMbrWorkFlowService>().AddAsync(mrb).GetAwaiter().GetResult();
            }
            // Every business type except IcIn pushes this report's IQC result to the ERP receipt
            // after each save, through UploadInspectStatus called synchronously with a one-item id
            // list.
            if (entity.BusinessType != QmInspectionReportBusinessType.IcIn)
            {
                UploadInspectStatus(new IdsInput
                {
                    Ids = new List<long>
            {
                entity.Id
            }
                }).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// 生成mrb单据号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [NonAction]
        protected Task<string> GetMrbWorkFlowBillNoAsync(QmMrbWorkFlow entity)
        {
            // The code rule key is the entity's runtime type name plus "_BillNo", which for a
            // QmMrbWorkFlow gives "QmMrbWorkFlow_BillNo"; the entity itself is also passed to
            // GenerateNoAsync.
            return App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(entity.GetType().Name + "_BillNo", entity);
        }

        /// <summary>
        /// 审核前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnBeforeAudit(QmInspectionReport entity)
        {
            // IsExamination is set before validation, so the flag is already changed on the entity
            // when one of the checks below throws.
            entity.IsExamination = true;
            if (entity.IQCResult == IQCResult.Return && Convert.ToDecimal(entity.DefectiveQty) <= 0)
            {
                throw Oops.Oh("IQC结果为“退货”，请填写不良数量！");
            }
            // ToBeConfirmed and TBD results are refused here, so such a report must get a final
            // result before it can be audited.
            if (entity.IQCResult == IQCResult.ToBeConfirmed || entity.IQCResult == IQCResult.TBD)
            {
                throw Oops.Oh("IQC结果为“待承认”或“TBD”不允许审核！");
            }


            base.OnBeforeAudit(entity);
           
        }
        /// <summary>
        /// 审核后事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnAfterAudit(QmInspectionReport entity)
        {
            // Runs the same receipt and barcode synchronisation as OnBeforeUpdate, so quantities
            // and barcode statuses are written again from the audited result. The catch rethrows
            // the exception unchanged, so any failure stops the hook before the base after-audit
            // hook runs.
            try {
                          
                            var stkReceiveEntrys = GetStkReceiveEntrys(entity);
                            if (stkReceiveEntrys.Count() <= 0)
                            {
                                throw Oops.Oh("未找到相对应的收料单");
                            }
                            //修改收料单检验数量，退货数量，接受数量
                            var relBarcodes = GetBdBarcodes(stkReceiveEntrys);
                            if (!entity.IsEnableMRB)
                            {
                                if (entity.IQCResult == IQCResult.Receive || entity.IQCResult == IQCResult.Return)
                                {
                                    foreach (var stk in stkReceiveEntrys)
                                    {
                                        // Same arithmetic as OnBeforeUpdate: Qty 40 with a Return
                                        // result and DefectiveQty 3 gives CheckQty 40, RefuseQty 3
                                        // and ReceiveQty 37.
                                        stk.CheckQty = stk.Qty;
                                        stk.RefuseQty = entity.IQCResult == IQCResult.Receive ? 0 : Convert.ToDecimal(entity.DefectiveQty);
                                        stk.ReceiveQty = stk.Qty - stk.RefuseQty;
                                    }
                                }
                                else
                                {
                                    foreach (var stk in stkReceiveEntrys)
                                    {
                                        stk.CheckQty = 0;
                                        stk.RefuseQty = 0;
                                        stk.ReceiveQty = 0;
                                    }
                                }
                                if (relBarcodes.Count() > 0)
                                {
                                    // The barcode moves match OnBeforeUpdate: Receive to
                                    // Qualified, Return to NotApplicable, and ToBeConfirmed or TBD
                                    // back to Release.
                                    if (entity.IQCResult == IQCResult.Receive)
                                    {
                                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.Release || f.Status == BdBarcodeStatus.NotApplicable).ToList().ForEach(f =>
                                        {
                                            f.Status = BdBarcodeStatus.Qualified;
                                        });
                                    }
                                    if (entity.IQCResult == IQCResult.Return)
                                    {
                                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.Release || f.Status == BdBarcodeStatus.Qualified).ToList().ForEach(f =>
                                        {
                                            f.Status = BdBarcodeStatus.NotApplicable;
                                        });
                                    }
                                    if (entity.IQCResult == IQCResult.ToBeConfirmed || entity.IQCResult == IQCResult.TBD)
                                    {
                                        relBarcodes.Where(f => f.Status == BdBarcodeStatus.NotApplicable || f.Status == BdBarcodeStatus.Qualified).ToList().ForEach(f =>
                                        {
                                            f.Status = BdBarcodeStatus.Release;
                                        });
                                    }
                                    Rep.Change<BdBarcode>().UpdateRange(relBarcodes);
                                }
                                Rep.Change<StkReceiveEntry>().UpdateRange(stkReceiveEntrys);
                            }

            }
            catch (Exception)
            {
                throw;
            }

            // The base after-audit hook runs only when the synchronisation above completed without
            // an exception.
            base.OnAfterAudit(entity);
           
            


        }
        /// <summary>
        /// 反审前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnBeforeUnAudit(QmInspectionReport entity)
        {
            // Unaudit is allowed only while the report status is still Create, the value
            // OnBeforeAdd assigns.
            if (entity.Status != QmInspectionReportStatus.Create)
            {
                throw Oops.Oh("Mrb状态不为“创建”不允许反审");
            }
            // Clearing IsExamination undoes the flag that OnBeforeAudit sets.
            entity.IsExamination = false;
            base.OnBeforeUnAudit(entity);
        }
        /// <summary>
        /// 反审后事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnAfterUnAudit(QmInspectionReport entity)
        {
            try
            {
                // With MRB enabled nothing is reset, just as the audit path leaves receipts and
                // barcodes alone in that case.
                if (!entity.IsEnableMRB)
                {
                    //获取收料单
                    var stkReceiveEntrys = GetStkReceiveEntrys(entity);
                    if (!stkReceiveEntrys.Any())
                    {
                        throw Oops.Oh("未找到相对应的收料单");
                    }
                    //修改收料单检验数量，退货数量，接受数量
                    foreach (var stk in stkReceiveEntrys)
                    {
                        // All three quantities return to zero whatever the audit wrote; for
                        // example, 100, 5 and 95 become 0, 0 and 0.
                        stk.CheckQty = 0;//检验数量
                        stk.RefuseQty = 0;//退货数量
                        stk.ReceiveQty = 0;//接受数量
                    }
                    Rep.Change<StkReceiveEntry>().UpdateRange(stkReceiveEntrys);

                    //获取条码
                    var bdBarcodes = GetBdBarcodes(stkReceiveEntrys).Where(f=>f.Status != BdBarcodeStatus.Destroy).ToList();
                    if(bdBarcodes.Count()>0) 
                    {
                        // Every linked barcode that is not destroyed returns to Release, whatever
                        // status the audit gave it. GetBdBarcodes already leaves out destroyed
                        // barcodes, and the extra filter keeps the same rule.
                        bdBarcodes.ForEach(f => 
                        {
                            f.Status = BdBarcodeStatus.Release;
                        });
                        Rep.Change<BdBarcode>().UpdateRange(bdBarcodes);
                    }
                }
              
            }
            catch (Exception)
            {
                throw;
            }

            // The base after-unaudit hook runs only after the reset completed without an
            // exception.
            base.OnAfterUnAudit(entity);
           

        }
        /// <summary>
        /// 获取相关的收料单
        /// </summary>
        [NonAction]
        List<StkReceiveEntry> GetStkReceiveEntrys(QmInspectionReport entity)
        {
            //获取收料单
            var stkReceiveEntrys = Rep.Change<StkReceive>().AsQueryable()
                       .InnerJoin<StkReceiveEntry>((t1, t2) => t2.Id == t1.Id)
                       .Where((t1, t2) => t1.BillNo == entity.StkReceiveBillNo && t2.NoticeEsBillNo == entity.PurchaseOrderBillNo && t2.MaterialId == entity.MaterialId && t2.EntryId == entity.ReceiveEntryId)
                       .Select((t1, t2) => t2).Distinct()
                       .ToList();
            // On the header, entries are matched by the report's receipt bill number. On the
            // entry, they are matched by purchase order bill number against NoticeEsBillNo, by
            // material, and by an EntryId equal to ReceiveEntryId. An empty result always throws,
            // so every caller receives at least one entry.
            if (stkReceiveEntrys.Count() <= 0)
            {
                throw Oops.Oh("未找到相对应的收料单");
            }
            return stkReceiveEntrys;
        }
        /// <summary>
        /// 获取相关条码清单
        /// </summary>
        /// <param name="stkReceiveEntrys"></param>
        /// <returns></returns>
        List<BdBarcode> GetBdBarcodes(List<StkReceiveEntry> stkReceiveEntrys)
        {
            // Collects the distinct receipt entry ids and maps them through the
            // StkReceiveBarcodeEntry link rows to barcode ids. It then loads those barcodes,
            // leaving out destroyed ones. When there are no link rows the result is an empty list,
            // which the callers check before updating.
            var relEntryIds = stkReceiveEntrys.Select(x => x.EntryId).Distinct().ToList();
            var relBarcodes = Rep.Change<StkReceiveBarcodeEntry>().AsQueryable().Where(f => relEntryIds.Contains(f.RelEntryId)).Select(f => f.BarcodeId).Distinct().ToList();
            return Rep.Change<BdBarcode>().AsQueryable()
                        .Where(f => relBarcodes.Contains(f.Id) && f.Status != BdBarcodeStatus.Destroy).ToList();
        }

        /// <summary>
        /// 获取计算单位下拉数据源
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("unitLookupQuery")]
        public async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(LookupInput input)
        {
            // Only units whose Description is exactly "IQC" are offered. Keyword matches number or
            // name as a substring, while Number and Name each narrow their own field, and all set
            // filters combine with AND before sorting and paging.
            return await Rep.Change<BdUnit>().AsQueryable().Where(u => u.Description == "IQC")
                .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
                .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
                .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
                .OrderBuilder(input)
                .Select(u => new LookupOutput
                {
                    Id = u.Id,
                    Number = u.Number,
                    Name = u.Name,
                }).ToPagedListAsync(input.Page, input.PageSize);
        }

        /// <summary>
        /// 获取计算单位下拉数据源
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getUnitLookupData")]
        public async Task<dynamic> GetLookupDataAsync([FromQuery] StringIdInput input)
        {
            // Looks up one IQC unit by id. input.Id is parsed with Convert.ToInt64, so a
            // non-numeric id throws a FormatException.
            return await Rep.Change<BdUnit>().AsQueryable().Where(u => u.Description == "IQC")
                 .Select(u => new LookupOutput
                 {
                     Id = u.Id,
                     Number = u.Number,
                     Name = u.Name,
                 }).FirstAsync(u => u.Id == Convert.ToInt64(input.Id));
        }

        /// <summary>
        /// 获取上传的图片
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="supplierId"></param>
        /// <param name="ReceiveEntryId"></param>
        /// <returns></returns>
        [HttpGet("getInspectionReportImage")]
        public async Task<dynamic> GetInspectionReportImageQueryAsync([FromQuery] long materialId, long supplierId, long ReceiveEntryId)
        {
            // Returns the paths of the non-defective, undeleted images for the material and
            // supplier. A ReceiveEntryId of 0 drops the entry filter and returns images from every
            // receipt of that pair, and an empty result throws instead of returning an empty list.
            var result = await Rep.Change<QmInspectionReportImage>().AsQueryable().Where(f => f.MaterialId == materialId && f.SupplierId == supplierId && f.IsDelete == false && f.IsDefective == false).WhereIF(ReceiveEntryId != 0, f => f.ReceiveEntryId == ReceiveEntryId).Select(f => f.ImagePath).ToListAsync();
            if (result.Count <= 0)
            {
                throw Oops.Bah("根据物料和供应商，未找到上传的图片信息！");
            }
            return result;
        }
        /// <summary>
        /// 上传不良图片并返回不良图片路径
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        [HttpPost("uploadDefectiveImage")]
        public async Task<DadImageOutput> UploadDefectiveImage([FromBody] List<string> base64, long MaterialId, long SupplierId, long ReceiveEntryId,string ReceiveBillNo, string StkReceiveBillNo)
        {
            // The response is built from two lists filled in the same order, so the n-th path in
            // ImagePath belongs to the n-th id in ImageId.
            DadImageOutput dadImg = new DadImageOutput();
            List<string> imgs = new List<string>();
            List<ImageFileOutput> imageFileOutputs = new List<ImageFileOutput>();
            //开启事务
            var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            try
            {
                foreach (var item in base64)
                {
                
                    // Each item is expected as a data URL, and the part after the first comma is
                    // taken as the base64 payload. An item with no comma throws, and the catch
                    // turns that into the upload-failed error.
                    var base64FileData= item.Split(",")[1];
                    // Files are stored by the IQC base service under
                    // Upload/QmInspectReport/Defective, with no file name or content type given.
                    ImageFileOutput QmInspectionReportInput = await _iqcService.ProjUploadFileFromBase64(new UploadFileFromBase64Input() { FileDataBase64 = base64FileData, ContentType = null, FileName = null, Path = "Upload/QmInspectReport/Defective" });
                    var img = QmInspectionReportInput.FilePath + "/" + QmInspectionReportInput.Name;
                    imgs.Add(img);
                    imageFileOutputs.Add(QmInspectionReportInput);
                }

                List<QmInspectionReportImage> inspectionReportImages = new List<QmInspectionReportImage>();
                if (imageFileOutputs.Count() > 0)
                {
                    foreach (var item in imageFileOutputs)
                    {
                        // Each stored file becomes a defective image record with a new Yitter id.
                        // The record is tagged with the material, supplier, receipt numbers and
                        // entry id from the request, so the lookup and delete endpoints can find
                        // it before any report links it.
                        var _img = new QmInspectionReportImage()
                        {
                            Id = YitIdHelper.NextId(),
                            ImageName = item.FileName,
                            ImagePath = item.FilePath + "/" + item.Name,
                            Suffix = item.Suffix,
                            ImageUrl = item.Url,
                            MaterialId = MaterialId,
                            SupplierId = SupplierId,
                            ReceiveBillNo = ReceiveBillNo,
                            StkReceiveBillNo = StkReceiveBillNo,
                            ReceiveEntryId = ReceiveEntryId,
                            IsDefective = true,
                            CreateTime = DateTime.Now,
                            CreateUserId = CurUserId,
                            CreateUserName = CurUserName
                        };
                        inspectionReportImages.Add(_img);
                    }
                    await Rep.Change<QmInspectionReportImage>().InsertRangeAsync(inspectionReportImages);
                }
                //返回图片路径信息
                string listString = string.Join(',', imgs.ToList());
                dadImg.ImagePath = listString;
                dadImg.ImageId =string.Join(',',inspectionReportImages.Select(f=>f.Id).ToList());
                uow.Commit();
                return dadImg;
            }
            catch (Exception ex)
            {
                // Any failure, including a storage or insert error, is rethrown as one
                // upload-failed error with the original message appended.
                throw Oops.Oh("图片上传失败！" + ex.Message);
            }
            finally
            {
                //使用完成后销毁事务
                if (uow != null) uow.Dispose();
            }       
        }
        /// <summary>
        /// 删除不良图片的路径和上传的图片信息
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        [HttpGet("getDelDadImage")]
        public async Task DeltDelDadImage([FromQuery] long materialId, long supplierId, long ReceiveEntryId, string receiveBillNo, string imagePath, string StkReceiveBillNo) 
        {
            // Encoded slashes are restored by replacing "%2F" with "/", so "a%2Fb.jpg" is matched
            // against ImagePath as "a/b.jpg".
            var path = imagePath.Replace("%2F","/");
            // Only an undeleted defective image qualifies, and it must match material, supplier,
            // receipt bill number and exact path. A ReceiveEntryId of 0 or an empty
            // StkReceiveBillNo skips that filter. When several rows qualify, only the first is
            // deleted.
            var result = await Rep.Change<QmInspectionReportImage>().AsQueryable().Where(f => f.MaterialId == materialId 
            && f.SupplierId == supplierId 
            && f.ReceiveBillNo == receiveBillNo
            &&f.IsDelete == false 
            && f.ImagePath == path 
            && f.IsDefective == true)
                .WhereIF(ReceiveEntryId != 0, f => f.ReceiveEntryId == ReceiveEntryId)
                .WhereIF(!String.IsNullOrWhiteSpace(StkReceiveBillNo), f=>f.StkReceiveBillNo== StkReceiveBillNo)
                .FirstAsync();
            if (result == null)
            {
                throw Oops.Bah("未找到对应["+ path +"]位置的图片信息");
            }
            await Rep.Change<QmInspectionReportImage>().DeleteAsync(result);
        }

        /// <summary>
        /// Lists image paths for a material and supplier pair, taken either from the request or
        /// from a given report.
        /// </summary>
        [HttpPost("getReportDefectiveImageList")]
        public async Task<dynamic> GetReportDefectiveImageList([FromBody] QmReportDefectiveImageInput input)
        {
            // Material and supplier come from the input unless InspectionReportId names an
            // existing report, whose own values then take precedence. An unknown report id falls
            // back to the input values without error.
            long? materialId = input.MaterialId;
            long? supplierId = input.SupplierId;
            if (input.InspectionReportId.HasValue)
            {
                var report= await Rep.GetByIdAsync(input.InspectionReportId);
                if (report != null)
                {
                    materialId = report.MaterialId;
                    supplierId = report.SupplierId;
                }

            }
            // A null IsDefective returns both defective and ordinary images, and no match throws
            // rather than returning an empty list.
            var result = await Rep.Change<QmInspectionReportImage>().AsQueryable().Where(f => f.MaterialId == materialId && f.SupplierId == supplierId && f.IsDelete == false).WhereIF(input.IsDefective != null, f => f.IsDefective == input.IsDefective).Select(f => f.ImagePath).ToListAsync();
            if (result.Count <= 0)
            {
                throw Oops.Bah("根据物料和供应商，未找到上传的图片信息！");
            }
            return result;
        }

        /// <summary>
        /// Pushes each report's IQC result into the matching detail row of its ERP receipt and
        /// returns one message per id.
        /// </summary>
        [HttpPost("UploadInspectStatus")]
        public async Task<List<ExecResult>> UploadInspectStatus([FromBody] IdsInput input)
        {
            // ExecActions handles each id, and its list is wrapped in a completed task, so the
            // whole push runs synchronously on the calling thread.
            return await Task.FromResult(ExecActions(input.Ids, id =>
              {
                  // Loads the report with its first-layer navigation properties, which supplies
                  // the Material whose EsId names the material in the ERP.
                  var item = Rep.AsQueryable().IncludesAllFirstLayer().Where(f=>f.Id==id).First();
                
                  var client = K3CloudInterface.GetK3CloudClient();
                  // Reads every detail row of the ERP receipt whose bill number equals the
                  // report's ReceiveBillNo, with the detail entry id aliased as _entryId. The
                  // client call is waited on synchronously.
                  var prs = client.QueryBillData(new QueryBillParam { FormId = "PUR_ReceiveBill", FieldKeys = new List<string>() { "FID", "FBillNo","FDetailEntity_FEntryID AS _entryId","FMaterialID", "FKC7ZJJG" }, Filters = new List<QueryFilter> { new QueryFilter("FBillNo", QueryType.Equals, item.ReceiveBillNo) } }).GetAwaiter().GetResult();
                  if (prs.Count <= 0)
                  {
                      throw Oops.Bah("ERP单据不存在");
                  }
                  // Picks the first ERP row whose material id text equals the material's EsId,
                  // with a null on either side compared as an empty string.
                  var m = prs.FirstOrDefault(f=>(f["FMaterialID"] ?.ToString() ?? "") == (item.Material.EsId ?? ""));
                  var details = new Dictionary<string, object>();
                  // The save model carries the header FID from the first row plus every detail
                  // row, so rows that are not changing are sent again with their current FKC7ZJJG
                  // value.
                  details["Fid"] = prs[0]["FID"] ?.ToString() ?? "";
                  List<Dictionary<string, object>> dic = new List<Dictionary<string, object>>();
                  
                  for (int i = 0; i < prs.Count(); i++)
                  {
                      dic.Add(new());
                      dic[i]["FEntryID"] = prs[i]["_entryId"];
                      // Only the row whose _entryId compares equal to the matched row's gets the
                      // label for the IQC result. An IQCResult outside the four listed values
                      // keeps the matched row's existing FKC7ZJJG value.
                      if (m["_entryId"] == prs[i]["_entryId"])
                      {
                          dic[i]["FKC7ZJJG"] = item.IQCResult == IQCResult.Receive ? "允收" : item.IQCResult == IQCResult.Return ? "退货" : item.IQCResult == IQCResult.ToBeConfirmed ? "待承认" : item.IQCResult == IQCResult.TBD ? "TBD" : m["FKC7ZJJG"];
                      }
                      else
                      {
                          dic[i]["FKC7ZJJG"] = prs[i]["FKC7ZJJG"];
                      }
                  }
                  details["FDetailEntity"] = dic;
                  var ddResult = client.WebApiClient.Save<Dictionary<string, object>>("PUR_ReceiveBill", new()
                  {
                      IsDeleteEntry = false,
                      Model =details
                  });
                  // The message reports success or failure from ddResult.IsSuccess, so an ERP save
                  // that is refused shows up in the message rather than as an exception.
                  return  L.Text["单据编号：{0} 推送质检状态{1}", item.BillNo, ddResult.IsSuccess ? "成功" : "失败"];
              }));
        }

        /// <summary>
        /// Moves each report to input.ToSupplierId and keeps the previous supplier for
        /// RestoreSupplier.
        /// </summary>
        [HttpPost("updateSupplier")]
        public async Task<List<ExecResult>> UpdateSupplier([FromBody] UpdateSupplierInput input)
        { 
            return await Task.FromResult(ExecActions(input.Ids, id =>
              {
                  // An id with no report throws before anything is changed.
                  var item = Rep.AsQueryable().Where(f => f.Id == id).First();
                  if (item == null) 
                  {
                      throw Oops.Bah("未找到对应的单据信息！");
                  }
                  // Each report is updated in its own unit of work, committed after the single
                  // Rep.Update and disposed in finally.
                  var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
                  try
                  {
                      // The current supplier is saved as BeforeSupplierId before it is replaced,
                      // overwriting any earlier saved value. Changing A to B and then B to C
                      // leaves BeforeSupplierId as B, so a later restore returns to B, not to A.
                      item.BeforeSupplierId = item.SupplierId;
                      item.SupplierId = input.ToSupplierId;
                      Rep.Update(item);
                  uow.Commit();
                   return L.Text["单据编号：{0}修改供应商成功", item.BillNo];            
                  }
                  finally
                  {
                      //使用完成后销毁事务
                      if (uow != null) uow.Dispose();
                  }
              }));
        }

        /// <summary>
        /// Puts back the supplier that UpdateSupplier saved in BeforeSupplierId, one report per id.
        /// </summary>
        [HttpPost("restoreSupplier")]
        public async Task<List<ExecResult>> RestoreSupplier([FromBody] IdsInput input)
        {
            return await Task.FromResult(ExecActions(input.Ids, id =>
            {
                var item = Rep.AsQueryable().Where(f => f.Id == id).First();
                if (item == null)
                {
                    throw Oops.Bah("未找到对应的单据信息！");
                }
                // A restore needs a saved previous supplier, and both null and 0 mean there is
                // none.
                if (item.BeforeSupplierId == null || item.BeforeSupplierId == 0L)
                {
                    throw Oops.Bah("单号:"+item.BillNo+ "修改前供应商为空，不允许还原供应商！");
                } var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
                try
                {
                    // Moves the saved supplier back and sets BeforeSupplierId to 0, so a second
                    // restore on the same report is refused by the check above.
                    item.SupplierId = item.BeforeSupplierId;
                    item.BeforeSupplierId = 0L;
                    Rep.Update(item);
                    uow.Commit();
                    return L.Text["单据编号：{0}还原供应商成功", item.BillNo];
                }finally
                {
                    //使用完成后销毁事务
                    if (uow != null) uow.Dispose();
                }
            }));
        }


    }




}
