/*
 * Serves the handover report built on outbound-notice data, in three forms: paged query, Excel
 * download and batch-print rows. PageAsync hands the query to the base service. ExportByQuery and
 * GetReportData both reset paging to page 1 with 50000 rows and call PageAsync. GetReportData gets
 * its query as JSON in the first id and its row filter in the remaining ids. GetReportDataColAlias
 * builds a map from member names to display labels once and then returns it from the memory cache.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.JsonSerialization;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// 交接报表服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjHandoverReport", Order = 100)]
    public class ProjHandoverReportService : LanvirexBaseService<Lanvirex.Core.Entity.StkOutNotice, ProjHandoverReportInput, ProjHandoverReportOutput>, IDynamicApiController, ITransient, IReportData
    {
        /// <summary>
        /// Kept so GetReportDataColAlias can resolve IMemoryCache when it is called, rather than
        /// taking the cache in the constructor.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Set once in the constructor and exposed as protected so derived classes can reach the
        /// code-rule service.
        /// </summary>
        protected SysCodeRuleService SysCodeRuleService { get; }


        /// <summary>
        /// The provider and repository go to the base service, which runs the paged query against
        /// the StkOutNotice repository.
        /// </summary>
        public ProjHandoverReportService(IServiceProvider serviceProvider, SqlSugarRepository<Lanvirex.Core.Entity.StkOutNotice> rep, SysCodeRuleService sysCodeRuleService) : base(serviceProvider, rep)
        {
            SysCodeRuleService = sysCodeRuleService;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// 分页查询交接报表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<ProjHandoverReportOutput>> PageAsync(ProjHandoverReportInput input)
        {
            // Adds no filtering of its own; the base query built from input decides the rows.
            // ExportByQuery and GetReportData both go through this method, so a change here also
            // changes the export and the print data.
            return await base.PageAsync(input);
        }

        /// <summary>
        /// 按当前查询条件导出Excel
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("exportByQuery")]
        public async Task<FileContentResult> ExportByQuery(ProjHandoverReportInput input)
        {
            // The caller's paging is overwritten on the same input object, so the export ignores
            // the page the user was viewing.
            input.Page = 1;
            // With page 1 and size 50000, only the first 50000 matching rows are exported and any
            // rows after that are left out without notice.
            input.PageSize = 50000;
            var data = await PageAsync(input);
            // Turns the rows into an xlsx byte array in memory; the column layout comes from the
            // output type, not from this method.
            var result = await new ExcelExporter().ExportAsByteArray(data.Items.ToList());
            // The template text goes through localization, so a translated template can change the
            // file name. The yyyyMMddHHmmss format gives 14 digits down to the second, so two
            // exports in the same second get the same name.
            LocalizedString file = L.Text["交接报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
            // The work is already awaited, so Task.FromResult only wraps the finished result. The
            // MIME type is the standard one for .xlsx, and the localized string becomes the
            // download name.
            return await Task.FromResult(new FileContentResult(result, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = file
            });
        }

        /// <summary>
        /// 交接报表批量打印时的后端数据
        /// </summary>
        /// <returns></returns>
        public List<object> GetReportData(StringIdsInput input)
        {
            // 第一步：获取源数据
            ProjHandoverReportInput reportInput = JSON.Deserialize<ProjHandoverReportInput>(input.Ids[0]);
            // Ids[0] carries the whole query as JSON. Paging is forced the same way as in
            // ExportByQuery, so a print job also stops at 50000 rows.
            reportInput.Page = 1;
            reportInput.PageSize = 50000;
            // GetReportData is synchronous, so it blocks on the async query with .Result. A
            // failure in the query therefore reaches the caller wrapped in an AggregateException.
            var data = PageAsync(reportInput).Result;

            // 第二步：注入过滤后的头Id
            List<string> CheckedIds = input.Ids.Skip(1).ToList();
            // The ids after the first select rows by SplicingId. For example, Ids = [json, "a",
            // "b"] keeps only rows whose SplicingId is "a" or "b", while Ids = [json] keeps every
            // row. Contains on a List is a linear scan for each row. The anonymous projection
            // fixes the member names that the print side sees.
            return data.Items.ToList().WhereIF(CheckedIds.Count > 0, t => CheckedIds.Contains(t.SplicingId))
                .Select<ProjHandoverReportOutput, object>(p => new
                {
                    p.Id,
                    p.SplicingId,
                    p.EntryId,
                    p.WorkBillNo,
                    p.BillType,
                    p.StkEsBillNo,
                    p.WorkGroup,
                    p.Date,
                    p.DepartmentId,
                    p.DepartmentName,
                    p.DepartmentNumber,
                    p.CustomerId,
                    p.CustomerName,
                    p.CustomerNumber,
                    p.SupplierId,
                    p.SupplierName,
                    p.SupplierNumber,
                    p.PurOrderBillNo,
                    p.PBgkCombo,
                    p.PBgkBase1Name,
                    p.Seq,
                    p.EntryStatus,
                    p.MaterialId,
                    p.MaterialNumber,
                    p.MaterialName,
                    p.ProductMaterialId,
                    p.ProductMaterialNumber,
                    p.ProductMaterialName,
                    p.Qty,
                    p.AheadOutQty,
                    p.AheadWorkBillNo,
                    p.UnitId,
                    p.UnitName,
                    p.UnitNumber,
                    p.CreateTime,
                    p.CreateUserName,
                    p.UpdateTime,
                    p.UpdateUserName,
                    p.OrderQty,
                    p.TaskWarehouseId,
                    p.WarehouseId,
                    p.WarehouseName,
                    p.WarehouseNumber,
                    p.TaskSrcWhAreaId,
                    p.TaskSrcWhAreaNumber,
                    p.TaskSrcWhAreaName,
                    p.TaskSrcWhLocId,
                    p.TaskSrcWhLocName,
                    p.TaskSrcWhLocNumber,
                    p.TaskDestWhAreaId,
                    p.TaskDestWhAreaName,
                    p.TaskDestWhAreaNumber,
                    p.TaskDestWhLocId,
                    p.TaskDestWhLocName,
                    p.TaskDestWhLocNumber,
                    p.TaskBillNo,
                    p.TaskDate,
                    p.TaskType,
                    p.TaskStatus,
                    p.TaskSrcBillNo,
                    p.TaskSeq,
                    p.TaskSrcBillEntrySeq,
                    p.TaskBatchNo,
                    p.TaskQty,
                    p.TaskExecQty,
                    p.TaskRemainExecQty,
                    p.TaskLockQty,
                    p.TaskReleaseLockQty,
                    p.TaskIsAllowBatchNoReplace,
                    p.TaskCreateTime,
                    p.TaskCreateUserName,
                    p.TaskEntryStatus,
                    p.TransferBillNo,
                    p.TransferDate,
                    p.TransferType,
                    p.TransferEsBillNo,
                    p.TransferSeq,
                    p.TransferBatchNo,
                    p.TransferQty,
                    p.TransferCreateTime,
                    p.TransferCreateUserName,
                    p.TransferSrcWhAreaId,
                    p.TransferSrcWhAreaNumber,
                    p.TransferSrcWhAreaName,
                    p.TransferSrcWhLocId,
                    p.TransferSrcWhLocName,
                    p.TransferSrcWhLocNumber,
                    p.TransferDestWhAreaId,
                    p.TransferDestWhAreaName,
                    p.TransferDestWhAreaNumber,
                    p.TransferDestWhLocId,
                    p.TransferDestWhLocName,
                    p.TransferDestWhLocNumber,
                    p.TransferSrcBillNo,
                    p.ReceiveAddress,
                }).ToList();
        }

        /// <summary>
        /// 交接报表批量打印时获取的字段别名，备用(还没考虑双语)
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, object> GetReportDataColAlias()
        {
            // The cache key is the runtime type name plus a suffix, so a derived class gets its
            // own entry. GetService returns null when IMemoryCache is not registered, and the call
            // then throws a NullReferenceException.
            return _serviceProvider.GetService<IMemoryCache>().GetOrCreate(this.GetType().Name + "_GetReportDataColAlias", cacheEntry =>
            {
                // NeverRemove stops the entry from being evicted under memory pressure, and no
                // expiration is set. The dictionary is therefore built once and lives as long as
                // the cache. Every caller gets the same instance, so a change made by one caller
                // is seen by all later ones.
                cacheEntry.Priority = CacheItemPriority.NeverRemove;
                // Keys follow the member names projected in GetReportData, and the values are
                // their display labels. A member added there needs an entry here to get a label.
                // Because of the cache, an edit here shows only after the process restarts.
                Dictionary<string, object> data = new Dictionary<string, object>()
                {
                    { "Id ", "出库通知单Id"},
                    { "SplicingId", "拼接Id"},
                    { "EntryId", "出库通知单明细Id"},
                    { "WorkBillNo", "源单号"},
                    { "BillType", "单据类型"},
                    { "StkEsBillNo", "外部单据编号"},
                    { "WorkGroup", "班组"},
                    { "Date", "单据日期"},
                    { "DepartmentId", "部门Id"},
                    { "DepartmentName", "部门名称"},
                    { "DepartmentNumber", "部门编码"},
                    { "CustomerId", "客户Id"},
                    { "CustomerName", "客户名称"},
                    { "CustomerNumber", "客户编码"},
                    { "SupplierId", "供应商Id"},
                    { "SupplierName", "供应商名称"},
                    { "SupplierNumber", "供应商编码"},
                    { "PurOrderBillNo", "采购订单编号"},
                    { "PBgkCombo", "出库类型"},
                    { "PBgkBase1Name", "领料人"},
                    { "Seq", "序号"},
                    { "EntryStatus", "明细业务状态"},
                    { "MaterialId", "物料Id"},
                    { "MaterialNumber", "物料编码"},
                    { "MaterialName", "物料名称"},
                    { "ProductMaterialId", "成品Id"},
                    { "ProductMaterialNumber", "成品编码"},
                    { "ProductMaterialName", "成品名称"},
                    { "Qty", "数量"},
                    { "AheadOutQty", "已提前出库数量"},
                    { "AheadWorkBillNo", "提前出库单号"},
                    { "UnitId", "单位Id"},
                    { "UnitName", "单位名称"},
                    { "UnitNumber", "单位编码"},
                    { "CreateTime", "创建时间"},
                    { "CreateUserName", "创建人"},
                    { "UpdateTime", "修改时间"},
                    { "UpdateUserName", "修改人"},
                    { "OrderQty", "订单数量"},
                    { "TaskWarehouseId", "任务仓库Id"},
                    { "WarehouseId", "仓库Id"},
                    { "WarehouseName", "仓库名称"},
                    { "WarehouseNumber", "仓库编码"},
                    { "TaskSrcWhAreaId", "来源库区Id"},
                    { "TaskSrcWhAreaNumber", "来源库区编码"},
                    { "TaskSrcWhAreaName", "来源库区名称"},
                    { "TaskSrcWhLocId", "来源库位Id"},
                    { "TaskSrcWhLocName", "来源库位名称"},
                    { "TaskSrcWhLocNumber", "来源库位编码"},
                    { "TaskDestWhAreaId", "目标库区Id"},
                    { "TaskDestWhAreaName", "目标库区名称"},
                    { "TaskDestWhAreaNumber", "目标库区编码"},
                    { "TaskDestWhLocId", "目标库位Id"},
                    { "TaskDestWhLocName", "目标库位名称"},
                    { "TaskDestWhLocNumber", "目标库位编码"},
                    { "TaskBillNo", "任务单号"},
                    { "TaskDate", "任务单据日期"},
                    { "TaskType", "任务类型"},
                    { "TaskStatus", "业务状态"},
                    { "TaskSrcBillNo", "任务来源单号"},
                    { "TaskSeq", "任务序号"},
                    { "TaskSrcBillEntrySeq", "来源单据分录序号"},
                    { "TaskBatchNo", "任务批次"},
                    { "TaskQty", "任务数量"},
                    { "TaskExecQty", "已执行数量"},
                    { "TaskRemainExecQty", "剩余执行数量"},
                    { "TaskLockQty", "锁定数量"},
                    { "TaskReleaseLockQty", "被释放锁定数量"},
                    { "TaskIsAllowBatchNoReplace", "是否任意批号"},
                    { "TaskCreateTime", "任务创建时间"},
                    { "TaskCreateUserName", "任务创建人"},
                    { "TaskEntryStatus", "任务明细状态"},
                    { "TransferBillNo", "调拨单号"},
                    { "TransferDate", "调拨单据日期"},
                    { "TransferType", "调拨类型"},
                    { "TransferEsBillNo", "调拨外部单据编号"},
                    { "TransferSeq", "调拨序号"},
                    { "TransferBatchNo", "调拨批次"},
                    { "TransferQty", "调拨数量"},
                    { "TransferCreateTime", "调拨创建时间"},
                    { "TransferCreateUserName", "调拨创建人"},
                    { "TransferSrcWhAreaId", "调出库区Id"},
                    { "TransferSrcWhAreaNumber", "调出库区编码"},
                    { "TransferSrcWhAreaName", "调出库区名称"},
                    { "TransferSrcWhLocId", "调出库位Id"},
                    { "TransferSrcWhLocName", "调出库位名称"},
                    { "TransferSrcWhLocNumber", "调出库位编码"},
                    { "TransferDestWhAreaId", "调入库区Id"},
                    { "TransferDestWhAreaName", "调入库区名称"},
                    { "TransferDestWhAreaNumber", "调入库区编码"},
                    { "TransferDestWhLocId", "调入库位Id"},
                    { "TransferDestWhLocName", "调入库位名称"},
                    { "TransferDestWhLocNumber", "调入库位编码"},
                    { "TransferSrcBillNo", "调拨来源单号"},
                    { "ReceiveAddress", "收货地址"}
                };
                // This instance becomes the cached value, so it must not be rebuilt or copied per
                // call if callers rely on shared state.
                return data;
            });
        }

        /// <summary>
        /// 物料库区批号数量
        /// </summary>
        public class BinLotQTY
        {
            /// <summary>
            /// 物料Id
            /// </summary>
            public long materialId { get; set; }

            /// <summary>
            /// 库区Id
            /// </summary>
            public long whAreaId { get; set; }

            /// <summary>
            /// 批号数量
            /// </summary>
            public string binLotQTY { get; set; }
        }
    }
}
