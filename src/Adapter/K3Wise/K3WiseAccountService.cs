using System;
using Furion.DependencyInjection;

namespace Lanvirex.Application.Adapter.K3Wise;
/// <summary>
/// 金蝶K3Wise账号对接实现
/// </summary>
public class K3WiseAccountService : ErpAccountBaseService
{
    /// <summary>
    /// 依赖注入构造函数
    /// </summary>
    /// <param name="serviceProvider">服务提供者</param>
    public K3WiseAccountService(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }
}
