/*
 * Serves label compliance records. It offers a paged list that joins customer, material and report
 * template names with optional text filters, a lookup list of bill numbers, and a detail fetch
 * that adds the number and name of both barcode rules. It also offers a customer print action,
 * which reads production orders from K3Cloud, matches the first row's material and customer to
 * local records, and finds the compliance record for that pair. That action then writes a print
 * log and returns the template id and log id. All database access goes through the repository
 * given to the base class, switched to other entities with Change.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// 标签合规管理服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjLabelComplianceCenter", Order = 100)]
    public class ProjLabelComplianceCenterService : BaseBillService<ProjLabelCompliance, ProjLabelComplianceCenterInput, Dictionary<string, object>>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// Reads the Account claim of the current request's user, giving null when that claim is
        /// absent.
        /// </summary>
        protected string CurUserCode => Furion.App.User.FindFirst("Account")?.Value;

        /// <summary>
        /// Set once in the constructor from the service provider; CustomerPrint calls
        /// GetK3CloudClient on it, so it relies on K3CloudInterface being registered.
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; }


        public ProjLabelComplianceCenterService(IServiceProvider serviceProvider, SqlSugarRepository<ProjLabelCompliance> rep) : base(serviceProvider, rep)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <summary>
        /// 列表
        /// </summary>
        public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjLabelComplianceCenterInput input)
        {
            // Left joins keep compliance rows whose customer, material or template is missing,
            // with those columns null. Each WhereIF applies only when its input text is non-empty
            // and matches by substring on number or name, so a row with a missing join never
            // passes a filter on that join.
            var query = Rep.Context.Queryable<ProjLabelCompliance>()
                           .LeftJoin<BdCustomer>((t, bc) => t.CustomerId == bc.Id)
                           .LeftJoin<BdMaterial>((t, bc, bm) => t.MaterialId == bm.Id)
                           .LeftJoin<SysReportTemplate>((t, bc, bm, sr) => t.TemplateId == sr.Id)
                           .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t, bc, bm, sr) => t.BillNo.Contains(input.BillNo))
                           .WhereIF(!string.IsNullOrEmpty(input.Material), (t, bc, bm, sr) => bm.Number.Contains(input.Material) || bm.Name.Contains(input.Material))
                           .WhereIF(!string.IsNullOrEmpty(input.Customer), (t, bc, bm, sr) => bc.Number.Contains(input.Customer) || bc.Name.Contains(input.Customer))
                           .WhereIF(!string.IsNullOrEmpty(input.ReportTemplate), (t, bc, bm, sr) => sr.Number.Contains(input.ReportTemplate) || sr.Name.Contains(input.ReportTemplate))
                           .Select((t, bc, bm, sr) => new
                           {
                               Id = t.Id,
                               BillNo = t.BillNo,
                               DocumentStatus = t.DocumentStatus,
                               CreateTime = t.CreateTime,
                               CreateUserName = t.CreateUserName,
                               UpdateTime = t.UpdateTime,
                               UpdateUserName = t.UpdateUserName,
                               IsCancel = t.IsCancel,
                               CustomerNumber = bc.Number,
                               CustomerName = bc.Name,
                               MaterialNumber = bm.Number,
                               MaterialName = bm.Name,
                               ReportTemplateName = sr.Name,
                               ReportTemplateNumber = sr.Number
                           });
            // The projection is wrapped as an outer query so the sorting that OrderBuilder takes
            // from the input applies to the projected column names before paging by Page and
            // PageSize.
            return await SqlSugarExtension.ToPagedListAsync(Rep.Context.Queryable(query).Clone().Select(u => (object)u).OrderBuilder(input), input.Page, input.PageSize);
        }

        /// <summary>
        /// 列表配置
        /// </summary>
        [HttpPost("lookupQuery")]
        public async Task<SqlSugarPagedList<DeliveryLookupOutput>> LookupQueryAsync(ProjLabelComplianceCenterInput input)
        {
            // Both Name and Number carry the bill number, so lookups show and sort by it; no field
            // of the input filters rows here, and it only drives sorting and paging.
            var query = Rep.AsQueryable().Select(u => new DeliveryLookupOutput()
            {
                Id = u.Id,
                Name = u.BillNo,
                Number = u.BillNo
            });

            var itms = await Rep.Context.Queryable<DeliveryLookupOutput>(query)
                              .OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);

            return itms;
        }

        /// <summary>
        /// 获取
        /// </summary>
        public override async Task<ProjLabelCompliance> GetAsync([FromQuery] IdInput input)
        {
            // Both barcode rules are resolved separately with synchronous GetById calls; when a
            // rule or its row is missing, the ?. operators leave Number and Name null.
            var result = await base.GetAsync(input);

            var _PackageBarcodeRule = Rep.Change<SysCodeRule>().GetById(result.PackageBarcodeRule?.Id);
            result.PackageBarcodeRuleOutput = new { Number = _PackageBarcodeRule?.Number, Name = _PackageBarcodeRule?.Name };

            var _BarcodeRule = Rep.Change<SysCodeRule>().GetById(result.BarcodeRule?.Id);
            result.BarcodeRuleOutput = new { Number = _BarcodeRule?.Number, Name = _BarcodeRule?.Name };
            return result;
        }

        /// <summary>
        /// Looks up the production orders for the given ids in K3Cloud and logs a customer print
        /// against the compliance record for their material and customer.
        /// </summary>
        [HttpPost("customerPrint")]
        public async Task<ProjLabelComplianceCenterOutput> CustomerPrint(IdsInput input)
        {
            var client = K3CloudInterface.GetK3CloudClient();

            // The joined ids filter the query to the requested production orders.
            var ids = string.Join(',', input.Ids);
            // Field keys alias ERP columns so result rows can be read by name, such as
            // bill["MaterialId"]; the filters keep only orders with a non-empty customer number
            // whose FID is in the joined id list.
            var queryParam = new QueryBillParam()
            {
                FormId = "PRD_MO",
                FieldKeys = new List<string>()//指定要查询的字段
                                              {
                    "FID AS _id",
                    "FTreeEntity_FEntryID AS _entryId",
                    "'PRD_MO' AS SourceBillKey",
                    "FID AS SourceBillId",
                    "FTreeEntity_FEntryID AS SourceBillEntryId",
                    "FBillNo AS SourceBillNo",
                    "FTreeEntity_FSeq AS SourceBillEntrySeq",
                    "FDate AS SourceBillDate",
                    "FMaterialId.FMasterId AS MaterialId",
                    "FMaterialId.FNumber AS MaterialNumber",
                    "FMaterialId.FName AS MaterialName",
                    "FMaterialId.FSpecification AS MaterialSpec",
                    "FQty AS Qty",
                    "FUnitId AS UnitId",
                    "FUnitId.FNumber AS UnitNumber",
                    "FUnitId.FName AS UnitName",
                    "FLot.FNumber AS BatchNo",
                    "FMaterialId.FIsBatchManage AS IsBatchManage",
                    "FMaterialId.FIsSNManage AS IsSnManage",
                    "FMaterialId.FIsKFPeriod AS IsKfPeriod",
                    "FMaterialId.FExpPeriod AS ExpPeriod",
                    "FMaterialId.FExpUnit AS _ExpUnit_",
                    "FAuxPropId AS AuxPropId",
                    "FAuxPropId.FNumber AS AuxPropNumber",
                    "FAuxPropId.FName AS AuxPropName",
                    "FWorkShopID AS WorkShopId",
                    "FWorkShopID.FNumber AS WorkShopNumber",
                    "FWorkShopID.FName AS WorkShopName",
                    "FStockInOrgId",
                    "FStockInOrgId.FNumber AS FStockInOrgIdNumber",
                    "FStockInOrgId.FName AS FStockInOrgIdName",
                    "F_AI_Resource.FNumber AS AiResourceNumber",
                    "FStockInOrgId AS OwnerId",
                    "FStockInOrgId.FNumber AS OwnerNumber",
                    "FStockInOrgId.FName AS OwnerName",
                    "FStockInOrgId AS OrgId",
                    "FStockInOrgId.FNumber AS OrgNumber",
                    "FStockInOrgId.FName AS OrgName",
                    "F_QCLK_Text AS Version",
                    "F_PBGK_BaseProperty as ProductVersion",
                    "F_AI_Customer",
                    "F_AI_Customer.FNumber as CusomterNumber"
                },
                Filters = new List<QueryFilter>()//构建过滤条件
                                                 {
                  new QueryFilter("F_AI_Customer.FNumber",QueryType.NotEquals,"",""),
                  new QueryFilter("FID",QueryType.StdIn,ids),
                }
            };
            // Each returned row is one order entry, keyed by the aliases above.
            var result = await client.QueryBillData(queryParam, null);

            // Both stay 0 when no order matches or when the material or customer has no local
            // record, so the caller gets zeros instead of an error in those cases.
            long templateId = 0; long logId = 0;
            if (result.Count > 0)
            {
                // Only the first row is used, even when several ids or entries come back.
                var bill = result[0];
                var mtrlId = bill["MaterialId"]?.ToString() ?? "";
                // Local materials and customers are matched on EsId, the ERP id read from the row
                // as text; a missing field becomes an empty string.
                var _mtrl = await Rep.Change<BdMaterial>().GetFirstAsync(f => f.EsId == mtrlId);
                if (_mtrl != null)
                {
                    var customerId = bill["F_AI_Customer"]?.ToString() ?? "";
                    var _customer = await Rep.Change<BdCustomer>().GetFirstAsync(f => f.EsId == customerId);
                    if (_customer != null)
                    {
                        // Rep is the compliance repository, so the template comes from the
                        // compliance record for this material and customer pair; if there is none,
                        // Oops.Bah stops the call with a message for the user.
                        var _template = await Rep.GetFirstAsync(f => f.MaterialId == _mtrl.Id && f.CustomerId == _customer.Id);
                        if (_template == null)
                        {
                            //创建提示信息
                            throw Oops.Bah("没有匹配的打印模板");
                        }

                        // The log id is generated before insert so it can be returned to the
                        // caller, who can use it to refer to this print.
                        logId = YitIdHelper.NextId();
                        //创建打印记录
                        var newLog = new ProjPrdMoCustomerPrintLog()
                        {
                            Id = logId,
                            SeriesNo = "test",
                            WeekNo = "test",
                            SizeColor = "test",

                            EsBillId = Convert.ToInt64(bill["SourceBillId"]),
                            EsBillEntryId = Convert.ToInt64(bill["SourceBillEntryId"]),
                            BillNo = bill["SourceBillNo"]?.ToString() ?? "",
                            EsBillNo = bill["SourceBillNo"]?.ToString() ?? "",

                            MaterialId = _mtrl.Id,
                            CustomerId = _customer.Id,

                            ReportTemplateId = (long)_template.TemplateId,
                        };
                        // The log is written before the response is built, so every non-zero logId
                        // returned refers to a stored row.
                        await Rep.Change<ProjPrdMoCustomerPrintLog>().InsertAsync(newLog);

                        templateId = (long)_template.TemplateId;
                        logId = newLog.Id;
                    }
                }
            }

            // ReportTemplate carries the compliance record's TemplateId, which is the id of the
            // report template to print with.
            return new ProjLabelComplianceCenterOutput()
            {
                ReportTemplate = templateId,
                LogId = logId
            };
        }
    }
}
