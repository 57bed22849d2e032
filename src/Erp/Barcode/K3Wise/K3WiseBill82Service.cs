/*
 * Return notices reuse the whole delivery notice query and barcode mapping. Only TranType changes,
 * to 82, which sets both the SQL type filter and the made-count key.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 退货通知-Erp服务：与发货通知同表(SEOutStock)，单据类型 82
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill82", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill82Service : K3WiseBill83Service
{
    public K3WiseBill82Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override int TranType => 82;
}
