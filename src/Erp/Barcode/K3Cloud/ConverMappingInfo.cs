/*
 * Carries the inputs for one conversion: a function key, the barcode, the document conversion
 * mappings and the conversion service itself.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Application.Erp.Barcode.Dto;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    public class ConverMappingInfo<TPageInputDto> where TPageInputDto : ErpPageInput, new()
    {
        /// <summary>
        /// 方法key
        /// </summary>
        public string FuncKey { get; set; }
        /// <summary>
        /// 条码信息
        /// </summary>
        public BarBarcode Barcode { get; set; }
        /// <summary>
        /// 单据转换映射
        /// </summary>
        public List<BdConverMapping> Mappings { get; set; }
        /// <summary>
        /// Typed with the same TPageInputDto as this class, so the referenced service handles the
        /// same page input type.
        /// </summary>
        public K3CloudConverBaseService<TPageInputDto> Self { get; set; }
    }
}
