/*
 * Carries one scanned barcode entry for a container view: barcode id, title, label, value and
 * quantity.
 */
namespace Lanvirex.Application.Service.Pda.BdContainerEx.Dto
{
    /// <summary>
    /// 包装箱管理条码信息 Dto
    /// </summary>
    public class PdaBdContainerDataBarcodeInfo
    {
        public long BarcodeId { get; set; }
        public string Title { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public decimal Qty { get; set; }
    }
}
