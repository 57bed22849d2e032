/*
 * Defines the K3 Wise warehouse and stock-location picker for the barcode UI. It sets search
 * fields and grid columns for stock and location numbers and names, and binds K3WiseStockService
 * as both the service and the report data type. Barcode-side search, columns and edit columns are
 * empty, and the material-number and quantity field names are left unset.
 */
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    public class BarK3WiseStockModel : BaseBarModel
    {
        public override string BillDataMaterialNumberFieldName { get; set; }

        public override string BillDataQtyFieldName { get; set; }

        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new() { Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.input},
            new() { Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.input},
            new() { Prop = "StockLocNumber", Label = "仓位编码", Type = SchemaInputType.input},
            new() { Prop = "StockLocName", Label = "仓位名称", Type = SchemaInputType.input},

        };

        /// <summary>
        /// The field names here are K3 Wise column keys, unlike the plain names used by the search
        /// props.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new() { Field = "FStockNumber", Title = "仓库编码", Sortable = true, Width = 200 },
            new() { Field = "FStockName", Title = "仓库名称", Sortable = true, Width = 200},
            new() { Field = "FSpNumber", Title = "仓位编码", Sortable = true, Width = 200},
            new() { Field = "FSpName", Title = "仓位名称", Sortable = true, Width = 200},
        };

        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new();

        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new();

        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new();

        public override Type ServiceType { get; set; } = typeof(K3WiseStockService);

        /// <summary>
        /// Stored as the full type name string rather than as a Type.
        /// </summary>
        public override string TypeofIReportData { get; set; } = typeof(K3WiseStockService).FullName;
    }
}
