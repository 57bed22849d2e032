/*
 * Contract of a PDA model: its key, data type and schema, plus the asynchronous operations the
 * client drives for each transaction by tranId, namely scanning, lookups, field edits, deletions
 * and submits.
 */
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

/// <summary>
/// Pda 模型(单据数据为 IPdaData, 保存在 PdaDataCacheService), 按 Key 登记在 PdaProxy.PdaModels
/// </summary>
public interface IPdaModel
{
    string Key { get; }

    /// <summary>单据数据类型(实现 IPdaData)</summary>
    Type DataType { get; }

    /// <summary>模型结构</summary>
    IPdaSchema BillSchema { get; }

    /// <summary>
    /// Sets up the model's configuration; PdaCloudBillModelBase uses it to add its scan steps
    /// around the base ones.
    /// </summary>
    void Initialization();

    /// <summary>新单据的初始值</summary>
    void BillDataInitialization(IPdaData pdaData);

    /// <summary>刷新显示数据</summary>
    void RefreshShow(long tranId);

    Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext);

    Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue);

    Task SelectLookupData(long tranId, string lookupKey, string valueKey);

    Task SelectFieldData(long tranId, string fieldKey, string fieldValue);

    Task DeleteData(long tranId, string dataKey, string valueKey);

    Task Submit(long tranId, string submitKey, object submitData, bool isRepeat);

    /// <summary>
    /// Same inputs as Submit, but it hands a result object back to the caller.
    /// </summary>
    Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat);
}
