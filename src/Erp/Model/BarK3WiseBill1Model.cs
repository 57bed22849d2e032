/*
 * Defines, as plain data, the search fields and grid columns for one kind of bill and for the
 * barcodes made from it. It also names the bill-row fields that carry the material number and
 * quantity, and the service type paired with this model. Every member overrides a BaseBarModel
 * property with a settable auto-property whose initializer builds a fresh list or value, so
 * nothing here runs logic or keeps shared state. Bill-side names carry a leading F and
 * barcode-side names do not. The two name sets stay apart except for three customer-mapping fields
 * repeated on both sides.
 */
using System;
using System.Collections.Generic;
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model;

/// <summary>
/// Furion's ITransient marker registers the class as a transient dependency, so each resolution
/// builds a new instance. Through the property initializers, each instance also gets new lists, so
/// editing the columns of one resolved model leaves other instances untouched.
/// </summary>
public class BarK3WiseBill1Model : BaseBarModel, ITransient
{
    /// <summary>
    /// Search form for the bill list. Each Prop is the matching BillColumns Field without its
    /// leading F (BillNo to FBillNo, SupplyName to FSupplyName, Date to FDate), so a new search
    /// field and its column should keep that pairing. Type picks the input kind: a text input for
    /// codes and names, and a date-time input only for Date.
    /// </summary>
    public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
    {
        new BarSearchColumnSchema
        {
            // Label is the Chinese caption and carries no link to the data. The Prop string is
            // what lines up with FBillNo in BillColumns, so renaming Prop rather than Label is
            // what breaks the pairing.
            Prop = "BillNo",
            Label = "单据编号",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "ItemNumber",
            Label = "物料编码",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "ItemName",
            Label = "物料名称",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "Date",
            Label = "单据日期",
            Type = SchemaInputType.DateTime
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplyNumber",
            Label = "供应商编码",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplyName",
            Label = "供应商名称",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "SourceBillNo",
            Label = "源单编号",
            Type = SchemaInputType.Input
        }
    };

    /// <summary>
    /// Grid columns for bill rows. All Field names are F-prefixed except MadeQty. Sortable is false
    /// for the unit code and name, shelf life, supplier code and name, MadeQty and the last three
    /// mapping fields, and true for the rest. Width is set to 200 only on FItemName and FItemModel.
    /// DateTimeFormatter is applied to FDate, FKfDate and FPeriodDate, and BoolFormatter only to
    /// FBatchManager.
    /// </summary>
    public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
    {
        new BarBillColumnSchema
        {
            // Two of these Field strings, FItemNumber and FAuxQty, are repeated in
            // BillDataMaterialNumberFieldName and BillDataQtyFieldName at the end of the class.
            // They are plain strings the compiler cannot link, so renaming either column means
            // changing that property by hand as well.
            Field = "FBillNo",
            Title = "单据编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FDate",
            Title = "日期",
            Sortable = true,
            Formatter = SchemaFormatter.DateTimeFormatter
        },
        new BarBillColumnSchema
        {
            Field = "FItemNumber",
            Title = "物料编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FItemName",
            Title = "物料名称",
            Sortable = true,
            Width = 200
        },
        new BarBillColumnSchema
        {
            Field = "FItemModel",
            Title = "规格型号",
            Sortable = true,
            Width = 200
        },
        new BarBillColumnSchema
        {
            Field = "FAuxQty",
            Title = "数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FUnitNumber",
            Title = "单位编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FUnitName",
            Title = "单位名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FBatchNo",
            Title = "批号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FBatchManager",
            Title = "启用批号管理",
            Sortable = true,
            Formatter = SchemaFormatter.BoolFormatter
        },
        new BarBillColumnSchema
        {
            Field = "FKfPeriod",
            Title = "保质期",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FKfDate",
            Title = "生产日期",
            Sortable = true,
            Formatter = SchemaFormatter.DateTimeFormatter
        },
        new BarBillColumnSchema
        {
            Field = "FPeriodDate",
            Title = "有效期至",
            Sortable = true,
            Formatter = SchemaFormatter.DateTimeFormatter
        },
        new BarBillColumnSchema
        {
            Field = "FStockNumber",
            Title = "仓库编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FStockName",
            Title = "仓库名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FSpNumber",
            Title = "仓位编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FSpName",
            Title = "仓位名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FSourceBillNo",
            Title = "源单编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FSupplyNumber",
            Title = "供应商编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FSupplyName",
            Title = "供应商名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "MadeQty",
            Title = "已制作数量",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FMapNumber",
            Title = "客户物料编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FMapName",
            Title = "客户物料名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FHelpCode",
            Title = "助记码",
            Sortable = false
        }
    };

