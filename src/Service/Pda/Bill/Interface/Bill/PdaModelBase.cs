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
}
