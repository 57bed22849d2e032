/*
 * Exposes freeze-log records as a query-only API built on the shared Lanvirex base service for
 * this entity. The add and update overrides stay callable from code but are hidden from the
 * dynamic API. Delete, import and import-template are both hidden and throw. The custom query is
 * shaped by three overrides: a fixed set of default search fields, a fixed list of default display
 * columns, and a pre-page hook. That hook applies warehouse, warehouse-area and owner filters to
 * the query before handing it on to the base class.
 */
using Admin.NET.Core.Service;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// 冻结流水服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "StkInventoryFreezeLog", Order = 100)]
    public class StkInventoryFreezeLogService : LanvirexBaseService<StkInventoryFreezeLog>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// The constructor only forwards the service provider and the repository to the base class,
        /// which then serves every query this class customises.
        /// </summary>
        public StkInventoryFreezeLogService(IServiceProvider serviceProvider, SqlSugarRepository<StkInventoryFreezeLog> rep)
            : base(serviceProvider, rep)
        {
        }

        #region 不需要的 API

        /// <summary>
        /// NonAction keeps this method off the generated HTTP surface, while other services can
        /// still call it directly.
        /// </summary>
        [NonAction]
        public override Task<long> AddAsync(StkInventoryFreezeLog input)
        {
            // Delegating unchanged means in-code inserts keep whatever behaviour the base class
            // gives them.
            return base.AddAsync(input);
        }

        /// <summary>
        /// Hidden from the API like AddAsync, so updates can only come from server-side callers.
        /// </summary>
        [NonAction]
        public override Task UpdateAsync(StkInventoryFreezeLog input)
        {
            // Passes straight through to the base update, so nothing specific to freeze logs is
            // added here.
            return base.UpdateAsync(input);
        }

        /// <summary>
        /// Hidden from the API, and it also throws if called in code, so freeze-log rows cannot be
        /// removed through this service at all.
        /// </summary>
        [NonAction]
        public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Import is cut off both ways, since it is hidden from routing and throws if invoked.
        /// </summary>
        [NonAction]
        public override Task Import(IFormFile file)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is no import template to download, which matches Import being unsupported.
        /// </summary>
        [NonAction]
        public override Task<FileContentResult> ImportTemplate()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// 重写自定义查询的默认检索项
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <returns></returns>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // The columnInfos argument is ignored, so the same 16 search fields are offered
            // regardless of the metadata passed in.
            return new()
            {
                new LiteSearchColumn()
                {
                    // This is the only field searched by exact Equals through a select control.
                    // The other 15 fields use Like matching with free-text input.
                    FieldName = "InvFreezeLogType",
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
                new LiteSearchColumn()
                {
                    FieldName = "RelBillNo",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "MaterialNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "MaterialName",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "BatchNo",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "OwnerNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "OwnerName",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WarehouseNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WarehouseName",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WhAreaNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WhAreaName",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WhLocNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "WhLocName",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "ContainerNumber",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "RelBillType",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn()
                {
                    FieldName = "RelSourceBillNo",
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
            };
        }

        /// <summary>
        /// 重写自定义查询的默认显示列
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <returns></returns>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // There are 27 default columns, and columnInfos is again unused. RelBillType can be
            // searched but is not shown by default, while RelSeq, the dates, the quantities, the
            // units and the aux-prop values are shown but have no default search field.
            return new()
            {
                "InvFreezeLogType",
                "RelBillNo",
                "RelSeq",
                "MaterialNumber",
                "MaterialName",
                "BatchNo",
                "ProduceDate",
                "ExpiryDate",
                "Qty",
                "UpdatedQty",
                "UnitNumber",
                "UnitName",
                "OwnerNumber",
                "OwnerName",
                "AuxPropValueNumber",
                "AuxPropValueName",
                "WarehouseNumber",
                "WarehouseName",
                "WhAreaNumber",
                "WhAreaName",
                "WhLocNumber",
                "WhLocName",
                "ContainerNumber",
                "RelSourceBillNo",
                "CreateTime",
                "CreateUserName",
                "GroupName",
            };
        }


        /// <summary>
        /// 重写自定义分页查询前的操作
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <param name="input"></param>
        /// <param name="query"></param>
        protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
        {
            // Each filter extension receives the query, the column metadata, the service provider
            // and the name of the id column it acts on, here WarehouseId.
            query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
            // The same pattern is applied to the warehouse-area id column.
            query.AddWhAreaFilter(columnInfos, ServiceProvider, "WhAreaId");
            // The same pattern is applied to the owner id column.
            query.AddOwnerFilter(columnInfos, ServiceProvider, "OwnerId");
            // The base hook runs last, so it receives the query with all three filters already
            // added.
            base.BeforeCustomQueryPage(columnInfos, input, query);
        }
    }
}
