/*
 * Defines the layout for the stock and stock-location list: six search inputs and six grid
 * columns. The barcode sections are empty lists, and the service type is recorded both as a Type
 * and as its full name string. Neither the material number field nor the quantity field is named.
 * Like the material model, it is registered as transient and holds only initializer data.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Stock locations have no barcodes of their own here, which is why every barcode list below is
    /// empty.
    /// </summary>
    public class BarK3CloudBdStockStockLocModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// The props are lower camel case (stockIdNumber), while the grid fields are FStockIdNumber
        /// and so on. Filter names and column names differ in case and prefix.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>()
        {
            new() { Prop = "stockIdNumber", Label = "仓库编码", Type=Core.Enum.SchemaInputType.Input},
            new() { Prop = "stockIdName", Label = "仓库名称", Type=Core.Enum.SchemaInputType.Input},
            new() { Prop = "stockLocIdNumber", Label = "仓位编码", Type=Core.Enum.SchemaInputType.Input},
            new() { Prop = "stockLocIdName", Label = "仓位名称", Type=Core.Enum.SchemaInputType.Input},
            new() { Prop = "useOrgIdNumber", Label = "使用组织编码", Type=Core.Enum.SchemaInputType.Input},
            new() { Prop = "useOrgIdName", Label = "使用组织名称", Type=Core.Enum.SchemaInputType.Input }
        };

        /// <summary>
        /// FStockLocIdNumber sets no Sortable, so it keeps the default, while the other five
        /// columns are sortable.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
        {
            new() { Field = "FStockIdNumber", Title = "仓库编码", Sortable = true },
            new() { Field = "FStockIdName", Title = "仓库名称", Sortable = true },
            new() { Field = "FStockLocIdNumber", Title = "仓位编码" },
            new() { Field = "FStockLocIdName", Title = "仓位名称", Sortable = true },
            new() { Field = "FUseOrgIdNumber", Title = "使用组织编码", Sortable = true },
            new() { Field = "FUseOrgIdName", Title = "使用组织名称", Sortable = true },

        };

        /// <summary>
        /// An empty list rather than null. Code that enumerates it gets no items instead of a null
        /// reference.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new();

        /// <summary>
        /// Empty as well, so no barcode grid columns are defined.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new();

        /// <summary>
        /// Empty, so the barcode edit form has no columns.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new();

        /// <summary>
        /// 物料编码字段名
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; }

        /// <summary>
        /// 数量字段名
        /// </summary>
        public override string BillDataQtyFieldName { get; set; }

        /// <summary>
        /// The same service type named on the next line, in Type form.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudBdStockStockLocService);

        /// <summary>
        /// Type.FullName gives the namespace-qualified name as a string. It stays in sync with
        /// ServiceType only while both name the same class.
        /// </summary>
        public override string TypeofIReportData { get; set; } = typeof(K3CloudBdStockStockLocService).FullName;

    }
}
