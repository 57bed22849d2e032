using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Scan.LocalBill.Proj
{
    /// <summary>
    /// Barcode shape returned to the device, adding auxiliary-unit figures and ERP ids to the
    /// stored barcode.
    /// </summary>
    public class ProjBdBarcode : BdBarcode
    {
        /// <summary>
        /// 辅助计量单位的数量
        /// </summary>
        public decimal AuxQty { get; set; }

        /// <summary>
        /// 辅助计量单位的名称
        /// </summary>
        public string AuxUnitName { get; set; }


        /// <summary>
        /// 辅助计量单位ID
        /// </summary>
        public long AuxUnitId { get; set; }



        /// <summary>
        /// 物料编号
        /// </summary>
        public long EsMaterialId { get; set; }


        /// <summary>
        /// 单位编号
        /// </summary>
        public long EsUnitId { get; set; }

        /// <summary>
        /// 辅助计量单位编号
        /// </summary>
        public long EsAuxUnitId { get; set; }


        /// <summary>
        /// 规格型号
        /// </summary>
        public string Specification {get;set;}

    }
}
