/*
 * Input shapes for printing barcodes: one picks its target by a transaction id, the other by a
 * template key, and both also carry Key and Json strings.
 */
namespace Lanvirex.Application.Pda.Bill
{
    /// <summary>
    /// 通过表单打印条码使用
    /// </summary>
    public class PrintBarcodeInput
    {
        public long TranId { get; set; }

        public string Key { get; set; }

        public string Json { get; set; }
    }

    /// <summary>
    /// 通过模板关键字打印条码
    /// </summary>
    public class PrintBarcodeForModelKeyInput
    {
        public string ModelKey { get; set; }

        public string Key { get; set; }

        public string Json { get; set; }
    }
}
