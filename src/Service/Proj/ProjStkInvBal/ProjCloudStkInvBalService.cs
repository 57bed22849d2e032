/*
 * Decides whether real-time inventory balance updates are switched off. It checks a system config
 * flag first and reads a flag row from a database table only when the config flag is false.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Linq;

namespace Lanvirex.Application.Service.Proj.ProjStkInvBal
{
    public class ProjCloudStkInvBalService : ITransient, IPrivateDependency
    {
        private readonly SysConfigService _configService;
        private readonly K3CloudInterface _k3CloudInterface;
        private readonly SqlSugarRepository<SysUser> _userRep;

        public ProjCloudStkInvBalService(IServiceProvider serviceProvider)
        {
            _configService = serviceProvider.GetService<SysConfigService>();
            _k3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            _userRep = serviceProvider.GetService<SqlSugarRepository<SysUser>>();
        }

        /// <summary>
        /// Blocks synchronously on the async config read, so callers get a plain bool.
        /// </summary>
        public bool IsBalClose()
        {
            //配置表关闭实时更新库存
            var b1= _configService.GetConfigValue<bool>("proj_close_realtime_push").GetAwaiter().GetResult();
            // A true config value short-circuits, so the database query runs only when
            // proj_close_realtime_push is false.
            return b1 ? true : IsCloudBalClose();//云星空表关闭实时更新
        }

        private bool IsCloudBalClose()
        {
           // Goes through the user repository's database context to run raw SQL. The query has no
           // ORDER BY, so with several rows the row used is unspecified, and an empty table makes
           // this line fail.
           return _userRep.Context.SqlQueryable<CloudCloseBalDto>("select IsCloseBal from CloudCloseBal").First().IsCloseBal;
        }

        private class CloudCloseBalDto
        {
            public bool IsCloseBal { get; set; }
        }
    }
}
