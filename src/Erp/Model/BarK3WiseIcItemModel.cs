/*
 * Configures, entirely through property initializers, how material master records and the barcodes
 * generated from them are searched, listed and edited. There are search inputs and grid columns
 * for the source records, search inputs and columns for barcode records, and a set of barcode edit
 * columns. It also names the source-data keys for material number and quantity, and the service
 * type paired with this model. No method runs here: every value is fixed at construction and read
 * through the BaseBarModel overrides. Furion's ITransient marker registers the class with
 * transient lifetime, so each resolution builds a new instance with its own fresh lists.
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
    /// Every member below is an override of a BaseBarModel auto-property with a public setter, so a
    /// holder of an instance can swap any list or name at run time. Because the initializers run on
    /// each construction, such a change stays with that one instance. Another instance, or the
    /// inventory model, does not see it.
    /// </summary>
    public class BarK3WiseIcItemModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Filters for the source-record list. The Prop keys ItemNumber, ItemName and ItemModel
        /// have no F prefix, while the matching grid fields below are FItemNumber, FItemName and
        /// FItemModel. Search keys and column fields are therefore separate strings, and renaming
        /// one does not rename the other. All three are plain text inputs.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new() { new() { Prop = "ItemNumber", Label = "物料编码", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "ItemName", Label = "物料名称", Type = SchemaInputType.Input }
                                                                               , new() { Prop = "ItemModel", Label = "规格型号", Type = SchemaInputType.Input } };
        /// <summary>
        /// Grid columns for source records. Each Field must equal a key in the record data exactly,
        /// including the F prefix and casing. FItemNumber is also the value of
        /// BillDataMaterialNumberFieldName, so the two must change together. Width 200 is given
        /// only to name and model. FBatchManager and FKfPeriod render as check icons here, whereas
        /// the inventory model shows FKfPeriod as a plain value titled 保质期. The last three columns
        /// set Sortable to false explicitly; columns that omit it keep the schema type's default.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new() { new() { Field = "FItemNumber", Title = "物料编码", Sortable = true }
                                                                              , new() { Field = "FItemName", Title = "物料名称", Sortable = true, Width = 200 }
                                                                              , new() { Field = "FItemModel", Title = "规格型号", Sortable = true, Width = 200 }
                                                                              , new() { Field = "FItemFullName", Title = "全名" }
                                                                              , new() { Field = "FUnitNumber", Title = "单位编码" }
                                                                              , new() { Field = "FUnitName", Title = "单位名称", Sortable = true }
                                                                              , new() { Field = "FBatchManager", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                              , new() { Field = "FKfPeriod", Title = "启用保质期管理", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                              , new() { Field = "FExpPeriod", Title = "保质期" }
                                                                              , new() { Field = "FStockNumber", Title = "仓库编码" }
                                                                              , new() { Field = "FStockName", Title = "仓库名称" }
                                                                              , new() { Field = "FSpNumber", Title = "仓位编码" }
                                                                              , new() { Field = "FSpName", Title = "仓位名称" }
                                                                              , new() { Field = "FMapNumber", Title = "客户物料编码", Sortable = false }
                                                                              , new() { Field = "FMapName", Title = "客户物料名称", Sortable = false }
                                                                              , new() { Field = "FHelpCode", Title = "助记码", Sortable = false }};
        /// <summary>
        /// Filters for barcode records. Every Prop here also appears as a Field in BarcodeColumns,
        /// unlike the bill search, whose keys lack the column prefix. Status is the only Selector,
        /// with its options tied to the BarcodeStatus enum through OptionEnum. CreateTime uses the
        /// DateRange input type, and the rest are text inputs. The inventory model declares an
        /// identical list as a separate object.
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
        /// Grid columns for barcode records. BarcodeType and Status are tied to their enum types
        /// through OptionEnum. ProduceDate and ExpiryDate use the Date formatter, while print,
        /// create and update times use DateTime. Width 140 is set on BarcodeType and the three
        /// timestamp columns, and 200 on Barcode, MaterialName and MaterialSpec. The final three
        /// fields keep the F-prefixed names of source-record columns, the only prefixed names in
        /// this list, and are not sortable. This list also carries bill, customer, supplier and
        /// workshop columns, most of which the inventory model's barcode grid lacks.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new() { new() { Field = "Barcode", Title = "条码", Sortable = true, Width = 200 }
                                                                                   , new() { Field = "BarcodeType", Title = "条码类型", Sortable = true, Width = 140, OptionEnum = typeof(BarcodeType) }
                                                                                   , new() { Field = "Status", Title = "条码状态", Sortable = true, OptionEnum = typeof(BarcodeStatus) }
                                                                                   , new() { Field = "MaterialNumber", Title = "物料编码", Sortable = true }
                                                                                   , new() { Field = "MaterialName", Title = "物料名称", Sortable = true, Width = 200 }
                                                                                   , new() { Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true }
                                                                                   , new() { Field = "MaterialSpec", Title = "规格型号", Sortable = true, Width = 200 }
                                                                                   , new() { Field = "BatchNo", Title = "批号", Sortable = true }
                                                                                   , new() { Field = "Qty", Title = "数量", Sortable = true }
                                                                                   , new() { Field = "UnitNumber", Title = "单位编码", Sortable = true }
                                                                                   , new() { Field = "UnitName", Title = "单位名称", Sortable = true }
                                                                                   , new() { Field = "IsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "IsSnManage", Title = "启用序列号管理", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "ExpPeriod", Title = "保质期（天）", Sortable = true }
                                                                                   , new() { Field = "ProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.Date }
                                                                                   , new() { Field = "ExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.Date }
                                                                                   , new() { Field = "AuxPropNumber", Title = "辅助属性编码", Sortable = true }
                                                                                   , new() { Field = "AuxPropName", Title = "辅助属性名称", Sortable = true }
                                                                                   , new() { Field = "StockNumber", Title = "仓库编码", Sortable = true }
                                                                                   , new() { Field = "StockName", Title = "仓库名称", Sortable = true }
                                                                                   , new() { Field = "StockLocNumber", Title = "仓位编码", Sortable = true }
                                                                                   , new() { Field = "StockLocName", Title = "仓位名称", Sortable = true }
                                                                                   , new() { Field = "IsOnceInStock", Title = "是否曾经入库", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "IsInStock", Title = "是否在库", Sortable = true, Formatter = SchemaFormatter.BoolToCheckIcon }
                                                                                   , new() { Field = "SourceBillNo", Title = "单据编号", Sortable = true }
                                                                                   , new() { Field = "CustomerNumber", Title = "客户编码", Sortable = true }
                                                                                   , new() { Field = "CustomerName", Title = "客户名称", Sortable = true }
                                                                                   , new() { Field = "SupplierNumber", Title = "供应商编码", Sortable = true }
                                                                                   , new() { Field = "SupplierName", Title = "供应商名称", Sortable = true }
                                                                                   , new() { Field = "WorkShopNumber", Title = "生产车间编码", Sortable = true }
                                                                                   , new() { Field = "WorkShopName", Title = "生产车间名称", Sortable = true }
                                                                                   , new() { Field = "LastPrintTime", Title = "最后打印时间", Sortable = true, Width = 140, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "PrintedQty", Title = "已打印数量", Sortable = true }
                                                                                   , new() { Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true }
                                                                                   , new() { Field = "CreateTime", Title = "创建时间", Sortable = true, Width = 140, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "UpdateTime", Title = "更新时间", Sortable = true, Width = 140, Formatter = SchemaFormatter.DateTime }
                                                                                   , new() { Field = "CreateUserName", Title = "创建者名称", Sortable = true }
                                                                                   , new() { Field = "UpdateUserName", Title = "修改者名称", Sortable = true }
                                                                                   , new() { Field = "FMapNumber", Title = "客户物料编码", Sortable = false }
                                                                                   , new() { Field = "FMapName", Title = "客户物料名称", Sortable = false }
                                                                                   , new() { Field = "FHelpCode", Title = "助记码", Sortable = false }
        };

        /// <summary>
        /// Columns shown when editing a barcode. Only entries with an EditRender get an editor
        /// element: Barcode and BatchNo use Input, BarcodeType uses Select with options from
        /// BarcodeType, Qty uses InputNumber, and ProduceDate and ExpiryDate use Date. The
        /// remaining entries carry only Field and Title. In the inventory model, BatchNo and both
        /// dates have no EditRender.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new() { new() { Field = "Barcode", Title = "条码", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           , new() { Field = "BarcodeType", Title = "条码类型", EditRender = new() { Name = SchemaElType.Select }, OptionEnum = typeof(BarcodeType) }
                                                                                           , new() { Field = "MaterialNumber", Title = "物料编码" }
                                                                                           , new() { Field = "MaterialName", Title = "物料名称" }
                                                                                           , new() { Field = "MaterialSpec", Title = "规格型号" }
                                                                                           , new() { Field = "BatchNo", Title = "批号", EditRender = new() { Name = SchemaElType.Input } }
                                                                                           , new() { Field = "Qty", Title = "数量", EditRender = new() { Name = SchemaElType.InputNumber } }
                                                                                           , new() { Field = "UnitNumber", Title = "单位编码" }
                                                                                           , new() { Field = "UnitName", Title = "单位名称" }
                                                                                           , new() { Field = "ExpPeriod", Title = "保质期" }
                                                                                           , new() { Field = "ProduceDate", Title = "生产日期", EditRender = new() { Name = SchemaElType.Date } }
                                                                                           , new() { Field = "ExpiryDate", Title = "有效期至", EditRender = new() { Name = SchemaElType.Date } }
                                                                                           , new() { Field = "StockNumber", Title = "仓库编码" }
                                                                                           , new() { Field = "StockName", Title = "仓库名称" }
                                                                                           , new() { Field = "StockLocNumber", Title = "仓位编码" }
                                                                                           , new() { Field = "StockLocName", Title = "仓位名称" }
        };
        /// <summary>
        /// Key in source-record data that holds the material number. It equals the first
        /// BillColumns field, FItemNumber.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
        /// <summary>
        /// Has no initializer, so it stays null unless someone assigns it. None of this model's
        /// bill columns is a quantity field. The inventory model sets FQty here instead.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; }
        /// <summary>
        /// Holds only the System.Type of K3WiseIcItemService; this class never creates an instance
        /// of it.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseIcItemService);
    }
}
