/*
 * Describes how a local bill links a source bill to its target: field mappings from source to scan
 * data, quantity calculations, detail contents to show, barcode mappings, allowed source bill
 * types, and the submit type with its own mappings. Filters and BillSaveMode have default bodies,
 * so implementers may leave them out; the default Filters setter discards what is assigned.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda;

/// <summary>
/// 本地单据的源单与目标单链接参数(字段映射, 数量计算, 源单筛选, 提交)
/// </summary>
public interface ILocalBillLinkParam
{
    string Key { get; set; }
    List<LocalBillLinkMapping> Mappings { get; set; }
    List<LocalBillQtyCalcMapping> CalcMappings { get; set; }
    List<LocalBillContentInfo> DetailContents { get; set; }
    List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; }
    List<string> SourceBillTypes { get; set; }

    /// <summary>源单过滤条件(链接不设时为空)</summary>
    List<LocalBillFilter> Filters { get => new(); set { } }
    /// <summary>
    /// The service type that saves the target bill when BillSaveMode is Api.
    /// </summary>
    Type SubmitBillType { get; set; }
    List<LocalBillLinkMapping> SubmitMappings { get; set; }
    string SourceEntryName { get; set; }
    string TargetEntryName { get; set; }
    string BarcodeEntryName { get; set; }

    /// <summary>保存方式: 默认经目标单的服务(SubmitBillType)保存</summary>
    BillSaveMode BillSaveMode => BillSaveMode.Api;
}
