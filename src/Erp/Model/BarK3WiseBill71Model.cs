/*
 * Describes, for the UI, how one K3Wise bill type and its barcodes are searched, listed and
 * edited, by overriding the schema properties of BaseBarModel with fixed column lists. Search
 * panels use BarSearchColumnSchema entries whose Prop names differ from the grid Field names they
 * filter, for example BillNo in the search against FBillNo in the grid. Bill rows use F-prefixed
 * source field names, while barcode rows mostly use unprefixed barcode field names. Two string
 * properties point into the bill row fields, and ServiceType names the service class bound to this
 * model.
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
    /// Furion's ITransient marker registers this type with a transient lifetime, so each resolution
    /// runs the property initializers below and gets new list instances rather than sharing one set
    /// across requests.
    /// </summary>
    public class BarK3WiseBill71Model : BaseBarModel, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Filters for the bill list. Each Prop is a plain name without the F prefix, so it does
        /// not match the BillColumns Field strings, and whatever reads these filters has to map
        /// them itself. Date uses a date input, and every other entry uses a free-text input.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>()
        {
            new BarSearchColumnSchema(){Prop="BillNo",Label="单据编号",Type= SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="ItemNumber",Label="物料编码",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="ItemName",Label="物料名称",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="Date",Label="单据日期",Type=SchemaInputType.date},
            new BarSearchColumnSchema(){Prop="SupplyNumber",Label="供应商编码",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="SupplyName",Label="供应商名称",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="SourceBillNo",Label="源单编号",Type=SchemaInputType.input},
        };

        /// <summary>
        /// Columns of the bill grid, keyed by F-prefixed field names from the bill data. FDate,
        /// FKfDate and FPeriodDate use formatDate, and FBatchManager uses formatBoolean. Unit,
        /// shelf-life, supplier, MadeQty and the three mapping columns at the end are not sortable,
        /// and the rest are. FItemName and FItemModel set Width 200, and the other columns set no
        /// width. MadeQty is the only field here without the F prefix.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
        {
            new BarBillColumnSchema(){ Field= "FBillNo", Title= "单据编号" ,Sortable=true},
            new BarBillColumnSchema(){ Field= "FDate", Title= "日期", Formatter = SchemaFormatter.formatDate,Sortable=true},
            new BarBillColumnSchema(){ Field= "FItemNumber", Title= "物料编码", Sortable=true},
            new BarBillColumnSchema(){ Field= "FItemName", Title= "物料名称",Sortable=true,Width=200},
            new BarBillColumnSchema(){ Field= "FItemModel", Title= "规格型号" ,Sortable=true,Width=200},
            new BarBillColumnSchema(){ Field= "FAuxQty", Title= "数量" ,Sortable=true},
            new BarBillColumnSchema(){ Field= "FUnitNumber", Title= "单位编码" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FUnitName", Title= "单位名称" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FBatchNo", Title= "批号" ,Sortable=true},
            new BarBillColumnSchema(){ Field= "FBatchManager", Title= "启用批号管理",Formatter = SchemaFormatter.formatBoolean,Sortable=true},
            new BarBillColumnSchema(){ Field= "FKfPeriod", Title= "保质期" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FKfDate", Title= "生产日期",Formatter = SchemaFormatter.formatDate,Sortable=true},
            new BarBillColumnSchema(){ Field= "FPeriodDate", Title= "有效期至",Formatter =SchemaFormatter.formatDate,Sortable=true},
            new BarBillColumnSchema(){ Field= "FStockNumber", Title= "仓库编码",Sortable=true},
            new BarBillColumnSchema(){ Field= "FStockName", Title= "仓库名称",Sortable=true},
            new BarBillColumnSchema(){ Field= "FSpNumber", Title= "仓位编码",Sortable=true},
            new BarBillColumnSchema(){ Field= "FSpName", Title= "仓位名称",Sortable=true},
            new BarBillColumnSchema(){ Field= "FSourceBillNo", Title= "源单编号",Sortable=true},
            new BarBillColumnSchema(){ Field= "FSupplyNumber", Title= "供应商编码" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FSupplyName", Title= "供应商名称" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "MadeQty", Title= "已制作数量" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FMapNumber", Title= "客户物料编码" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FMapName", Title= "客户物料名称" ,Sortable=false},
            new BarBillColumnSchema(){ Field= "FHelpCode", Title= "助记码" ,Sortable=false},
        };

        /// <summary>
        /// Filters for the barcode list. Status is a checkbox group whose options come from
        /// BarcodeStatus, the same enum the Status column in BarcodeColumns uses for display. In
        /// this list SourceBillNo is labelled as the bill number, where BillSearch labels it as the
        /// source bill number. CreateTime is the only date input.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>
        {
            new BarSearchColumnSchema(){Prop="Barcode",Label="条码",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="MaterialNumber",Label="物料编码",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="MaterialName",Label="物料名称",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="Status",Label="状态",Type=SchemaInputType.checkbox,OptionEnum=typeof(BarcodeStatus)},
            new BarSearchColumnSchema(){Prop="SourceBillNo",Label="单据编号",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="SupplierNumber",Label="供应商编码",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="SupplierName",Label="供应商名称",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="BatchNo",Label="批号",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="CreateUserName",Label="创建者名称",Type=SchemaInputType.input},
            new BarSearchColumnSchema(){Prop="CreateTime",Label="创建时间",Type=SchemaInputType.date},
        };

        /// <summary>
        /// Columns of the barcode grid. Every column here is sortable except the last three.
        /// BarcodeType and Status show enum options through OptionEnum. SourceBillDate is the only
        /// date column with formatDate, and the four Is* flags use formatBoolean. The last three
        /// fields, FMapNumber, FMapName and FHelpCode, keep the F-prefixed names used in
        /// BillColumns, so barcode rows need those exact keys for the columns to fill.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>()
        {
             new BarBillColumnSchema(){ Field= "Barcode", Title= "条码",Sortable=true},
             new BarBillColumnSchema(){ Field= "BarcodeType", Title= "条码类型",Sortable=true,OptionEnum = typeof(BarcodeType)},
             new BarBillColumnSchema(){ Field= "Status", Title= "条码状态",Sortable=true,OptionEnum = typeof(BarcodeStatus)},
             new BarBillColumnSchema(){ Field= "SourceBillDate", Title= "单据日期" ,Formatter = SchemaFormatter.formatDate,Sortable=true},
             new BarBillColumnSchema(){ Field= "SourceBillNo", Title= "单据编号" ,Sortable=true},
             new BarBillColumnSchema(){ Field= "SupplierNumber", Title= "供应商编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "SupplierName", Title= "供应商名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "MaterialNumber", Title= "物料编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "MaterialName", Title= "物料名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "MaterialShortNumber", Title= "物料短编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "MaterialSpec", Title= "规格型号",Sortable=true},
             new BarBillColumnSchema(){ Field= "BatchNo", Title= "批号",Sortable=true},
             new BarBillColumnSchema(){ Field= "Qty", Title= "数量",Sortable=true},
             new BarBillColumnSchema(){ Field= "UnitNumber", Title= "单位编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "UnitName", Title= "单位名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "IsBatchManage", Title= "启用批号管理",Formatter = SchemaFormatter.formatBoolean,Sortable=true},
             new BarBillColumnSchema(){ Field= "IsSnManage", Title= "启用序列号管理",Formatter = SchemaFormatter.formatBoolean,Sortable=true},
             new BarBillColumnSchema(){ Field= "ExpPeriod", Title= "保质期（天）",Sortable=true},
             new BarBillColumnSchema(){ Field= "ProduceDate", Title= "生产日期",Sortable=true},
             new BarBillColumnSchema(){ Field= "ExpiryDate", Title= "有效期至",Sortable=true},
             new BarBillColumnSchema(){ Field= "AuxPropNumber", Title= "辅助属性编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "AuxPropName", Title= "辅助属性名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "StockNumber", Title= "仓库编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "StockName", Title= "仓库名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "StockLocNumber", Title= "仓位编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "StockLocName", Title= "仓位名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "IsOnceInStock", Title= "是否曾经入库",Formatter = SchemaFormatter.formatBoolean,Sortable=true},
             new BarBillColumnSchema(){ Field= "IsInStock", Title= "是否在库",Formatter = SchemaFormatter.formatBoolean,Sortable=true},
             new BarBillColumnSchema(){ Field= "CustomerNumber", Title= "客户编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "CustomerName", Title= "客户名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "WorkShopNumber", Title= "生产车间编码",Sortable=true},
             new BarBillColumnSchema(){ Field= "WorkShopName", Title= "生产车间名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "LastPrintTime", Title= "最后打印时间",Sortable=true},
             new BarBillColumnSchema(){ Field= "PrintedQty", Title= "已打印数量",Sortable=true},
             new BarBillColumnSchema(){ Field= "LastPrintUserName", Title= "最后打印者名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "CreateTime", Title= "创建时间",Sortable=true},
             new BarBillColumnSchema(){ Field= "UpdateTime", Title= "更新时间",Sortable=true},
             new BarBillColumnSchema(){ Field= "CreateUserName", Title= "创建者名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "UpdateUserName", Title= "修改者名称",Sortable=true},
             new BarBillColumnSchema(){ Field= "FMapNumber", Title= "客户物料编码" ,Sortable=false},
             new BarBillColumnSchema(){ Field= "FMapName", Title= "客户物料名称" ,Sortable=false},
             new BarBillColumnSchema(){ Field= "FHelpCode", Title= "助记码" ,Sortable=false},
        };

        /// <summary>
        /// Columns of the barcode edit grid, in display order. Only entries with an EditRender name
        /// an editor: ElInput for Barcode and BatchNo, ElSelect for BarcodeType with BarcodeType
        /// options, ElInputNumber for Qty, and ElDate for the two dates. Material, unit, shelf-life
        /// and stock columns set no EditRender.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>()
        {
            new BarEditColumnSchema(){ Field= "Barcode", Title= "条码", EditRender = new BarEditRenderSchema { Name = SchemaElType.ElInput}},
            new BarEditColumnSchema(){ Field= "BarcodeType", Title= "条码类型",EditRender = new BarEditRenderSchema { Name = SchemaElType.ElSelect}, OptionEnum = typeof(BarcodeType)},
            new BarEditColumnSchema(){ Field= "MaterialNumber", Title= "物料编码"},
            new BarEditColumnSchema(){ Field= "MaterialName", Title= "物料名称"},
            new BarEditColumnSchema(){ Field= "MaterialSpec", Title= "规格型号"},
            new BarEditColumnSchema(){ Field= "BatchNo", Title= "批号",EditRender = new BarEditRenderSchema { Name = SchemaElType.ElInput}},
            new BarEditColumnSchema(){ Field= "Qty", Title= "数量",EditRender = new BarEditRenderSchema { Name = SchemaElType.ElInputNumber}},
            new BarEditColumnSchema(){ Field= "UnitNumber", Title= "单位编码"},
            new BarEditColumnSchema(){ Field= "UnitName", Title= "单位名称"},
            new BarEditColumnSchema(){ Field= "ExpPeriod", Title= "保质期"},
            new BarEditColumnSchema(){ Field= "ProduceDate", Title= "生产日期",EditRender = new BarEditRenderSchema { Name = SchemaElType.ElDate}},
            new BarEditColumnSchema(){ Field= "ExpiryDate", Title= "有效期至",EditRender = new BarEditRenderSchema { Name = SchemaElType.ElDate}},
            new BarEditColumnSchema(){ Field= "StockNumber", Title= "仓库编码"},
            new BarEditColumnSchema(){ Field= "StockName", Title= "仓库名称"},
            new BarEditColumnSchema(){ Field= "StockLocNumber", Title= "仓位编码"},
            new BarEditColumnSchema(){ Field= "StockLocName", Title= "仓位名称"},
        };
        /// <summary>
        /// Names the key in a bill row that holds the material number. It equals the FItemNumber
        /// field in BillColumns, so renaming that field means changing this string too.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FItemNumber";
        /// <summary>
        /// Names the key in a bill row that holds the quantity. It equals the FAuxQty column in
        /// BillColumns, titled as quantity, and must be kept in step with that column.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FAuxQty";

        /// <summary>
        /// Holds a Type rather than an instance, so no K3WiseBill71Service object is created when
        /// this model is built.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3WiseBill71Service);


    }
}