    /// <summary>
    /// Barcode search form. Every Prop here equals a Field in BarcodeColumns exactly, with no
    /// prefix change, unlike the bill search. Status is the only Select, with its options typed by
    /// the BarcodeStatus enum through OptionEnum. CreateTime uses a date-time input and all other
    /// entries use text input.
    /// </summary>
    public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
    {
        new BarSearchColumnSchema
        {
            // Supplier fields on the barcode side are spelled SupplierNumber and SupplierName,
            // while the bill side uses SupplyNumber and FSupplyNumber. These are different strings
            // and are not interchangeable, so copy the spelling used on the side being edited.
            Prop = "Barcode",
            Label = "条码",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialNumber",
            Label = "物料编码",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialName",
            Label = "物料名称",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "Status",
            Label = "状态",
            Type = SchemaInputType.Select,
            OptionEnum = typeof(BarcodeStatus)
        },
        new BarSearchColumnSchema
        {
            Prop = "SourceBillNo",
            Label = "单据编号",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierNumber",
            Label = "供应商编码",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierName",
            Label = "供应商名称",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "BatchNo",
            Label = "批号",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "CreateUserName",
            Label = "创建者名称",
            Type = SchemaInputType.Input
        },
        new BarSearchColumnSchema
        {
            Prop = "CreateTime",
            Label = "创建时间",
            Type = SchemaInputType.DateTime
        }
    };

    /// <summary>
    /// Barcode grid columns. Every column is sortable except the last three F-prefixed mapping
    /// fields. BarcodeType and Status carry OptionEnum pointing at their enum types, as the Status
    /// search entry does. DateTimeFormatter is set only on SourceBillDate, so ProduceDate,
    /// ExpiryDate, LastPrintTime, CreateTime and UpdateTime have no formatter. BoolFormatter covers
    /// IsBatchManage, IsSnManage, IsOnceInStock and IsInStock. The shelf-life title here states
    /// days, while the bill column title does not.
    /// </summary>
    public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
    {
        new BarBillColumnSchema
        {
            // FMapNumber, FMapName and FHelpCode at the end of this list keep their F-prefixed
            // bill-side names instead of barcode-style names. They are the only fields that appear
            // in both BillColumns and BarcodeColumns, and both lists mark them unsortable.
            Field = "Barcode",
            Title = "条码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "BarcodeType",
            Title = "条码类型",
            Sortable = true,
            OptionEnum = typeof(BarcodeType)
        },
        new BarBillColumnSchema
        {
            Field = "Status",
            Title = "条码状态",
            Sortable = true,
            OptionEnum = typeof(BarcodeStatus)
        },
        new BarBillColumnSchema
        {
            Field = "SourceBillDate",
            Title = "单据日期",
            Sortable = true,
            Formatter = SchemaFormatter.DateTimeFormatter
        },
        new BarBillColumnSchema
        {
            Field = "SourceBillNo",
            Title = "单据编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierNumber",
            Title = "供应商编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierName",
            Title = "供应商名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialNumber",
            Title = "物料编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialName",
            Title = "物料名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialShortNumber",
            Title = "物料短编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialSpec",
            Title = "规格型号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "BatchNo",
            Title = "批号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "Qty",
            Title = "数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UnitNumber",
            Title = "单位编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UnitName",
            Title = "单位名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "IsBatchManage",
            Title = "启用批号管理",
            Sortable = true,
            Formatter = SchemaFormatter.BoolFormatter
        },
        new BarBillColumnSchema
        {
            Field = "IsSnManage",
            Title = "启用序列号管理",
            Sortable = true,
            Formatter = SchemaFormatter.BoolFormatter
        },
        new BarBillColumnSchema
        {
            Field = "ExpPeriod",
            Title = "保质期（天）",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "ProduceDate",
            Title = "生产日期",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "ExpiryDate",
            Title = "有效期至",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AuxPropNumber",
            Title = "辅助属性编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AuxPropName",
            Title = "辅助属性名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockNumber",
            Title = "仓库编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockName",
            Title = "仓库名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockLocNumber",
            Title = "仓位编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockLocName",
            Title = "仓位名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "IsOnceInStock",
            Title = "是否曾经入库",
            Sortable = true,
            Formatter = SchemaFormatter.BoolFormatter
        },
        new BarBillColumnSchema
        {
            Field = "IsInStock",
            Title = "是否在库",
            Sortable = true,
            Formatter = SchemaFormatter.BoolFormatter
        },
        new BarBillColumnSchema
        {
            Field = "CustomerNumber",
            Title = "客户编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CustomerName",
            Title = "客户名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "WorkShopNumber",
            Title = "生产车间编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "WorkShopName",
            Title = "生产车间名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "LastPrintTime",
            Title = "最后打印时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "PrintedQty",
            Title = "已打印数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "LastPrintUserName",
            Title = "最后打印者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CreateTime",
            Title = "创建时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UpdateTime",
            Title = "更新时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CreateUserName",
            Title = "创建者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UpdateUserName",
            Title = "修改者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FMapNumber",
            Title = "客户物料编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FMapName",
            Title = "客户物料名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FHelpCode",
            Title = "助记码",
            Sortable = false
        }
    };

