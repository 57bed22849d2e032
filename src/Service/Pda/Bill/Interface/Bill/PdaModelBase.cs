/*
 * Maps the generic bill-model entry points onto simpler virtual hooks. Field selection becomes
 * FieldModify, data deletion becomes DeleteBarcode with the value key parsed as a barcode Id, and
 * submission drops its key, data and repeat flag before calling Submit(tranId). The default hooks
 * do nothing, so a subclass overrides only the ones it needs.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 以字段修改(FieldModify)为主的 Pda 模型基类
/// </summary>
public abstract class PdaModelBase<TShow, TData> : PdaModelBillBase<TShow, TData> where TShow : PdaShow where TData : IPdaData
{
    protected PdaModelBase(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>修改字段</summary>
    public virtual Task FieldModify(long tranId, string fieldKey, string fieldValue) => Task.CompletedTask;

    public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue) => FieldModify(tranId, fieldKey, fieldValue);

    /// <summary>删除扫描的条码(DeleteData 的 valueKey 为条码 Id)</summary>
    public virtual void DeleteBarcode(long tranId, long barcodeId)
    {
    }

    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        // Convert.ToInt64 throws on a non-numeric valueKey and returns 0 for a null one.
        DeleteBarcode(tranId, Convert.ToInt64(valueKey));
        return Task.CompletedTask;
    }

    /// <summary>提交本单</summary>
    public virtual Task Submit(long tranId) => Task.CompletedTask;

    public override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => Submit(tranId);
}
