/*
 * Exposes product archive records through Furion's dynamic API controller. The service adds no
 * members beyond its constructor, so all behaviour comes from BaseBdService, typed with
 * LookupInput and LookupOutput. ITransient registers it so each resolution gets a new instance.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;

namespace Lanvirex.Application
{
    public class ProjProductArchiveOutput
    {
        public ProjProductArchiveOutput() { }
    }
    /// <summary>
    /// 产品档案服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjProductArchive", Order = 100)]
    public class ProjProductArchiveService : BaseBdService<ProjProductArchive, LookupInput, LookupOutput>, IDynamicApiController, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Passes the service provider and the entity's SqlSugar repository straight to the base
        /// class.
        /// </summary>
        public ProjProductArchiveService(IServiceProvider serviceProvider, SqlSugarRepository<ProjProductArchive> rep) : base(serviceProvider, rep)
        {

        }
    }
}
