/*
 * Defines the grid, search and edit layouts for the barcode screens of the bill type served by
 * K3WiseBill81Service. It does this only by overriding BaseBarModel properties and has no methods.
 * Four lists describe the bill grid, the bill search form, the barcode grid and the barcode search
 * form, and a fifth gives the barcode edit columns. Three scalar properties name the bill-data
 * material and quantity fields and the service type. The two field-name strings must match entries
 * in BillColumns, so edit them together. Because the values come from property initializers, every
 * new instance gets its own fresh lists.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Wise;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Erp.Model
{
	/// <summary>
	/// Implementing Furion's ITransient registers the model with a transient lifetime, so each
	/// resolution builds a new instance and changing its lists does not affect other instances. The
	/// bill it describes is fixed only by ServiceType at the end of the class.
	/// </summary>
	public class BarK3WiseBill81Model : BaseBarModel, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Seven search inputs over the bill grid. The Prop keys (BillNo, ItemNumber, CustNumber,
        /// SourceBillNo) are not the F-prefixed names used in BillColumns, so renaming a grid field
        /// does not rename its search key, and the reverse is also true. Date is a DateTimeRange
        /// input and gives a span rather than one value. The other six are free text.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){Prop = "BillNo",Label ="单据编号",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "ItemNumber",Label ="物料编码",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "ItemName",Label ="物料名称",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "Date",Label ="单据日期",Type = SchemaInputType.DateTimeRange },
            new BarSearchColumnSchema(){Prop = "CustNumber",Label ="客户编码",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "CustName",Label ="客户名称",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "SourceBillNo",Label ="源单编号",Type = SchemaInputType.Text }
        };

        /// <summary>
        /// Eighteen columns keyed by the bill data's F-prefixed field names; MadeQty is the only
        /// unprefixed entry. FItemName and FItemModel are the only columns widened to 200. FDate
        /// uses DateOnly and FBatchManager renders as a BoolTag. Sorting is off for unit, shelf
        /// life, customer, MadeQty and the three mapping/help-code fields. FItemNumber and FAuxQty
        /// are named again by the two field-name properties below.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){Field = "FBillNo",Title = "单据编号",Sortable = true},
            new BarBillColumnSchema(){Field = "FDate",Title = "日期",Sortable = true,Formatter = SchemaFormatter.DateOnly }, 
            new BarBillColumnSchema(){Field = "FItemNumber",Title = "物料编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FItemName",Title = "物料名称",Sortable = true,Width = 200 }, 
            new BarBillColumnSchema(){Field = "FItemModel",Title = "规格型号",Sortable = true,Width = 200 }, 
            new BarBillColumnSchema(){Field = "FAuxQty",Title = "数量",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FUnitNumber",Title = "单位编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FUnitName",Title = "单位名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FBatchNo",Title = "批号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FBatchManager",Title = "启用批号管理",Sortable = true,Formatter =SchemaFormatter.BoolTag}, 
            new BarBillColumnSchema(){Field = "FKfPeriod",Title = "保质期",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FSourceBillNo",Title = "源单编号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FCustNumber",Title = "客户编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FCustName",Title = "客户名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "MadeQty",Title = "已制作数量",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FMapNumber",Title = "客户物料编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FMapName",Title = "客户物料名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FHelpCode",Title = "助记码",Sortable = false}, 
        };

        /// <summary>
        /// Ten filters over barcode records, keyed by barcode field names such as MaterialNumber
        /// and CustomerNumber rather than the bill's ItemNumber/CustNumber. Status is a Select
        /// whose options come from the BarcodeStatus enum through OptionEnum. CreateTime takes a
        /// date-time range. The remaining eight are text boxes.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){Prop = "Barcode",Label ="条码",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "MaterialNumber",Label ="物料编码",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "MaterialName",Label ="物料名称",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "Status",Label ="状态",Type = SchemaInputType.Select,OptionEnum = typeof(BarcodeStatus) },
            new BarSearchColumnSchema(){Prop = "SourceBillNo",Label ="单据编号",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "CustomerNumber",Label ="客户编码",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "CustomerName",Label ="客户名称",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "BatchNo",Label ="批号",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "CreateUserName",Label ="创建者名称",Type = SchemaInputType.Text },
            new BarSearchColumnSchema(){Prop = "CreateTime",Label ="创建时间",Type = SchemaInputType.DateTimeRange },
        };

        /// <summary>
        /// Forty-two barcode columns. All are sortable except the final three, FMapNumber, FMapName
        /// and FHelpCode, which keep the bill grid's F-prefixed names and its Sortable = false.
        /// BarcodeType and Status pass their enum types through OptionEnum, SourceBillDate uses
        /// DateOnly and the five Is* flags use BoolTag. ProduceDate, ExpiryDate, LastPrintTime and
        /// the create/update times set no Formatter.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){Field = "Barcode",Title = "条码",Sortable = true},
            new BarBillColumnSchema(){Field = "BarcodeType",Title = "条码类型",Sortable = true,OptionEnum =typeof(BarcodeType) }, 
            new BarBillColumnSchema(){Field = "Status",Title = "条码状态",Sortable = true,OptionEnum =typeof(BarcodeStatus) }, 
            new BarBillColumnSchema(){Field = "SourceBillDate",Title = "单据日期",Sortable = true,Formatter = SchemaFormatter.DateOnly }, 
            new BarBillColumnSchema(){Field = "SourceBillNo",Title = "单据编号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "CustomerNumber",Title = "客户编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "CustomerName",Title = "客户名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "MaterialNumber",Title = "物料编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "MaterialName",Title = "物料名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "MaterialShortNumber",Title = "物料短编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "MaterialSpec",Title = "规格型号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "BatchNo",Title = "批号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "Qty",Title = "数量",Sortable = true}, 
            new BarBillColumnSchema(){Field = "UnitNumber",Title = "单位编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "UnitName",Title = "单位名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "IsBatchManage",Title = "启用批号管理",Sortable = true,Formatter =SchemaFormatter.BoolTag}, 
            new BarBillColumnSchema(){Field = "IsSnManage",Title = "启用序列号管理",Sortable = true,Formatter =SchemaFormatter.BoolTag}, 
            new BarBillColumnSchema(){Field = "ExpPeriod",Title = "保质期（天）",Sortable = true}, 
            new BarBillColumnSchema(){Field = "ProduceDate",Title = "生产日期",Sortable = true}, 
            new BarBillColumnSchema(){Field = "ExpiryDate",Title = "有效期至",Sortable = true}, 
            new BarBillColumnSchema(){Field = "AuxPropNumber",Title = "辅助属性编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "AuxPropName",Title = "辅助属性名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "StockNumber",Title = "仓库编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "StockName",Title = "仓库名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "StockLocNumber",Title = "仓位编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "StockLocName",Title = "仓位名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "IsOnceInStock",Title = "是否曾经入库",Sortable = true,Formatter =SchemaFormatter.BoolTag}, 
            new BarBillColumnSchema(){Field = "IsInStock",Title = "是否在库",Sortable = true,Formatter =SchemaFormatter.BoolTag}, 
            new BarBillColumnSchema(){Field = "SupplierNumber",Title = "供应商编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "SupplierName",Title = "供应商名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "WorkShopNumber",Title = "生产车间编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "WorkShopName",Title = "生产车间名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "LastPrintTime",Title = "最后打印时间",Sortable = true}, 
            new BarBillColumnSchema(){Field = "PrintedQty",Title = "已打印数量",Sortable = true}, 
            new BarBillColumnSchema(){Field = "LastPrintUserName",Title = "最后打印者名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "CreateTime",Title = "创建时间",Sortable = true}, 
            new BarBillColumnSchema(){Field = "UpdateTime",Title = "更新时间",Sortable = true}, 
            new BarBillColumnSchema(){Field = "CreateUserName",Title = "创建者名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "UpdateUserName",Title = "修改者名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FMapNumber",Title = "客户物料编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FMapName",Title = "客户物料名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FHelpCode",Title = "助记码",Sortable = false}, 
        };

        /// <summary>
        /// Sixteen edit columns. Six of them set an EditRender: Barcode and BatchNo use a text
        /// Input, BarcodeType uses a Select fed by the BarcodeType enum, Qty uses InputNumber, and
        /// ProduceDate and ExpiryDate use a DatePicker. The other ten set no EditRender. To make
        /// one of them editable, give it an EditRender with a SchemaElType; a Select also needs
        /// OptionEnum, as on BarcodeType.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
        {
            new BarEditColumnSchema(){Field = "Barcode",Title = "条码",EditRender =new BarEditRenderSchema(){Name = SchemaElType.Input} },
            new BarEditColumnSchema(){Field = "BarcodeType",Title = "条码类型",EditRender =new BarEditRenderSchema(){Name = SchemaElType.Select},OptionEnum =typeof(BarcodeType) },
            new BarEditColumnSchema(){Field = "MaterialNumber",Title = "物料编码",},
            new BarEditColumnSchema(){Field = "MaterialName",Title = "物料名称",},
            new BarEditColumnSchema(){Field = "MaterialSpec",Title = "规格型号",},
            new BarEditColumnSchema(){Field = "BatchNo",Title = "批号",EditRender =new BarEditRenderSchema(){Name = SchemaElType.Input} },
            new BarEditColumnSchema(){Field = "Qty",Title = "数量",EditRender =new BarEditRenderSchema(){Name = SchemaElType.InputNumber} },
            new BarEditColumnSchema(){Field = "UnitNumber",Title = "单位编码",},
            new BarEditColumnSchema(){Field = "UnitName",Title = "单位名称",},
            new BarEditColumnSchema(){Field = "ExpPeriod",Title = "保质期",},
            new BarEditColumnSchema(){Field = "ProduceDate",Title = "生产日期",EditRender =new BarEditRenderSchema(){Name = SchemaElType.DatePicker} },
            new BarEditColumnSchema(){Field = "ExpiryDate",Title = "有效期至",EditRender =new BarEditRenderSchema(){Name = SchemaElType.DatePicker} },
            new BarEditColumnSchema(){Field = "StockNumber",Title = "仓库编码",},
            new BarEditColumnSchema(){Field = "StockName",Title = "仓库名称",},
            new BarEditColumnSchema(){Field = "StockLocNumber",Title = "仓位编码",},
            new BarEditColumnSchema(){Field = "StockLocName",Title = "仓位名称",},
        };

        /// <summary>
        /// "FItemNumber" is the material-code column (物料编码) in BillColumns. Renaming that column
        /// without changing this string leaves the property pointing at a field the grid no longer
        /// declares.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";

        /// <summary>
        /// "FAuxQty" is the quantity column (数量) in BillColumns, so it is bound to that entry in
        /// the same way the material field is.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

        /// <summary>
        /// Holds a Type, not an instance, and pairs this layout with K3WiseBill81Service. Changing
        /// it changes the reported service while every column list above stays the same.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseBill81Service);
    }
}
