/*
 * Maps PUR_PurchaseOrder rows to PUR_MRB under rule PUR_PurchaseOrder-PUR_MRB. The full base
 * quantity is offered, and SQL limits rows to return-flagged materials with stock-return or
 * check-return quantities.
 */
using System;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 采购订单->采购退料单
/// </summary>
public class PUR_PurchaseOrder_PUR_MRB : SourceQueryBase
{
    public override string SourceFormId => "PUR_PurchaseOrder";
    public override string TargetFormId => "PUR_MRB";
    public override string RuleId => "PUR_PurchaseOrder-PUR_MRB";

    protected override string MaterialIdFieldName => "FMaterialId";
    protected override string BaseUnitIdFieldName => "FBaseUnitId";
    /// <summary>
    /// The unit field is FStockUnitID, the same choice as in the other purchase-order mappings.
    /// </summary>
    protected override string UnitIdFieldName => "FStockUnitID";


    protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty() =>
    [
        "FBaseUnitQty"
    ];

    /// <summary>
    /// Returns FBaseUnitQty as is, with no joined or returned quantity subtracted.
    /// </summary>
    protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record,
        Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache) =>
        Convert.ToDecimal(record["FBaseUnitQty"]);

    protected override List<QueryFilter> GetAdditionalQueryFilters() =>
    [
        new("FDocumentStatus", QueryType.Equals, "C"),
        new("FCancelStatus", QueryType.Equals, "A")
    ];

    /// <summary>
    /// The dotted FMaterialId.FIsReturnMaterial reads a property of the referenced material. Rows
    /// need it to be '1' and either return quantity above zero.
    /// </summary>
    protected override string? GetAdditionalCustomerFilter() =>
        "(FMaterialId.FIsReturnMaterial = '1' and (FBASESTOCKRETQTY>0 or FBASECHECKRETQTY>0)) ";
}
