/*
 * Forwards handheld calls to the model registered under a key, using bill data kept in
 * PdaDataCacheService. Create must run first to obtain the tranId that later calls pass with the
 * key. Each changing call awaits the model and then reads DataShow again, so the response shows
 * the result of the action. Close removes the cached data by tranId alone.
 */
namespace Lanvirex.Application.Pda.Proxy;

/// <summary>
/// 手持终端的 Pda 模型入口: 按模型 Key 交给登记的 Pda 模型(PdaProxy.PdaModels), 数据在 PdaDataCacheService;
/// 除查询和提交外都返回显示数据
/// </summary>
[ApiDescriptionSettings("手持终端", Name = "PdaModel", Order = 301)]
public class PdaModelService(IServiceProvider serviceProvider, UserManager userManager) : IDynamicApiController, ITransient
{
    private PdaDataCacheService Cache => App.GetService<PdaDataCacheService>(serviceProvider);

    /// <summary>
    /// Reads the display from the cache at call time, after the model has finished.
    /// </summary>
    private PdaShow Show(string key, long tranId) => Cache.GetBillData(key, tranId).DataShow;

    /// <summary>新建单据数据, 返回事务号, 模型结构和显示数据(模型在初始化时按需刷新显示)</summary>
    [HttpPost("create")]
    public object Create([FromQuery] string key)
    {
        // The data is created for the current user, and the model initialises it before the
        // response is built. No separate RefreshShow is called here.
        var pdaData = Cache.CreateBillData(key, userManager.UserId);
        var model = Cache.GetPdaModel(key);
        model.BillDataInitialization(pdaData);
        return new { pdaData.TranId, Key = key, Schema = model.BillSchema, Show = pdaData.DataShow };
    }

    [HttpGet("show")]
    public PdaShow GetShow([FromQuery] string key, [FromQuery] long tranId) => Show(key, tranId);

    [HttpPost("scanBarcode")]
    public async Task<PdaShow> ScanBarcode(PdaScanBarcodeInput input)
    {
        // A missing Ext is replaced by an empty ExtensionObject before it reaches the model.
        await Cache.GetPdaModel(input.Key).ScanBarcode(input.TranId, input.Barcode, input.IsRepeat, input.Ext ?? new ExtensionObject());
        return Show(input.Key, input.TranId);
    }

    [HttpPost("lookupQuery")]
    public Task<List<PdaLookupOutput>> LookupQuery(PdaApiLookupQueryInput input) =>
        Cache.GetPdaModel(input.Key).LookupQuery(input.TranId, input.LookupKey, input.LookupValue);

    [HttpPost("selectLookupData")]
    public async Task<PdaShow> SelectLookupData(PdaApiSelectLookupDataInput input)
    {
        await Cache.GetPdaModel(input.Key).SelectLookupData(input.TranId, input.LookupKey, input.ValueKey);
        return Show(input.Key, input.TranId);
    }

    [HttpPost("selectFieldData")]
    public async Task<PdaShow> SelectFieldData(PdaApiSelectFieldDataInput input)
    {
        await Cache.GetPdaModel(input.Key).SelectFieldData(input.TranId, input.FieldKey, input.FieldValue);
        return Show(input.Key, input.TranId);
    }

    [HttpPost("deleteData")]
    public async Task<PdaShow> DeleteData(PdaApiDeleteDataInput input)
    {
        await Cache.GetPdaModel(input.Key).DeleteData(input.TranId, input.DataKey, input.ValueKey);
        return Show(input.Key, input.TranId);
    }

    /// <summary>提交(SubmitKey 为提交的动作)</summary>
    [HttpPost("submit")]
    public Task Submit(PdaApiSubmitInput input) =>
        Cache.GetPdaModel(input.Key).Submit(input.TranId, input.SubmitKey, input.SubmitData, input.IsRepeat);

    /// <summary>提交并返回模型给的结果(如打印预览的图片)</summary>
    [HttpPost("submitReturnData")]
    public Task<object> SubmitReturnData(PdaApiSubmitInput input) =>
        Cache.GetPdaModel(input.Key).SubmitReturnData(input.TranId, input.SubmitKey, input.SubmitData, input.IsRepeat);

    /// <summary>
    /// The key is not needed, because the data is removed by tranId.
    /// </summary>
    [HttpPost("close")]
    public void Close([FromQuery] long tranId) => Cache.DelBillData(tranId);
}
