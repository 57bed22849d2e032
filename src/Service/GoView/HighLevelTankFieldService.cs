/*
 * Provides an anonymous dashboard API for the high-level tank area, with idempotency set to a 50
 * interval and an injected SqlSugar client. Its static round counters and lock outlive each
 * transient instance.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;

namespace Lanvirex.Application.Service.GoView;

/// <summary>
/// 高位罐区
/// </summary>
[ApiDescriptionSettings("看板", Name = "HighLevelTankField", Order = 100)]
[AllowAnonymous]
[Idempotent(IntervalTime = 50)]
public class HighLevelTankFieldService : IDynamicApiController, ITransient
{
    private readonly ISqlSugarClient _db;
    private const int BatchSize = 12;

    public HighLevelTankFieldService(ISqlSugarClient db)
    {
        _db = db;
    }

    // 添加静态计数器
    private static int _currentRound = 0;
    /// <summary>
    /// These fields are static, so every transient instance and every concurrent request shares one
    /// round and request count; _lockObj is the shared monitor for them.
    /// </summary>
    private static int _requestCountInRound = 0;
    private static readonly object _lockObj = new object();
}
