/*
 * Configures, entirely through property initializers, how stock records and the barcodes generated
 * from them are searched, listed and edited. Each stock row carries quantity, batch, production
 * date, warehouse, location and auxiliary property fields. The file follows the same layout as the
 * item model, but it adds stock and batch filters and names FQty as the quantity key. Its barcode
 * columns carry supplier fields in place of bill, customer and workshop columns, and it allows a
 * different set of edit columns. No method runs here. Furion's ITransient marker gives the class
 * transient lifetime, so each resolution gets new lists that no other instance shares.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Each member overrides a BaseBarModel auto-property with a public setter, and the
    /// initializers run on every construction. Replacing or mutating a list on one instance
    /// therefore leaves other instances and the item model unchanged.
    /// </summary>
    public class BarK3WiseInventoryModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Filters for stock rows, all text inputs. Beyond the three material keys shared with the
        /// item model, this adds BatchNo, StockNumber and StockName. None of these keys carries the
        /// F prefix used by the grid fields, such as FBatchNo or FStockNumber, so they are separate
        /// strings from the columns.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new() { new() { Prop = "ItemNumber", Label = "物料编码", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "ItemName", Label = "物料名称", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "ItemModel", Label = "规格型号", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.Input }
                                                                               };
        /// <summary>
        /// Grid columns for stock rows. Each Field must match a key in the row data exactly. FQty
        /// is the field named by BillDataQtyFieldName, and FItemNumber is the one named by
        /// BillDataMaterialNumberFieldName, so renaming either column means changing that property
        /// too. FKfDate uses the Date formatter and FBatchManager a check icon, while FKfPeriod
        /// here is a plain value, unlike in the item model. F121 is kept as written. It sits with
        /// FMap and FHelpCode among the columns marked not sortable.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new() { new() { Field = "FItemNumber", Title = "物料编码", Sortable = true }
                                                                              , new() { Field = "FItemName", Title = "物料名称", Sortable = true, Width = 200 }
                                                                              , new() { Field = "FItemModel", Title = "规格型号", Sortable = true, Width = 200 }
                                                                              , new() { Field = "FQty", Title = "库存量", Sortable = true }
                                                                              , new() { Field = "FUnitNumber", Title = "单位编码", Sortable = true }
                                                                              , new() { Field = "FUnitName", Title = "单位名称", Sortable = true }
                                                                              , new() { Field = "FBatchNo", Title = "批号", Sortable = true }
                                                                              , new() { Field = "FBatchManager", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                              , new() { Field = "FKfPeriod", Title = "保质期", Sortable = true }
                                                                              , new() { Field = "FKfDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.Date }
                                                                              , new() { Field = "FStockNumber", Title = "仓库编码", Sortable = true }
                                                                              , new() { Field = "FStockName", Title = "仓库名称", Sortable = true }
                                                                              , new() { Field = "FSpNumber", Title = "仓位编码", Sortable = true }
                                                                              , new() { Field = "FSpName", Title = "仓位名称", Sortable = true }
                                                                              , new() { Field = "FAuxPropNumber", Title = "辅助属性编码", Sortable = true }
                                                                              , new() { Field = "FAuxPropName", Title = "辅助属性名称", Sortable = true }
                                                                              , new() { Field = "FMapNumber", Title = "客户物料编码", Sortable = false }
                                                                              , new() { Field = "FMapName", Title = "客户物料名称", Sortable = false }
                                                                              , new() { Field = "FHelpCode", Title = "助记码", Sortable = false }
                                                                              , new() { Field = "F121", Title = "制造商", Sortable = false }
        };
        /// <summary>
        /// Filters for barcode records, with the same entries as the item model's list but held as
        /// a separate object, so editing one does not change the other. Each Prop matches a Field
        /// in BarcodeColumns. Status is the Selector tied to BarcodeStatus, and CreateTime uses the
        /// DateRange input type.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new() { new() { Prop = "Barcode", Label = "条码", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "Status", Label = "状态", Type = SchemaInputType.Selector, OptionEnum = typeof(BarcodeStatus) }
                                                                                        , new() { Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "StockLocNumber", Label = "仓位编码", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "StockLocName", Label = "仓位名称", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Input }
                                                                                        , new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.DateRange } };
        /// <summary>
        /// Grid columns for barcode records. Fewer columns set Sortable here than in the item
        /// model: BarcodeType, Status, unit, stock, location, auxiliary property and the in-stock
        /// flags do not. Width appears only on Barcode, MaterialNumber and MaterialName. The list
        /// ends with F-prefixed source fields, including F121, followed by SupplierBatchNo,
        /// SupplierNumber and SupplierName, all explicitly not sortable. It has no bill number,
        /// customer or workshop columns.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new() { new() { Field = "Barcode", Title = "条码", Sortable = true, Width = 200 }
                                                                                   , new() { Field = "BarcodeType", Title = "条码类型", OptionEnum = typeof(BarcodeType)  }
                                                                                   , new() { Field = "Status", Title = "条码状态", OptionEnum = typeof(BarcodeStatus) }
                                                                                   , new() { Field = "MaterialNumber", Title = "物料编码", Sortable = true, Width = 200  }
                                                                                   , new() { Field = "MaterialName", Title = "物料名称", Sortable = true, Width = 200 }
                                                                                   , new() { Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true }
                                                                                   , new() { Field = "MaterialSpec", Title = "规格型号", Sortable = true }
                                                                                   , new() { Field = "BatchNo", Title = "批号", Sortable = true }
                                                                                   , new() { Field = "Qty", Title = "数量", Sortable = true }
                                                                                   , new() { Field = "UnitNumber", Title = "单位编码" }
                                                                                   , new() { Field = "UnitName", Title = "单位名称" }
                                                                                   , new() { Field = "IsBatchManage", Title = "启用批号管理", Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "IsSnManage", Title = "启用序列号管理", Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "ExpPeriod", Title = "保质期（天）", Sortable = true }
                                                                                   , new() { Field = "ProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.Date }
                                                                                   , new() { Field = "ExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.Date }
                                                                                   , new() { Field = "AuxPropNumber", Title = "辅助属性编码" }
                                                                                   , new() { Field = "AuxPropName", Title = "辅助属性名称" }
                                                                                   , new() { Field = "StockNumber", Title = "仓库编码" }
                                                                                   , new() { Field = "StockName", Title = "仓库名称" }
                                                                                   , new() { Field = "StockLocNumber", Title = "仓位编码" }
                                                                                   , new() { Field = "StockLocName", Title = "仓位名称" }
                                                                                   , new() { Field = "IsOnceInStock", Title = "是否曾经入库", Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "IsInStock", Title = "是否在库", Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "LastPrintTime", Title = "最后打印时间", Sortable = true, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "PrintedQty", Title = "已打印数量", Sortable = true }
                                                                                   , new() { Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true }
                                                                                   , new() { Field = "CreateTime", Title = "创建时间", Sortable = true, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "UpdateTime", Title = "更新时间", Sortable = true, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "CreateUserName", Title = "创建者名称", Sortable = true }
                                                                                   , new() { Field = "UpdateUserName", Title = "修改者名称", Sortable = true }
                                                                                   , new() { Field = "FMapNumber", Title = "客户物料编码", Sortable = false }
                                                                                   , new() { Field = "FMapName", Title = "客户物料名称", Sortable = false }
                                                                                   , new() { Field = "FHelpCode", Title = "助记码", Sortable = false }
                                                                                   , new() { Field = "F121", Title = "制造商", Sortable = false }
                                                                                   , new() { Field = "SupplierBatchNo", Title = "供应商批号", Sortable = false }
                                                                                   , new() { Field = "SupplierNumber", Title = "供应商编码", Sortable = false }
                                                                                   , new() { Field = "SupplierName", Title = "供应商名称", Sortable = false }
        };
        /// <summary>
        /// Columns shown when editing a barcode. Barcode, the three supplier fields and Qty get
        /// editor elements, as Input and InputNumber, and BarcodeType gets a Select filled from its
        /// enum. BatchNo, ProduceDate and ExpiryDate carry no EditRender here, although the item
        /// model gives them editors. The supplier fields use the same Field names as the last
        /// barcode grid columns.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new() { new() { Field = "Barcode", Title = "条码", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           , new() { Field = "BarcodeType", Title = "条码类型", EditRender = new() { Name = SchemaElType.Select }, OptionEnum = typeof(BarcodeType) }
                                                                                           , new() { Field = "MaterialNumber", Title = "物料编码" }
                                                                                           , new() { Field = "MaterialName", Title = "物料名称" }
                                                                                           , new() { Field = "MaterialSpec", Title = "规格型号" }
                                                                                           , new() { Field = "BatchNo", Title = "批号" }
                                                                                           , new() { Field = "Qty", Title = "数量", EditRender = new() { Name = SchemaElType.InputNumber } }
                                                                                           , new() { Field = "UnitNumber", Title = "单位编码" }
                                                                                           , new() { Field = "UnitName", Title = "单位名称" }
                                                                                           , new() { Field = "ExpPeriod", Title = "保质期" }
                                                                                           , new() { Field = "ProduceDate", Title = "生产日期" }
                                                                                           , new() { Field = "ExpiryDate", Title = "有效期至" }
                                                                                           , new() { Field = "StockNumber", Title = "仓库编码" }
                                                                                           , new() { Field = "StockName", Title = "仓库名称" }
                                                                                           , new() { Field = "StockLocNumber", Title = "仓位编码" }
                                                                                           , new() { Field = "StockLocName", Title = "仓位名称" }
                                                                                           , new() { Field = "SupplierBatchNo", Title = "供应商批号", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           , new() { Field = "SupplierNumber", Title = "供应商编码", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           , new() { Field = "SupplierName", Title = "供应商名称", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           };
        /// <summary>
        /// Material-number key in stock-row data. It equals the first BillColumns field and the
        /// value in the item model.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
        /// <summary>
        /// Quantity key in stock-row data. It matches the FQty column titled 库存量, whereas the item
        /// model leaves this property null.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQty";
        /// <summary>
        /// Holds only the System.Type of K3WiseIcInventoryService; no instance is created here.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseIcInventoryService);
    }
}
