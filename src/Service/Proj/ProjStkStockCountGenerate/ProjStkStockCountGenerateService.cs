/*
 * Exposes three authorized GET endpoints that repair stock-count rows for materials the inventory
 * adapter leaves out of its totals. Each endpoint reads the material IDs held by the adapter and
 * asks it for per-material totals. Any ID with no total goes into an excluded set, which is passed
 * to a paging stored procedure. The endpoint then zeroes and rewrites the matching StkInventory or
 * StkInventoryLog rows and returns the excluded count. SetContext is separate: it picks a tenant
 * and makes that tenant's system admin the current HTTP user.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Proj.ProjStkStockCountGenerate
{
    /// <summary>
    /// 盘点单与盘点明细业务层
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjStkStockCountGenerate", Order = 100)]
    [Authorize]
    public class ProjStkStockCountGenerateService : IDynamicApiController, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Read only by SetContext, to find the chosen tenant's system admin account.
        /// </summary>
        protected SqlSugarRepository<SysUser> UserRep { get; }

        /// <summary>
        /// Read only by SetContext, to pick the tenant by its organisation name.
        /// </summary>
        protected SqlSugarRepository<SysTenant> TenantRep { get; }
        /// <summary>
        /// SetContext overwrites the HttpContext held here, so code that reads this accessor later
        /// sees the tenant admin as the current user.
        /// </summary>
        protected IHttpContextAccessor HttpContextAccessor { get; }
        protected System.IServiceProvider ServiceProvider { get; }

        private readonly SqlSugarRepository<StkInStock> stkInStock;
        private readonly SqlSugarRepository<StkInventory> stkInventory;
        private readonly SqlSugarRepository<StkInventoryLog> stkInventoryLog;

        private readonly StkStockCountService _stkStockCount;
        private readonly SqlSugarRepository<SysDictType> _sysDictReq;

        public ProjStkStockCountGenerateService(
            System.IServiceProvider serviceProvider,
             IHttpContextAccessor httpContextAccessor
            )
        {
            // GetService returns null for an unregistered type instead of throwing, so a missing
            // registration shows up only when that member is first used.
            this.ServiceProvider = serviceProvider;
            stkInStock = serviceProvider.GetService<SqlSugarRepository<StkInStock>>();
            stkInventory = serviceProvider.GetService<SqlSugarRepository<StkInventory>>();
            stkInventoryLog = serviceProvider.GetService<SqlSugarRepository<StkInventoryLog>>();
            _stkStockCount = serviceProvider.GetService<StkStockCountService>();
            UserRep = serviceProvider.GetService<SqlSugarRepository<SysUser>>();
            TenantRep = serviceProvider.GetService<SqlSugarRepository<SysTenant>>();
            HttpContextAccessor = httpContextAccessor;
            _sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();
        }
        /// <summary>
        /// 获取汇总库存表查询合计库存
        /// </summary>
        /// <returns>返回库存</returns>
        [HttpGet("getInventoryQuantity")]
        public async Task<string> GetInventoryQuantity()
        {
            //获取汇总表所有存在的物料ID
            var materialIds = InventoryAdapter.Instance.GetTemporaryMaterialId();

            //获取被查询出来的物料数据
            var materialIdList = await InventoryAdapter.Instance.GetInventoryQuantitySum(materialIds);

            //取出被排除掉的物料
            var result = materialIds.Except(materialIdList.Select(f => f.MaterialId));

            // The stored procedure runs on a copy of the context made by CopyNew, which is
            // disposed when the using block ends.
            using (var wrappedRepo = stkInventory.Context.CopyNew().UseStoredProcedure())
            {
                // The parameters are in the shape of a paging procedure: the table, a key column,
                // a key list, sort column and order, a field list and page settings.
                wrappedRepo.QueryByStoredProcedure(gp =>
                {
                    gp.Set("@TableName", "StkInventory");
                    gp.Set("@KeyValue", "MaterialId");
                    // The excluded IDs are comma-joined. For example, adapter IDs [1,2,3] with
                    // totals returned only for 2 give the excluded set [1,3], and @KeyId becomes
                    // "1,3".
                    gp.Set("@KeyId", string.Join(',', result.ToArray())); //绑定输入参数
                    gp.Set("@ConditionWhere", null); //绑定输入参数
                    gp.Set("@SortName", "Id"); //绑定输入参数
                    gp.Set("@SortOrder", "asc"); //绑定输入参数
                    gp.Set("@Fields", " TOP 1 * "); //绑定输入参数
                    gp.Set("@PageSize", 1); //绑定输入参数
                    gp.Set("@PageIndex", 1); //绑定输入参数
                    // @RecordCount is set with no direction, so it is bound as an input.
                    gp.Set("@RecordCount", 0); //绑定输出参数 不写方向默认为输入参数
                });
            }
            //查询重复的物料数量
            var olds_materialQty = stkInventory.AsQueryable().LeftJoin<ProMaterial>((i, m) => i.MaterialId == m.Id).Where((i, m) => result.Contains(i.MaterialId) && i.InventoryFrom == "盘点库存").Select((i, m) => new { i.MaterialId, IdList = SqlFunc.AggregateList(i.Id), MaterialName = m.Name, MaterialNumber = m.Number }).ToList();
            //查询重复的物料数量List
            var olds_materialQtyList = olds_materialQty.Select(f => f.MaterialId);
            // Every "盘点库存" row of the listed materials is set to Qty 0 with a fresh UpDateTime
            // before the loop runs. A row the loop does not rewrite therefore ends at 0.
            stkInventory.AsUpdateable().SetColumns(it => new StkInventory() { Qty = 0, UpDateTime = DateTime.Now })
                .Where(m => olds_materialQtyList.Contains(m.MaterialId) && m.InventoryFrom == "盘点库存").ExecuteCommand(); //全量更新

            /*********************************开始更新表中的值*********************************/

            //查询明确物料的数量集合
            olds_materialQty.ForEach(f =>
            {
                // The loop runs one update per material. The first failure ends it, and by then
                // the zeroing above and all earlier updates have already been executed.
                try
                {
                    // Matches the adapter's in-memory totals to this material.
                    var first = materialIdList.Where(iq => iq.MaterialId == f.MaterialId);
                    // Drops 0 entries from the aggregated Id list. When none are left, the update
                    // is skipped and the rows keep the 0 written above.
                    var idList = f.IdList.Where(l => l != 0).ToList();
                    if (idList.Count > 0 && first != null)
                    {
                        // Qty becomes the sum of QtySum over the matched totals. The update
                        // targets only the rows whose Ids were aggregated for this material.
                        stkInventory.AsUpdateable().SetColumns(it => new StkInventory() { Qty = first.Sum(iq => iq.QtySum), UpDateTime = DateTime.Now }).Where(m => idList.Contains(m.Id)).ExecuteCommand(); //全量更新
                    }
                }
                catch (Exception ex)
                {
                    // The material number from the joined ProMaterial row is put in the message so
                    // the caller can tell which material failed.
                    throw Oops.Bah($"物料编码: {f.MaterialNumber} 数量错误: {ex.Message}");
                }
            });
            // The count enumerates the Except sequence again. Except yields distinct IDs, so a
            // duplicated adapter ID is counted once; in the [1,3] example the reply reads
            // "异常汇总表条数: 2".
            return $"异常汇总表条数: {result.ToArray().Length}";
        }
        /// <summary>
        /// 获取汇总库存表查询合计金额
        /// </summary>
        /// <returns>返回库存</returns>
        [HttpGet("getInventoryAmountMax")]
        public async Task<string> GetInventoryAmountMax()
        {
            //获取汇总表所有存在的物料ID
            var materialIds = InventoryAdapter.Instance.GetTemporaryMaterialId();

            //获取被查询出来的物料数据
            var materialIdList = await InventoryAdapter.Instance.GetInventoryAmount(materialIds);
            //取出被排除掉的物料
            var result = materialIds.Except(materialIdList.Select(f => f.MaterialId));

            // Same procedure call as in GetInventoryQuantity, made with the set that excludes the
            // materials given amounts by GetInventoryAmount.
            using (var wrappedRepo = stkInventory.Context.CopyNew().UseStoredProcedure())
            {
                wrappedRepo.QueryByStoredProcedure(gp =>
                {
                    gp.Set("@TableName", "StkInventory");
                    gp.Set("@KeyValue", "MaterialId");
                    gp.Set("@KeyId", string.Join(',', result.ToArray())); //绑定输入参数
                    gp.Set("@ConditionWhere", null); //绑定输入参数
                    gp.Set("@SortName", "Id"); //绑定输入参数
                    gp.Set("@SortOrder", "asc"); //绑定输入参数
                    gp.Set("@Fields", " TOP 1 * "); //绑定输入参数
                    gp.Set("@PageSize", 1); //绑定输入参数
                    gp.Set("@PageIndex", 1); //绑定输入参数
                    gp.Set("@RecordCount", 0); //绑定输出参数 不写方向默认为输入参数
                });
            }
            //重复的物料数量
            var olds_materialQty = stkInventory.AsQueryable().LeftJoin<ProMaterial>((i, m) => i.MaterialId == m.Id).Where((i, m) => result.Contains(i.MaterialId) && i.InventoryFrom == "盘点金额").Select((i, m) => new StkInventory() { MaterialId = m.Id, CreatedUserName = m.Name }).ToList();

            // The StkInventory objects above only carry values and are never saved. MaterialId is
            // taken from the joined material, and CreatedUserName holds the material name.
            var olds_materialQtyList = olds_materialQty.Select(f => f.MaterialId);

            // Zeroes Qty on all "盘点金额" rows of these materials before the per-material rewrite.
            stkInventory.AsUpdateable().SetColumns(it => new StkInventory() { Qty = 0, UpDateTime = DateTime.Now }).Where(m => olds_materialQtyList.Contains(m.MaterialId) && m.InventoryFrom == "盘点金额").ExecuteCommand(); //全量更新
            //查询明确物料的数量集合
            olds_materialQty.ForEach(f =>
            {
                try
                {
                    // Only materials that have at least one amount entry are rewritten. The others
                    // keep the 0 written above.
                    var first = materialIdList.Where(iq => iq.MaterialId == f.MaterialId);
                    if (first.Any())
                    {
                        // Qty is the sum of Qty over the matches, and unit, warehouse, owner,
                        // batch, dates and location come from the first match. Stocktaking,
                        // allocated and reserved quantities are reset and State is set to
                        // "Counting". Every "盘点金额" row of the material gets the same values.
                        stkInventory.AsUpdateable().SetColumns(it => new StkInventory()
                        {
                            Qty = first.Sum(iq => iq.Qty),
                            StockTakingQty = 0,
                            AllocatedQty = 0,
                            ReservedQty = 0,
                            UnitId = first.FirstOrDefault().UnitId,
                            WarehouseId = first.FirstOrDefault().WarehouseId,
                            OwnerId = first.FirstOrDefault().OwnerId,
                            BatchNo = first.FirstOrDefault().BatchNo,
                            ProduceDate = first.FirstOrDefault().ProduceDate,
                            ExpiryDate = first.FirstOrDefault().ExpiryDate,
                            WhLocId = first.FirstOrDefault().WhLocId,
                            State = "Counting", //盘点中
                            InventoryFrom = "盘点金额",
                            UpDateTime = DateTime.Now
                        }).Where(m => m.MaterialId == f.MaterialId && m.InventoryFrom == "盘点金额").ExecuteCommand(); //全量更新
                    }
                }
                catch (Exception ex)
                {
                    // Reports the material ID, because the projection used here carries no
                    // material number.
                    throw Oops.Bah($"物料编码: {f.MaterialId} 数量错误: {ex.Message}");
                }
            });

            // Counts the distinct excluded IDs, in the same way as GetInventoryQuantity.
            return $"异常汇总表条数: {result.ToArray().Length}";
        }
        /// <summary>
        /// 流水账查询合计库存
        /// </summary>
        /// <returns>返回库存</returns>
        [HttpGet("getInventoryLogNumMax")]
        public async Task<string> getInventoryLogNumMax()
        {
            //获取汇总表所有存在的物料ID
            var materialIds = InventoryAdapter.Instance.GetTemporaryMaterialId();

            //获取被查询出来的物料数据
            var materialIdList = await InventoryAdapter.Instance.GetInventoryAmount(materialIds);
            //取出被排除掉的物料
            var result = materialIds.Except(materialIdList.Select(f => f.MaterialId));


            //查询重复的物料数量
            var olds_materialQty = stkInventoryLog.AsQueryable().Where((i) => result.Contains(i.MaterialId) && i.StockCountSatatus == "后台生成").Select((i) => new { i.MaterialId, IdList = SqlFunc.AggregateList(i.Id) }).ToList();


            //查询重复的物料数量List
            var olds_materialQtyList = olds_materialQty.Select(f => f.MaterialId);

            // This call is made after the log rows are queried and names StkInventoryLog as the
            // table; the other parameters match the two endpoints above.
            using (var wrappedRepo = stkInventory.Context.CopyNew().UseStoredProcedure())
            {
                wrappedRepo.QueryByStoredProcedure(gp =>
                {
                    gp.Set("@TableName", "StkInventoryLog");
                    gp.Set("@KeyValue", "MaterialId");
                    gp.Set("@KeyId", string.Join(',', result.ToArray())); //绑定输入参数
                    gp.Set("@ConditionWhere", null); //绑定输入参数
                    gp.Set("@SortName", "Id"); //绑定输入参数
                    gp.Set("@SortOrder", "asc"); //绑定输入参数
                    gp.Set("@Fields", " TOP 1 * "); //绑定输入参数
                    gp.Set("@PageSize", 1); //绑定输入参数
                    gp.Set("@PageIndex", 1); //绑定输入参数
                    gp.Set("@RecordCount", 0); //绑定输出参数 不写方向默认为输入参数
                });
            }

            // Sets Qty to 0 on every "后台生成" log row of the excluded materials.
            stkInventoryLog.AsUpdateable().SetColumns(it => new StkInventoryLog() { Qty = 0 })
                .Where(m => olds_materialQtyList.Contains(m.MaterialId) && m.StockCountSatatus == "后台生成").ExecuteCommand(); //全量更新
            // Turns the projection into a list once, so the membership check inside the loop reads
            // fixed values instead of running the Select again for each material.
            var olds_materialQtyListAll = olds_materialQtyList.ToList();

            //查询明确物料的数量集合
            olds_materialQty.ForEach(f =>
            {
                try
                {
                    // The list was built from the same query results, so the material being
                    // processed is found in it.
                    if (olds_materialQtyListAll.Where(q => q == f.MaterialId).Any())
                    {
                        // Zero entries are removed from the aggregated Ids, and the Id-based
                        // update runs only when some remain.
                        var idList = f.IdList.Where(l => l != 0).ToList();
                        if (idList.Count > 0)
                        {
                            // Sets Qty to 0 again, this time by the row Ids gathered for this
                            // material.
                            stkInventoryLog.AsUpdateable().SetColumns(it => new StkInventoryLog() { Qty = 0 }).Where(m => idList.Contains(m.Id)).ExecuteCommand(); //全量更新
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Includes the material ID in the error text; updates made before the failure
                    // have already been executed.
                    throw Oops.Bah($"物料编码: {f.MaterialId}, 数量错误: {ex.Message}");
                }
            });

            // Returns the number of distinct material IDs that got no amount from the adapter.
            return $"异常汇总表条数: {result.ToArray().Length}";
        }
        /// <summary>
        /// 设置租户
        /// </summary>
        /// <param name="tenantName"></param>
        protected void SetContext(string tenantName = "")
        {
            // With a blank or whitespace name no filter is applied, and the tenant with the lowest
            // Id is chosen. Otherwise it is the lowest-Id tenant whose organisation Name equals
            // tenantName.
            var tenant = TenantRep.AsQueryable()
                .LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
                .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
                .OrderBy((u) => u.Id)
                .First();
            // Fails with Es1002 and the requested name when no tenant matches.
            if (tenant == null) throw Oops.Bah(EsErrorCode.Es1002, tenantName); //租户不存在

            // Filter(null, true) turns off global query filters, so the search for the tenant's
            // SysAdmin account is not limited by the current request's tenant.
            var tenantUser = UserRep.AsQueryable()
                .Filter(null, true)
                .First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);
            // Replaces the current request context with one built from that admin account.
            HttpContextAccessor.HttpContext = tenantUser.ToHttpContext();
            // Only for this one tenant Id, compared as a string, does the tenant's connection
            // scope get SetDbAop with true.
            if ((tenant.Id + "") == "1300000000001")
            {
                SqlSugarSetup.SetDbAop(UserRep.AsTenant().GetConnectionScope(tenant.Id + ""), true);
            }
        }
    }
}
