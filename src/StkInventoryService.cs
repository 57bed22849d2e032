/*
 * Serves stock inventory rows to the query pages and holds the code that changes those rows; the
 * standard add, update, delete and import endpoints are switched off. Callers pass batches of
 * StkInvChange records to UpdateInventory. It validates them, loads the affected rows once into a
 * shared list, and runs eight ordered passes that each change that list and collect rows and log
 * entries. It then checks that no row locks or freezes more than it holds and writes everything in
 * one unit of work. The rollback methods read the logs those passes wrote, negate them into new
 * changes, replay them through UpdateInventory, and move the original logs into rollback tables.
 * The other endpoints read lock owners, draft a freeze bill, or fetch rows by id.
 */
using Admin.NET.Core.Service;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application
{
    /// <summary>
    /// 库存账 服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = nameof(StkInventory), Order = 100)]
    public partial class StkInventoryService : LanvirexBaseService<StkInventory>
    {
        /// <summary>
        /// Passes the service provider and the inventory repository to the base service, which
        /// exposes them here as ServiceProvider and Rep.
        /// </summary>
        public StkInventoryService(IServiceProvider serviceProvider, SqlSugarRepository<StkInventory> rep) : base(serviceProvider, rep)
        {

        }

        /// <summary>
        /// 单据类的查询定义
        /// </summary>
        /// <returns></returns>
        protected override IQueryDefine GetQueryDefine()
        {
            // Paged queries on this service use the same query definition class as the bills.
            return new StkBillQueryDefine();
        }

        #region 不支持增删改导
        /// <summary>
        /// NonAction keeps ASP.NET Core from routing this override as an endpoint, and a direct
        /// call throws. Rows are created only as a side effect of UpdateInventory, which also
        /// writes the matching logs.
        /// </summary>
        [NonAction]
        public override Task<long> AddAsync(StkInventory input)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hidden from routing like AddAsync. Direct edits would change quantities without writing
        /// a log, and the rollback methods depend on those logs.
        /// </summary>
        [NonAction]
        public override Task UpdateAsync(StkInventory input)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hidden from routing and throws. The rollback methods delete log rows but never inventory
        /// rows, so a row stays in place even when its quantities return to zero.
        /// </summary>
        [NonAction]
        public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Import is disabled for the same reason as the write methods: a bulk load would leave no
        /// log entries to roll back.
        /// </summary>
        [NonAction]
        public override Task Import(IFormFile file)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With import disabled, the template download is disabled as well.
        /// </summary>
        [NonAction]
        public override Task<FileContentResult> ImportTemplate()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region 重写Query方法
        /// <summary>
        /// 详情查询显示字段
        /// </summary>
        /// <returns></returns>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // Every default search field is a text box with a Like match, so a partial material,
            // batch, owner, warehouse, area, location or container number or name is enough to
            // find rows.
            return
            [
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.MaterialNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.MaterialName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.BatchNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.OwnerNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.OwnerName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WarehouseNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WarehouseName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WhAreaNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WhAreaName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WhLocNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.WhLocName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                },
                new LiteSearchColumn
                {
                    FieldName = nameof(StkInventory.ContainerNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input
                }
            ];
        }

        /// <summary>
        /// 包含关系查询表格的默认显示列，不重写则显示所有的列
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <returns></returns>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // Sets the default visible columns and their order in the result table. Quantities
            // come first after the material and batch details, and the location and owner columns
            // follow.
            return
            [
                nameof(StkInventory.MaterialNumber),
                nameof(StkInventory.MaterialName),
                nameof(StkInventory.MaterialSpecification),
                nameof(StkInventory.BatchNo),
                nameof(StkInventory.ProduceDate),
                nameof(StkInventory.ExpiryDate),
                nameof(StkInventory.Qty),
                nameof(StkInventory.LockQty),
                nameof(StkInventory.FreezeQty),
                nameof(StkInventory.AvailableQty),
                nameof(StkInventory.PreInQty),
                nameof(StkInventory.UnitName),
                nameof(StkInventory.WhAreaName),
                nameof(StkInventory.WhAreaNumber),
                nameof(StkInventory.WhLocNumber),
                nameof(StkInventory.WhLocName),
                nameof(StkInventory.ContainerNumber),
                nameof(StkInventory.WarehouseNumber),
                nameof(StkInventory.WarehouseName),
                nameof(StkInventory.OwnerNumber),
                nameof(StkInventory.OwnerName),
                nameof(StkInventory.AuxPropValueNumber),
                nameof(StkInventory.AuxPropValueName),
                nameof(StkInventory.CreateTime),
                nameof(StkInventory.UpdateTime)
            ];
        }

        /// <summary>
        /// 在主表查询结果上包含关系查询
        /// 把主表查询转成关系查询并返回，该方法主要用于表格Table
        /// https://www.donet5.com/Home/Doc?typeId=1184
        /// </summary>
        /// <param name="query"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
        {
            // The warehouse, area and owner filter extensions are applied to the query on their id
            // columns before the base class builds the page, so its paging and counting run on the
            // already filtered query.
            query.AddWarehouseFilter(columnInfos, ServiceProvider, nameof(StkInventory.WarehouseId));
            query.AddWhAreaFilter(columnInfos, ServiceProvider, nameof(StkInventory.WhAreaId));
            query.AddOwnerFilter(columnInfos, ServiceProvider, nameof(StkInventory.OwnerId));
            base.BeforeCustomQueryPage(columnInfos, input, query);
        }
        #endregion

        #region 库存操作

        /// <summary>
        /// 库存账增减
        /// </summary>
        /// <param name="stkInvChange"></param>
        /// <param name="groupName">相同操作分组名称</param>
        /// <param name="isNormal">是否正常业务操作（如果为false将跳过任务单数量检查）</param>
        /// <returns></returns>
        /// <exception cref="AdminException"></exception>
        [NonAction]
        public long UpdateInventory(StkInvChange stkInvChange, string groupName, bool isNormal = true)
        {
            // Wraps a single change in a list and returns the inventory id mapped to it. If all
            // four quantities on the change are zero, no pass touches a row, the mapping is empty
            // and First throws InvalidOperationException.
            return UpdateInventory([stkInvChange], groupName, isNormal).First().Value;
        }

        /// <summary>
        /// 库存账批量增减: applies quantity, lock, pre-in and freeze changes together, writes one log
        /// row per touched inventory row, and returns for each change the first inventory row it
        /// touched. Increases run before decreases and lock/freeze releases before quantity
        /// decreases, so a change that both ships and unlocks the same stock passes.
        /// </summary>
        [NonAction]
        public Dictionary<StkInvChange, long> UpdateInventory(List<StkInvChange> stkInvChanges, string groupName, bool isNormal = true)
        {
            // Maps each change to the first inventory row it touched. Callers store this id on the
            // task that caused the change.
            var mapping = new Dictionary<StkInvChange, long>();
            // An empty batch returns an empty mapping before any validation or database read.
            if (stkInvChanges.Count == 0)
            {
                return mapping;
            }
            // Validation runs before any row is loaded. A missing log type or an unknown location
            // stops the whole batch with one ArgumentException that lists every problem found.
            var invRelInfo = ValidationParameterAndReturnEntity(stkInvChanges);
            // The material and location lists are collected separately, so the query below may
            // load rows for material and location pairs that no change uses. GetMatchInvList
            // narrows the rows again for each change.
            var materialIds = stkInvChanges.Select(u => u.MaterialId).Distinct().ToList();
            var whLocIds = stkInvChanges.Select(u => u.WhLocId).Distinct().ToList();
            // Changes that name an InventoryId are matched by id alone, so their rows are loaded
            // by id even when the material or location differs.
            var invIds = stkInvChanges.Where(u => u.InventoryId.HasValue).Select(u => u.InventoryId!.Value).Distinct().ToList();
            // Rows are sorted by ascending Id. Because GetMatchInvList keeps this order, the
            // decrease passes use up the lowest-id matching rows first and the increase passes put
            // the whole amount on the lowest-id match.
            var invList = Rep.Context.Queryable<StkInventory>()
                .Where(u => (materialIds.Contains(u.MaterialId) && whLocIds.Contains(u.WhLocId)) || invIds.Contains(u.Id))
                .OrderBy(u => u.Id).ToList();

            // The collection initializer runs the passes top to bottom, and all of them change the
            // same row objects in invList. Increases come first, then releases of locks and
            // freezes, then pre-in and quantity decreases, and new locks and freezes come last.
            // For example, a shipment that both unlocks 5 and takes 5 from a row with Qty 5 and
            // LockQty 5 succeeds only because the unlock runs before QtyMinus checks Qty minus
            // LockQty.
            var results = new List<InvChangeExecResult>
            {
                QtyPlus(stkInvChanges, invList, groupName, invRelInfo),
                PreInQtyPlus(stkInvChanges, invList, groupName, invRelInfo),
                LockQtyMinus(stkInvChanges, invList, groupName, invRelInfo),
                FreezeQtyMinus(stkInvChanges, invList, groupName, invRelInfo),
                PreInQtyMinus(stkInvChanges, invList, groupName, invRelInfo),
                QtyMinus(stkInvChanges, invList, groupName, invRelInfo),
                LockQtyPlus(stkInvChanges, invList, groupName, invRelInfo),
                FreezeQtyPlus(stkInvChanges, invList, groupName, invRelInfo),
            };
            // A row can be touched by several passes and appear in several lists, so Distinct
            // removes the repeats.
            var addInvList = results.SelectMany(u => u.AddInvList).Distinct().ToList();
            // Rows created in this call are removed from the update list, so each new row is
            // inserted once with the final quantities of all passes and is never also updated.
            var updateInvList = results.SelectMany(u => u.UpdateInvList).Distinct().Except(addInvList).ToList();
            // This check runs once after all passes, not after each one, so a state between passes
            // may briefly lock more than it holds as long as the final state does not.
            CheckLockQtyOverQty(addInvList.Concat(updateInvList).ToList(), invRelInfo);

            // The unit of work starts a transaction only when the context has none open. When
            // InnerRollbackInventory calls this method inside its own transaction, these writes
            // join the outer transaction and the rollback commits or fails as a whole.
            using var tran = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // One timestamp is shared by every inserted and updated row in the batch.
            var now = DateTime.Now;
            // TenantId is filled from the current user only when the row does not already have
            // one; rows from CreateZeroQtyStkInventory have none.
            addInvList.ForEach(u => { u.CreateTime = now; u.CreateUserId = CurUserId; u.CreateUserName = CurUserName; u.TenantId ??= ServiceProvider.GetService<UserManager>().TenantId; });
            updateInvList.ForEach(u => { u.UpdateTime = now; u.UpdateUserId = CurUserId; u.UpdateUserName = CurUserName; });
            // Empty lists are skipped so that no empty insert or update statement is sent.
            if (addInvList.Count > 0) Rep.Context.Insertable(addInvList).ExecuteCommand();
            if (updateInvList.Count > 0) Rep.Context.Updateable(updateInvList).ExecuteCommand();
            // Each pass produces only its own kind of log, so each list is gathered from all eight
            // results and inserted as a batch in the same unit of work as the inventory rows.
            var invLogs = results.SelectMany(u => u.AddInvLogList).ToList();
            var invLockLogs = results.SelectMany(u => u.AddInvLockLogList).ToList();
            var invPreInLogs = results.SelectMany(u => u.AddInvPreInLogList).ToList();
            var invFreezeLogs = results.SelectMany(u => u.AddInvFreezeLogList).ToList();
            if (invLogs.Count > 0) Rep.Context.Insertable(invLogs).ExecuteCommand();
            if (invLockLogs.Count > 0) Rep.Context.Insertable(invLockLogs).ExecuteCommand();
            if (invPreInLogs.Count > 0) Rep.Context.Insertable(invPreInLogs).ExecuteCommand();
            if (invFreezeLogs.Count > 0) Rep.Context.Insertable(invFreezeLogs).ExecuteCommand();
            // Nothing is written before this point. An exception in any pass or check leaves the
            // database untouched; only the in-memory row objects, which are local to this call,
            // have been changed.
            tran.Commit();

            // Results are read in pass order and TryAdd keeps the first id. For a change with both
            // Qty +10 and LockQty +10, the id comes from QtyPlus, which runs before LockQtyPlus.
            foreach (var result in results)
            {
                foreach (var item in result.InvChangeAndInvIdMapping)
                {
                    mapping.TryAdd(item.Key, item.Value);
                }
            }
            return mapping;
        }

        /// <summary>
        /// 检查是否锁定/冻结数量是否超过总库存数量
        /// </summary>
        /// <param name="changeList"></param>
        /// <exception cref="AdminException"></exception>
        private void CheckLockQtyOverQty(List<StkInventory> invList, InvRelInfo invRelInfo)
        {
            // Only the first row that breaks Qty >= LockQty + FreezeQty is reported. For example,
            // Qty 5, LockQty 4 and FreezeQty 2 fail, and the message ends with Q[5]L[4]F[2].
            StkInventory inv = invList.FirstOrDefault(u => (u.Qty < u.LockQty + u.FreezeQty));
            if (inv == null)
            {
                return;
            }
            // 获取各个ID对应的实体信息
            string message = GetInvErrMessage(inv, invRelInfo);
            // The message joins the row's descriptive text with its three quantities and the
            // localized reason. Oops.Bah returns the exception, which is then thrown here.
            throw Oops.Bah(message + $"Q[{inv.Qty}]L[{inv.LockQty}]F[{inv.FreezeQty}]" + L.Text["库存数量不足以锁定/冻结"]);
        }

        /// <summary>
        /// Finds the rows that one change may affect, in the order of invList. Without an
        /// InventoryId, a row matches only when every identifying field is equal, nulls included. A
        /// null BatchNo therefore does not match an empty-string BatchNo. The area is compared
        /// against the location's area because the change itself has no area field.
        /// </summary>
        private static List<StkInventory> GetMatchInvList(StkInvChange change, List<StkInventory> invList, BdWhLoc whLoc)
        {
            if (!change.InventoryId.HasValue)
            {
                return invList.Where(u => u.MaterialId == change.MaterialId && u.BatchNo == change.BatchNo
                && u.ProduceDate == change.ProduceDate
                 && u.ExpiryDate == change.ExpiryDate && u.WhAreaId == whLoc.WhAreaId && u.WhLocId == change.WhLocId
                && u.ContainerId == change.ContainerId
                 && u.OwnerId == change.OwnerId && u.AuxPropValueId == change.AuxPropValueId
                 ).ToList(); // 目的是为了修正可用数量，不存在时需要根据条件新增
            }
            // With an InventoryId, only that row is used and the other fields on the change are
            // not compared. An id that was not loaded throws a plain Exception, not the localized
            // business exception.
            return [invList.FirstOrDefault(u => u.Id == change.InventoryId) ?? throw new Exception($"InventoryId: {change.InventoryId} 不存在")];
        }

        /// <summary>
        /// Builds a readable description of an inventory row for error messages. It runs up to six
        /// database lookups, so it is used only on the path that throws. The location comes from
        /// the dictionary built during validation, because inv.WhLocId always belongs to a change
        /// in the batch.
        /// </summary>
        private string GetInvErrMessage(StkInventory inv, InvRelInfo invRelInfo)
        {
            // 获取各个ID对应的实体信息
            var material = Rep.Context.Queryable<BdMaterial>().First(u => inv.MaterialId == u.Id);
            var whLoc = invRelInfo.WhLocs[inv.WhLocId];
            var whArea = Rep.Context.Queryable<BdWhArea>().First(u => inv.WhAreaId == u.Id);
            var warehouse = Rep.Context.Queryable<BdWarehouse>().First(u => inv.WarehouseId == u.Id);
            // Container and auxiliary property value are optional on a row. They are looked up
            // only when set, and only then does their part appear in the text.
            var container = inv.ContainerId == null ? null :
            Rep.Context.Queryable<BdContainer>().First(u => inv.ContainerId == u.Id);
            var owner = Rep.Context.Queryable<BdOwner>().First(u => inv.OwnerId == u.Id);
            var auxPropValue = inv.AuxPropValueId == null ? null :
            Rep.Context.Queryable<BdAuxPropValue>().First(u => inv.AuxPropValueId == u.Id);

            // 构建错误消息
            StringBuilder failInfo = new StringBuilder();
            // Every label goes through L.Text, so the message follows the current localization.
            // Numbers, not names, identify each entity.
            failInfo.Append($"{L.Text["物料"]}[{material.Number}]");
            if (!string.IsNullOrEmpty(inv.BatchNo))
            {
                failInfo.Append($" {L.Text["批号"]}[{inv.BatchNo}]");
            }
            if (inv.ProduceDate.HasValue)
            {
                failInfo.Append($" {L.Text["生产日期"]}[{inv.ProduceDate:yyyy-MM-dd}]");
            }
            if (inv.ExpiryDate.HasValue)
            {
                failInfo.Append($" {L.Text["有效期至"]}[{inv.ExpiryDate:yyyy-MM-dd}]");
            }
            if (container != null)
            {
                failInfo.Append($" {L.Text["容器"]}[{container.Number}]");
            }
            failInfo.Append($" {L.Text["库区"]}[{whArea.Number}]");
            failInfo.Append($" {L.Text["库位"]}[{whLoc.Number}]");
            failInfo.Append($" {L.Text["仓库"]}[{warehouse.Number}]");
            failInfo.Append($" {L.Text["货主"]}[{owner.Number}]");
            if (auxPropValue != null)
            {
                failInfo.Append($" {L.Text["辅助属性值"]}[{auxPropValue.Number}]");
            }
            // The trailing space keeps this text apart from the quantity codes that callers append
            // directly after it.
            failInfo.Append($" ");
            return failInfo.ToString();
        }

        /// <summary>
        /// Same output shape as GetInvErrMessage, but built from a change. The area and warehouse
        /// come from the change's location record rather than from the change, and the bill number
        /// and sequence, when present, are put in front so the failing bill line can be found.
        /// </summary>
        private string GetInvChangeErrMessage(StkInvChange change, InvRelInfo invRelInfo)
        {
            // 根据change表里的ID查询对应的库存信息
            var material = Rep.Context.Queryable<BdMaterial>().First(u => change.MaterialId == u.Id);
            var whLoc = invRelInfo.WhLocs[change.WhLocId];
            // Area and warehouse are found through the location, so they are the location's
            // current parents.
            var whArea = Rep.Context.Queryable<BdWhArea>().First(u => whLoc.WhAreaId == u.Id);
            var warehouse = Rep.Context.Queryable<BdWarehouse>().First(u => whLoc.WarehouseId == u.Id);
            var container = change.ContainerId == null ? null :
            Rep.Context.Queryable<BdContainer>().First(u => change.ContainerId == u.Id);
            var owner = Rep.Context.Queryable<BdOwner>().First(u => change.OwnerId == u.Id);
            var auxPropValue = change.AuxPropValueId == null ? null :
            Rep.Context.Queryable<BdAuxPropValue>().First(u => change.AuxPropValueId == u.Id);

            // 构建错误消息
            StringBuilder failInfo = new StringBuilder();
            // The bill number and sequence are optional. A change built without them, for example
            // from a log row that has none, gives a message that starts directly with the
            // material.
            if (!string.IsNullOrEmpty(change.RelBillNo))
            {
                failInfo.Append($"{L.Text["单号"]}: {change.RelBillNo} ");
            }
            if (change.RelSeq.HasValue)
            {
                failInfo.Append($"{L.Text["序号"]}: {change.RelSeq} ");
            }
            failInfo.Append($"{L.Text["物料"]}[{material.Number}]");
            if (!string.IsNullOrEmpty(change.BatchNo))
            {
                failInfo.Append($" {L.Text["批号"]}[{change.BatchNo}]");
            }
            if (change.ProduceDate.HasValue)
            {
                failInfo.Append($" {L.Text["生产日期"]}[{change.ProduceDate:yyyy-MM-dd}]");
            }
            if (change.ExpiryDate.HasValue)
            {
                failInfo.Append($" {L.Text["有效期至"]}[{change.ExpiryDate:yyyy-MM-dd}]");
            }
            if (container != null)
            {
                failInfo.Append($" {L.Text["容器"]}[{container.Number}]");
            }
            failInfo.Append($" {L.Text["库区"]}[{whArea.Number}]");
            failInfo.Append($" {L.Text["库位"]}[{whLoc.Number}]");
            failInfo.Append($" {L.Text["仓库"]}[{warehouse.Number}]");
            failInfo.Append($" {L.Text["货主"]}[{owner.Number}]");
            if (auxPropValue != null)
            {
                failInfo.Append($" {L.Text["辅助属性值"]}[{auxPropValue.Number}]");
            }
            failInfo.Append($" ");
            return failInfo.ToString();
        }

        /// <summary>
        /// Applies every positive Qty change. The whole amount goes to the first matching row, and
        /// a new zero row is created when none matches.
        /// </summary>
        private InvChangeExecResult QtyPlus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            // Only changes with Qty greater than zero are handled here. Zero and negative Qty are
            // left to QtyMinus, and changes whose other quantities are set still pass through the
            // other passes.
            var qtyPlusfStkInvChanges = stkInvChanges.Where(u => u.Qty > 0).ToList();
            var addInvList = new List<StkInventory>(); // 需要新增的库存集合（注意：将用于修正可用数量，最终并不会保存到数据库）
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvLogList = new List<StkInventoryLog>(); // 需要新增的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in qtyPlusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                var srcWhLoc = change.SourceWhLocId == null ? null : invRelInfo.WhLocs[change.SourceWhLocId.Value];
                // A row matched here may already have been changed by an earlier change in this
                // batch, because all changes share invList.
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                // 不存在则根据change参数新增一个库存资料（数量从0开始做增加并记录库存日志）
                if (change.Qty > 0 && matchInvList.Count == 0)
                {
                    // The new row starts at zero and receives the increase in the loop below, so a
                    // receipt into an empty location writes a log row just like an increase on an
                    // existing row.
                    var addInv = CreateZeroQtyStkInventory(change, whLoc);
                    matchInvList.Add(addInv);
                    // Adding the new row to the shared invList lets later changes in this batch
                    // and later passes, such as PreInQtyPlus or LockQtyPlus on the same key, find
                    // it instead of creating a second row.
                    invList.Add(addInv);
                    addInvList.Add(addInv);
                }
                decimal leftQty = Math.Abs(change.Qty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    // Mapster's Adapt makes a copy of the row before it is changed. Here the copy
                    // only records that at least one row matched.
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    // The first row touched by a change decides the id returned for it.
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    // The whole remaining amount is taken, so the loop always ends after the first
                    // row. Example: matching rows with ids 5 and 9 and a change of +10 put all 10
                    // on row 5.
                    var takeQty = leftQty;
                    var realHandleStkInvAddQty = takeQty;
                    leftQty -= takeQty;
                    // 增加库存账增量，并记录日志
                    changedInv.Qty += realHandleStkInvAddQty;
                    // Each log stores the signed amount applied and the row's Qty after applying
                    // it. The rollback methods negate the amount to undo the change.
                    addInvLogList.Add(CreateStkInventoryLog(change, groupName, realHandleStkInvAddQty, changedInv.Qty, whLoc, srcWhLoc));
                    updateInvList.Add(changedInv);
                    // AvailableQty is recalculated after every change to Qty, so it always equals
                    // Qty minus LockQty minus FreezeQty for rows touched here.
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // Reached only when no row matched and none was created. Rows found by InventoryId
                // are either present or have already thrown in GetMatchInvList.
                if (addInventory == null)
                {
                    throw Oops.Bah(GetInvChangeErrMessage(change, invRelInfo) + $"C[{change.Qty}]" + L.Text["找不到库存进行增加"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                AddInvList = addInvList,
                UpdateInvList = updateInvList,
                AddInvLogList = addInvLogList
            };
        }

        /// <summary>
        /// Applies every negative Qty change across the matching rows in ascending id order. It
        /// never creates a row and stops the batch when the free quantity is not enough.
        /// </summary>
        private InvChangeExecResult QtyMinus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            // Changes are processed in input order, so an earlier change in the batch can use up
            // the free stock that a later change needed.
            var qtyMinusfStkInvChanges = stkInvChanges.Where(u => u.Qty < 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvLogList = new List<StkInventoryLog>(); // 需要新增的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in qtyMinusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                var srcWhLoc = change.SourceWhLocId == null ? null : invRelInfo.WhLocs[change.SourceWhLocId.Value];
                // Rows that QtyPlus created earlier in this call are in invList and can be matched
                // here, so a batch that receives and ships the same stock works.
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.Qty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    // Only Qty minus LockQty and FreezeQty can be taken from a row, so reserved
                    // and frozen stock stays in place. Example: Qty 10, LockQty 4, FreezeQty 0
                    // and a change of -8 take 6 from this row and carry 2 to the next matched row.
                    // If no row covers those 2, the change fails with "not enough stock".
                    var takeQty = Math.Min(changedInv.Qty - changedInv.LockQty - changedInv.FreezeQty, leftQty);
                    // 不允许锁定的库存被使用
                    var realHandleStkInvMinusQty = 0 - takeQty;
                    // What was taken from this row is subtracted from the total still needed; the
                    // next matched row covers the rest.
                    leftQty -= takeQty;
                    // 减少库存账增量，并记录日志
                    changedInv.Qty += realHandleStkInvMinusQty;
                    // The log amount is negative, for example -6 with UpdatedQty 4 when 6 are
                    // taken from a row of 10.
                    addInvLogList.Add(CreateStkInventoryLog(change, groupName, realHandleStkInvMinusQty, changedInv.Qty, whLoc, srcWhLoc));
                    updateInvList.Add(changedInv);
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // Rows already reduced for this change stay changed in memory, but the exception
                // leaves this method and UpdateInventory before anything is written.
                if (leftQty > 0) //库存扣减为负数
                {
                    var failInfo = GetInvChangeErrMessage(change, invRelInfo);
                    // addInventory is a copy of the first matched row taken before that row was
                    // changed. So Q, L and F in this message show that row's values from before the
                    // change. When no row matched, all show 0.
                    throw Oops.Bah(failInfo + $"Q[{addInventory?.Qty ?? 0}]L[{addInventory?.LockQty ?? 0}]F[{addInventory?.FreezeQty ?? 0}]C[{change.Qty}]" + L.Text["库存数量不足"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvLogList = addInvLogList,
            };
        }

        /// <summary>
        /// Applies every positive LockQty change. The whole amount goes to the first matching row,
        /// and no row is created. Whether the row holds enough stock is not checked here;
        /// CheckLockQtyOverQty checks it after all passes.
        /// </summary>
        private InvChangeExecResult LockQtyPlus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            // This pass runs after QtyPlus and QtyMinus, so a new lock is tested against the final
            // quantity of the batch. It also runs before FreezeQtyPlus.
            var lockQtyPlusfStkInvChanges = stkInvChanges.Where(u => u.LockQty > 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvLockLogList = new List<StkInventoryLockLog>(); // 需要新增的锁定的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in lockQtyPlusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.LockQty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    // As in QtyPlus, the full lock amount goes to the first row. Example: lock 8
                    // on matching rows with ids 3 and 7 puts 8 on row 3, even if row 3 has only
                    // Qty 5; CheckLockQtyOverQty then rejects the batch.
                    var takeQty = leftQty;
                    var realHandleStkInvLockQty = takeQty;
                    leftQty -= takeQty;
                    // 增加库存账锁定量，并记录日志
                    changedInv.LockQty += realHandleStkInvLockQty;
                    // The lock log stores the signed change and the row's LockQty after it.
                    addInvLockLogList.Add(CreateStkInventoryLockLog(change, groupName, realHandleStkInvLockQty, changedInv.LockQty, whLoc));
                    updateInvList.Add(changedInv);
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // There is no code here to create a row, so locking stock at a key where no row
                // exists, and where no earlier pass in the batch created one, fails with the 'no
                // stock to lock' message.
                if (addInventory == null)
                {
                    throw Oops.Bah(GetInvChangeErrMessage(change, invRelInfo) + $"C[{change.LockQty}]" + L.Text["找不到库存进行锁定"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvLockLogList = addInvLockLogList
            };
        }

        /// <summary>
        /// Releases negative LockQty changes across the matching rows in ascending id order. From
        /// each row it takes at most that row's current LockQty.
        /// </summary>
        private InvChangeExecResult LockQtyMinus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            // This pass runs third, before QtyMinus, so stock freed here is available to the
            // quantity decrease in the same batch.
            var lockQtyMinusfStkInvChanges = stkInvChanges.Where(u => u.LockQty < 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvLockLogList = new List<StkInventoryLockLog>(); // 需要新增的锁定的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in lockQtyMinusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.LockQty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    if (change.LockQty < 0)
                    {
                        // Example: rows with LockQty 3 and 5 and a release of 6 take 3 from the
                        // first row and 3 from the second, leaving 0 and 2.
                        var takeQty = Math.Min(changedInv.LockQty, leftQty);
                        var realHandleStkInvLockQty = 0 - takeQty;
                        leftQty -= takeQty;
                        // 减少库存账锁定量，并记录日志
                        changedInv.LockQty += realHandleStkInvLockQty;
                        addInvLockLogList.Add(CreateStkInventoryLockLog(change, groupName, realHandleStkInvLockQty, changedInv.LockQty, whLoc));
                        updateInvList.Add(changedInv);
                    }
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // A release larger than the total lock on all matched rows fails. The message
                // shows the first matched row's LockQty from before the change.
                if (leftQty > 0)
                {
                    var failInfo = GetInvChangeErrMessage(change, invRelInfo);
                    throw Oops.Bah(failInfo + $"L[{addInventory?.LockQty ?? 0}]C[{change.LockQty}]" + L.Text["锁定数量不足"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvLockLogList = addInvLockLogList
            };
        }
        /// <summary>
        /// Adds positive PreInQty changes. The whole amount goes to the first matching row, and a
        /// zero row is created when none matches, just as in QtyPlus.
        /// </summary>
        private InvChangeExecResult PreInQtyPlus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            // PreInQtyPlus runs second, after QtyPlus, so a row QtyPlus created for the same key
            // is matched here rather than created again.
            var PreInQtyPlusfStkInvChanges = stkInvChanges.Where(u => u.PreInQty > 0).ToList();
            var addInvList = new List<StkInventory>(); // 需要新增的预入库存集合（注意：将用于修正可用数量，最终并不会保存到数据库）
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvPreInLogList = new List<StkInventoryPreInLog>(); // 需要新增的预入库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in PreInQtyPlusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                // A row created here is added to invList and addInvList, so it is inserted at the
                // end like rows that QtyPlus creates.
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                // 不存在则根据change参数新增一个库存资料（数量从0开始做增加并记录库存日志）
                if (change.PreInQty > 0 && matchInvList.Count == 0)
                {
                    var addInv = CreateZeroQtyStkInventory(change, whLoc);
                    matchInvList.Add(addInv);
                    invList.Add(addInv);
                    addInvList.Add(addInv);
                }
                decimal leftQty = Math.Abs(change.PreInQty);
                StkInventory addInventory = null;
                // AvailableQty is not recalculated in either pre-in pass, because the available
                // quantity does not depend on PreInQty.
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    var takeQty = leftQty;
                    var realHandleStkInvPreInQty = takeQty;
                    leftQty -= takeQty;
                    // 增加库存账预入库存，并记录日志
                    changedInv.PreInQty += realHandleStkInvPreInQty;
                    addInvPreInLogList.Add(CreateStkInventoryPreInLog(change, groupName, realHandleStkInvPreInQty, changedInv.PreInQty, whLoc));
                    updateInvList.Add(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // A zero row is created when none matches, and a row found by id either exists or
                // has already thrown, so the full amount is always placed. This check therefore
                // does not fire in this pass.
                if (leftQty > 0)
                {
                    var failInfo = GetInvChangeErrMessage(change, invRelInfo);
                    throw Oops.Bah(failInfo + $"P[{addInventory?.PreInQty ?? 0}]C[{change.PreInQty}]" + L.Text["预入库数量不足"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                AddInvList = addInvList,
                UpdateInvList = updateInvList,
                AddInvPreInLogList = addInvPreInLogList
            };
        }

        /// <summary>
        /// Reduces PreInQty across the matching rows in ascending id order, at most by each row's
        /// current PreInQty. This pass runs fifth, before QtyMinus.
        /// </summary>
        private InvChangeExecResult PreInQtyMinus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            var PreInQtyMinusfStkInvChanges = stkInvChanges.Where(u => u.PreInQty < 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvPreInLogList = new List<StkInventoryPreInLog>(); // 需要新增的预入库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in PreInQtyMinusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.PreInQty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    // Example: rows with PreInQty 2 and 10 and a change of -5 take 2 and then 3,
                    // leaving 0 and 7.
                    var takeQty = Math.Min(changedInv.PreInQty, leftQty);
                    var realHandleStkInvPreInQty = 0 - takeQty;
                    leftQty -= takeQty;
                    // 减少库存账预入库存，并记录日志
                    changedInv.PreInQty += realHandleStkInvPreInQty;
                    addInvPreInLogList.Add(CreateStkInventoryPreInLog(change, groupName, realHandleStkInvPreInQty, changedInv.PreInQty, whLoc));
                    updateInvList.Add(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // If the matched rows together hold less pre-in quantity than requested, the batch
                // fails. P shows the first matched row's value from before the change.
                if (leftQty > 0)
                {
                    var failInfo = GetInvChangeErrMessage(change, invRelInfo);
                    throw Oops.Bah(failInfo + $"P[{addInventory?.PreInQty ?? 0}]C[{change.PreInQty}]" + L.Text["预入库数量不足"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvPreInLogList = addInvPreInLogList
            };
        }
        /// <summary>
        /// Adds positive FreezeQty changes to the first matching row without creating rows. This
        /// pass runs last, so a freeze is checked against quantities after every other pass, and
        /// CheckLockQtyOverQty then rejects any row whose lock and freeze together exceed its Qty.
        /// </summary>
        private InvChangeExecResult FreezeQtyPlus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            var freezeQtyPlusfStkInvChanges = stkInvChanges.Where(u => u.FreezeQty > 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvFreezeLogList = new List<StkInventoryFreezeLog>(); // 需要新增的冻结的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in freezeQtyPlusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.FreezeQty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    // The full freeze amount goes to the first matched row. Example: freeze 4 on a
                    // row with Qty 10, LockQty 3 and FreezeQty 0 leaves AvailableQty 3.
                    var takeQty = leftQty;
                    var realHandleStkInvLockQty = takeQty;
                    leftQty -= takeQty;
                    // 增加库存账冻结量，并记录日志
                    changedInv.FreezeQty += realHandleStkInvLockQty;
                    addInvFreezeLogList.Add(CreateStkInventoryFreezeLog(change, groupName, realHandleStkInvLockQty, changedInv.FreezeQty, whLoc));
                    updateInvList.Add(changedInv);
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // As with locks, freezing at a key without a row fails with the 'no stock to
                // freeze' message.
                if (addInventory == null)
                {
                    throw Oops.Bah(GetInvChangeErrMessage(change, invRelInfo) + $"C[{change.FreezeQty}]" + L.Text["找不到库存进行冻结"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvFreezeLogList = addInvFreezeLogList
            };
        }

        /// <summary>
        /// Releases negative FreezeQty changes across the matching rows in ascending id order, at
        /// most by each row's current FreezeQty. This pass runs fourth, before QtyMinus, so stock
        /// unfrozen here can be shipped in the same batch.
        /// </summary>
        private InvChangeExecResult FreezeQtyMinus(List<StkInvChange> stkInvChanges, List<StkInventory> invList, string groupName, InvRelInfo invRelInfo)
        {
            var FreezeQtyMinusfStkInvChanges = stkInvChanges.Where(u => u.FreezeQty < 0).ToList();
            var updateInvList = new List<StkInventory>(); // 需要修改库存数量的集合
            var addInvFreezeLogList = new List<StkInventoryFreezeLog>(); // 需要新增的冻结的库存日志的集合
            var invChangeAndInvIdMapping = new Dictionary<StkInvChange, long>(); // 记录 库存异动记录与库存ID的映射关系 用于修改任务单执行的库存表ID（调用方）
            foreach (var change in FreezeQtyMinusfStkInvChanges)
            {
                // 获取影响的库存集合
                var whLoc = invRelInfo.WhLocs[change.WhLocId];
                List<StkInventory> matchInvList = GetMatchInvList(change, invList, whLoc);
                decimal leftQty = Math.Abs(change.FreezeQty);
                StkInventory addInventory = null;
                foreach (var changedInv in matchInvList)
                {
                    if (addInventory == null) addInventory = changedInv.Adapt<StkInventory>();
                    if (!invChangeAndInvIdMapping.ContainsKey(change))
                        invChangeAndInvIdMapping[change] = changedInv.Id;
                    if (change.FreezeQty < 0)
                    {
                        // Example: rows with FreezeQty 1 and 4 and a change of -3 take 1 and then
                        // 2, leaving 0 and 2.
                        var takeQty = Math.Min(changedInv.FreezeQty, leftQty);
                        var realHandleStkInvLockQty = 0 - takeQty;
                        leftQty -= takeQty;
                        // 减少库存账冻结量，并记录日志
                        changedInv.FreezeQty += realHandleStkInvLockQty;
                        addInvFreezeLogList.Add(CreateStkInventoryFreezeLog(change, groupName, realHandleStkInvLockQty, changedInv.FreezeQty, whLoc));
                        updateInvList.Add(changedInv);
                    }
                    changedInv.AvailableQty = CalcAvailableQty(changedInv);
                    if (leftQty == 0)
                    {
                        break;
                    }
                }
                // The message shows the first matched row's FreezeQty from before the change, next
                // to the requested change.
                if (leftQty > 0)
                {
                    var failInfo = GetInvChangeErrMessage(change, invRelInfo);
                    throw Oops.Bah(failInfo + $"L[{addInventory?.FreezeQty ?? 0}]C[{change.FreezeQty}]" + L.Text["冻结数量不足"]);
                }
            }
            return new InvChangeExecResult
            {
                InvChangeAndInvIdMapping = invChangeAndInvIdMapping,
                UpdateInvList = updateInvList,
                AddInvFreezeLogList = addInvFreezeLogList
            };
        }

        /// <summary>
        /// Example: Qty 10, LockQty 3 and FreezeQty 2 give 5. PreInQty is not counted, so stock
        /// still expected to arrive cannot be used.
        /// </summary>
        private decimal CalcAvailableQty(StkInventory inv)
        {
            return inv.Qty - inv.LockQty - inv.FreezeQty;
        }

        /// <summary>
        /// Checks that every quantity that is not zero has its matching log type, so the log
        /// creators can read the type with the null-forgiving operator. It also loads every target
        /// location once for the later lookups.
        /// </summary>
        private InvRelInfo ValidationParameterAndReturnEntity(List<StkInvChange> stkInvChanges)
        {
            var errorInfo = new List<string>();
            // The four checks are independent, so one call can report all missing log types
            // together.
            if (stkInvChanges.Any(u => u.Qty != 0 && u.InvLogType == null))
            {
                errorInfo.Add(L.Text["当 {0} 不等于 0，需要设置 {1}", nameof(StkInvChange.Qty), nameof(StkInvChange.InvLogType)]);
            }
            if (stkInvChanges.Any(u => u.LockQty != 0 && u.InvLockLogType == null))
            {
                errorInfo.Add(L.Text["当 {0} 不等于 0，需要设置 {1}", nameof(StkInvChange.LockQty), nameof(StkInvChange.InvLockLogType)]);
            }
            if (stkInvChanges.Any(u => u.PreInQty != 0 && u.InvPreInLogType == null))
            {
                errorInfo.Add(L.Text["当 {0} 不等于 0，需要设置 {1}", nameof(StkInvChange.PreInQty), nameof(StkInvChange.InvPreInLogType)]);
            }
            if (stkInvChanges.Any(u => u.FreezeQty != 0 && u.InvFreezeLogType == null))
            {
                errorInfo.Add(L.Text["当 {0} 不等于 0，需要设置 {1}", nameof(StkInvChange.FreezeQty), nameof(StkInvChange.InvFreezeLogType)]);
            }

            // The WITH(NOLOCK) table hint reads the location table without taking shared locks, in
            // the SQL Server style. Only ids named in WhLocId are loaded; SourceWhLocId values are
            // not part of this query.
            var whLocs = Rep.Context.Queryable<BdWhLoc>().Where(u => stkInvChanges.Select(p => p.WhLocId).Distinct().Contains(u.Id))
                .With("WITH(NOLOCK) ")
                .ToList().ToDictionary(u => u.Id, u => u);
            foreach (var change in stkInvChanges)
            {
                // Each change with an unknown location adds its own message, so the same missing
                // id appears once for each change that uses it.
                if ((whLocs.TryGetValue(change.WhLocId, out var whLoc) ? whLoc : null) == null)
                {
                    errorInfo.Add(L.Text["库位Id：{0} 不存在", change.WhLocId]);
                }
            }
            if (errorInfo.Count > 0)
            {
                // All collected messages are joined into one ArgumentException, so the caller sees
                // every problem at once rather than only the first.
                throw new ArgumentException(string.Join(", ", errorInfo));
            }
            return new InvRelInfo
            {
                WhLocs = whLocs
            };
        }

        /// <summary>
        /// 创建一条数量为0的库存账记录
        /// </summary>
        /// <returns></returns>
        private StkInventory CreateZeroQtyStkInventory(StkInvChange change, BdWhLoc whLoc)
        {
            // The id is generated here with the Yitter id generator instead of by the database, so
            // the mapping can return it before the insert. Warehouse and area are taken from the
            // location. Audit fields are set later in UpdateInventory.
            var addInv = new StkInventory
            {
                Id = Yitter.IdGenerator.YitIdHelper.NextId(),
                MaterialId = change.MaterialId,
                BatchNo = change.BatchNo,
                ProduceDate = change.ProduceDate,
                ExpiryDate = change.ExpiryDate,
                OwnerId = change.OwnerId,
                AuxPropValueId = change.AuxPropValueId,
                WarehouseId = whLoc.WarehouseId,
                WhAreaId = whLoc.WhAreaId,
                WhLocId = change.WhLocId,
                ContainerId = change.ContainerId,
                Qty = 0,
                LockQty = 0,
                PreInQty = 0,
                AvailableQty = 0,
                UnitId = change.UnitId,
            };
            return addInv;
        }

        /// <summary>
        /// Builds the quantity log for one applied step. Qty is the signed amount and UpdatedQty
        /// the row's Qty after it. The source location, when given, adds its area and id, which the
        /// rollback carries back into the change it builds.
        /// </summary>
        private StkInventoryLog CreateStkInventoryLog(
            StkInvChange change,
            string groupName,
            decimal realHandleQty,
            decimal updatedQty,
            BdWhLoc whLoc,
            BdWhLoc sourceWhLoc)
        {
            // UserManager is resolved for each log to set the tenant. The inventory rows, by
            // contrast, keep any TenantId they already have.
            var userManager = ServiceProvider.GetService<UserManager>();
            var inventoryLog = new StkInventoryLog
            {
                Id = Yitter.IdGenerator.YitIdHelper.NextId(),
                InvLogType = change.InvLogType!.Value,
                MaterialId = change.MaterialId,
                BatchNo = change.BatchNo,
                ProduceDate = change.ProduceDate,
                ExpiryDate = change.ExpiryDate,
                Qty = realHandleQty,
                UpdatedQty = updatedQty,
                OwnerId = change.OwnerId,
                AuxPropValueId = change.AuxPropValueId,
                WarehouseId = whLoc.WarehouseId,
                WhAreaId = whLoc.WhAreaId,
                WhLocId = change.WhLocId,
                ContainerId = change.ContainerId,
                UnitId = change.UnitId,
                SourceWhAreaId = sourceWhLoc?.WhAreaId,
                SourceWhLocId = change.SourceWhLocId,
                RelBillKey = change.RelBillKey,
                RelBillNo = change.RelBillNo,
                RelBillType = change.RelBillType,
                RelSeq = change.RelSeq,
                RelBillId = change.RelBillId,
                RelBillEntryId = change.RelBillEntryId,
                RelSourceBillNo = change.RelSourceBillNo,
                RelTaskId = change.RelTaskId,
                GroupName = groupName,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                TenantId = userManager.TenantId,
                IsDelete = false
            };
            return inventoryLog;
        }

        /// <summary>
        /// Same fields as the quantity log without the source location. InvLockLogType was checked
        /// for every change with non-zero LockQty.
        /// </summary>
        private StkInventoryLockLog CreateStkInventoryLockLog(
            StkInvChange change,
            string groupName,
            decimal realHandleQty,
            decimal updatedQty,
            BdWhLoc whLoc)
        {
            var userManager = ServiceProvider.GetService<UserManager>();
            var lockLog = new StkInventoryLockLog
            {
                Id = Yitter.IdGenerator.YitIdHelper.NextId(),
                InvLockLogType = change.InvLockLogType!.Value,
                MaterialId = change.MaterialId,
                BatchNo = change.BatchNo,
                ProduceDate = change.ProduceDate,
                ExpiryDate = change.ExpiryDate,
                Qty = realHandleQty,
                UpdatedQty = updatedQty,
                OwnerId = change.OwnerId,
                AuxPropValueId = change.AuxPropValueId,
                WarehouseId = whLoc.WarehouseId,
                WhAreaId = whLoc.WhAreaId,
                WhLocId = change.WhLocId,
                ContainerId = change.ContainerId,
                UnitId = change.UnitId,
                RelBillKey = change.RelBillKey,
                RelBillNo = change.RelBillNo,
                RelBillType = change.RelBillType,
                RelSeq = change.RelSeq,
                RelBillId = change.RelBillId,
                RelBillEntryId = change.RelBillEntryId,
                RelSourceBillNo = change.RelSourceBillNo,
                RelTaskId = change.RelTaskId,
                GroupName = groupName,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                TenantId = userManager.TenantId,
                IsDelete = false
            };
            return lockLog;
        }

        /// <summary>
        /// Pre-in counterpart of the lock log; UpdatedQty is the row's PreInQty after the step.
        /// </summary>
        private StkInventoryPreInLog CreateStkInventoryPreInLog(
            StkInvChange change,
            string groupName,
            decimal realHandleQty,
            decimal updatedQty,
            BdWhLoc whLoc)
        {
            var userManager = ServiceProvider.GetService<UserManager>();
            var preInLog = new StkInventoryPreInLog
            {
                Id = Yitter.IdGenerator.YitIdHelper.NextId(),
                InvPreInLogType = change.InvPreInLogType!.Value,
                MaterialId = change.MaterialId,
                BatchNo = change.BatchNo,
                ProduceDate = change.ProduceDate,
                ExpiryDate = change.ExpiryDate,
                Qty = realHandleQty,
                UpdatedQty = updatedQty,
                OwnerId = change.OwnerId,
                AuxPropValueId = change.AuxPropValueId,
                WarehouseId = whLoc.WarehouseId,
                WhAreaId = whLoc.WhAreaId,
                WhLocId = change.WhLocId,
                ContainerId = change.ContainerId,
                UnitId = change.UnitId,
                RelBillKey = change.RelBillKey,
                RelBillNo = change.RelBillNo,
                RelBillType = change.RelBillType,
                RelSeq = change.RelSeq,
                RelBillId = change.RelBillId,
                RelBillEntryId = change.RelBillEntryId,
                RelSourceBillNo = change.RelSourceBillNo,
                RelTaskId = change.RelTaskId,
                GroupName = groupName,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                TenantId = userManager.TenantId,
                IsDelete = false
            };
            return preInLog;
        }

        /// <summary>
        /// Freeze counterpart of the lock log. RelTaskId is not copied here, which is why
        /// RollbackInventoryByTaskId cannot find freeze logs by task.
        /// </summary>
        private StkInventoryFreezeLog CreateStkInventoryFreezeLog(
            StkInvChange change,
            string groupName,
            decimal realHandleQty,
            decimal updatedQty,
            BdWhLoc whLoc)
        {
            var userManager = ServiceProvider.GetService<UserManager>();
            var lockLog = new StkInventoryFreezeLog
            {
                Id = Yitter.IdGenerator.YitIdHelper.NextId(),
                InvFreezeLogType = change.InvFreezeLogType!.Value,
                MaterialId = change.MaterialId,
                BatchNo = change.BatchNo,
                ProduceDate = change.ProduceDate,
                ExpiryDate = change.ExpiryDate,
                Qty = realHandleQty,
                UpdatedQty = updatedQty,
                OwnerId = change.OwnerId,
                AuxPropValueId = change.AuxPropValueId,
                WarehouseId = whLoc.WarehouseId,
                WhAreaId = whLoc.WhAreaId,
                WhLocId = change.WhLocId,
                ContainerId = change.ContainerId,
                UnitId = change.UnitId,
                RelBillKey = change.RelBillKey,
                RelBillNo = change.RelBillNo,
                RelBillType = change.RelBillType,
                RelSeq = change.RelSeq,
                RelBillId = change.RelBillId,
                RelBillEntryId = change.RelBillEntryId,
                RelSourceBillNo = change.RelSourceBillNo,
                GroupName = groupName,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
                TenantId = userManager.TenantId,
                IsDelete = false
            };
            return lockLog;
        }

        /// <summary>
        /// Undoes every quantity, lock and pre-in log written for one task id. Freeze logs are not
        /// part of this rollback.
        /// </summary>
        [NonAction]
        public void RollbackInventoryByTaskId(long taskId)
        {
            // If the query returns no entries, All is true on the empty list and the method
            // returns without doing anything, so an unknown task id is ignored silently.
            var task = Rep.Change<StkTaskEntry>().GetList(u => u.Id == taskId);
            // 纯虚拟库存单不产生库存数据
            if (task.All(u => u.SrcWhLocId == null && u.DestWhLocId == null))
            {
                return;
            }
            // Logs are selected by RelTaskId alone, regardless of their group name, so every step
            // the task caused is reversed together.
            var invLogs = Rep.Change<StkInventoryLog>().GetList(u => u.RelTaskId == taskId);
            var invLockLogs = Rep.Change<StkInventoryLockLog>().GetList(u => u.RelTaskId == taskId);
            var invPreInLogs = Rep.Change<StkInventoryPreInLog>().GetList(u => u.RelTaskId == taskId);
            // 冻结日志没有关联任务创建的日志
            var invFreezeLogs = new List<StkInventoryFreezeLog>();
            InnerRollbackInventory(invLogs, invLockLogs, invPreInLogs, invFreezeLogs);
        }

        /// <summary>
        /// Undoes all four kinds of log written for one bill within one group name, so a bill that
        /// changed stock in several named steps can undo them one at a time.
        /// </summary>
        [NonAction]
        public void RollbackInventory(string relBillKey, long relBillId, string groupName)
        {
            var invLogs = Rep.Change<StkInventoryLog>().GetList(u => u.RelBillKey == relBillKey && u.RelBillId == relBillId && u.GroupName == groupName);
            var invLockLogs = Rep.Change<StkInventoryLockLog>().GetList(u => u.RelBillKey == relBillKey && u.RelBillId == relBillId && u.GroupName == groupName);
            var invPreInLogs = Rep.Change<StkInventoryPreInLog>().GetList(u => u.RelBillKey == relBillKey && u.RelBillId == relBillId && u.GroupName == groupName);
            var invFreezeLogs = Rep.Change<StkInventoryFreezeLog>().GetList(u => u.RelBillKey == relBillKey && u.RelBillId == relBillId && u.GroupName == groupName);
            InnerRollbackInventory(invLogs, invLockLogs, invPreInLogs, invFreezeLogs);
        }

        /// <summary>
        /// Turns the given logs into opposite changes, applies them, archives the originals and
        /// deletes them, all in one transaction. Any failure is logged and rethrown.
        /// </summary>
        private void InnerRollbackInventory(
            List<StkInventoryLog> invLogs,
            List<StkInventoryLockLog> invLockLogs,
            List<StkInventoryPreInLog> invPreInLogs,
            List<StkInventoryFreezeLog> invFreezeLogs)
        {
            try
            {
                // Having nothing to undo is an error and not a silent no-op, so a second rollback
                // of the same bill or task fails because the first one already deleted its logs.
                if (invLogs.Count == 0 && invLockLogs.Count == 0 && invPreInLogs.Count == 0 && invFreezeLogs.Count == 0)
                {
                    throw Oops.Bah(StkErrorCode.StkInventory1001);
                }
                // The transaction is opened here, so the UpdateInventory call below joins it and
                // its writes commit or roll back together with the archive and delete steps.
                using (var tran = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran()))
                {
                    var stkInvChanges = new List<StkInvChange>();
                    // Each quantity log becomes a change with the opposite sign. Example: a
                    // shipment logged as -8 gives +8, which QtyPlus adds back; a receipt of +8
                    // gives -8, which QtyMinus can take only from free stock.
                    stkInvChanges.AddRange(invLogs.Select(u =>
                    new StkInvChange
                    {
                        InvLogType = u.InvLogType,
                        MaterialId = u.MaterialId,
                        BatchNo = u.BatchNo,
                        ProduceDate = u.ProduceDate,
                        ExpiryDate = u.ExpiryDate,
                        Qty = -u.Qty,
                        UnitId = u.UnitId,
                        WhLocId = u.WhLocId,
                        SourceWhLocId = u.SourceWhLocId,
                        ContainerId = u.ContainerId,
                        OwnerId = u.OwnerId,
                        AuxPropValueId = u.AuxPropValueId,
                        RelBillKey = u.RelBillKey,
                        RelBillNo = u.RelBillNo,
                        RelBillType = u.RelBillType,
                        RelSeq = u.RelSeq,
                        RelBillId = u.RelBillId,
                        RelBillEntryId = u.RelBillEntryId,
                        RelSourceBillNo = u.RelSourceBillNo,
                        RelTaskId = u.RelTaskId
                    }));
                    // Lock logs become LockQty changes of the opposite sign. A logged lock of +5
                    // becomes a release of 5, which runs before QtyMinus in UpdateInventory.
                    stkInvChanges.AddRange(invLockLogs.Select(u =>
                    new StkInvChange
                    {
                        InvLockLogType = u.InvLockLogType,
                        MaterialId = u.MaterialId,
                        BatchNo = u.BatchNo,
                        ProduceDate = u.ProduceDate,
                        ExpiryDate = u.ExpiryDate,
                        LockQty = -u.Qty,
                        UnitId = u.UnitId,
                        WhLocId = u.WhLocId,
                        ContainerId = u.ContainerId,
                        OwnerId = u.OwnerId,
                        AuxPropValueId = u.AuxPropValueId,
                        RelBillKey = u.RelBillKey,
                        RelBillNo = u.RelBillNo,
                        RelBillType = u.RelBillType,
                        RelSeq = u.RelSeq,
                        RelBillId = u.RelBillId,
                        RelBillEntryId = u.RelBillEntryId,
                        RelSourceBillNo = u.RelSourceBillNo,
                        RelTaskId = u.RelTaskId
                    }));
                    // Pre-in logs are negated the same way and go through the pre-in passes.
                    stkInvChanges.AddRange(invPreInLogs.Select(u =>
                    new StkInvChange
                    {
                        InvPreInLogType = u.InvPreInLogType,
                        MaterialId = u.MaterialId,
                        BatchNo = u.BatchNo,
                        ProduceDate = u.ProduceDate,
                        ExpiryDate = u.ExpiryDate,
                        PreInQty = -u.Qty,
                        UnitId = u.UnitId,
                        WhLocId = u.WhLocId,
                        ContainerId = u.ContainerId,
                        OwnerId = u.OwnerId,
                        AuxPropValueId = u.AuxPropValueId,
                        RelBillKey = u.RelBillKey,
                        RelBillNo = u.RelBillNo,
                        RelBillType = u.RelBillType,
                        RelSeq = u.RelSeq,
                        RelBillId = u.RelBillId,
                        RelBillEntryId = u.RelBillEntryId,
                        RelSourceBillNo = u.RelSourceBillNo,
                        RelTaskId = u.RelTaskId
                    }));
                    // Freeze logs are negated into FreezeQty changes. Unlike the other three, they
                    // carry no RelTaskId.
                    stkInvChanges.AddRange(invFreezeLogs.Select(u =>
                    new StkInvChange
                    {
                        InvFreezeLogType = u.InvFreezeLogType,
                        MaterialId = u.MaterialId,
                        BatchNo = u.BatchNo,
                        ProduceDate = u.ProduceDate,
                        ExpiryDate = u.ExpiryDate,
                        FreezeQty = -u.Qty,
                        UnitId = u.UnitId,
                        WhLocId = u.WhLocId,
                        ContainerId = u.ContainerId,
                        OwnerId = u.OwnerId,
                        AuxPropValueId = u.AuxPropValueId,
                        RelBillKey = u.RelBillKey,
                        RelBillNo = u.RelBillNo,
                        RelBillType = u.RelBillType,
                        RelSeq = u.RelSeq,
                        RelBillId = u.RelBillId,
                        RelBillEntryId = u.RelBillEntryId,
                        RelSourceBillNo = u.RelSourceBillNo
                    }));
                    // 引起库存账相应的增减
                    UpdateInventory(stkInvChanges, "回滚", isNormal: false);
                    // Each original log is copied into its rollback table with Mapster before it
                    // is deleted, so the history is kept while the live log tables show only
                    // changes still in effect.
                    Rep.Context.Insertable(invLogs.Select(u => u.Adapt<StkInventoryLogRollback>()).ToList()).ExecuteCommand();
                    Rep.Context.Insertable(invLockLogs.Select(u => u.Adapt<StkInventoryLockLogRollback>()).ToList()).ExecuteCommand();
                    Rep.Context.Insertable(invPreInLogs.Select(u => u.Adapt<StkInventoryPreInLogRollback>()).ToList()).ExecuteCommand();
                    Rep.Context.Insertable(invFreezeLogs.Select(u => u.Adapt<StkInventoryFreezeLogRollback>()).ToList()).ExecuteCommand();
                    // Deleting the originals is what makes a repeated rollback hit the empty-log
                    // error above.
                    Rep.Context.Deleteable(invLogs).ExecuteCommand();
                    Rep.Context.Deleteable(invLockLogs).ExecuteCommand();
                    Rep.Context.Deleteable(invPreInLogs).ExecuteCommand();
                    Rep.Context.Deleteable(invFreezeLogs).ExecuteCommand();
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown with throw, which keeps the original
                // stack trace for the caller.
                this.Logger.LogError(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 获取锁定库存对应的单据信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getLockQtyBillInfo")]
        public virtual async Task<List<Dictionary<string, object>>> GetLockQtyBillInfo([FromQuery] IdInput input)
        {
            // 基于内部关系表查询涉及的单据信息
            var taskLockInv = await Rep.Context.Queryable<StkTaskEntry>()
                .LeftJoin<StkTask>((te, t) => te.Id == t.Id)
                .Where((te, t) => te.RelLockInvId == input.Id && (te.EntryStatus == StkTaskEntryStatus.Unexec || te.EntryStatus == StkTaskEntryStatus.Executing))
                .Select((te, t) => new
                {
                    te.Id,
                    te.EntryId,
                    t.BillNo,
                    te.Seq,
                    t.SrcBillNo,
                    te.SrcBillEntrySeq,
                    LockQty = te.RemainExecQty
                })
                .ToDictionaryListAsync();
            // Lists task entries that still hold a lock on this inventory row, that is entries not
            // yet run or still running whose RelLockInvId is the row's id. Each entry's remaining
            // execution quantity is reported as its LockQty.
            return taskLockInv;
        }

        /// <summary>
        /// 推冻结单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("pushFreeze")]
        public StkFreeze PushFreeze(IdsInput input)
        {
            // Loads the selected rows with their navigation properties so that the draft bill
            // entries can carry the related objects as well as their ids.
            var items = Rep.AsQueryable().IncludeNavCol().Where(u => input.Ids.Contains(u.Id)).ToList();
            if (items.Count == 0)
            {
                throw Oops.Bah(StkErrorCode.StkInventory1003);
            }
            // A freeze bill has one warehouse in its header, so rows from more than one warehouse
            // cannot share one bill.
            if (items.Select(u => u.WarehouseId).Distinct().Count() > 1)
            {
                throw Oops.Bah(StkErrorCode.StkInventory1004);
            }
            // The header's warehouse comes from the first row; the check above makes it the same
            // for every row.
            var firstInv = items.First();
            var stkFreeze = new StkFreeze
            {
                DocumentStatus = DocumentStatus.Incomplete,
                Date = DateTime.Now.Date,
                BillType = "KCDJD",
                WarehouseId = firstInv.WarehouseId,
                Warehouse = firstInv.Warehouse,
                DepartmentId = null,
                Department = null,
                Memo = null,
                PushFlag = PushFlag.NotPush,
                Entries = []
            };
            // The returned bill is only a draft built in memory; nothing is saved here. Each entry
            // is numbered by its position, 1 to n in the order the rows were loaded.
            foreach (var entryInventory in items)
            {
                StkFreezeEntry newEntry = new()
                {
                    Seq = stkFreeze.Entries.Count + 1,
                    EsEntryId = null,
                    MaterialId = entryInventory.MaterialId,
                    Material = entryInventory.Material,
                    BatchNo = entryInventory.BatchNo,
                    BatchFile = entryInventory.BatchFile,
                    ProduceDate = entryInventory.ProduceDate,
                    ExpiryDate = entryInventory.ExpiryDate,
                    WhAreaId = entryInventory.WhAreaId,
                    WhArea = entryInventory.WhArea,
                    WhLocId = entryInventory.WhLocId,
                    WhLoc = entryInventory.WhLoc,
                    Qty = entryInventory.AvailableQty,
                    UnitId = entryInventory.UnitId,
                    Unit = entryInventory.Unit,
                    OwnerId = entryInventory.OwnerId,
                    Owner = entryInventory.Owner,
                    AuxPropValueId = entryInventory.AuxPropValueId,
                    AuxPropValue = entryInventory.AuxPropValue,
                    SrcBillKey = null,
                    SrcBillNo = null,
                    SrcBillEntrySeq = null,
                    SrcBillId = null,
                    SrcBillEntryId = null,
                    EntryMemo = null
                };
                stkFreeze.Entries.Add(newEntry);
            }
            return stkFreeze;
        }

        /// <summary>
        /// 根据ID获取库存账信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("getStkInventory")]
        public async Task<List<StkInventory>> GetStkInventory(IdsInput input)
        {
            // Ids with no matching row are simply left out, so the result may be shorter than the
            // input.
            var items = await Rep.AsQueryable().IncludeNavCol().Where(u => input.Ids.Contains(u.Id)).ToListAsync();
            return items;
        }
        #endregion

        /// <summary>
        /// Lookup data from the validation step that all passes share, so locations are read from
        /// the database once per batch.
        /// </summary>
        private class InvRelInfo
        {
            public Dictionary<long, BdWhLoc> WhLocs { get; set; }
        }
        /// <summary>
        /// One pass's output. Every list starts empty, so UpdateInventory can merge all eight
        /// results with SelectMany even when a pass fills only some of the lists.
        /// </summary>
        private class InvChangeExecResult
        {
            public Dictionary<StkInvChange, long> InvChangeAndInvIdMapping { get; set; } = [];
            public List<StkInventoryLog> AddInvLogList { get; set; } = [];
            public List<StkInventoryLockLog> AddInvLockLogList { get; set; } = [];
            public List<StkInventoryPreInLog> AddInvPreInLogList { get; set; } = [];
            public List<StkInventoryFreezeLog> AddInvFreezeLogList { get; set; } = [];
            public List<StkInventory> AddInvList { get; set; } = [];
            public List<StkInventory> UpdateInvList { get; set; } = [];
        }
    }
}
