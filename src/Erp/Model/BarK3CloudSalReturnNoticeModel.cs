/*
 * Supplies the column and search layout for barcode screens built on one ERP bill type, with
 * customer and inventory-organization fields keyed on return-customer (Retcust) and
 * return-organization (Retorg) names. It holds no logic of its own: each member overrides a
 * BaseBarModel property with fixed data. The data covers searching the source bill lines, listing
 * them, searching and listing generated barcodes, and editing a barcode row. Two string properties
 * name the bill columns that carry material number and quantity. ServiceType ties the layout to
 * K3CloudSalReturnNoticeService.
 */
using System;
using System.Collections.Generic;

using Furion.DependencyInjection;

using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Implementing Furion's ITransient marker makes the container register this model with
    /// transient lifetime. Because every list is set by a property initializer, each instance
    /// builds its own lists, so changing one instance's columns never affects another.
    /// </summary>
    public class BarK3CloudSalReturnNoticeModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Filter inputs for the bill-line query: eight entries, all Text except Date, which is a
        /// date input. These props drop the leading F used by the BillColumns fields (BillNo
        /// against FBillNo, MaterialIdNumber against FMaterialIdNumber), so renaming a column here
        /// does not rename its filter.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new BarSearchColumnSchema {Prop = "BillNo", Label = "单据编号", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "MaterialIdNumber", Label = "物料编码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "MaterialIdName", Label = "物料名称", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "Date", Label = "单据日期", Type = SchemaInputType.Date},
            new BarSearchColumnSchema {Prop = "RetcustIdNumber", Label = "退货客户编码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "RetcustIdName", Label = "退货客户名称", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "RetorgIdNumber", Label = "库存组织编码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "RetorgIdName", Label = "库存组织名称", Type = SchemaInputType.Text}
        };

        /// <summary>
        /// Grid columns for bill lines, nineteen in all. Every field except MadeQty carries the F
        /// prefix; MadeQty holds the quantity already made and is not sortable. FDate, FProduceDate
        /// and FExpiryDate use the Date formatter, and FMaterialIdIsBatchManage uses Bool.
        /// FMaterialIdNumber and FQty must stay in this list under those exact names, because the
        /// two field-name properties at the end of the class point to them. Shelf life shows as a
        /// value column and a separate unit column here, not as days.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new BarBillColumnSchema {Field = "FBillNo", Title = "单据编号", Sortable = true},
            new BarBillColumnSchema
                {Field = "FDate", Title = "日期", Sortable = true, Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema {Field = "FMaterialIdNumber", Title = "物料编码", Sortable = true},
            new BarBillColumnSchema {Field = "FMaterialIdName", Title = "物料名称", Sortable = true, Width = 200},
            new BarBillColumnSchema
                {Field = "FMaterialIdSpecification", Title = "规格型号", Sortable = true, Width = 200},
            new BarBillColumnSchema {Field = "FQty", Title = "数量", Sortable = true},
            new BarBillColumnSchema {Field = "FUnitIDNumber", Title = "单位编码", Sortable = false},
            new BarBillColumnSchema {Field = "FUnitIDName", Title = "单位名称", Sortable = false},
            new BarBillColumnSchema {Field = "FLot_Text", Title = "批号", Sortable = true},
            new BarBillColumnSchema
                {Field = "FMaterialIdIsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.Bool},
            new BarBillColumnSchema {Field = "FMaterialIdExpPeriod", Title = "保质期", Sortable = false},
            new BarBillColumnSchema {Field = "FMaterialIdExpUnit", Title = "保质期单位", Sortable = false},
            new BarBillColumnSchema
                {Field = "FProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema
                {Field = "FExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.Date},
            new BarBillColumnSchema {Field = "FRetcustIdNumber", Title = "退货客户编码", Sortable = false},
            new BarBillColumnSchema {Field = "FRetcustIdName", Title = "退货客户名称", Sortable = false},
            new BarBillColumnSchema {Field = "FRetorgIdNumber", Title = "库存组织编码", Sortable = false},
            new BarBillColumnSchema {Field = "FRetorgIdName", Title = "库存组织名称", Sortable = false},
            new BarBillColumnSchema {Field = "MadeQty", Title = "已制作数量", Sortable = false}
        };

        /// <summary>
        /// Filter inputs for the barcode list. Each prop here matches a field name in
        /// BarcodeColumns exactly. Status is the only select, with options taken from the
        /// BarcodeStatus enum, and CreateTime is the only date input.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new BarSearchColumnSchema {Prop = "Barcode", Label = "条码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Text},
            new BarSearchColumnSchema
                {Prop = "Status", Label = "状态", Type = SchemaInputType.Select, OptionEnum = typeof(BarcodeStatus)},
            new BarSearchColumnSchema {Prop = "SourceBillNo", Label = "单据编号", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "CustomerNumber", Label = "客户编码", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "CustomerName", Label = "客户名称", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Text},
            new BarSearchColumnSchema {Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.Date}
        };

        /// <summary>
        /// Grid columns for generated barcodes, thirty-four in all, every one sortable. BarcodeType
        /// and Status show enum values through OptionEnum. The four flag fields (IsBatchManage,
        /// IsSnManage, IsOnceInStock, IsInStock) use the Bool formatter. ProduceDate and ExpiryDate
        /// set no formatter, unlike the date columns in BillColumns. The ExpPeriod title fixes the
        /// unit as days.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
        {
            new BarBillColumnSchema {Field = "Barcode", Title = "条码", Sortable = true},
            new BarBillColumnSchema {Field = "BarcodeType", Title = "条码类型", Sortable = true, OptionEnum = typeof(BarcodeType)},
            new BarBillColumnSchema {Field = "Status", Title = "条码状态", Sortable = true, OptionEnum = typeof(BarcodeStatus)},
            new BarBillColumnSchema {Field = "SourceBillNo", Title = "单据编号", Sortable = true},
            new BarBillColumnSchema {Field = "MaterialNumber", Title = "物料编码", Sortable = true},
            new BarBillColumnSchema {Field = "MaterialName", Title = "物料名称", Sortable = true},
            new BarBillColumnSchema {Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true},
            new BarBillColumnSchema {Field = "MaterialSpec", Title = "规格型号", Sortable = true},
            new BarBillColumnSchema {Field = "CustomerNumber", Title = "客户编码", Sortable = true},
            new BarBillColumnSchema {Field = "CustomerName", Title = "客户名称", Sortable = true},
            new BarBillColumnSchema {Field = "BatchNo", Title = "批号", Sortable = true},
            new BarBillColumnSchema {Field = "Qty", Title = "数量", Sortable = true},
            new BarBillColumnSchema {Field = "UnitNumber", Title = "单位编码", Sortable = true},
            new BarBillColumnSchema {Field = "UnitName", Title = "单位名称", Sortable = true},
            new BarBillColumnSchema
                {Field = "IsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.Bool},
            new BarBillColumnSchema
                {Field = "IsSnManage", Title = "启用序列号管理", Sortable = true, Formatter = SchemaFormatter.Bool},
            new BarBillColumnSchema {Field = "ExpPeriod", Title = "保质期（天）", Sortable = true},
            new BarBillColumnSchema {Field = "ProduceDate", Title = "生产日期", Sortable = true},
            new BarBillColumnSchema {Field = "ExpiryDate", Title = "有效期至", Sortable = true},
            new BarBillColumnSchema {Field = "AuxPropNumber", Title = "辅助属性编码", Sortable = true},
            new BarBillColumnSchema {Field = "AuxPropName", Title = "辅助属性名称", Sortable = true},
            new BarBillColumnSchema {Field = "StockNumber", Title = "仓库编码", Sortable = true},
            new BarBillColumnSchema {Field = "StockName", Title = "仓库名称", Sortable = true},
            new BarBillColumnSchema {Field = "StockLocNumber", Title = "仓位编码", Sortable = true},
            new BarBillColumnSchema {Field = "StockLocName", Title = "仓位名称", Sortable = true},
            new BarBillColumnSchema
                {Field = "IsOnceInStock", Title = "是否曾经入库", Sortable = true, Formatter = SchemaFormatter.Bool},
            new BarBillColumnSchema {Field = "IsInStock", Title = "是否在库", Sortable = true, Formatter = SchemaFormatter.Bool},
            new BarBillColumnSchema {Field = "LastPrintTime", Title = "最后打印时间", Sortable = true},
            new BarBillColumnSchema {Field = "PrintedQty", Title = "已打印数量", Sortable = true},
            new BarBillColumnSchema {Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true},
            new BarBillColumnSchema {Field = "CreateTime", Title = "创建时间", Sortable = true},
            new BarBillColumnSchema {Field = "UpdateTime", Title = "更新时间", Sortable = true},
            new BarBillColumnSchema {Field = "CreateUserName", Title = "创建者名称", Sortable = true},
            new BarBillColumnSchema {Field = "UpdateUserName", Title = "修改者名称", Sortable = true}
        };

        /// <summary>
        /// Columns for editing one barcode row, sixteen in all. Only six set an EditRender:
        /// Barcode, BarcodeType, BatchNo, Qty, ProduceDate and ExpiryDate. Material, unit,
        /// shelf-life and stock fields are listed without one.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
        {
            new BarEditColumnSchema
            {
                // Barcode gets a plain text input. BarcodeType below pairs a Select renderer with
                // OptionEnum so its choices come from the BarcodeType enum. Qty uses a number
                // input and the two dates use a date picker.
                Field = "Barcode", Title = "条码",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.Input}
            },

            new BarEditColumnSchema
            {
                Field = "BarcodeType", Title = "条码类型",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.Select}, OptionEnum = typeof(BarcodeType)
            },
            new BarEditColumnSchema {Field = "MaterialNumber", Title = "物料编码"},
            new BarEditColumnSchema {Field = "MaterialName", Title = "物料名称"},
            new BarEditColumnSchema {Field = "MaterialSpec", Title = "规格型号"},
            new BarEditColumnSchema
            {
                Field = "BatchNo", Title = "批号",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.Input}
            },
            new BarEditColumnSchema
            {
                Field = "Qty", Title = "数量",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.InputNumber}
            },
            new BarEditColumnSchema {Field = "UnitNumber", Title = "单位编码"},
            new BarEditColumnSchema {Field = "UnitName", Title = "单位名称"},
            new BarEditColumnSchema {Field = "ExpPeriod", Title = "保质期"},
            new BarEditColumnSchema
            {
                Field = "ProduceDate", Title = "生产日期",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.DatePicker}
            },
            new BarEditColumnSchema
            {
                Field = "ExpiryDate", Title = "有效期至",
                EditRender = new BarEditRenderSchema {Name = SchemaElType.DatePicker}
            },
            new BarEditColumnSchema {Field = "StockNumber", Title = "仓库编码"},
            new BarEditColumnSchema {Field = "StockName", Title = "仓库名称"},
            new BarEditColumnSchema {Field = "StockLocNumber", Title = "仓位编码"},
            new BarEditColumnSchema {Field = "StockLocName", Title = "仓位名称"}
        };

        /// <summary>
        /// Names the bill-line field holding the material number. It must equal a Field in
        /// BillColumns, FMaterialIdNumber here, or reads by this name will not find the column.
        /// </summary>
        public override String BillDataMaterialNumberFieldName { get; set; } = "FMaterialIdNumber";

        /// <summary>
        /// Names the bill-line field holding the quantity, FQty, which likewise must match a
        /// BillColumns entry.
        /// </summary>
        public override String BillDataQtyFieldName { get; set; } = "FQty";

        /// <summary>
        /// The service type paired with this layout; swapping it while keeping these F-prefixed
        /// fields would leave the names above pointing at a different bill's data.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudSalReturnNoticeService);
    }
}
