/*
 * Describes how the barcode screens for one K3Wise bill type are laid out and which service loads
 * their data, through overrides of BaseBarModel. There are two search forms: one for source bill
 * lines and one for barcodes. There are two grids, one for each kind of row, and an edit grid for
 * barcodes. Two field names tell shared code which keys in a bill row hold the material number and
 * the quantity. ServiceType names K3WiseBill73Service as the class that serves this bill. The
 * labels and titles are the Chinese text the screens show.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// ITransient registers this class with Furion as a transient service, so each resolve builds a
    /// new instance. Because every list below comes from a property initializer, each instance also
    /// gets its own lists, and changing one resolved model does not affect another.
    /// </summary>
    public class BarK3WiseBill73Model : BaseBarModel, ITransient, IPrivateDependency
    {
        /// <summary>
        /// These are the search fields for source bill lines. Props here are plain names such as
        /// ItemNumber and SupplyName, not the F-prefixed Field names used in BillColumns. Renaming
        /// an entry in one list therefore leaves the other unchanged. The entry with Type Date
        /// gives a date input, and all the others are text inputs.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){Prop = "BillNo",Label = "单据编号",Type = SchemaInputType.Text},
            new BarSearchColumnSchema(){Prop = "ItemNumber",Label = "物料编码",Type = SchemaInputType.Text},
            new BarSearchColumnSchema(){Prop = "ItemName",Label = "物料名称",Type = SchemaInputType.Text},
            new BarSearchColumnSchema(){Prop = "Date",Label = "单据日期",Type = SchemaInputType.Date},
            new BarSearchColumnSchema(){Prop = "SupplyNumber",Label = "供应商编码",Type = SchemaInputType.Text},
            new BarSearchColumnSchema(){Prop = "SupplyName",Label = "供应商名称",Type = SchemaInputType.Text},
            new BarSearchColumnSchema(){Prop = "SourceBillNo",Label = "源单编号",Type = SchemaInputType.Text},
        };

        /// <summary>
        /// These are the grid columns for bill lines. Field must match the keys of the bill data
        /// rows, and the two field-name properties at the end of the class point into this same key
        /// set. FDate, FKfDate and FPeriodDate use the Date formatter. FBatchManager uses YesNoTag,
        /// so it is shown as a yes/no tag. Unit, shelf-life, supplier, MadeQty and the
        /// customer-material and help-code columns are set not sortable. MadeQty is the only key
        /// here without the F prefix.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){Field = "FBillNo",Title = "单据编号",Sortable = true},
            new BarBillColumnSchema(){Field = "FDate",Title = "日期",Sortable = true,Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema(){Field = "FItemNumber",Title = "物料编码",Sortable = true},
            new BarBillColumnSchema(){Field = "FItemName",Title = "物料名称",Sortable = true,Width = 200},
            new BarBillColumnSchema(){Field = "FItemModel",Title = "规格型号",Sortable = true,Width = 200},
            new BarBillColumnSchema(){Field = "FAuxQty",Title = "数量",Sortable = true},
            new BarBillColumnSchema(){Field = "FUnitNumber",Title = "单位编码",Sortable = false},
            new BarBillColumnSchema(){Field = "FUnitName",Title = "单位名称",Sortable = false},
            new BarBillColumnSchema(){Field = "FBatchNo",Title = "批号",Sortable = true},
            new BarBillColumnSchema(){Field = "FBatchManager",Title = "启用批号管理",Sortable = true,Formatter = SchemaFormatter.YesNoTag},
            new BarBillColumnSchema(){Field = "FKfPeriod",Title = "保质期",Sortable = false},
            new BarBillColumnSchema(){Field = "FKfDate",Title = "生产日期",Sortable = true,Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema(){Field = "FPeriodDate",Title = "有效期至",Sortable = true,Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema(){Field = "FStockNumber",Title = "仓库编码",Sortable = true},
            new BarBillColumnSchema(){Field = "FStockName",Title = "仓库名称",Sortable = true},
            new BarBillColumnSchema(){Field = "FSpNumber",Title = "仓位编码",Sortable = true},
            new BarBillColumnSchema(){Field = "FSpName",Title = "仓位名称",Sortable = true},
            new BarBillColumnSchema(){Field = "FSourceBillNo",Title = "源单编号",Sortable = true},
            new BarBillColumnSchema(){Field = "FSupplyNumber",Title = "供应商编码",Sortable = false},
            new BarBillColumnSchema(){Field = "FSupplyName",Title = "供应商名称",Sortable = false},
            new BarBillColumnSchema(){Field = "MadeQty",Title = "已制作数量",Sortable = false},
            new BarBillColumnSchema(){Field = "FMapNumber",Title = "客户物料编码",Sortable = false},
            new BarBillColumnSchema(){Field = "FMapName",Title = "客户物料名称",Sortable = false},
            new BarBillColumnSchema(){Field = "FHelpCode",Title = "助记码",Sortable = false},
        };
        /// <summary>
        /// These are the search fields for existing barcodes. Status is a Select, and its options
        /// come from the BarcodeStatus enum, the same enum the Status column in BarcodeColumns
        /// uses. SourceBillNo here is labelled as the bill number. That lets a barcode search
        /// narrow down to the barcodes of one source bill. CreateTime is the only date input in
        /// this list.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){ Prop = "Barcode", Label = "条码", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "Status", Label = "状态", Type = SchemaInputType.Select, OptionEnum = typeof(BarcodeStatus) },
            new BarSearchColumnSchema(){ Prop = "SourceBillNo", Label = "单据编号", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "SupplierNumber", Label = "供应商编码", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "SupplierName", Label = "供应商名称", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){ Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Text },

            new BarSearchColumnSchema(){ Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.Date },
        };

        /// <summary>
        /// These are the grid columns for barcode rows. Field names follow the barcode record
        /// rather than the bill, for example MaterialNumber instead of FItemNumber. BarcodeType and
        /// Status take their display options from enums. The batch, serial-number and in-stock
        /// flags use YesNoTag. SourceBillDate is the only column with the Date formatter, so
        /// ProduceDate, ExpiryDate and the time columns use the default display. The last three
        /// F-prefixed columns repeat the customer-material and help-code keys from BillColumns and
        /// are the only unsortable ones here.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){ Field = "Barcode", Title = "条码", Sortable = true },
            new BarBillColumnSchema(){ Field = "BarcodeType", Title = "条码类型", Sortable = true, OptionEnum = typeof(BarcodeType) },
            new BarBillColumnSchema(){ Field = "Status", Title = "条码状态", Sortable = true, OptionEnum = typeof(BarcodeStatus) },
            new BarBillColumnSchema(){ Field = "SourceBillDate", Title = "单据日期", Sortable = true, Formatter = SchemaFormatter.Date },
            new BarBillColumnSchema(){ Field = "SourceBillNo", Title = "单据编号", Sortable = true },
            new BarBillColumnSchema(){ Field = "SupplierNumber", Title = "供应商编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "SupplierName", Title = "供应商名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "MaterialNumber", Title = "物料编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "MaterialName", Title = "物料名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "MaterialSpec", Title = "规格型号", Sortable = true },
            new BarBillColumnSchema(){ Field = "BatchNo", Title = "批号", Sortable = true },
            new BarBillColumnSchema(){ Field = "Qty", Title = "数量", Sortable = true },
            new BarBillColumnSchema(){ Field = "UnitNumber", Title = "单位编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "UnitName", Title = "单位名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "IsBatchManage", Title = "启用批号管理", Sortable=true, Formatter = SchemaFormatter.YesNoTag },
            new BarBillColumnSchema(){ Field = "IsSnManage", Title = "启用序列号管理", Sortable=true, Formatter = SchemaFormatter.YesNoTag },
            new BarBillColumnSchema(){ Field = "ExpPeriod", Title = "保质期（天）", Sortable = true },
            new BarBillColumnSchema(){ Field = "ProduceDate", Title = "生产日期", Sortable = true },
            new BarBillColumnSchema(){ Field = "ExpiryDate", Title = "有效期至", Sortable = true },
            new BarBillColumnSchema(){ Field = "AuxPropNumber", Title = "辅助属性编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "AuxPropName", Title = "辅助属性名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "StockNumber", Title = "仓库编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "StockName", Title = "仓库名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "StockLocNumber", Title = "仓位编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "StockLocName", Title = "仓位名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "IsOnceInStock", Title = "是否曾经入库", Sortable = true, Formatter = SchemaFormatter.YesNoTag },
            new BarBillColumnSchema(){ Field = "IsInStock", Title = "是否在库", Sortable = true, Formatter = SchemaFormatter.YesNoTag },
            new BarBillColumnSchema(){ Field = "CustomerNumber", Title = "客户编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "CustomerName", Title = "客户名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "WorkShopNumber", Title = "生产车间编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "WorkShopName", Title = "生产车间名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "LastPrintTime", Title = "最后打印时间", Sortable = true },
            new BarBillColumnSchema(){ Field = "PrintedQty", Title = "已打印数量", Sortable = true },
            new BarBillColumnSchema(){ Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "CreateTime", Title = "创建时间", Sortable = true },
            new BarBillColumnSchema(){ Field = "UpdateTime", Title = "更新时间", Sortable = true },
            new BarBillColumnSchema(){ Field = "CreateUserName", Title = "创建者名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "UpdateUserName", Title = "修改者名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FMapNumber", Title = "客户物料编码", Sortable = false},
            new BarBillColumnSchema(){ Field = "FMapName", Title = "客户物料名称", Sortable = false},
            new BarBillColumnSchema(){ Field = "FHelpCode", Title = "助记码", Sortable = false},
        };

        /// <summary>
        /// These are the columns of the barcode edit grid. Only the entries with an EditRender get
        /// an input control. Barcode and BatchNo use Input, BarcodeType uses Select with
        /// BarcodeType options, Qty uses InputNumber, and ProduceDate and ExpiryDate use Date.
        /// Material, unit, shelf-life, stock and stock-location entries have no EditRender set.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
        {
            new BarEditColumnSchema(){ Field = "Barcode", Title = "条码", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.Input } },
            new BarEditColumnSchema(){ Field = "BarcodeType", Title = "条码类型", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.Select }, OptionEnum = typeof(BarcodeType) },
            new BarEditColumnSchema(){ Field = "MaterialNumber", Title = "物料编码" },
            new BarEditColumnSchema(){ Field = "MaterialName", Title = "物料名称" },
            new BarEditColumnSchema(){ Field = "MaterialSpec", Title = "规格型号" },
            new BarEditColumnSchema(){ Field = "BatchNo", Title = "批号", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.Input } },
            new BarEditColumnSchema(){ Field = "Qty", Title = "数量", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.InputNumber } },
            new BarEditColumnSchema(){ Field = "UnitNumber", Title = "单位编码" },
            new BarEditColumnSchema(){ Field = "UnitName", Title = "单位名称" },
            new BarEditColumnSchema(){ Field = "ExpPeriod", Title = "保质期" },
            new BarEditColumnSchema(){ Field = "ProduceDate", Title = "生产日期", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.Date } },
            new BarEditColumnSchema(){ Field = "ExpiryDate", Title = "有效期至", EditRender = new BarEditRenderSchema(){ Name = SchemaElType.Date } },
            new BarEditColumnSchema(){ Field = "StockNumber", Title = "仓库编码" },
            new BarEditColumnSchema(){ Field = "StockName", Title = "仓库名称" },
            new BarEditColumnSchema(){ Field = "StockLocNumber", Title = "仓位编码" },
            new BarEditColumnSchema(){ Field = "StockLocName", Title = "仓位名称" },
        };

        /// <summary>
        /// This is the key in a bill data row that holds the material number. It must equal a Field
        /// in BillColumns; here it is the 物料编码 column. If the row key is renamed without updating
        /// this value, reading the material from bill rows would no longer find it.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";

        /// <summary>
        /// This is the key in a bill data row that holds the quantity, here the 数量 column FAuxQty.
        /// It is a separate key from MadeQty, which BillColumns shows as the amount already made.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

        /// <summary>
        /// This is the service class for this bill type, given as a Type. Whatever shared code
        /// turns this Type into an instance must be able to build K3WiseBill73Service.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseBill73Service);
    }
}
