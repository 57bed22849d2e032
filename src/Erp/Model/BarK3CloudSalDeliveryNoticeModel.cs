/*
 * Declares, as overridable properties of BaseBarModel, the screen setup for delivery notice bills
 * read through K3CloudSalDeliveryNoticeService and for the barcodes made from them: search fields,
 * grid columns and editable barcode columns. It also names the bill-data fields holding material
 * number and quantity. Every value is a fixed initializer with no logic.
 */
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// The Furion ITransient marker registers the class with a transient lifetime, so each
    /// resolution builds a new instance. Because the properties below use instance initializers,
    /// each instance also gets its own fresh lists, and changing one instance's lists does not
    /// affect another.
    /// </summary>
    public class BarK3CloudSalDeliveryNoticeModel : BaseBarModel, Furion.DependencyInjection.ITransient, Furion.DependencyInjection.IPrivateDependency
    {
        /// <summary>
        /// Search fields for the bill list. Prop names here (for example MaterialIdNumber,
        /// CustIdName) follow a different spelling from the Field names in BillColumns
        /// (FMaterialIDNumber, FCustomerIDName). Renaming a column therefore does not rename its
        /// search field, and each list must be edited on its own. Input entries give a text box,
        /// and Date gives a date picker.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>() {
            new BarSearchColumnSchema(){ Prop="BillNo", Label="单据编号",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="MaterialIdNumber", Label="物料编码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="MaterialIdName", Label="物料名称",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="Date", Label="单据日期",Type= SchemaInputType.Date},
            new BarSearchColumnSchema(){ Prop="CustIdNumber", Label="客户编码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="CustIdName", Label="客户名称",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="DeliveryOrgIdNumber", Label="发货组织编码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="DeliveryOrgIdName", Label="发货组织名称",Type= SchemaInputType.Input},
        };
        /// <summary>
        /// Grid columns for the bill list, keyed by Field. FDate, FProduceDate and FExpiryDate use
        /// TrimTime so dates show without a time part. FMaterialIDIsBatchManage uses the Boolean
        /// formatter. Sortable is set per column, and the two name/spec columns are widened to 200.
        /// FMaterialIDNumber and FQty must stay in step with the two field-name properties further
        /// down.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>()
        {
            new BarBillColumnSchema(){Field="FBillNo", Title="单据编号", Sortable=true},
            new BarBillColumnSchema(){Field="FDate", Title="日期", Sortable=true,Formatter=SchemaFormatter.TrimTime},
            new BarBillColumnSchema(){Field="FMaterialIDNumber", Title="物料编码", Sortable=true},
            new BarBillColumnSchema(){Field="FMaterialIDName", Title="物料名称", Sortable=true,Width= 200},
            new BarBillColumnSchema(){Field="FMaterialIDSpecification", Title="规格型号", Sortable=true,Width= 200},
            new BarBillColumnSchema(){Field="FQty", Title="数量", Sortable=true},
            new BarBillColumnSchema(){Field="FUnitIDNumber", Title="单位编码", Sortable=false},
            new BarBillColumnSchema(){Field="FUnitIDName", Title="单位名称", Sortable=false},
            new BarBillColumnSchema(){Field="FLot_Text", Title="批号", Sortable=true},
            new BarBillColumnSchema(){Field="FMaterialIDIsBatchManage", Title="启用批号管理", Sortable=true,Formatter=SchemaFormatter.Boolean},
            new BarBillColumnSchema(){Field="FMaterialIDExpPeriod", Title="保质期", Sortable=false},
            new BarBillColumnSchema(){Field="FMaterialIDExpUnit", Title="保质期单位", Sortable=false},
            new BarBillColumnSchema(){Field="FProduceDate", Title="生产日期", Sortable=true,Formatter=SchemaFormatter.TrimTime},
            new BarBillColumnSchema(){Field="FExpiryDate", Title="有效期至", Sortable=true,Formatter=SchemaFormatter.TrimTime},
            new BarBillColumnSchema(){Field="FCustomerIDNumber", Title="客户编码", Sortable=false},
            new BarBillColumnSchema(){Field="FCustomerIDName", Title="客户名称", Sortable=false},
            new BarBillColumnSchema(){Field="FDeliveryOrgIDNumber", Title="发货组织编码", Sortable=false},
            new BarBillColumnSchema(){Field="FDeliveryOrgIDName", Title="发货组织名称", Sortable=false},
            new BarBillColumnSchema(){Field="MadeQty", Title="已制作数量", Sortable=false},
            new BarBillColumnSchema(){Field="Version", Title="版本号", Sortable=false},
            new BarBillColumnSchema(){Field="CustomerBillNo", Title="客户订单号", Sortable=false},
            new BarBillColumnSchema(){Field="FMapNumber", Title="客户料号编码", Sortable=false},
            new BarBillColumnSchema(){Field="FMapName", Title="客户料号名称", Sortable=false},
            new BarBillColumnSchema(){Field="NetWeight", Title="净重", Sortable=false},
            new BarBillColumnSchema(){Field="GrossWeight", Title="毛重", Sortable=false},
            new BarBillColumnSchema(){Field="FHelpCode", Title="助记码", Sortable=false},
        };

        /// <summary>
        /// Search fields for the barcode list. Status is an Options input whose choices come from
        /// the BarcodeStatus enum. CreateTime uses a date input, written with the fully qualified
        /// Core.Enum.SchemaInputType, which is the same enum as the other entries. Prop names here
        /// match the Field names of BarcodeColumns, unlike the bill search above.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>() {
            new BarSearchColumnSchema(){ Prop="Barcode", Label="条码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="MaterialNumber", Label="物料编码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="MaterialName", Label="物料名称",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="Status", Label="状态",Type= SchemaInputType.Options, OptionEnum=typeof(BarcodeStatus)},
            new BarSearchColumnSchema(){ Prop="SourceBillNo", Label="单据编号",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="CustomerNumber", Label="客户编码",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="CustomerName", Label="客户名称",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="BatchNo", Label="批号",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="CreateUserName", Label="创建者名称",Type= SchemaInputType.Input},
            new BarSearchColumnSchema(){ Prop="CreateTime", Label="创建时间",Type = Core.Enum.SchemaInputType.Date},
        };
        /// <summary>
        /// Grid columns for the barcode list. BarcodeType and Status take display values from their
        /// enums through OptionEnum. The stock and batch flag columns use the Boolean formatter.
        /// The trailing columns, from Version onward, are all unsortable. Several fields, such as
        /// Version, CustomerBillNo, FMapNumber and FHelpCode, also appear in BillColumns under the
        /// same Field name.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>() {
            new BarBillColumnSchema(){Field="Barcode", Title="条码", Sortable=true},
            new BarBillColumnSchema(){Field="BarcodeType", Title="条码类型", Sortable=true, OptionEnum = typeof(BarcodeType)},
            new BarBillColumnSchema(){Field="Status",  Title="条码状态", Sortable=true, OptionEnum = typeof(BarcodeStatus)},
            new BarBillColumnSchema(){Field="SourceBillNo", Title="单据编号", Sortable=true},
            new BarBillColumnSchema(){Field="MaterialNumber", Title="物料编码", Sortable=true},
            new BarBillColumnSchema(){Field="MaterialName", Title="物料名称", Sortable=true},
            new BarBillColumnSchema(){Field="MaterialShortNumber", Title="物料短编码", Sortable=true},
            new BarBillColumnSchema(){Field="MaterialSpec", Title="规格型号", Sortable=true},
            new BarBillColumnSchema(){Field="CustomerNumber", Title="客户编码", Sortable=true},
            new BarBillColumnSchema(){Field="CustomerName", Title="客户名称",Sortable=true},
            new BarBillColumnSchema(){Field="BatchNo", Title="批号", Sortable=true},
            new BarBillColumnSchema(){Field="Qty", Title="数量", Sortable=true},
            new BarBillColumnSchema(){Field="UnitNumber", Title="单位编码", Sortable=true},
            new BarBillColumnSchema(){Field="UnitName", Title="单位名称", Sortable=true},
            new BarBillColumnSchema(){Field="IsBatchManage", Title="启用批号管理", Sortable=true,Formatter=SchemaFormatter.Boolean},
            new BarBillColumnSchema(){Field="IsSnManage", Title="启用序列号管理", Sortable=true,Formatter=SchemaFormatter.Boolean},
            new BarBillColumnSchema(){Field="ExpPeriod", Title="保质期（天）", Sortable=true},
            new BarBillColumnSchema(){Field="ProduceDate", Title="生产日期", Sortable=true},
            new BarBillColumnSchema(){Field="ExpiryDate", Title="有效期至", Sortable=true},
            new BarBillColumnSchema(){Field="AuxPropNumber", Title="辅助属性编码", Sortable=true},
            new BarBillColumnSchema(){Field="AuxPropName", Title="辅助属性名称", Sortable=true},
            new BarBillColumnSchema(){Field="StockNumber", Title="仓库编码", Sortable=true},
            new BarBillColumnSchema(){Field="StockName", Title="仓库名称", Sortable=true},
            new BarBillColumnSchema(){Field="StockLocNumber", Title="仓位编码", Sortable=true},
            new BarBillColumnSchema(){Field="StockLocName", Title="仓位名称", Sortable=true},
            new BarBillColumnSchema(){Field="IsOnceInStock", Title="是否曾经入库", Sortable=true,Formatter=SchemaFormatter.Boolean},
            new BarBillColumnSchema(){Field="IsInStock", Title="是否在库", Sortable=true,Formatter=SchemaFormatter.Boolean},
            new BarBillColumnSchema(){Field="LastPrintTime", Title="最后打印时间", Sortable=true},
            new BarBillColumnSchema(){Field="PrintedQty", Title="已打印数量", Sortable=true},
            new BarBillColumnSchema(){Field="LastPrintUserName", Title="最后打印者名称", Sortable=true},
            new BarBillColumnSchema(){Field="CreateTime", Title="创建时间",Sortable=true},
            new BarBillColumnSchema(){Field="UpdateTime", Title="更新时间", Sortable=true},
            new BarBillColumnSchema(){Field="CreateUserName", Title="创建者名称", Sortable=true},
            new BarBillColumnSchema(){Field="UpdateUserName", Title="修改者名称", Sortable=true},
            new BarBillColumnSchema(){Field="Version", Title="版本号", Sortable=false},
            new BarBillColumnSchema(){Field="CustomerBillNo", Title="客户订单号", Sortable=false},
            new BarBillColumnSchema(){Field="FMapNumber", Title="客户料号编码", Sortable=false},
            new BarBillColumnSchema(){Field="FMapName", Title="客户料号名称", Sortable=false},
            new BarBillColumnSchema(){Field="NetWeight", Title="净重", Sortable=false},
            new BarBillColumnSchema(){Field="GrossWeight", Title="毛重", Sortable=false},
            new BarBillColumnSchema(){Field="Ex1", Title="扩展字段1", Sortable=false},
            new BarBillColumnSchema(){Field="Ex2", Title="扩展字段2", Sortable=false},
            new BarBillColumnSchema(){Field="PackageNumber", Title="箱号", Sortable=false},
            new BarBillColumnSchema(){Field="FHelpCode", Title="助记码", Sortable=false},

        };

        /// <summary>
        /// Columns of the barcode edit grid. Entries with an EditRender name the input element to
        /// use: Input for Barcode, BatchNo, Ex1 and Ex2; Select for BarcodeType, with options from
        /// the enum; InputNumber for Qty; and Date for the two date fields. The remaining entries
        /// set no EditRender. This list is shorter than BarcodeColumns, so a field must be added
        /// here to appear in the edit grid.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>() {
            new BarEditColumnSchema(){Field="Barcode", Title="条码", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Input} },
            new BarEditColumnSchema(){Field="BarcodeType", Title="条码类型",EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Select}, OptionEnum=typeof(BarcodeType)},
            new BarEditColumnSchema(){Field="MaterialNumber", Title="物料编码"},
            new BarEditColumnSchema(){Field="MaterialName", Title="物料名称"},
            new BarEditColumnSchema(){Field="MaterialSpec", Title="规格型号"},
            new BarEditColumnSchema(){Field="BatchNo", Title="批号",EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Input}},
            new BarEditColumnSchema(){Field="Qty", Title="数量", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.InputNumber}},
            new BarEditColumnSchema(){Field="UnitNumber", Title="单位编码"},
            new BarEditColumnSchema(){Field="UnitName", Title="单位名称"},
            new BarEditColumnSchema(){Field="ExpPeriod", Title="保质期"},
            new BarEditColumnSchema(){Field="ProduceDate", Title="生产日期", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Date}},
            new BarEditColumnSchema(){Field="ExpiryDate", Title="有效期至", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Date}},
            new BarEditColumnSchema(){Field="StockNumber", Title="仓库编码"},
            new BarEditColumnSchema(){Field="StockName", Title="仓库名称"},
            new BarEditColumnSchema(){Field="StockLocNumber", Title="仓位编码"},
            new BarEditColumnSchema(){Field="StockLocName", Title="仓位名称"},

            new BarEditColumnSchema(){Field="Ex1", Title="扩展字段1", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Input} },
            new BarEditColumnSchema(){Field="Ex2", Title="扩展字段2", EditRender = new BarEditRenderSchema(){ Name=Core.Enum.SchemaElType.Input} },
        };

        /// <summary>
        /// Names the bill-data field that holds the material number. The value equals a Field in
        /// BillColumns, so renaming that column without updating this string leaves the two out of
        /// step.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIDNumber";
        /// <summary>
        /// Names the bill-data field that holds the quantity, which matches the FQty column above.
        /// It sits alongside the MadeQty column in the bill grid. Keep it consistent with
        /// BillColumns when renaming.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQty";

        /// <summary>
        /// The service type behind these bills, given as a Type object. TypeofIReportData below
        /// refers to the same class, so swapping the service means changing both properties
        /// together.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudSalDeliveryNoticeService);

        /// <summary>
        /// The same service type as a string. AssemblyQualifiedName includes the assembly identity
        /// along with the full type name, so the string can be resolved back to the type, for
        /// example through Type.GetType. It is computed once per instance from typeof rather than
        /// typed by hand, so it follows renames of the class.
        /// </summary>
        public override string TypeofIReportData { get; set; } = typeof(K3CloudSalDeliveryNoticeService).AssemblyQualifiedName;
    }
}
