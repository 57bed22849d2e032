using System;
using Furion.DependencyInjection;

namespace Lanvirex.Application.Adapter.K3Cloud;
/// <summary>
/// 金蝶K3Cloud账号对接实现
/// </summary>
public class K3CloudAccountService : ErpAccountBaseService
{
    /// <summary>
    /// 依赖注入构造函数
    /// </summary>
    /// <param name="serviceProvider">服务提供者</param>
    public K3CloudAccountService(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }
}
