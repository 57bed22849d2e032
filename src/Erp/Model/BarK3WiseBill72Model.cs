/*
 * Supplies the screen layout for one bill type by overriding the schema properties of
 * BaseBarModel. These schemas cover the fields a user can search bills by, the columns of the bill
 * list, and the search, list and edit layouts for barcodes, which carry the bill number in
 * SourceBillNo. The bill-side lists use F-prefixed field names such as FBillNo, while the
 * barcode-side lists use the barcode record's own names such as MaterialNumber, so the two sets of
 * names cannot be swapped. Two string properties name the bill fields that hold material code and
 * quantity, and ServiceType ties this model to K3WiseBill72Service. The class carries Furion's
 * ITransient marker, so the container registers it with a transient lifetime.
 */
using System;
using System.Collections.Generic;
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model;

/// <summary>
/// Every property below has an initializer, so each new instance builds its own list objects, and a
/// change to one instance's lists does not reach another instance. Each property also has a public
/// setter, so a caller can replace a whole list. Search Prop names are not the same as list Field
/// names: ItemNumber sits beside FItemNumber and Date beside FDate. Code that maps a search key to
/// a column therefore cannot assume the two names match.
/// </summary>
public class BarK3WiseBill72Model : BaseBarModel, ITransient, IPrivateDependency
{
    /// <summary>
    /// 单据搜索配置项
    /// </summary>
    public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
    {
        new() {Prop = "BillNo", Label = "单据编号",},
        new() {Prop = "ItemNumber", Label = "物料编码",},
        new() {Prop = "ItemName", Label = "物料名称",},
        new() {Prop = "Date", Label = "单据日期", Type = SchemaInputType.DateInput, },
        new() {Prop = "SupplyNumber", Label = "供应商编码",},
        new() {Prop = "SupplyName", Label = "供应商名称",},
        new() {Prop = "SourceBillNo", Label = "源单编号",}
    };

