using Lanvirex.Application.Service.Contract;

namespace Lanvirex.Application.Pda.Barcode
{
    /// <summary>
    /// Per-user saved choices for the barcode screen. BarcodeType is nullable, so a user who never
    /// picked a type keeps no stored value.
    /// </summary>
    public class PdaBuildBarcodeUserConfig : IModelUserConfig
    {
        /// <summary>
        /// 当前所选打印模板
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 条码编码规则
        /// </summary>
        public string BarcodeCodeRule { get; set; }


        /// <summary>
        /// 当前选择打印机
        /// </summary>
        public string PcPrintName { get; set; }

        /// <summary>
        /// 当前生成打印类型
        /// </summary>
        public int? BarcodeType { get; set; }
    }
}
