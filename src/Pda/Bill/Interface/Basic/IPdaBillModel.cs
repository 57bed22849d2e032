/*
 * Contract for a Key-named bill model that owns a config and schema and drives a bill by
 * transaction id through lookups, field edits, barcode scans, deletions and submission.
 * PdaBillModelBase is the implementation shown; apart from Key, Config, BillSchema and the two
 * initialization members, every call takes the tranId that selects the cached bill.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 单据模型(单据数据为 PdaBillData, 保存在 PdaCacheService), 按 Key 登记在 PdaProxy.BillModels
/// </summary>
public interface IPdaBillModel
{
    string Key { get; }

    PdaBillModelConfig Config { get; set; }

    IPdaBillSchema BillSchema { get; }

    void Initialization();

    void BillDataInitialization(PdaBillData billData);

    void RefreshShow(long tranId);

    List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue);

    bool SelectLookupData(long tranId, string lookupKey, string key, string lookupDataKey, QueryType queryType = QueryType.Id);

    void SetFieldModifyAction(long tranId, string fieldDataKey, string value);

    List<BarBarcode> ScanBarcodeString(long tranId, string barcodeStr, bool isRepeat);

    void ScanBarcode(long tranId, BarBarcode barcode, decimal? modifyQty = null);

    void ScanBarcodes(long tranId, List<BarBarcode> barcodes);

    void DeleteBarcode(long tranId, string detailId);

    void DeleteDetail(long tranId, string detailId);

    string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties);

    object CustomSubmit(long tranId, string key, object json);
}
