/*
 * Describes one barcode bill type as data: search fields and grid columns for bills, and the same
 * for the barcodes made from them. It also names the editable barcode columns, the bill-row fields
 * holding material number and quantity, and the service type tied to this bill. The class holds
 * only declarative lists and strings and has no methods. Each list is set up in a property
 * initializer, so every new instance starts with its own copies.
 */
using Furion.DependencyInjection;

using Lanvirex.Application.Contract;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Model;

/// <summary>
/// Implementing Furion's ITransient marks the class for transient registration, so each resolution
/// builds a fresh model. A caller that changes one of these settable lists only changes its own
/// instance.
/// </summary>
public class BarK3WiseBill85Model : BaseBarModel, ITransient
{
    /// <summary>
    /// Search fields for the bill list. Prop names here have no F prefix (BillNo, ItemNumber),
    /// while the grid fields in BillColumns do (FBillNo, FItemNumber), so renaming an entry in one
    /// list does not rename it in the other. The LimitQty select offers 0 (全部, all), 1 (为0, zero)
    /// and 2 (不为0, not zero). DefaultValue = 2 therefore starts the filter on the not-zero option.
    /// The text fields map to SchemaInputType.text, and CheckDate uses SchemaInputType.date.
    /// </summary>
    public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>()
    {
        new BarSearchColumnSchema() { Prop = "BillNo", Label = "单据编号", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "ItemNumber", Label = "物料编码", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "ItemName", Label = "物料名称", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "CheckDate", Label = "制单日期", Type = SchemaInputType.date, },
        new BarSearchColumnSchema() { Prop = "WorkShopNumber", Label = "生产车间编码", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "WorkShopName", Label = "生产车间名称", Type = SchemaInputType.text, },
        new BarSearchColumnSchema()
        {
            Prop = "LimitQty", Label = "数量查询", DefaultValue = 2, Type = SchemaInputType.select, Options = new List<EnumOptionSchema>
            {
                new EnumOptionSchema(){ Label="全部",Name="全部",Value=0},
                new EnumOptionSchema(){ Label="为0",Name="全部",Value=1},
                new EnumOptionSchema(){ Label="不为0",Name="全部",Value=2},
            },
        }
    };
    /// <summary>
    /// Grid columns for bill rows, matched to row data by Field name. FItemNumber and FAuxQty must
    /// stay in step with BillDataMaterialNumberFieldName and BillDataQtyFieldName below, which name
    /// the same fields as plain strings. FAuxQty, SourceQty and MadeQty are three separate quantity
    /// columns, and none of them is sortable. FCheckDate uses the date formatter and FBatchManager
    /// uses the yes/no formatter. Width is set only on FWorkshopName and FItemNumber (200 each), so
    /// every other column keeps whatever width the schema type gives by default.
    /// </summary>
    public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
    {
        new BarBillColumnSchema() { Field = "FBillNo", Title="单据编号", Sortable=true },
        new BarBillColumnSchema() { Field = "FCheckDate", Title="制单日期", Sortable=true, Formatter= SchemaFormatter.date  },
        new BarBillColumnSchema() { Field = "FWorkshopNumber", Title="生产车间编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "FWorkshopName", Title="生产车间名称", Sortable=true , Width=200},
        new BarBillColumnSchema() { Field = "FItemNumber", Title="物料编码", Sortable=true, Width=200 },
        new BarBillColumnSchema() { Field = "FItemName", Title="物料名称", Sortable=true  },
        new BarBillColumnSchema() { Field = "FItemModel", Title="规格型号", Sortable=false  },
        new BarBillColumnSchema() { Field = "FAuxQty", Title="数量", Sortable=false  },
        new BarBillColumnSchema() { Field = "SourceQty", Title="单据数量", Sortable=false  },
        new BarBillColumnSchema() { Field = "FUnitNumber", Title="单位编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "FUnitName", Title="单位名称", Sortable=true  },
        new BarBillColumnSchema() { Field = "FBatchNo", Title="批号", Sortable=false  },
        new BarBillColumnSchema() { Field = "FBatchManager", Title="启用批号管理", Sortable=true  , Formatter = SchemaFormatter.yesno },
        new BarBillColumnSchema() { Field = "MadeQty", Title="已制作数量", Sortable=false  },
        new BarBillColumnSchema() { Field = "FMapNumber", Title="客户物料编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FMapName", Title="客户物料名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHelpCode", Title="助记码", Sortable=false },
        new BarBillColumnSchema() { Field = "FWorkGroupNumber", Title="班组编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FWorkGroupName", Title="班组名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0197Number", Title="模号编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0197Name", Title="模号名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198Number", Title="机台线别编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198Name", Title="机台线别名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198BatchNo", Title="机台线别批次编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FNetWeight", Title="净重", Sortable=false },
        new BarBillColumnSchema() { Field = "FGrossWeight", Title="毛重", Sortable=false },
    };
    /// <summary>
    /// Search fields for the barcode list. Status is a select whose options come from the
    /// BarcodeStatus enum through OptionEnum rather than a literal Options list like LimitQty
    /// above. CreateTime is the only date input, and all the other fields are free text.
    /// </summary>
    public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>()
    {
        new BarSearchColumnSchema() { Prop = "Barcode", Label = "条码", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "Status", Label = "状态", Type = SchemaInputType.select,OptionEnum=typeof(BarcodeStatus) },
        new BarSearchColumnSchema() { Prop = "SourceBillNo", Label = "单据编号", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "BatchNo", Label = "批号", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.text, },
        new BarSearchColumnSchema() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.date, },
    };
    /// <summary>
    /// Grid columns for barcode rows. Most are sortable, and the columns copied from the bill side
    /// at the end are not. The FMap…, FHelpCode, FWorkGroup… and FHeadSelf… fields keep the same
    /// F-prefixed names they have in BillColumns. The two weights are named NetWeight and
    /// GrossWeight here, not FNetWeight and FGrossWeight. BarcodeType and Status take their display
    /// values from enums through OptionEnum. SourceBillDate uses the date formatter. The
    /// IsBatchManage, IsSnManage, IsOnceInStock and IsInStock flags use the yes/no formatter.
    /// ProduceDate and ExpiryDate have no formatter in this list.
    /// </summary>
    public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>()
    {
        new BarBillColumnSchema() { Field = "Barcode" , Title="条码", Sortable=true  },
        new BarBillColumnSchema() { Field = "BarcodeType" , Title="条码类型", Sortable=true  ,OptionEnum=typeof(BarcodeType)},
        new BarBillColumnSchema() { Field = "Status" , Title="条码状态", Sortable=true ,OptionEnum=typeof(BarcodeStatus) },
        new BarBillColumnSchema() { Field = "SourceBillDate" , Title="单据日期", Sortable=true ,Formatter = SchemaFormatter.date },
        new BarBillColumnSchema() { Field = "SourceBillNo" , Title="单据编号", Sortable=true   },
        new BarBillColumnSchema() { Field = "SupplierNumber" , Title="供应商编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "SupplierName" , Title="供应商名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "MaterialNumber" , Title="物料编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "MaterialName" , Title="物料名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "MaterialShortNumber" , Title="物料短编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "MaterialSpec" , Title="规格型号", Sortable=true   },
        new BarBillColumnSchema() { Field = "BatchNo" , Title="批号", Sortable=true   },
        new BarBillColumnSchema() { Field = "Qty" , Title="数量", Sortable=true  },
        new BarBillColumnSchema() { Field = "UnitNumber" , Title="单位编码", Sortable=true   },
        new BarBillColumnSchema() { Field = "UnitName" , Title="单位名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "IsBatchManage" , Title="启用批号管理", Sortable=true, Formatter = SchemaFormatter.yesno    },
        new BarBillColumnSchema() { Field = "IsSnManage" , Title="启用序列号管理", Sortable=true,  Formatter = SchemaFormatter.yesno  },
        new BarBillColumnSchema() { Field = "ExpPeriod" , Title="保质期（天）", Sortable=true    },
        new BarBillColumnSchema() { Field = "ProduceDate" , Title="生产日期", Sortable=true  },
        new BarBillColumnSchema() { Field = "ExpiryDate" , Title="有效期至", Sortable=true   },
        new BarBillColumnSchema() { Field = "AuxPropNumber" , Title="辅助属性编码", Sortable=true  },
        new BarBillColumnSchema() { Field = "AuxPropName" , Title="辅助属性名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "StockNumber" , Title="仓库编码", Sortable=true   },
        new BarBillColumnSchema() { Field = "StockName" , Title="仓库名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "StockLocNumber" , Title="仓位编码", Sortable=true   },
        new BarBillColumnSchema() { Field = "StockLocName" , Title="仓位名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "IsOnceInStock" , Title="是否曾经入库", Sortable=true   ,Formatter = SchemaFormatter.yesno  },
        new BarBillColumnSchema() { Field = "IsInStock" , Title="是否在库", Sortable=true  ,Formatter = SchemaFormatter.yesno },
        new BarBillColumnSchema() { Field = "CustomerNumber" , Title="客户编码", Sortable=true   },
        new BarBillColumnSchema() { Field = "CustomerName" , Title="客户名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "WorkShopNumber" , Title="生产车间编码", Sortable=true   },
        new BarBillColumnSchema() { Field = "WorkShopName" , Title="生产车间名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "LastPrintTime" , Title="最后打印时间", Sortable=true   },
        new BarBillColumnSchema() { Field = "PrintedQty" , Title="已打印数量", Sortable=true   },
        new BarBillColumnSchema() { Field = "LastPrintUserName" , Title="最后打印者名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "CreateTime" , Title="创建时间", Sortable=true   },
        new BarBillColumnSchema() { Field = "UpdateTime" , Title="更新时间", Sortable=true   },
        new BarBillColumnSchema() { Field = "CreateUserName" , Title="创建者名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "UpdateUserName" , Title="修改者名称", Sortable=true   },
        new BarBillColumnSchema() { Field = "FMapNumber", Title="客户物料编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FMapName", Title="客户物料名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHelpCode", Title="助记码", Sortable=false },
        new BarBillColumnSchema() { Field = "FWorkGroupNumber", Title="班组编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FWorkGroupName", Title="班组名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0197Number", Title="模号编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0197Name", Title="模号名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198Number", Title="机台线别编码", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198Name", Title="机台线别名称", Sortable=false },
        new BarBillColumnSchema() { Field = "FHeadSelfJ0198BatchNo", Title="机台线别批次编码", Sortable=false },
        new BarBillColumnSchema() { Field = "NetWeight", Title="净重", Sortable=false },
        new BarBillColumnSchema() { Field = "GrossWeight", Title="毛重", Sortable=false },
    };
    /// <summary>
    /// Columns shown when editing a barcode. Only entries that carry an EditRender get an editor
    /// element: Barcode and BatchNo get an input, BarcodeType gets a select filled from the
    /// BarcodeType enum, Qty gets a number box, and ProduceDate and ExpiryDate get a date picker.
    /// The other columns, such as material, unit, ExpPeriod and stock, have no EditRender set here.
    /// Adding an EditRender to one of them is the change that gives it an editor.
    /// </summary>
    public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>()
    {
        new BarEditColumnSchema(){ Field="Barcode",Title="条码",EditRender= new BarEditRenderSchema(){ Name= SchemaElType.input} },
        new BarEditColumnSchema(){ Field="BarcodeType",Title="条码类型",EditRender= new BarEditRenderSchema(){ Name= SchemaElType.select},OptionEnum=typeof(BarcodeType)},
        new BarEditColumnSchema(){ Field="MaterialNumber",Title="物料编码"},
        new BarEditColumnSchema(){ Field="MaterialName",Title="物料名称"},
        new BarEditColumnSchema(){ Field="MaterialSpec",Title="规格型号"},
        new BarEditColumnSchema(){ Field="BatchNo",Title="批号", EditRender= new BarEditRenderSchema(){ Name= SchemaElType.input }  },
        new BarEditColumnSchema(){ Field="Qty",Title="数量",EditRender= new BarEditRenderSchema(){ Name= SchemaElType.number} },
        new BarEditColumnSchema(){ Field="UnitNumber",Title="单位编码"},
        new BarEditColumnSchema(){ Field="UnitName",Title="单位名称"},
        new BarEditColumnSchema(){ Field="ExpPeriod",Title="保质期" },
        new BarEditColumnSchema(){ Field="ProduceDate",Title="生产日期" , EditRender = new BarEditRenderSchema(){ Name= SchemaElType.date}},
        new BarEditColumnSchema(){ Field="ExpiryDate",Title="有效期至",EditRender = new BarEditRenderSchema(){ Name= SchemaElType.date}  },
        new BarEditColumnSchema(){ Field="StockNumber",Title="仓库编码"},
        new BarEditColumnSchema(){ Field="StockName",Title="仓库名称"},
        new BarEditColumnSchema(){ Field="StockLocNumber",Title="仓位编码"},
        new BarEditColumnSchema(){ Field="StockLocName",Title="仓位名称"},

    };


    /// <summary>
    /// Names the bill-row field that holds the material number. Its value "FItemNumber" is the same
    /// Field used for the material code column in BillColumns, so renaming that column means
    /// changing this string as well.
    /// </summary>
    public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
    /// <summary>
    /// Names the bill-row field read as the quantity. It is "FAuxQty", the column titled 数量 in
    /// BillColumns, and not SourceQty or MadeQty, which are listed beside it.
    /// </summary>
    public override string BillDataQtyFieldName { get; set; }="FAuxQty";
    /// <summary>
    /// Gives the service tied to this bill type as a Type object only. No instance is created here,
    /// so K3WiseBill85Service is neither constructed nor resolved when this model is built.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(K3WiseBill85Service);
}
