using Admin.NET.Core;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local;

/// <summary>
/// PDA本地单据模型本地数据基类
/// </summary>
public abstract class PdaLocalModelBase<T> where T : class, new()
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 数据仓储
    /// </summary>
    protected SqlSugarRepository<T> Rep { get; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="rep"></param>
    protected PdaLocalModelBase(IServiceProvider serviceProvider, SqlSugarRepository<T> rep)
    {
        // Subclasses use this provider to apply access filters. They use the repository, typed to
        // T, to reach other tables.
        ServiceProvider = serviceProvider;
        Rep = rep;
    }
}