    /// <summary>
    /// 单据列表配置项
    /// </summary>
    public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
    {
        new() {Field = "FBillNo", Title = "单据编号", Sortable = true},
        new() {Field = "FDate", Title = "日期", Sortable = true, Formatter = SchemaFormatter.DateFormatter},
        new() {Field = "FItemNumber", Title = "物料编码", Sortable = true},
        new() {Field = "FItemName", Title = "物料名称", Sortable = true, Width = 200},
        new() {Field = "FItemModel", Title = "规格型号", Sortable = true, Width = 200},
        new() {Field = "FAuxQty", Title = "数量", Sortable = true},
        new() {Field = "FUnitNumber", Title = "单位编码", Sortable = false},
        new() {Field = "FUnitName", Title = "单位名称", Sortable = false},
        new() {Field = "FBatchNo", Title = "批号", Sortable = true},
        new() {Field = "FBatchManager", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.Bool},
        new() {Field = "FKfPeriod", Title = "保质期", Sortable = false},
        new() {Field = "FKfDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.DateFormatter},
        new() {Field = "FPeriodDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.DateFormatter},
        new() {Field = "FStockNumber", Title = "仓库编码", Sortable = true},
        new() {Field = "FStockName", Title = "仓库名称", Sortable = true},
        new() {Field = "FSpNumber", Title = "仓位编码", Sortable = true},
        new() {Field = "FSpName", Title = "仓位名称", Sortable = true},
        new() {Field = "FSourceBillNo", Title = "源单编号", Sortable = true},
        new() {Field = "FSupplyNumber", Title = "供应商编码", Sortable = false},
        new() {Field = "FSupplyName", Title = "供应商名称", Sortable = false},
        new() {Field = "MadeQty", Title = "已制作数量", Sortable = false},
        new() {Field = "FMapNumber", Title = "客户物料编码", Sortable = false},
        new() {Field = "FMapName", Title = "客户物料名称", Sortable = false},
        new() {Field = "FHelpCode", Title = "助记码", Sortable = false},
        new() {Field = "FNote", Title = "备注", Sortable = false},
        new() {Field = "F121", Title = "制造商", Sortable = false},
    };

    /// <summary>
    /// 条码搜索配置项
    /// </summary>
    public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
    {
        new() {Prop = "Barcode", Label = "条码",},
        new() {Prop = "MaterialNumber", Label = "物料编码",},
        new() {Prop = "MaterialName", Label = "物料名称",},
        new() {Prop = "Status", Label = "状态", Type = SchemaInputType.SelectRadio, OptionEnum = typeof(BarcodeStatus)},
        new() {Prop = "SourceBillNo", Label = "单据编号", },
        new() {Prop = "SupplierNumber", Label = "供应商编码", },
        new() {Prop = "SupplierName", Label = "供应商名称", },
        new() {Prop = "BatchNo", Label = "批号", },
        new() {Prop = "CreateUserName", Label = "创建者名称", },
        new() {Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.DateInput,},
    };

    /// <summary>
    /// 条码列表配置
    /// </summary>
    public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
    {
        new() { Field = "Barcode", Title = "条码", Sortable = true },
        new() { Field = "BarcodeType", Title = "条码类型", Sortable = true, OptionEnum = typeof(BarcodeType) },
        new() { Field = "Status", Title = "条码状态", Sortable = true, OptionEnum = typeof(BarcodeStatus) },
        new() { Field = "SourceBillDate", Title = "单据日期", Sortable = true, Formatter = SchemaFormatter.DateFormatter },
        new() { Field = "SourceBillNo", Title = "单据编号", Sortable = true },
        new() { Field = "SupplierNumber", Title = "供应商编码", Sortable = true },
        new() { Field = "SupplierName", Title = "供应商名称", Sortable = true },
        new() { Field = "MaterialNumber", Title = "物料编码", Sortable = true },
        new() { Field = "MaterialName", Title = "物料名称", Sortable = true },
        new() { Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true },
        new() { Field = "MaterialSpec", Title = "规格型号", Sortable = true },
        new() { Field = "BatchNo", Title = "批号", Sortable = true },
        new() { Field = "Qty", Title = "数量", Sortable = true },
        new() { Field = "UnitNumber", Title = "单位编码", Sortable = true },
        new() { Field = "UnitName", Title = "单位名称", Sortable = true },
        new() { Field = "IsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.Bool },
        new() { Field = "IsSnManage", Title = "启用序列号管理", Sortable = true, Formatter = SchemaFormatter.Bool },
        new() { Field = "ExpPeriod", Title = "保质期（天）", Sortable = true },
        new() { Field = "ProduceDate", Title = "生产日期", Sortable = true },
        new() { Field = "ExpiryDate", Title = "有效期至", Sortable = true },
        new() { Field = "AuxPropNumber", Title = "辅助属性编码", Sortable = true },
        new() { Field = "AuxPropName", Title = "辅助属性名称", Sortable = true },
        new() { Field = "StockNumber", Title = "仓库编码", Sortable = true },
        new() { Field = "StockName", Title = "仓库名称", Sortable = true },
        new() { Field = "StockLocNumber", Title = "仓位编码", Sortable = true },
        new() { Field = "StockLocName", Title = "仓位名称", Sortable = true },
        new() { Field = "IsOnceInStock", Title = "是否曾经入库", Sortable = true, Formatter = SchemaFormatter.Bool },
        new() { Field = "IsInStock", Title = "是否在库", Sortable = true, Formatter = SchemaFormatter.Bool },
        new() { Field = "CustomerNumber", Title = "客户编码", Sortable = true },
        new() { Field = "CustomerName", Title = "客户名称", Sortable = true },
        new() { Field = "WorkShopNumber", Title = "生产车间编码", Sortable = true },
        new() { Field = "WorkShopName", Title = "生产车间名称", Sortable = true },
        new() { Field = "LastPrintTime", Title = "最后打印时间", Sortable = true },
        new() { Field = "PrintedQty", Title = "已打印数量", Sortable = true },
        new() { Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true },
        new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        new() { Field = "UpdateTime", Title = "更新时间", Sortable = true },
        new() { Field = "CreateUserName", Title = "创建者名称", Sortable = true },
        new() { Field = "UpdateUserName", Title = "修改者名称", Sortable = true },
        new() { Field = "FMapNumber", Title = "客户物料编码", Sortable = false },
        new() { Field = "FMapName", Title = "客户物料名称", Sortable = false },
        new() { Field = "FHelpCode", Title = "助记码", Sortable = false },
        new() { Field = "Memo", Title = "备注", Sortable = false },
        new() { Field = "F121", Title = "制造商", Sortable = false },
    };

    /// <summary>
    /// 条码编辑配置
    /// </summary>
    public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
    {
        new()
        {
            // Only six edit entries set EditRender: Barcode, BarcodeType, BatchNo, Qty,
            // ProduceDate and ExpiryDate, each naming an input, select, number input or date
            // element. Entries such as MaterialNumber, UnitName or StockLocName leave EditRender
            // unset. BarcodeType pairs its select element with OptionEnum = typeof(BarcodeType),
            // the same enum that the BarcodeType column in BarcodeColumns uses.
            Field = "Barcode", Title = "条码", EditRender = new BarEditRenderSchema() {Name = SchemaElType.input}
        },
        new()
        {
            Field = "BarcodeType", Title = "条码类型", EditRender = new BarEditRenderSchema() {Name = SchemaElType.select},
            OptionEnum = typeof(BarcodeType)
        },
        new()
        {
            Field = "MaterialNumber", Title = "物料编码"
        },
        new()
        {
            Field = "MaterialName", Title = "物料名称"
        },
        new()
        {
            Field = "MaterialSpec", Title = "规格型号"
        },
        new()
        {
            Field = "BatchNo", Title = "批号", EditRender = new BarEditRenderSchema() {Name = SchemaElType.input},
        },
        new()
        {
            Field = "Qty", Title = "数量", EditRender = new BarEditRenderSchema() {Name = SchemaElType.inputNumber}
        },
        new()
        {
            Field = "UnitNumber", Title = "单位编码"
        },
        new()
        {
            Field = "UnitName", Title = "单位名称"
        },
        new()
        {
            Field = "ExpPeriod", Title = "保质期"
        },
        new()
        {
            Field = "ProduceDate", Title = "生产日期", EditRender = new BarEditRenderSchema() {Name = SchemaElType.date}
        },
        new()
        {
            Field = "ExpiryDate", Title = "有效期至", EditRender = new BarEditRenderSchema() {Name = SchemaElType.date}
        },
        new()
        {
            Field = "StockNumber", Title = "仓库编码",
        },
        new()
        {
            Field = "StockName", Title = "仓库名称"
        },
        new()
        {
            Field = "StockLocNumber", Title = "仓位编码"
        },
        new()
        {
            Field = "StockLocName", Title = "仓位名称"
        }
    };

    /// <summary>
    /// This value equals the Field of the 物料编码 column in BillColumns. If FItemNumber is renamed in
    /// that list but not here, this property will name a field the bill list no longer shows. The
    /// same holds the other way round if only this string is changed.
    /// </summary>
    public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
    /// <summary>
    /// Names FAuxQty, the field the bill list shows under 数量. MadeQty, shown in the same list as
    /// 已制作数量, is a separate field, so the bill quantity and the made quantity stay distinct values.
    /// Pointing this property at MadeQty would mix the two up.
    /// </summary>
    public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

    /// <summary>
    /// 该单据的程序类型
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(K3WiseBill72Service);
}
