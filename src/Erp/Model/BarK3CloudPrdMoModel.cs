using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Production order layout: only the service is declared (the third-party pushes make the
    /// order's barcodes through it); every list and name is left at null, so callers must treat
    /// them as absent.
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
        public override Type ServiceType { get; set; } = typeof(K3CloudPrdMoService);

        /// <summary>
        /// IReportData 反晕器类型名
        /// </summary>
        public override string TypeofIReportData { get; set; }
    }
}
