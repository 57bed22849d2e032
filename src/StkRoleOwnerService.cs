/*
 * Stores which owners each role may access and gives each user's owner ids through a cache that
 * lasts one day. SaveRoleOwner replaces a role's rows, then drops the cached list of every user
 * who holds that role. The lookups find the user's roles, collect the owner ids of those roles,
 * and cache the result under "stk_user_owner:{userId}". The next read after a save rebuilds that
 * entry.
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
    public class StkRoleOwnerInput
    {
        public long RoleId { get; set; }

        public List<long> OwnerIds { get; set; }
    }

    public class StkRoleOwnerOutput
    {
        public List<long> OwnerIds { get; set; }
    }

    [ApiDescriptionSettings("默认业务分组", Name = "StkRoleOwner", Order = 100)]
    public class StkRoleOwnerService : IDynamicApiController, ITransient
    {
        protected SqlSugarRepository<StkRoleOwner> RoleOwnerRep { get; }
        protected SqlSugarRepository<BdOwner> OwnerRep { get; }

        protected SysUserRoleService UserRoleService { get; }

        protected SysCacheService CacheService { get; }

        protected IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// Takes every dependency from the provider when the service is built. The provider is also
        /// kept so GetUserOwnerIds can resolve UserManager later.
        /// </summary>
        public StkRoleOwnerService(
            IServiceProvider serviceProvider
        )
        {
            RoleOwnerRep = serviceProvider.GetService<SqlSugarRepository<StkRoleOwner>>();
            OwnerRep = serviceProvider.GetService<SqlSugarRepository<BdOwner>>();
            UserRoleService = serviceProvider.GetService<SysUserRoleService>();
            CacheService = serviceProvider.GetService<SysCacheService>();
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 角色授权货主
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpGet("getRoleOwner")]
        public async Task<StkRoleOwnerOutput> GetRoleOwner([FromQuery] long roleId)
        {
            // Gives an empty list when the role has no rows.
            var roleOwnerList = (await RoleOwnerRep.GetListAsync(u => u.RoleId == roleId)).Select(u => u.OwnerId).ToList();

            return new StkRoleOwnerOutput
            {
                OwnerIds = roleOwnerList,
            };
        }

        /// <summary>
        /// 保存角色授权货主
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("saveRoleOwner")]
        [UnitOfWork]
        public async Task SaveRoleOwner(StkRoleOwnerInput input)
        {
            // Drops ids of zero or less, so [5, 0, -1, 7] becomes [5, 7]. This also keeps the -1
            // marker written by the lookup out of the stored rows. A null OwnerIds throws here.
            var orgIds = input.OwnerIds.Where(u => u > 0).ToList();

            // Deleting first and then inserting replaces the role's whole set, so ids left out of
            // the input lose their grant. UnitOfWork makes both steps commit or roll back
            // together.
            await RoleOwnerRep.DeleteAsync(u => u.RoleId == input.RoleId);
            await RoleOwnerRep.InsertRangeAsync(orgIds.Select(u => new StkRoleOwner { RoleId = input.RoleId, OwnerId = u }).ToList());

            // Without this removal, users of the role would keep their old cached owners for up to
            // one day.
            var userIdList = await UserRoleService.GetUserIdList(input.RoleId);
            foreach (var userId in userIdList)
            {
                CacheService.Remove($"stk_user_owner:{userId}");
            }
        }

        /// <summary>
        /// 获取当前登录用户授权货主
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserOwnerIds()
        {
            // Gets the logged-in user's id from the kept provider and uses the by-user lookup, so
            // the caching rules there apply.
            var _userManager = App.GetService<UserManager>(ServiceProvider);
            return GetUserOwnerIdsByUserId(_userManager.UserId);
        }

        /// <summary>
        /// 获取用户授权货主
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public List<long> GetUserOwnerIdsByUserId(long userId)
        {
            // An entry counts as a hit only when it is not empty.
            var cacheData = CacheService.Get<List<long>>($"stk_user_owner:{userId}");
            if (cacheData != null && cacheData.Count > 0)
            {
                return cacheData;
            }

            // Waits synchronously for the async role lookup.
            var roleIds = UserRoleService.GetUserRoleIdList(userId).GetAwaiter().GetResult();

            // An owner granted by two of the user's roles appears twice, because nothing removes
            // duplicates here.
            cacheData = RoleOwnerRep.AsQueryable().Where(u => roleIds.Contains(u.RoleId)).Select(u => u.OwnerId).ToList();

            // Saved owner ids are all above zero, so the -1 marker matches no granted owner. It
            // also keeps the list non-empty, so later reads hit the cache.
            if (cacheData.Count == 0)
            {
                cacheData.Add(-1);
            }
            CacheService.Set($"stk_user_owner:{userId}", cacheData, TimeSpan.FromDays(1));

            return cacheData;
        }

    }
}
