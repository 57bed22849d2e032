/*
 * Defines the grid, search and edit layouts for the barcode screens of the bill type served by
 * K3WiseBill82Service, by overriding BaseBarModel properties with no methods of its own. Five
 * lists describe the bill grid, the bill search, the barcode grid, the barcode search and the
 * barcode edit columns. Three scalar properties name the material-number field, the quantity field
 * and the service type. Apart from ServiceType, the only difference from BarK3WiseBill81Model is
 * that BillColumns adds warehouse code and name columns. FItemNumber and FAuxQty have to stay
 * present in BillColumns because the two field-name properties refer to them.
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
	/// As a Furion ITransient, the model gets a transient registration: each injection yields a new
	/// object with freshly initialized lists, so changes to one object's schema lists stay local to
	/// it.
	/// </summary>
	public class BarK3WiseBill82Model : BaseBarModel, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Seven bill filters whose Prop keys (BillNo, ItemNumber, ItemName, CustNumber, CustName,
        /// SourceBillNo) differ from the F-prefixed column fields, so the search form and the grid
        /// are renamed independently. Date is the only range input, a DateTimeRange over the bill
        /// date. No filter is given for the warehouse columns that this grid adds.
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
        /// Twenty bill columns. FStockNumber and FStockName, both sortable, come right after
        /// FKfPeriod and are the only additions over the bill grid of BarK3WiseBill81Model. MadeQty
        /// is the only name without the F prefix. FItemName and FItemModel are widened to 200,
        /// FDate is shown date-only and FBatchManager as a BoolTag. Unit, shelf-life, customer,
        /// MadeQty and mapping/help-code columns cannot be sorted.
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
            new BarBillColumnSchema(){Field = "FStockNumber",Title = "仓库编码",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FStockName",Title = "仓库名称",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FSourceBillNo",Title = "源单编号",Sortable = true}, 
            new BarBillColumnSchema(){Field = "FCustNumber",Title = "客户编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FCustName",Title = "客户名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "MadeQty",Title = "已制作数量",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FMapNumber",Title = "客户物料编码",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FMapName",Title = "客户物料名称",Sortable = false}, 
            new BarBillColumnSchema(){Field = "FHelpCode",Title = "助记码",Sortable = false}, 
        };

        /// <summary>
        /// Ten barcode filters over barcode field names. Status is a Select that takes its option
        /// list from the BarcodeStatus enum via OptionEnum. CreateTime is a date-time range.
        /// Barcode, material, bill number, customer, batch and creator are plain text.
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
        /// Forty-two barcode grid columns. Only the last three, FMapNumber, FMapName and FHelpCode,
        /// are unsortable; they also keep the bill grid's F-prefixed naming, unlike every other
        /// entry here. Enum-backed BarcodeType and Status go through OptionEnum, SourceBillDate is
        /// date-only and the Is* flags render as BoolTag. The other date and time columns carry no
        /// Formatter.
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
        /// Sixteen editable-grid columns, of which six declare an editor: Input for Barcode and
        /// BatchNo, an enum-backed Select for BarcodeType, InputNumber for Qty, and DatePicker for
        /// ProduceDate and ExpiryDate. The remaining ten, including the material, unit, shelf-life
        /// and warehouse fields, set no EditRender. Adding a Select here also needs an OptionEnum,
        /// as on BarcodeType.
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
        /// Must match a BillColumns field; "FItemNumber" is the material-code column (物料编码) there,
        /// so both places change together.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";

        /// <summary>
        /// Points at the FAuxQty quantity column (数量) of BillColumns; keep the two names in step
        /// when renaming.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

        /// <summary>
        /// Links this layout to K3WiseBill82Service as a Type value rather than a created service.
        /// It is the one scalar that differs from BarK3WiseBill81Model.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseBill82Service);
    }
}