    /// <summary>
    /// Columns of the barcode edit grid, all of them fields that also appear in BarcodeColumns. Six
    /// entries set an EditRender: Barcode and BatchNo use Input, BarcodeType uses Select typed by
    /// the BarcodeType enum, Qty uses InputNumber, and ProduceDate and ExpiryDate use DateTime. The
    /// other ten entries give only Field and Title, covering material, unit, shelf life, warehouse
    /// and location. To change how a cell is edited, add or remove its EditRender rather than
    /// touching the Title.
    /// </summary>
    public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
    {
        new BarEditColumnSchema
        {
            // EditRender.Name takes a SchemaElType value, an enum separate from the
            // SchemaInputType used by the search entries. This means the widget kinds for edit
            // cells and for search fields are picked from two different sets.
            Field = "Barcode",
            Title = "条码",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.Input
            }
        },
        new BarEditColumnSchema
        {
            Field = "BarcodeType",
            Title = "条码类型",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.Select
            },
            OptionEnum = typeof(BarcodeType)
        },
        new BarEditColumnSchema
        {
            Field = "MaterialNumber",
            Title = "物料编码"
        },
        new BarEditColumnSchema
        {
            Field = "MaterialName",
            Title = "物料名称"
        },
        new BarEditColumnSchema
        {
            Field = "MaterialSpec",
            Title = "规格型号"
        },
        new BarEditColumnSchema
        {
            Field = "BatchNo",
            Title = "批号",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.Input
            }
        },
        new BarEditColumnSchema
        {
            Field = "Qty",
            Title = "数量",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.InputNumber
            }
        },
        new BarEditColumnSchema
        {
            Field = "UnitNumber",
            Title = "单位编码"
        },
        new BarEditColumnSchema
        {
            Field = "UnitName",
            Title = "单位名称"
        },
        new BarEditColumnSchema
        {
            Field = "ExpPeriod",
            Title = "保质期"
        },
        new BarEditColumnSchema
        {
            Field = "ProduceDate",
            Title = "生产日期",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.DateTime
            }
        },
        new BarEditColumnSchema
        {
            Field = "ExpiryDate",
            Title = "有效期至",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.DateTime
            }
        },
        new BarEditColumnSchema
        {
            Field = "StockNumber",
            Title = "仓库编码"
        },
        new BarEditColumnSchema
        {
            Field = "StockName",
            Title = "仓库名称"
        },
        new BarEditColumnSchema
        {
            Field = "StockLocNumber",
            Title = "仓位编码"
        },
        new BarEditColumnSchema
        {
            Field = "StockLocName",
            Title = "仓位名称"
        }
    };

    /// <summary>
    /// Names the bill-row field that holds the material number. Its value, FItemNumber, matches the
    /// bill column of the same name. Because it is a settable string rather than a constant, a
    /// single instance can point it at another field without affecting other instances.
    /// </summary>
    public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
    /// <summary>
    /// Names the bill-row quantity field, which is the FAuxQty column titled as quantity in
    /// BillColumns, not MadeQty. For example, in a bill row whose FItemNumber holds a material code
    /// and whose FAuxQty holds 100, these two strings are the keys that reach that code and the
    /// 100.
    /// </summary>
    public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

    /// <summary>
    /// Stores the Type object of K3WiseBill1Service, not an instance, and nothing in this class
    /// constructs it. Unlike the string field names above, typeof is checked by the compiler, so
    /// renaming that class without updating this line fails to build rather than failing silently.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(K3WiseBill1Service);
}
