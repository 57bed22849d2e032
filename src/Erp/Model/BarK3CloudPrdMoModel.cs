using Furion.DependencyInjection;
using Lanvirex.Application.Model;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Production order layout with every member left at null, so nothing is declared for this
    /// screen and callers must treat each list and name as absent.
    /// </summary>
    public class BarK3CloudPrdMoModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// 单据查询列 
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; }

        public override List<BarBillColumnSchema> BillColumns { get; set; }

        /// <summary>
        /// 条码(储位)查询列
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; }

        /// <summary>
        /// 条码(储位)表格列
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; }

        /// <summary>
        /// 条码(储位)表单可编辑列
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; }

        /// <summary>
        /// 物料编码字段名
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; }

        /// <summary>
        /// 数量字段名
        /// </summary>
        public override string BillDataQtyFieldName { get; set; }

        /// <summary>
        /// 服务类型
        /// </summary>
        public override Type ServiceType { get; set; }

        /// <summary>
        /// IReportData 反晕器类型名
        /// </summary>
        public override string TypeofIReportData { get; set; }
    }
}
