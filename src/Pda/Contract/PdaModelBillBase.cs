/*
 * Base for bill models. Subclasses supply Key and override the handlers they support. Bill data is
 * fetched from the data cache service by model key and transaction id and cast to TData, and TShow
 * is read from its DataShow. Services are resolved from the injected provider on every property
 * access rather than held. The four-argument and three-argument ScanBarcode overloads drop their
 * extra arguments and fall through to the two-argument one, which throws a not-supported error
 * unless a subclass overrides one of them.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Setting.Config;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// Pda 模型基类: 单据数据 TData(IPdaData) 保存在 PdaDataCacheService, 显示数据 TShow 为其 DataShow;
/// 手持端的扫描, 选择, 修改, 删除, 提交由子类按需实现
/// </summary>
public abstract class PdaModelBillBase<TShow, TData> : IPdaModelBill, ITransient where TShow : PdaShow where TData : IPdaData
{
    protected PdaModelBillBase(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public IServiceProvider ServiceProvider { get; set; }

    /// <summary>单据数据缓存</summary>
    protected PdaDataCacheService DataCacheService => App.GetService<PdaDataCacheService>(ServiceProvider);

    /// <summary>单据缓存(取选择模型)</summary>
    protected PdaCacheService PdaCacheService => App.GetService<PdaCacheService>(ServiceProvider);

    protected SqlSugarRepository<BarBarcode> Rep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);

    protected ILogger Logger => App.GetService<ILogger<PdaModelBillBase<TShow, TData>>>(ServiceProvider);

    protected long CurUserId => App.GetService<UserManager>(ServiceProvider).UserId;

    protected string CurUserName => App.GetService<UserManager>(ServiceProvider).RealName;

    public abstract string Key { get; }

    public virtual Type DataType => typeof(TData);

    public virtual IPdaSchema BillSchema => null;

    public virtual void Initialization()
    {
    }

    public virtual void RefreshShow(long tranId)
    {
    }

    /// <summary>
    /// The one-argument form treats the data as a new bill by passing false.
    /// </summary>
    public virtual void BillDataInitialization(IPdaData pdaData) => BillDataInitialization(pdaData, false);

    /// <summary>新单据(isNotReset 为 false)或继续的单据的初始值</summary>
    public virtual void BillDataInitialization(IPdaData pdaData, bool isNotReset)
    {
    }

    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext) => ScanBarcode(tranId, barcode, isRepeat);

    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat) => ScanBarcode(tranId, barcode);

    /// <summary>
    /// The error message names the model by its Key.
    /// </summary>
    public virtual Task ScanBarcode(long tranId, string barcode) => throw Oops.Bah(L.Text["[{0}]不支持扫描", Key]);

    public virtual Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue) => Task.FromResult(new List<PdaLookupOutput>());

    public virtual Task SelectLookupData(long tranId, string lookupKey, string valueKey) => Task.CompletedTask;

    public virtual Task SelectFieldData(long tranId, string fieldKey, string fieldValue) => Task.CompletedTask;

    public virtual Task DeleteData(long tranId, string dataKey, string valueKey) => Task.CompletedTask;

    public virtual Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => Task.CompletedTask;

    /// <summary>
    /// By default this runs Submit and returns null, so a model that overrides only Submit still
    /// answers this call.
    /// </summary>
    public virtual async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        await Submit(tranId, submitKey, submitData, isRepeat);
        return null;
    }

    /// <summary>
    /// The cast throws when the cached object is not a TData; GetPdaShow goes through this cast as
    /// well.
    /// </summary>
    protected TData GetPdaData(long tranId) => (TData)DataCacheService.GetBillData(Key, tranId);

    protected TShow GetPdaShow(long tranId) => (TShow)GetPdaData(tranId).DataShow;

    /// <summary>当前用户在本模型的配置</summary>
    public Task<TResult> GetUserConfig<TResult>() where TResult : IModelUserConfig =>
        App.GetService<SysModelPdaBarService>(ServiceProvider).GetUserConfig<TResult>(Key);

    /// <summary>保存当前用户在本模型的配置</summary>
    protected Task SetUserConfig(IModelUserConfig userConfig) => App.GetService<SysModelPdaBarService>(ServiceProvider).SetUserConfig(Key, userConfig);

    /// <summary>
    /// Zero also counts as empty, judged by text: null, 0 and "0" are empty, while 0.00m, whose
    /// text is not "0", and a single space are not.
    /// </summary>
    protected static bool IsEmptyValue(object value) => value == null || value is DBNull || $"{value}" == "" || $"{value}" == "0";
}
