/*
 * Stores each role's granted warehouses and storage areas, and gives each user's warehouse and
 * area ids through caches that last one day. SaveRoleWhArea replaces both sets for a role. It
 * keeps only requested areas that belong to a granted warehouse, then clears both cache keys for
 * every user who holds the role. The per-user lookups merge the grants of all the user's roles. A
 * user with no grants gets the single value -1. That result is cached under
 * "stk_user_warehouse:{userId}" or "stk_user_whArea:{userId}".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application
{
    public class StkRoleWhAreaInput
    {
        public long RoleId { get; set; }

        public List<long> WarehouseIds { get; set; }

        public List<long> WhAreaIds { get; set; }
    }

    public class StkRoleWhAreaOutput
    {
        public List<long> WarehouseIds { get; set; }

        public List<long> WhAreaIds { get; set; }
    }

    [ApiDescriptionSettings("默认业务分组", Name = "StkRoleWhArea", Order = 100)]
    public class StkRoleWhAreaService : IDynamicApiController, ITransient
    {
        protected SqlSugarRepository<StkRoleWarehouse> RoleWarehouseRep { get; }

        protected SqlSugarRepository<StkRoleWhArea> RoleWhAreaRep { get; }
        protected SqlSugarRepository<BdWhArea> WhAreaRep { get; }

        protected SysUserRoleService UserRoleService { get; }

        protected SysCacheService CacheService { get; }

        protected IServiceProvider ServiceProvider { get; }

        public StkRoleWhAreaService(
            IServiceProvider serviceProvider
        )
        {
            // Takes every dependency from the provider when the service is built. The provider is
            // kept so the current-user methods can resolve UserManager later.
            RoleWarehouseRep = serviceProvider.GetService<SqlSugarRepository<StkRoleWarehouse>>();
            RoleWhAreaRep = serviceProvider.GetService<SqlSugarRepository<StkRoleWhArea>>();
            WhAreaRep = serviceProvider.GetService<SqlSugarRepository<BdWhArea>>();
            UserRoleService = serviceProvider.GetService<SysUserRoleService>();
            CacheService = serviceProvider.GetService<SysCacheService>();
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 角色库区授权
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet("getRoleWhArea")]
        public async Task<StkRoleWhAreaOutput> GetRoleWhArea([FromQuery] long roleId)
        {
            // Reads the role's warehouse grants and area grants separately, and gives empty lists
            // when there are none.
            var roleWarehouseList = await RoleWarehouseRep.GetListAsync(u => u.RoleId == roleId);
            var roleWarehouseIdList = roleWarehouseList.Select(u => u.WarehouseId).ToList();

            var roleWhAreaList = (await RoleWhAreaRep.GetListAsync(u => u.RoleId == roleId)).Select(u => u.WhAreaId).ToList();

            return new StkRoleWhAreaOutput
            {
                WarehouseIds = roleWarehouseIdList,
                WhAreaIds = roleWhAreaList,
            };
        }

        /// <summary>
        /// 保存角色库区授权
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("saveRoleWhArea")]
        [UnitOfWork]
        public async Task SaveRoleWhArea(StkRoleWhAreaInput input)
        {
            // Drops ids of zero or less, which also keeps the lookup's -1 marker out of the stored
            // rows. A null WarehouseIds throws.
            var warehouseIds = input.WarehouseIds.Where(u => u > 0).ToList();

            //角色仓库
            await RoleWarehouseRep.DeleteAsync(u => u.RoleId == input.RoleId);
            // Deleting and then inserting replaces the role's warehouse set, all inside the same
            // unit of work as the area rows below.
            await RoleWarehouseRep.InsertRangeAsync(warehouseIds.Select(u => new StkRoleWarehouse { RoleId = input.RoleId, WarehouseId = u }).ToList());

            //角色库区
            await RoleWhAreaRep.DeleteAsync(u => u.RoleId == input.RoleId);

            // Loads every area that belongs to one of the granted warehouses.
            var whAreaList = await WhAreaRep.GetListAsync(u => warehouseIds.Contains(u.WarehouseId));

            // Keeps only requested areas inside a granted warehouse, and Intersect also removes
            // duplicates. Example: warehouse 1 is granted, its areas are 10 and 11, and WhAreaIds
            // is [11, 20]; only 11 is stored. A null WhAreaIds throws.
            var inWhAreaIds = whAreaList.Select(u => u.Id).Intersect(input.WhAreaIds);

            // First always finds a match, because every id here came from whAreaList. It copies
            // that area's warehouse onto the row.
            await RoleWhAreaRep.InsertRangeAsync(inWhAreaIds.Select(u => new StkRoleWhArea { RoleId = input.RoleId, WarehouseId = whAreaList.First(p => p.Id == u).WarehouseId, WhAreaId = u }).ToList());

            // Clears both caches for each user of the role, because a save changes warehouses and
            // areas together.
            var userIdList = await UserRoleService.GetUserIdList(input.RoleId);
            foreach (var userId in userIdList)
            {
                CacheService.Remove($"stk_user_warehouse:{userId}");
                CacheService.Remove($"stk_user_whArea:{userId}");
            }
        }

        /// <summary>
        /// 获取当前登录用户授权仓库
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserWarehouseIds()
        {
            // Gets the logged-in user's id from the kept provider.
            var _userManager = App.GetService<UserManager>(ServiceProvider);
            return GetUserWarehouseIdsByUserId(_userManager.UserId);
        }

        /// <summary>
        /// 获取用户授权仓库
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserWarehouseIdsByUserId(long userId)
        {
            // An entry counts as a hit only when it is not empty.
            var cacheData = CacheService.Get<List<long>>($"stk_user_warehouse:{userId}");
            if (cacheData != null && cacheData.Count > 0)
            {
                return cacheData;
            }

            // Waits synchronously for the async role lookup.
            var roleIds = UserRoleService.GetUserRoleIdList(userId).GetAwaiter().GetResult();

            // A warehouse granted by several roles appears more than once, because nothing removes
            // duplicates here.
            cacheData = RoleWarehouseRep.AsQueryable().Where(u => roleIds.Contains(u.RoleId)).Select(u => u.WarehouseId).ToList();

            if (cacheData.Count == 0)
            {
                // Saved ids are above zero, so -1 matches no granted warehouse, and the non-empty
                // list makes later reads hit the cache.
                cacheData.Add(-1);
            }
            CacheService.Set($"stk_user_warehouse:{userId}", cacheData, TimeSpan.FromDays(1));

            return cacheData;
        }

        /// <summary>
        /// 获取当前登录用户授权库区
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserWhAreaIds()
        {
            // Gets the logged-in user's id from the kept provider.
            var _userManager = App.GetService<UserManager>(ServiceProvider);
            return GetUserWhAreaIdsByUserId(_userManager.UserId);
        }

        /// <summary>
        /// 获取用户授权库区
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserWhAreaIdsByUserId(long userId)
        {
            var cacheData = CacheService.Get<List<long>>($"stk_user_whArea:{userId}");
            if (cacheData != null && cacheData.Count > 0)
            {
                return cacheData;
            }

            var roleIds = UserRoleService.GetUserRoleIdList(userId).GetAwaiter().GetResult();
            // Distinct merges an area granted by several of the user's roles into one entry.
            cacheData = RoleWhAreaRep.AsQueryable().Where(u => roleIds.Contains(u.RoleId)).Select(u => u.WhAreaId).Distinct().ToList();

            if (cacheData.Count == 0)
            {
                // Saved ids are above zero, so -1 matches no granted area, and the non-empty list
                // makes later reads hit the cache.
                cacheData.Add(-1);
            }
            CacheService.Set($"stk_user_whArea:{userId}", cacheData, TimeSpan.FromDays(1));

            return cacheData;
        }

    }
}
