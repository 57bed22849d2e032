/*
 * Input models for reporting finished work with bound raw material barcodes. One request holds the
 * reporting employee, a FuncKey and a list of entries. Each entry extends the inherited
 * finish-work data with a bind quantity and its barcodes.
 */
using System.Collections.Generic;

namespace Lanvirex.Application
{
    /// <summary>
    /// 绑定原材料条码入参
    /// </summary>
    public class PrdBindMaterialBarcodeFinishWorkInfo : PrdOperProcessFinishWorkInfo
    {
        /// <summary>
        /// 绑定数量
        /// </summary>
        public int? BindQty { get; set; }

        /// <summary>
        /// 原材料条码
        /// </summary>
        public List<string> RawMaterialBarcodes { get; set; } = new List<string>();
    }

    /// <summary>
    /// 绑定原材料条码入参
    /// </summary>
    public class PrdBindMaterialBarcodeFinishWorkInput
    {
        public long ReportEmpId { get; set; }
        public string FuncKey { get; set; }

        /// <summary>
        /// 报工数据
        /// </summary>
        public List<PrdBindMaterialBarcodeFinishWorkInfo> FinishWorkInfos { get; set; } =
            new List<PrdBindMaterialBarcodeFinishWorkInfo>();
    }
}
