/*
 * Declares, as data only, the barcode screens for a Kingdee K3 Cloud purchase order by overriding
 * the schema properties of BaseBarModel. It covers the search fields and grid columns for the
 * source bills, the search fields, grid columns and editable columns for the barcodes made from
 * them, and the names of the bill fields that hold the material number and quantity. ServiceType
 * carries the K3CloudPurPurchaseOrderService type, not an instance. Every property is an
 * auto-property with an initializer, so each instance builds its own lists. Because the class is
 * marked ITransient for Furion's container, each resolution gets a fresh instance and an edit to
 * one instance's lists does not carry into another.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// 条码模型条码 金蝶云星空 采购订单
    /// </summary>
    public class BarK3CloudPurPurchaseOrderModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Nine search fields for the purchase order list. Each Prop is a plain string, so the
        /// compiler will not catch a rename on the bill side. Only Date uses a date input; the
        /// other eight are text inputs. These Prop names have no leading F, while the BillColumns
        /// fields below do. Keep that difference when adding a field alongside the existing ones.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } =
            new List<BarSearchColumnSchema> {
                    new BarSearchColumnSchema { Prop="BillNo",Label="单据编号",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="MaterialIdNumber",Label="物料编码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="MaterialIdName",Label="物料名称",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="Date",Label="单据日期",Type=SchemaInputType.Date},
                    new BarSearchColumnSchema { Prop="SupplierIdNumber",Label="供应商编码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="SupplierIdName",Label="供应商名称",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="SourceBillNo",Label="源单编号",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="ReceiveOrgIdNumber",Label="收料组织编码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="ReceiveOrgIdName",Label="收料组织名称",Type=SchemaInputType.Input},
             };

        /// <summary>
        /// Eighteen grid columns for purchase order rows. Two columns get formatters: FDate is
        /// shown as a date and FMaterialIdIsBatchManage as yes or no. The material name and
        /// specification columns are widened to 200. The unit, shelf-life, supplier and receiving
        /// organisation columns, and MadeQty, leave Sortable unset. MadeQty is the only field here
        /// without the F prefix. FMaterialIdNumber and FQty must keep these exact spellings,
        /// because the two field-name properties at the end of the class name them.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } =
            new List<BarBillColumnSchema> {
                    new BarBillColumnSchema { Field="FBillNo",Title="单据编号",Sortable=true},
                    new BarBillColumnSchema { Field="FDate",Title="日期",Sortable=true,Formatter=SchemaFormatter.Date},
                    new BarBillColumnSchema { Field="FMaterialIdNumber",Title="物料编码",Sortable=true},
                    new BarBillColumnSchema { Field="FMaterialIdName",Title="物料名称",Sortable=true,Width=200},
                    new BarBillColumnSchema { Field="FMaterialIdSpecification",Title="规格型号",Sortable=true,Width=200},
                    new BarBillColumnSchema { Field="FQty",Title="数量",Sortable=true},
                    new BarBillColumnSchema { Field="FUnitIdNumber",Title="单位编码"},
                    new BarBillColumnSchema { Field="FUnitIdName",Title="单位名称"},
                    new BarBillColumnSchema { Field="FLot_Text",Title="批号",Sortable=true},
                    new BarBillColumnSchema { Field="FMaterialIdIsBatchManage",Title="启用批号管理",Sortable=true,Formatter=SchemaFormatter.YesNo},
                    new BarBillColumnSchema { Field="FMaterialIdExpPeriod",Title="保质期"},
                    new BarBillColumnSchema { Field="FMaterialIdExpUnit",Title="保质期单位"},
                    new BarBillColumnSchema { Field="FSourceBillNo",Title="源单编号",Sortable=true},
                    new BarBillColumnSchema { Field="FSupplierIdNumber",Title="供应商编码"},
                    new BarBillColumnSchema { Field="FSupplierIdName",Title="供应商名称"},
                    new BarBillColumnSchema { Field="FReceiveOrgIdNumber",Title="收料组织编码"},
                    new BarBillColumnSchema { Field="FReceiveOrgIdName",Title="收料组织名称"},
                    new BarBillColumnSchema { Field="MadeQty",Title="已制作数量"}
             };

        /// <summary>
        /// Ten search fields for the barcode list. Status is the only select, and its options come
        /// from the BarcodeStatus enum through OptionEnum, so adding an enum member adds an option
        /// with no change here. CreateTime is the only date input. SourceBillNo is labelled here as
        /// the bill number, the same label BillSearch gives to BillNo.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } =
           new List<BarSearchColumnSchema> {
                    new BarSearchColumnSchema { Prop="Barcode",Label="条码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="MaterialNumber",Label="物料编码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="MaterialName",Label="物料名称",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="Status",Label="状态",Type=SchemaInputType.Select,OptionEnum= typeof(BarcodeStatus) },
                    new BarSearchColumnSchema { Prop="SourceBillNo",Label="单据编号",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="SupplierNumber",Label="供应商编码",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="SupplierName",Label="供应商名称",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="BatchNo",Label="批号",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="CreateUserName",Label="创建者名称",Type=SchemaInputType.Input},
                    new BarSearchColumnSchema { Prop="CreateTime",Label="创建时间",Type=SchemaInputType.Date},
              };

        /// <summary>
        /// Thirty-eight barcode grid columns, each with Sortable set to true. BarcodeType and
        /// Status take their display values from their enums. IsBatchManage, IsSnManage,
        /// IsOnceInStock and IsInStock use the yes/no formatter. The date and time columns here set
        /// no formatter, unlike FDate in BillColumns. The list includes customer, workshop and
        /// print-history fields that have no match in BillColumns.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } =
            new List<BarBillColumnSchema> {
                    new BarBillColumnSchema { Field="Barcode",Title="条码",Sortable=true},
                    new BarBillColumnSchema { Field="BarcodeType",Title="条码类型",Sortable=true,OptionEnum= typeof(BarcodeType) },
                    new BarBillColumnSchema { Field="Status",Title="条码状态",Sortable=true,OptionEnum= typeof(BarcodeStatus) },
                    new BarBillColumnSchema { Field="SourceBillNo",Title="单据编号",Sortable=true},
                    new BarBillColumnSchema { Field="SupplierNumber",Title="供应商编码",Sortable=true},
                    new BarBillColumnSchema { Field="SupplierName",Title="供应商名称",Sortable=true},
                    new BarBillColumnSchema { Field="MaterialNumber",Title="物料编码",Sortable=true},
                    new BarBillColumnSchema { Field="MaterialName",Title="物料名称",Sortable=true},
                    new BarBillColumnSchema { Field="MaterialShortNumber",Title="物料短编码",Sortable=true},
                    new BarBillColumnSchema { Field="MaterialSpec",Title="规格型号",Sortable=true},
                    new BarBillColumnSchema { Field="BatchNo",Title="批号",Sortable=true},
                    new BarBillColumnSchema { Field="Qty",Title="数量",Sortable=true},
                    new BarBillColumnSchema { Field="UnitNumber",Title="单位编码",Sortable=true},
                    new BarBillColumnSchema { Field="UnitName",Title="单位名称",Sortable=true},
                    new BarBillColumnSchema { Field="IsBatchManage",Title="启用批号管理",Sortable=true,Formatter=SchemaFormatter.YesNo},
                    new BarBillColumnSchema { Field="IsSnManage",Title="启用序列号管理",Sortable=true,Formatter=SchemaFormatter.YesNo},
                    new BarBillColumnSchema { Field="ExpPeriod",Title="保质期（天）",Sortable=true},
                    new BarBillColumnSchema { Field="ProduceDate",Title="生产日期",Sortable=true},
                    new BarBillColumnSchema { Field="ExpiryDate",Title="有效期至",Sortable=true},
                    new BarBillColumnSchema { Field="AuxPropNumber",Title="辅助属性编码",Sortable=true},
                    new BarBillColumnSchema { Field="AuxPropName",Title="辅助属性名称",Sortable=true},
                    new BarBillColumnSchema { Field="StockNumber",Title="仓库编码",Sortable=true},
                    new BarBillColumnSchema { Field="StockName",Title="仓库名称",Sortable=true},
                    new BarBillColumnSchema { Field="StockLocNumber",Title="仓位编码",Sortable=true},
                    new BarBillColumnSchema { Field="StockLocName",Title="仓位名称",Sortable=true},
                    new BarBillColumnSchema { Field="IsOnceInStock",Title="是否曾经入库",Sortable=true,Formatter=SchemaFormatter.YesNo},
                    new BarBillColumnSchema { Field="IsInStock",Title="是否在库",Sortable=true,Formatter=SchemaFormatter.YesNo},
                    new BarBillColumnSchema { Field="CustomerNumber",Title="客户编码",Sortable=true},
                    new BarBillColumnSchema { Field="CustomerName",Title="客户名称",Sortable=true},
                    new BarBillColumnSchema { Field="WorkShopNumber",Title="生产车间编码",Sortable=true},
                    new BarBillColumnSchema { Field="WorkShopName",Title="生产车间名称",Sortable=true},
                    new BarBillColumnSchema { Field="LastPrintTime",Title="最后打印时间",Sortable=true},
                    new BarBillColumnSchema { Field="PrintedQty",Title="已打印数量",Sortable=true},
                    new BarBillColumnSchema { Field="LastPrintUserName",Title="最后打印者名称",Sortable=true},
                    new BarBillColumnSchema { Field="CreateTime",Title="创建时间",Sortable=true},
                    new BarBillColumnSchema { Field="UpdateTime",Title="更新时间",Sortable=true},
                    new BarBillColumnSchema { Field="CreateUserName",Title="创建者名称",Sortable=true},
                    new BarBillColumnSchema { Field="UpdateUserName",Title="修改者名称",Sortable=true}
     };

        /// <summary>
        /// Sixteen columns for editing barcodes. Six of them set an EditRender and so name an input
        /// control: Barcode and BatchNo use text inputs, BarcodeType uses a select over the
        /// BarcodeType enum, Qty uses a number input, and ProduceDate and ExpiryDate use date
        /// pickers. The other ten, such as the material, unit, shelf-life and stock fields, set no
        /// EditRender.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } =
           new List<BarEditColumnSchema> {
                    new BarEditColumnSchema{Field="Barcode",Title="条码",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElInput } },
                    new BarEditColumnSchema{Field="BarcodeType",Title="条码类型",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElSelect},OptionEnum= typeof(BarcodeType) },
                    new BarEditColumnSchema{Field="MaterialNumber",Title="物料编码"},
                    new BarEditColumnSchema{Field="MaterialName",Title="物料名称"},
                    new BarEditColumnSchema{Field="MaterialSpec",Title="规格型号" },
                    new BarEditColumnSchema{Field="BatchNo",Title="批号",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElInput} },
                    new BarEditColumnSchema{Field="Qty",Title="数量",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElInputNumber} },
                    new BarEditColumnSchema{Field="UnitNumber",Title="单位编码"},
                    new BarEditColumnSchema{Field="UnitName",Title="单位名称"},
                    new BarEditColumnSchema{Field="ExpPeriod",Title="保质期"},
                    new BarEditColumnSchema{Field="ProduceDate",Title="生产日期",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElDatePicker} },
                    new BarEditColumnSchema{Field="ExpiryDate",Title="有效期至",EditRender=new BarEditRenderSchema{ Name=SchemaElType.ElDatePicker} },
                    new BarEditColumnSchema{Field="StockNumber",Title="仓库编码"},
                    new BarEditColumnSchema{Field="StockName",Title="仓库名称"},
                    new BarEditColumnSchema{Field="StockLocNumber",Title="仓位编码"},
                    new BarEditColumnSchema{Field="StockLocName",Title="仓位名称"},
           };

        /// <summary>
        /// Names the bill-row field that holds the material number. The value must equal a
        /// BillColumns Field string; here it matches the FMaterialIdNumber column. Renaming that
        /// column without changing this string breaks the link, and the compiler will not report
        /// it.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIdNumber";
        /// <summary>
        /// Names the bill-row field that holds the order quantity, here the FQty column of
        /// BillColumns. Like the material field above, it is a plain string that must be kept in
        /// step with that column by hand.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQty";
        /// <summary>
        /// Holds the service type as a System.Type, so this model names the service class without
        /// creating or holding an instance of it. Pointing it at another type changes which service
        /// the type refers to, while every schema above stays as it is.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudPurPurchaseOrderService);
    }
}
