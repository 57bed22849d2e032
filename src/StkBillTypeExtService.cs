/*
 * Stores per-bill-type extension settings as JSON in StkBillTypeExt rows that share their Id with
 * the owning StkBillType. The read endpoints and GetExtList go through GetOrCreateExt. When no row
 * exists, it inserts one holding the serialized default of the requested settings type, then
 * deserializes SettingJson into that type. Save only updates an existing row, so a row must first
 * have been created by one of the read paths. The stored JSON carries no type marker, and each
 * endpoint deserializes it into its own settings class.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// 单据类型拓展服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "StkBillTypeExt", Order = 100)]
    public class StkBillTypeExtService : IDynamicApiController, ITransient
    {
        /// <summary>
        /// Repository for extension rows; its Context is also used to query StkBillType and to join
        /// the two tables.
        /// </summary>
        public SqlSugarRepository<StkBillTypeExt> Rep { get; }
        protected IServiceProvider ServiceProvider { get; }

        public StkBillTypeExtService(IServiceProvider serviceProvider,SqlSugarRepository<StkBillTypeExt> rep)
        {
            ServiceProvider = serviceProvider;
            Rep = rep;
        }


        /// <summary>
        /// 保存单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        [HttpPost("save")]
        public async Task Save(StkBillTypeExt input)
        {
            // Looks up the stored row by the input Id; a missing row raises Base1000 with that Id
            // instead of being inserted, since rows are only created by GetOrCreateExt.
            var data = await Rep.AsQueryable().FirstAsync(u => u.Id == input.Id);
            if (data == null)
                throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
            // Mapster copies the input's values onto the loaded entity, which is then written
            // back, so SettingJson comes from the request as sent.
            input.Adapt(data);
            await Rep.UpdateAsync(data);
        }

        /// <summary>
        /// 获取对象拓展设置，获取不到创建默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        private async Task<T> GetOrCreateExt<T>(long id)
        {
            // The left join keeps the bill type even when it has no extension row, so only a
            // missing bill type throws below, while a missing extension falls through to be
            // created.
            var ret = await Rep.Context.Queryable<StkBillType>().LeftJoin<StkBillTypeExt>((t, te) => t.Id == te.Id)
                .Where((t, te) => t.Id == id)
                .Select((t, te) => new
                {
                    t,
                    te,
                }).FirstAsync();
            if (ret == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            return await GetOrCreateExt<T>(ret.t, ret.te);
        }

        private async Task<T> GetOrCreateExt<T>(StkBillType billType, StkBillTypeExt billTypeExt)
        {
            // A null extension, or one whose Id is 0, counts as absent and is replaced by a new
            // row.
            if (billTypeExt == null || billTypeExt.Id == 0)
            {
                // The new row reuses the bill type's Id and TenantId to keep the one-to-one key;
                // its SettingJson is a default-constructed T serialized, so T needs a public
                // parameterless constructor.
                billTypeExt = new StkBillTypeExt()
                {
                    Id = billType.Id,
                    TenantId = billType.TenantId,
                    SettingJson = JSON.Serialize(Activator.CreateInstance(Type.GetType(typeof(T).FullName))),
                };
                // A read can therefore write to the database; later reads for the same bill type
                // find this row instead of inserting again.
                await Rep.InsertAsync(billTypeExt);
            }

            // Fresh and stored rows both pass through deserialization, so callers get a new T
            // built from the JSON, never the entity itself.
            return JSON.Deserialize<T>(billTypeExt.SettingJson);
        }

        /// <summary>
        /// 根据模型标识批量获取拓展列表
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        [NonAction]
        public async Task<List<(StkBillType billType, T billTypeExt)>> GetExtList<T>(string entityName)
        {
            // All bill types whose EntityName matches, with their navigation columns loaded.
            var billTypeList = await Rep.Context.Queryable<StkBillType>().IncludeNavCol()
                .Where(u=>u.EntityName == entityName).ToListAsync();
            // Existing extension rows are fetched in one query by the bill types' Ids; with no
            // matching bill types the Id list is empty and so is the result.
            var billTypeExtDataList = await Rep.AsQueryable().Where(u => billTypeList.Select(p => p.Id).Contains(u.Id)).ToListAsync();
            var billTypeExtList = new List<(StkBillType billType, T billTypeExt)>();
            foreach (var billType in billTypeList)
            {
                // Rows are matched by the shared Id; each unmatched bill type gets a default row
                // inserted, one insert per missing extension, in list order.
                var billTypeExt = billTypeExtDataList.FirstOrDefault(u => u.Id == billType.Id);
                billTypeExtList.Add((billType, await GetOrCreateExt<T>(billType, billTypeExt)));
            }

            return billTypeExtList;
        }

        /// <summary>
        /// 获取入库通知单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkInNotice")]
        public Task<StkBillTypeExtStkInNotice> GetExtStkInNotice([FromQuery] IdInput input)
        {
            // input.Id is nullable, so .Value throws InvalidOperationException when the query
            // carries no Id.
            return GetOrCreateExt<StkBillTypeExtStkInNotice>(input.Id.Value);
        }

        /// <summary>
        /// 获取收料单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkReceive")]
        public Task<StkBillTypeExtStkReceive> GetExtStkReceive([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkReceive>(input.Id.Value);
        }

        /// <summary>
        /// 获取入库单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkInStock")]
        public Task<StkBillTypeExtStkInStock> GetExtStkInStock([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkInStock>(input.Id.Value);
        }

        /// <summary>
        /// 获取出库通知单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkOutNotice")]
        public Task<StkBillTypeExtStkOutNotice> GetExtStkOutNotice([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkOutNotice>(input.Id.Value);
        }

        /// <summary>
        /// 获取出库单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkOutStock")]
        public Task<StkBillTypeExtStkOutStock> GetExtStkOutStock([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkOutStock>(input.Id.Value);
        }

        /// <summary>
        /// 获取调拨通知单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkTransferNotice")]
        public Task<StkBillTypeExtStkTransferNotice> GetExtStkTransferNotice([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkTransferNotice>(input.Id.Value);
        }

        /// <summary>
        /// 获取调拨单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkTransfer")]
        public Task<StkBillTypeExtStkTransfer> GetExtStkTransfer([FromQuery] IdInput input)
        {
            return GetOrCreateExt<StkBillTypeExtStkTransfer>(input.Id.Value);
        }


        /// <summary>
        /// 获取盘点单单据类型拓展
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("getExtStkAdjustment")]
        public Task<StkBillTypeExtStkAdjustment> GetExtStkAdjustment([FromQuery] IdInput input)
        {
            // As with the other getters, the settings class is fixed by the endpoint, not by
            // anything stored in the row.
            return GetOrCreateExt<StkBillTypeExtStkAdjustment>(input.Id.Value);
        }
    }
}
