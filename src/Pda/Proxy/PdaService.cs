/*
 * Forwards handheld bill calls to the bill model found through the BillModelKey stored with the
 * data of each tranId. Create must run first. Every later action runs on the model, and then the
 * DataShow read afterwards is returned. A standard Submit saves the bill and deletes the cached
 * data, so that tranId cannot be used again; Close deletes it too. Selecting a confirmed barcode
 * loads the barcode from the repository before it is scanned.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.Proxy;

/// <summary>
/// 手持终端的单据入口: 按单据模型 Key 交给登记的单据模型(PdaProxy.BillModels), 单据数据在 PdaCacheService;
/// 除查询和提交外都返回单据的显示数据
/// </summary>
[ApiDescriptionSettings("手持终端", Name = "Pda", Order = 300)]
public class PdaService(IServiceProvider serviceProvider, UserManager userManager) : IDynamicApiController, ITransient
{
    private PdaCacheService Cache => App.GetService<PdaCacheService>(serviceProvider);

    /// <summary>
    /// The model comes from the bill data's stored key, so clients only send the tranId.
    /// </summary>
    private IPdaBillModel Model(long tranId) => Cache.GetPdaBillModel(Cache.GetBillData(tranId).BillModelKey);

    private PdaBillDataShow Show(long tranId) => Cache.GetBillData(tranId).DataShow;

    /// <summary>已登记的模型</summary>
    [HttpGet("models")]
    public object Models() => new
    {
        BillModels = PdaProxy.BillModels.Keys,
        PdaModels = PdaProxy.PdaModels.Keys,
        LookupModels = PdaProxy.BasicModels.Keys
    };

    /// <summary>新建单据(同一用户同一模型的旧单据被替换), 返回事务号, 单据结构和显示数据</summary>
    [HttpPost("create")]
    public object Create([FromQuery] string key)
    {
        // The steps run in this order: create, initialise, refresh. The returned Show therefore
        // already includes the initialised values.
        var billData = Cache.CreateBillData(key, userManager.UserId);
        var model = Cache.GetPdaBillModel(key);
        model.BillDataInitialization(billData);
        model.RefreshShow(billData.TranId);
        return new { billData.TranId, Key = key, Schema = model.BillSchema, Show = billData.DataShow };
    }

    /// <summary>单据的显示数据</summary>
    [HttpGet("show")]
    public PdaBillDataShow GetShow([FromQuery] long tranId) => Show(tranId);

    /// <summary>查询选择数据(基础资料或源单; 源单的 lookupKey 为 SourceInfo)</summary>
    [HttpGet("lookupQuery")]
    public List<PdaLookupOutput> LookupQuery([FromQuery] long tranId, [FromQuery] string lookupKey, [FromQuery] string lookupValue) =>
        Model(tranId).QueryLookupData(tranId, lookupKey, lookupValue);

    /// <summary>选择数据: LookupDataKey 为 SourceInfo 时选源单, 为 ScanHead.X / BarcodeList.{条码行}.X 时按列的映射写入</summary>
    [HttpPost("selectLookupData")]
    public PdaBillDataShow SelectLookupData(PdaSelectLookupDataInput input)
    {
        // A false result from the model becomes an error that names the chosen value.
        if (!Model(input.TranId).SelectLookupData(input.TranId, input.LookupKey, input.ValueKey, input.LookupDataKey))
        {
            throw Oops.Bah(L.Text["没有找到[{0}]", input.ValueKey]);
        }

        return Show(input.TranId);
    }

    /// <summary>扫描(条码, 箱码, 仓库, 源单号, ...)</summary>
    [HttpPost("scanBarcode")]
    public PdaBillDataShow ScanBarcode(PdaScanBarcodeInput input)
    {
        Model(input.TranId).ScanBarcodeString(input.TranId, input.Barcode, input.IsRepeat);
        return Show(input.TranId);
    }

    /// <summary>确认数量后扫描条码(分盘条码的 P101)</summary>
    [HttpPost("confirmScanBarcode")]
    public PdaBillDataShow ConfirmScanBarcode(PdaConfirmScanBarcodeInput input)
    {
        // The id is read from "id" or "Id". If both are missing the id is 0, and it is looked up
        // like any other id.
        var id = input.Data?["id"]?.Value<long>() ?? input.Data?["Id"]?.Value<long>() ?? 0;
        // An unknown id throws before the model is called.
        var barcode = App.GetService<SqlSugarRepository<BarBarcode>>(serviceProvider).GetFirst(r => r.Id == id)
                      ?? throw Oops.Bah(L.Text["没有找到条码[{0}]", id]);
        // The barcode is scanned with the confirmed quantity.
        Model(input.TranId).ScanBarcode(input.TranId, barcode, input.ModifyQty);
        return Show(input.TranId);
    }

    /// <summary>修改字段(FieldDataKey 如 ScanHead.Date, BarcodeList.{条码行}.ScanQty, ScanDetails.{明细}.X)</summary>
    [HttpPost("fieldModify")]
    public PdaBillDataShow FieldModify(PdaFieldModifyDataInput input)
    {
        Model(input.TranId).SetFieldModifyAction(input.TranId, input.FieldDataKey, input.Value);
        return Show(input.TranId);
    }

    /// <summary>删除扫描的条码</summary>
    [HttpPost("deleteBarcode")]
    public PdaBillDataShow DeleteBarcode(PdaDeleteBarcodeInput input)
    {
        Model(input.TranId).DeleteBarcode(input.TranId, input.DetailId);
        return Show(input.TranId);
    }

    /// <summary>删除明细(和分到明细的条码)</summary>
    [HttpPost("deleteDetail")]
    public PdaBillDataShow DeleteDetail(PdaDeleteDetailInput input)
    {
        Model(input.TranId).DeleteDetail(input.TranId, input.DetailId);
        return Show(input.TranId);
    }

    /// <summary>提交: 保存到 Erp 后关闭单据, 返回目标单号; Key 不是本单模型时为自定义提交(Properties 为数据)</summary>
    [HttpPost("submit")]
    public object Submit(PdaBillSubmitInput input)
    {
        var billData = Cache.GetBillData(input.TranId);
        var model = Cache.GetPdaBillModel(billData.BillModelKey);
        // A custom submit returns the model's result and leaves the cached bill open.
        if (input.Key != billData.BillModelKey) return model.CustomSubmit(input.TranId, input.Key, input.Properties);
        // Null Properties are replaced by an empty object. The cache is cleared only after Submit
        // returns, so if it throws the bill stays open for a retry.
        var billNo = model.Submit(input.TranId, billData, input.IsRepeat, input.Properties ?? new ExtensionObject());
        Cache.DelBillData(input.TranId);
        return new { BillNo = billNo };
    }

    /// <summary>关闭单据</summary>
    [HttpPost("close")]
    public void Close([FromQuery] long tranId) => Cache.DelBillData(tranId);
}
