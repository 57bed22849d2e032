/*
 * Declares the page layout for material master data. It covers the search fields and grid columns
 * of the material list, then the search fields, grid columns and edit form for barcodes tied to a
 * material, and the service type that supplies the data. All of it is initializer data on
 * properties overridden from BaseBarModel, and no logic runs here, so the code that reads these
 * lists decides how they are rendered. Furion's ITransient registers the class with a fresh
 * instance per resolve, so each instance builds its own lists.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// TypeofIReportData is not overridden here, unlike the stock-location model, so the base class
    /// value applies.
    /// </summary>
    public class BarK3CloudBdMaterialModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Search props use the MaterialId… names, while the grid fields below use F-prefixed
        /// names. A prop here therefore does not match a grid field by spelling, and adding a
        /// filter needs a name the query side accepts.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>()
        {
            new() { Prop = "MaterialIdNumber", Label = "物料编码", Type=SchemaInputType.Input},
            new() { Prop = "MaterialIdName", Label = "物料名称", Type=SchemaInputType.Input},
            new() { Prop = "MaterialIdSpecification", Label = "规格型号", Type=SchemaInputType.Input },
        };

        /// <summary>
        /// Left without an initializer, so it is null unless something assigns it. Any reader of
        /// the quantity field name must allow for null here.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; }
        /// <summary>
        /// Matches the first BillColumns field, the material code. Renaming that column without
        /// changing this value leaves the two out of step.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FNumber";

        /// <summary>
        /// Eleven material columns. FStoreUnitIDNumber, FExpPeriod and FExpUnit set no Sortable, so
        /// they keep the schema default. The three AsBoolean flags (batch, shelf life, serial
        /// number) are formatted for display rather than shown raw. Version is the one field
        /// without the F prefix.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
        {
            new() { Field = "FNumber", Title = "物料编码", Sortable = true },
            new() { Field = "FName", Title = "物料名称", Sortable = true, Width = 200 },
            new() { Field = "FSpecification", Title = "规格型号", Sortable = true, Width = 200 },
            new() { Field = "FStoreUnitIDNumber", Title = "库存单位编码" },
            new() { Field = "FStoreUnitIDName", Title = "库存单位名称", Sortable = true },
            new() { Field = "FIsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.AsBoolean },
            new() { Field = "FIsKFPeriod", Title = "启用保质期管理", Sortable = true, Formatter = SchemaFormatter.AsBoolean },
            new() { Field = "FIsSNManage", Title = "启用序列号", Sortable = true, Formatter = SchemaFormatter.AsBoolean },
            new() { Field = "FExpPeriod", Title = "保质期", },
            new() { Field = "FExpUnit", Title = "保质期单位" },
            new() { Field = "Version", Title = "版本号", Sortable = true },
        };

        /// <summary>
        /// Status is the only Select input, and its options come from the BarcodeStatus enum, so
        /// adding an enum member adds an option. CreateTime uses DateRange, so it filters on a span
        /// rather than a single value.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>
        {
            new() { Prop = "Barcode", Label = "条码", Type=SchemaInputType.Input},
            new() { Prop = "MaterialNumber", Label = "物料编码", Type=SchemaInputType.Input},
            new() { Prop = "MaterialName", Label = "物料名称", Type=SchemaInputType.Input},
            new() { Prop = "Status", Label = "状态", Type=SchemaInputType.Select, OptionEnum = typeof(BarcodeStatus) },
            new() { Prop = "BatchNo", Label = "批号", Type=SchemaInputType.Input},
            new() { Prop = "StockNumber", Label = "仓库编码", Type=SchemaInputType.Input  },
            new() { Prop = "StockName", Label = "仓库名称", Type=SchemaInputType.Input  },
            new() { Prop = "StockLocNumber", Label = "仓位编码", Type=SchemaInputType.Input  },
            new() { Prop = "StockLocName", Label = "仓位名称", Type=SchemaInputType.Input  },
            new() { Prop = "CreateUserName", Label = "创建者名称", Type=SchemaInputType.Input  },
            new() { Prop = "CreateTime", Label = "创建时间", Type=SchemaInputType.DateRange  },
        };

        /// <summary>
        /// Every one of these columns is Sortable. OptionEnum on BarcodeType and Status maps stored
        /// enum values to labels. AsDate is used for production and expiry dates and AsDateTime for
        /// print, create and update times. Only the widest text columns set a Width.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>
        {
            new() { Field = "Barcode", Title = "条码", Sortable = true, Width = 200 },
            new() { Field = "BarcodeType", Title = "条码类型", Sortable=true, Width = 140, OptionEnum = typeof(BarcodeType) },
            new() { Field = "Status", Title = "条码状态", Sortable=true, OptionEnum = typeof(BarcodeStatus) },
            new() { Field = "MaterialNumber", Title = "物料编码", Sortable=true},
            new() { Field = "MaterialName", Title = "物料名称", Sortable=true, Width = 200 },
            new() { Field = "MaterialShortNumber", Title = "物料短编码", Sortable=true},
            new() { Field = "MaterialSpec", Title = "规格型号", Sortable=true, Width = 200  },
            new() { Field = "BatchNo", Title = "批号", Sortable=true  },
            new() { Field = "Qty", Title = "数量", Sortable=true },
            new() { Field = "UnitNumber", Title = "单位编码", Sortable=true    },
            new() { Field = "UnitName", Title = "单位名称", Sortable=true  },
            new() { Field = "IsBatchManage", Title = "启用批号管理", Sortable=true, Formatter = SchemaFormatter.AsBoolean      },
            new() { Field = "IsSnManage", Title = "启用序列号管理", Sortable=true, Formatter = SchemaFormatter.AsBoolean     },
            new() { Field = "ExpPeriod", Title = "保质期（天）", Sortable=true       },
            new() { Field = "ProduceDate", Title = "生产日期", Sortable=true, Formatter = SchemaFormatter.AsDate },
            new() { Field = "ExpiryDate", Title = "有效期至", Sortable=true, Formatter = SchemaFormatter.AsDate },
            new() { Field = "AuxPropNumber", Title = "辅助属性编码", Sortable=true      },
            new() { Field = "AuxPropName", Title = "辅助属性名称", Sortable=true       },
            new() { Field = "StockNumber", Title = "仓库编码", Sortable=true },
            new() { Field = "StockName", Title = "仓库名称", Sortable=true },
            new() { Field = "StockLocNumber", Title = "仓位编码", Sortable=true },
            new() { Field = "StockLocName", Title = "仓位名称", Sortable=true },
            new() { Field = "IsOnceInStock", Title = "是否曾经入库", Sortable=true, Formatter = SchemaFormatter.AsBoolean      },
            new() { Field = "IsInStock", Title = "是否在库", Sortable=true, Formatter = SchemaFormatter.AsBoolean },
            new() { Field = "SourceBillNo", Title = "单据编号", Sortable=true   },
            new() { Field = "CustomerNumber", Title = "客户编码", Sortable=true },
            new() { Field = "CustomerName", Title = "客户名称", Sortable=true },
            new() { Field = "SupplierNumber", Title = "供应商编码", Sortable=true     },
            new() { Field = "SupplierName", Title = "供应商名称", Sortable=true   },
            new() { Field = "WorkShopNumber", Title = "生产车间编码", Sortable=true     },
            new() { Field = "WorkShopName", Title = "生产车间名称", Sortable=true   },
            new() { Field = "LastPrintTime", Title = "最后打印时间", Sortable=true, Width = 140, Formatter = SchemaFormatter.AsDateTime },
            new() { Field = "PrintedQty", Title = "已打印数量", Sortable=true   },
            new() { Field = "LastPrintUserName", Title = "最后打印者名称", Sortable=true    },
            new() { Field = "CreateTime", Title = "创建时间", Sortable=true, Width = 140, Formatter = SchemaFormatter.AsDateTime },
            new() { Field = "UpdateTime", Title = "更新时间", Sortable=true, Width = 140, Formatter = SchemaFormatter.AsDateTime },
            new() { Field = "CreateUserName", Title = "创建者名称", Sortable=true     },
            new() { Field = "UpdateUserName", Title = "修改者名称", Sortable=true      },
            new() { Field = "Version", Title = "版本号", Sortable=true   },

        };

        /// <summary>
        /// Of the sixteen fields, only six carry an EditRender: Barcode, BarcodeType, BatchNo, Qty,
        /// ProduceDate and ExpiryDate. The rest name material, unit, shelf-life and stock fields
        /// with no input element given. Qty uses InputNumber and the two dates use DatePicker, so
        /// their editors match their value types.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>()
        {
            new() { Field = "Barcode", Title = "条码", EditRender = new BarEditRenderSchema{ Name = SchemaElType.Input } },
            new() { Field = "BarcodeType", Title = "条码类型", EditRender = new BarEditRenderSchema{ Name = SchemaElType.Select }, OptionEnum = typeof(BarcodeType) },
            new() { Field = "MaterialNumber", Title = "物料编码" },
            new() { Field = "MaterialName", Title = "物料名称" },
            new() { Field = "MaterialSpec", Title = "规格型号" },
            new() { Field = "BatchNo", Title = "批号", EditRender = new BarEditRenderSchema{ Name = SchemaElType.Input } },
            new() { Field = "Qty", Title = "数量", EditRender = new BarEditRenderSchema{ Name = SchemaElType.InputNumber } },
            new() { Field = "UnitNumber", Title = "单位编码" },
            new() { Field = "UnitName", Title = "单位名称" },
            new() { Field = "ExpPeriod", Title = "保质期" },
            new() { Field = "ProduceDate", Title = "生产日期", EditRender = new BarEditRenderSchema{ Name = SchemaElType.DatePicker } },
            new() { Field = "ExpiryDate", Title = "有效期至", EditRender = new BarEditRenderSchema{ Name = SchemaElType.DatePicker } },
            new() { Field = "StockNumber", Title = "仓库编码" },
            new() { Field = "StockName", Title = "仓库名称" },
            new() { Field = "StockLocNumber", Title = "仓位编码" },
            new() { Field = "StockLocName", Title = "仓位名称" },
        };

        /// <summary>
        /// The service that this layout is bound to. Changing it moves the data source while
        /// keeping the columns above, so their field names must still exist in the new service's
        /// output.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudBdMaterialService);
    }
}
