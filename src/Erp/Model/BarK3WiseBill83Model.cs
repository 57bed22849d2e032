/*
 * Declares, as static data with no logic, how the bill and barcode screens for K3WiseBill83Service
 * are laid out and filtered: the search fields and list columns for source bills, the search
 * fields, list columns and editable columns for barcodes, and the bill fields that hold the
 * material number and quantity. Every override is a settable auto-property with a collection
 * initializer, so each new instance builds its own lists. Bill search props such as BillNo and
 * ItemNumber are separate names from the F-prefixed bill column fields such as FBillNo and
 * FItemNumber, and they are not derived from each other. BillDataMaterialNumberFieldName and
 * BillDataQtyFieldName repeat the Field values of the FItemNumber and FAuxQty columns, so a column
 * rename must be mirrored in them. ServiceType links this schema to K3WiseBill83Service by type
 * only.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Model;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// Implementing Furion's ITransient has the container hand out a new instance on each
    /// resolution, and with it a fresh copy of every list below, so a list changed at runtime on
    /// one instance does not reach any other. In BarcodeEditColumns, only Barcode, BarcodeType,
    /// BatchNo, Qty, ProduceDate and ExpiryDate carry an EditRender, which is text input, select,
    /// number or date, while the other columns there set only Field and Title. Select-type entries
    /// get their options from OptionEnum, the BarcodeStatus or BarcodeType enum, rather than from a
    /// list written out here.
    /// </summary>
    public class BarK3WiseBill83Model : BaseBarModel, Furion.DependencyInjection.ITransient, Furion.DependencyInjection.IPrivateDependency
    {

        // 单据搜索
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>()
        {

            // 单据编号
            new BarSearchColumnSchema {Prop = "BillNo",Label ="单据编号",Type = Core.Enum.SchemaInputType.text},
            // 物料编码
            new BarSearchColumnSchema {Prop = "ItemNumber",Label ="物料编码",Type = Core.Enum.SchemaInputType.text},
            // 物料名称
            new BarSearchColumnSchema {Prop = "ItemName",Label ="物料名称",Type = Core.Enum.SchemaInputType.text},
            // 单据日期
            new BarSearchColumnSchema {Prop = "Date",Label ="单据日期",Type = Core.Enum.SchemaInputType.daterange},
            // 客户编码
            new BarSearchColumnSchema {Prop = "CustNumber",Label ="客户编码",Type = Core.Enum.SchemaInputType.text},
            // 客户名称
            new BarSearchColumnSchema {Prop = "CustName",Label ="客户名称",Type = Core.Enum.SchemaInputType.text},
            // 源单编号
            new BarSearchColumnSchema {Prop = "SourceBillNo",Label ="源单编号",Type = Core.Enum.SchemaInputType.text},

        };

        // 单据列表
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
        {

            new BarBillColumnSchema { Field = "FBillNo" , Title = "单据编号" , Sortable = true},

            new BarBillColumnSchema { Field = "FDate" , Title = "日期" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.date},

            new BarBillColumnSchema { Field = "FItemNumber" , Title = "物料编码" , Sortable = true},

            new BarBillColumnSchema { Field = "FItemName" , Title = "物料名称" , Sortable = true,Width = 200},

            new BarBillColumnSchema { Field = "FItemModel" , Title = "规格型号" , Sortable = true,Width = 200},

            new BarBillColumnSchema { Field = "FAuxQty" , Title = "数量" , Sortable = true},

            new BarBillColumnSchema { Field = "FUnitNumber" , Title = "单位编码" , Sortable = false},

            new BarBillColumnSchema { Field = "FUnitName" , Title = "单位名称" , Sortable = false},

            new BarBillColumnSchema { Field = "FBatchNo" , Title = "批号" , Sortable = true},

            new BarBillColumnSchema { Field = "FBatchManager" , Title = "启用批号管理" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.yesOrNo},

            new BarBillColumnSchema { Field = "FKfPeriod" , Title = "保质期" , Sortable = false},

            new BarBillColumnSchema { Field = "FStockNumber" , Title = "仓库编码" , Sortable = true},

            new BarBillColumnSchema { Field = "FStockName" , Title = "仓库名称" , Sortable = true},

            new BarBillColumnSchema { Field = "FSourceBillNo" , Title = "源单编号" , Sortable = true},

            new BarBillColumnSchema { Field = "FCustNumber" , Title = "客户编码" , Sortable = false},

            new BarBillColumnSchema { Field = "FCustName" , Title = "客户名称" , Sortable = false},

            new BarBillColumnSchema { Field = "MadeQty" , Title = "已制作数量" , Sortable = false},

            new BarBillColumnSchema { Field = "FMapNumber" , Title = "客户物料编码" , Sortable = false},

            new BarBillColumnSchema { Field = "FMapName" , Title = "客户物料名称" , Sortable = false},

            new BarBillColumnSchema { Field = "FHelpCode" , Title = "助记码" , Sortable = false},
       };

        // 条码搜索
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>()

        {
                       // 条码
            new BarSearchColumnSchema { Prop = "Barcode" , Label = "条码" , Type = Core.Enum.SchemaInputType.text},
            // 物料编码
            new BarSearchColumnSchema { Prop = "MaterialNumber" , Label = "物料编码" , Type = Core.Enum.SchemaInputType.text},
            // 物料名称
            new BarSearchColumnSchema { Prop = "MaterialName" , Label = "物料名称" , Type = Core.Enum.SchemaInputType.text},
            // 状态
            new BarSearchColumnSchema { Prop = "Status" , Label = "状态" , Type = Core.Enum.SchemaInputType.select,OptionEnum = typeof(Core.Enum.BarcodeStatus)},
            // 单据编号
            new BarSearchColumnSchema { Prop = "SourceBillNo" , Label = "单据编号" , Type = Core.Enum.SchemaInputType.text},
            // 客户编码
            new BarSearchColumnSchema { Prop = "CustomerNumber" , Label = "客户编码" , Type = Core.Enum.SchemaInputType.text},
            // 客户名称
            new BarSearchColumnSchema { Prop = "CustomerName" , Label = "客户名称" , Type = Core.Enum.SchemaInputType.text},
            // 批号
            new BarSearchColumnSchema { Prop = "BatchNo" , Label = "批号" , Type = Core.Enum.SchemaInputType.text},
            // 创建者
            new BarSearchColumnSchema { Prop = "CreateUserName" , Label = "创建者名称" , Type = Core.Enum.SchemaInputType.text},
            // 创建时间
            new BarSearchColumnSchema { Prop = "CreateTime" , Label = "创建时间" , Type = Core.Enum.SchemaInputType.daterange},

        };

        // 条码列表
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>
        {

            new BarBillColumnSchema { Field = "Barcode" , Title = "条码" , Sortable = true},

            new BarBillColumnSchema { Field = "BarcodeType" , Title = "条码类型" , Sortable = true,OptionEnum = typeof(Core.Enum.BarcodeType)},

            new BarBillColumnSchema { Field = "Status" , Title = "条码状态" , Sortable = true,OptionEnum = typeof(Core.Enum.BarcodeStatus)},

            new BarBillColumnSchema { Field = "SourceBillDate" , Title = "单据日期" , Sortable = true, Formatter = Core.Enum.SchemaFormatter.date},

            new BarBillColumnSchema { Field = "SourceBillNo" , Title = "单据编号" , Sortable = true},

            new BarBillColumnSchema { Field = "CustomerNumber" , Title = "客户编码" , Sortable = true},

            new BarBillColumnSchema { Field = "CustomerName" , Title = "客户名称" , Sortable = true},

            new BarBillColumnSchema { Field = "MaterialNumber" , Title = "物料编码" , Sortable = true},

            new BarBillColumnSchema { Field = "MaterialName" , Title = "物料名称" , Sortable = true},

            new BarBillColumnSchema { Field = "MaterialShortNumber" , Title = "物料短编码" , Sortable = true},

            new BarBillColumnSchema { Field = "MaterialSpec" , Title = "规格型号" , Sortable = true},

            new BarBillColumnSchema { Field = "BatchNo" , Title = "批号" , Sortable = true},

            new BarBillColumnSchema { Field = "Qty" , Title = "数量" , Sortable = true},

            new BarBillColumnSchema { Field = "UnitNumber" , Title = "单位编码" , Sortable = true},

            new BarBillColumnSchema { Field = "UnitName" , Title = "单位名称" , Sortable = true},

            new BarBillColumnSchema { Field = "IsBatchManage" , Title = "启用批号管理" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.yesOrNo},

            new BarBillColumnSchema { Field = "IsSnManage" , Title = "启用序列号管理" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.yesOrNo},

            new BarBillColumnSchema { Field = "ExpPeriod" , Title = "保质期（天）" , Sortable = true},

            new BarBillColumnSchema { Field = "ProduceDate" , Title = "生产日期" , Sortable = true},

            new BarBillColumnSchema { Field = "ExpiryDate" , Title = "有效期至" , Sortable = true},

            new BarBillColumnSchema { Field = "AuxPropNumber" , Title = "辅助属性编码" , Sortable = true},

            new BarBillColumnSchema { Field = "AuxPropName" , Title = "辅助属性名称" , Sortable = true},

            new BarBillColumnSchema { Field = "StockNumber" , Title = "仓库编码" , Sortable = true},

            new BarBillColumnSchema { Field = "StockName" , Title = "仓库名称" , Sortable = true},

            new BarBillColumnSchema { Field = "StockLocNumber" , Title = "仓位编码" , Sortable = true},

            new BarBillColumnSchema { Field = "StockLocName" , Title = "仓位名称" , Sortable = true},

            new BarBillColumnSchema { Field = "IsOnceInStock" , Title = "是否曾经入库" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.yesOrNo},

            new BarBillColumnSchema { Field = "IsInStock" , Title = "是否在库" , Sortable = true,Formatter = Core.Enum.SchemaFormatter.yesOrNo},

            new BarBillColumnSchema { Field = "SupplierNumber" , Title = "供应商编码" , Sortable = true},

            new BarBillColumnSchema { Field = "SupplierName" , Title = "供应商名称" , Sortable = true},

            new BarBillColumnSchema { Field = "WorkShopNumber" , Title = "生产车间编码" , Sortable = true},

            new BarBillColumnSchema { Field = "WorkShopName" , Title = "生产车间名称" , Sortable = true},

            new BarBillColumnSchema { Field = "LastPrintTime" , Title = "最后打印时间" , Sortable = true},

            new BarBillColumnSchema { Field = "PrintedQty" , Title = "已打印数量" , Sortable = true},

            new BarBillColumnSchema { Field = "LastPrintUserName" , Title = "最后打印者名称" , Sortable = true},

            new BarBillColumnSchema { Field = "CreateTime" , Title = "创建时间" , Sortable = true},

            new BarBillColumnSchema { Field = "UpdateTime" , Title = "更新时间" , Sortable = true},

            new BarBillColumnSchema { Field = "CreateUserName" , Title = "创建者名称" , Sortable = true},

            new BarBillColumnSchema { Field = "UpdateUserName" , Title = "修改者名称" , Sortable = true},

            new BarBillColumnSchema { Field = "FMapNumber" , Title = "客户物料编码" , Sortable = false},

            new BarBillColumnSchema { Field = "FMapName" , Title = "客户物料名称" , Sortable = false},

            new BarBillColumnSchema { Field = "FHelpCode" , Title = "助记码" , Sortable = false},

       };

        // 条码编辑列
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>
        {
            new BarEditColumnSchema { Field = "Barcode" , Title = "条码" , EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.input } },

            new BarEditColumnSchema { Field = "BarcodeType" , Title = "条码类型",EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.select } ,OptionEnum = typeof(Core.Enum.BarcodeType) },

            new BarEditColumnSchema { Field = "MaterialNumber" , Title = "物料编码" },

            new BarEditColumnSchema { Field = "MaterialName" , Title = "物料名称" },

            new BarEditColumnSchema { Field = "MaterialSpec" , Title = "规格型号" },

            new BarEditColumnSchema { Field = "BatchNo" , Title = "批号" , EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.input } },

            new BarEditColumnSchema { Field = "Qty" , Title = "数量" , EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.number } },

            new BarEditColumnSchema { Field = "UnitNumber" , Title = "单位编码"},

            new BarEditColumnSchema { Field = "UnitName" , Title = "单位名称" },

            new BarEditColumnSchema { Field = "ExpPeriod" , Title = "保质期" },

            new BarEditColumnSchema { Field = "ProduceDate" , Title = "生产日期" , EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.date } },

            new BarEditColumnSchema { Field = "ExpiryDate" , Title = "有效期至" , EditRender = new BarEditRenderSchema { Name = Core.Enum.SchemaElType.date } },

            new BarEditColumnSchema { Field = "StockNumber" , Title = "仓库编码"},

            new BarEditColumnSchema { Field = "StockName" , Title = "仓库名称"},

            new BarEditColumnSchema { Field = "StockLocNumber" , Title = "仓位编码" },

            new BarEditColumnSchema { Field = "StockLocName" , Title = "仓位名称" },

        };

        // 单据列表数据物料编码字段名
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";

        // 单据列表数据数量字段名
        public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

        // 服务类型
        public override Type ServiceType { get; set; } = typeof(Barcode.K3Wise.K3WiseBill83Service);
    }
}
