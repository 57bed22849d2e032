/*
 * Describes, as data only, how production report bills and the barcodes made from them are
 * searched, listed and edited. Five schema lists serve the bill search, bill grid, barcode search,
 * barcode grid and barcode edit grid. Two strings name the bill-row keys that hold the material
 * number and the quantity, and ServiceType names the service class this model pairs with. Every
 * member overrides a BaseBarModel property through an initializer, so each new instance starts
 * with its own lists, and ITransient gives Furion a transient lifetime for the class.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// 金蝶云星空生产汇报单（生产完工入库）条码模型
    /// </summary>
    public class BarK3CloudPrdMoRptModel : BaseBarModel, ITransient
    {
        /// <summary>
        /// Bill-side filters. Each Prop is a bare name such as MaterialIdNumber, while the matching
        /// grid fields in BillColumns carry an F prefix, so the filter key and the column key for
        /// the same data differ. Date uses DATERANGE, so it takes a span rather than a single day.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new List<BarSearchColumnSchema>
        {
            new BarSearchColumnSchema{ Prop="BillNo", Label="单据编号", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="MaterialIdNumber", Label="物料编码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="MaterialIdName", Label="物料名称", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="Date", Label="单据日期", Type=SchemaInputType.DATERANGE },
            new BarSearchColumnSchema{ Prop="WorkShopIdNumber", Label="生产车间编码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="WorkShopIdName", Label="生产车间名称", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="StockInOrgIdNumber", Label="入库组织编码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="StockInOrgIdName", Label="入库组织名称", Type=SchemaInputType.INPUT },
        };
        /// <summary>
        /// Grid columns for bill rows, keyed by F-prefixed field names. FMaterialIdNumber and
        /// FQuaQty here are the same keys that BillDataMaterialNumberFieldName and
        /// BillDataQtyFieldName name below, so a renamed column field has to be renamed in those
        /// strings too. MadeQty has no F prefix and, like the unit, shelf-life, workshop and
        /// organization columns, is not sortable. Yn and Date formatters are set on the batch flag
        /// and the date fields.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new List<BarBillColumnSchema>
        {
            new BarBillColumnSchema{ Field="FBillNo", Title="单据编号", Sortable=true },
            new BarBillColumnSchema{ Field="FDate", Title="日期", Sortable=true, Formatter=SchemaFormatter.Date },
            new BarBillColumnSchema{ Field="FMaterialIdNumber", Title="物料编码", Sortable=true },
            new BarBillColumnSchema{ Field="FMaterialIdName", Title="物料名称", Sortable=true, Width=200 },
            new BarBillColumnSchema{ Field="FMaterialIdSpecification", Title="规格型号", Sortable=true, Width=200 },
            new BarBillColumnSchema{ Field="FQuaQty", Title="合格数量", Sortable=true },
            new BarBillColumnSchema{ Field="FUnitIDNumber", Title="单位编码", Sortable=false },
            new BarBillColumnSchema{ Field="FUnitIDName", Title="单位名称", Sortable=false },
            new BarBillColumnSchema{ Field="FLot_Text", Title="批号", Sortable=true },
            new BarBillColumnSchema{ Field="FMaterialIdIsBatchManage", Title="启用批号管理", Sortable=true, Formatter=SchemaFormatter.Yn },
            new BarBillColumnSchema{ Field="FMaterialIdExpPeriod", Title="保质期", Sortable=false },
            new BarBillColumnSchema{ Field="FMaterialIdExpUnit", Title="保质期单位", Sortable=false },
            new BarBillColumnSchema{ Field="FProduceDate", Title="生产日期", Sortable=true, Formatter=SchemaFormatter.Date },
            new BarBillColumnSchema{ Field="FExpiryDate", Title="有效期至", Sortable=true, Formatter=SchemaFormatter.Date },
            new BarBillColumnSchema{ Field="FWorkshipIdNumber", Title="生产车间编码", Sortable=false },
            new BarBillColumnSchema{ Field="FWorkshipIdName", Title="生产车间名称", Sortable=false },
            new BarBillColumnSchema{ Field="FStockInOrgIdNumber", Title="入库组织编码", Sortable=false },
            new BarBillColumnSchema{ Field="FStockInOrgIdName", Title="入库组织名称", Sortable=false },
            new BarBillColumnSchema{ Field="MadeQty", Title="已制作数量", Sortable=false },
            new BarBillColumnSchema{ Field="FMoBillNo", Title="生产订单号", Sortable=false },
            new BarBillColumnSchema{ Field="FMapNumber", Title="客户料号编码", Sortable=true },
            new BarBillColumnSchema{ Field="FMapName", Title="客户料号名称", Sortable=true },
        };

        /// <summary>
        /// Barcode-side filters use the barcode record's own names (SourceBillNo, BatchNo,
        /// WorkShopNumber) rather than the bill's. Status is a SELECT tied to BarcodeStatus, and
        /// CreateTime, like the bill Date, is a DATERANGE.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new List<BarSearchColumnSchema>
        {
            new BarSearchColumnSchema{ Prop="Barcode", Label="条码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="MaterialNumber", Label="物料编码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="MaterialName", Label="物料名称", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="Status", Label="状态", Type=SchemaInputType.SELECT, OptionEnum=typeof(BarcodeStatus) },
            new BarSearchColumnSchema{ Prop="SourceBillNo", Label="单据编号", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="WorkShopNumber", Label="生产车间编码", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="WorkShopName", Label="生产车间名称", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="BatchNo", Label="批号", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="CreateUserName", Label="创建者名称", Type=SchemaInputType.INPUT },
            new BarSearchColumnSchema{ Prop="CreateTime", Label="创建时间", Type=SchemaInputType.DATERANGE },
        };
        /// <summary>
        /// Barcode grid columns, every one sortable. BarcodeType and Status use OptionEnum to bind
        /// enum types, and IsBatchManage, IsSnManage, IsOnceInStock and IsInStock use the Yn
        /// formatter. The last three, FMoBillNo, FMapNumber and FMapName, keep the F-prefixed bill
        /// names that also appear in BillColumns, unlike the rest of this list.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new List<BarBillColumnSchema>
        {
            new BarBillColumnSchema{ Field="Barcode", Title="条码", Sortable=true },
            new BarBillColumnSchema{ Field="BarcodeType", Title="条码类型", Sortable=true, OptionEnum=typeof(BarcodeType) },
            new BarBillColumnSchema{ Field="Status", Title="条码状态", Sortable=true, OptionEnum=typeof(BarcodeStatus) },
            new BarBillColumnSchema{ Field="SourceBillNo", Title="单据编号", Sortable=true },
            new BarBillColumnSchema{ Field="MaterialNumber", Title="物料编码", Sortable=true },
            new BarBillColumnSchema{ Field="MaterialName", Title="物料名称", Sortable=true },
            new BarBillColumnSchema{ Field="MaterialShortNumber", Title="物料短编码", Sortable=true },
            new BarBillColumnSchema{ Field="MaterialSpec", Title="规格型号", Sortable=true },
            new BarBillColumnSchema{ Field="BatchNo", Title="批号", Sortable=true },
            new BarBillColumnSchema{ Field="Qty", Title="数量", Sortable=true },
            new BarBillColumnSchema{ Field="UnitNumber", Title="单位编码", Sortable=true },
            new BarBillColumnSchema{ Field="UnitName", Title="单位名称", Sortable=true },
            new BarBillColumnSchema{ Field="IsBatchManage", Title="启用批号管理", Sortable=true, Formatter=SchemaFormatter.Yn },
            new BarBillColumnSchema{ Field="IsSnManage", Title="启用序列号管理", Sortable=true, Formatter=SchemaFormatter.Yn },
            new BarBillColumnSchema{ Field="ExpPeriod", Title="保质期（天）", Sortable=true },
            new BarBillColumnSchema{ Field="ProduceDate", Title="生产日期", Sortable=true },
            new BarBillColumnSchema{ Field="ExpiryDate", Title="有效期至", Sortable=true },
            new BarBillColumnSchema{ Field="AuxPropNumber", Title="辅助属性编码", Sortable=true },
            new BarBillColumnSchema{ Field="AuxPropName", Title="辅助属性名称", Sortable=true },
            new BarBillColumnSchema{ Field="StockNumber", Title="仓库编码", Sortable=true },
            new BarBillColumnSchema{ Field="StockName", Title="仓库名称", Sortable=true },
            new BarBillColumnSchema{ Field="StockLocNumber", Title="仓位编码", Sortable=true },
            new BarBillColumnSchema{ Field="StockLocName", Title="仓位名称", Sortable=true },
            new BarBillColumnSchema{ Field="IsOnceInStock", Title="是否曾经入库", Sortable=true, Formatter=SchemaFormatter.Yn },
            new BarBillColumnSchema{ Field="IsInStock", Title="是否在库", Sortable=true, Formatter=SchemaFormatter.Yn },
            new BarBillColumnSchema{ Field="CustomerNumber", Title="客户编码", Sortable=true },
            new BarBillColumnSchema{ Field="CustomerName", Title="客户名称", Sortable=true },
            new BarBillColumnSchema{ Field="WorkShopNumber", Title="生产车间编码", Sortable=true },
            new BarBillColumnSchema{ Field="WorkShopName", Title="生产车间名称", Sortable=true },
            new BarBillColumnSchema{ Field="LastPrintTime", Title="最后打印时间", Sortable=true },
            new BarBillColumnSchema{ Field="PrintedQty", Title="已打印数量", Sortable=true },
            new BarBillColumnSchema{ Field="LastPrintUserName", Title="最后打印者名称", Sortable=true },
            new BarBillColumnSchema{ Field="CreateTime", Title="创建时间", Sortable=true },
            new BarBillColumnSchema{ Field="UpdateTime", Title="更新时间", Sortable=true },
            new BarBillColumnSchema{ Field="CreateUserName", Title="创建者名称", Sortable=true },
            new BarBillColumnSchema{ Field="UpdateUserName", Title="修改者名称", Sortable=true },
            new BarBillColumnSchema{ Field="FMoBillNo", Title="生产订单号", Sortable=true },
            new BarBillColumnSchema{ Field="FMapNumber", Title="客户料号编码", Sortable=true },
            new BarBillColumnSchema{ Field="FMapName", Title="客户料号名称", Sortable=true },
        };
        /// <summary>
        /// Columns of the barcode edit grid. Only Barcode, BarcodeType, BatchNo, Qty, ProduceDate
        /// and ExpiryDate declare an EditRender (Input, Select, InputNumber or Date). The rest,
        /// such as material, unit, ExpPeriod and stock fields, carry none in this schema.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>
        {
            new BarEditColumnSchema{ Field="Barcode", Title="条码", EditRender=new BarEditRenderSchema{ Name=SchemaElType.Input } },
            new BarEditColumnSchema{ Field="BarcodeType", Title="条码类型", EditRender=new BarEditRenderSchema{ Name=SchemaElType.Select }, OptionEnum=typeof(BarcodeType) },
            new BarEditColumnSchema{ Field="MaterialNumber", Title="物料编码" },
            new BarEditColumnSchema{ Field="MaterialName", Title="物料名称" },
            new BarEditColumnSchema{ Field="MaterialSpec", Title="规格型号" },
            new BarEditColumnSchema{ Field="BatchNo", Title="批号", EditRender=new BarEditRenderSchema{ Name=SchemaElType.Input } },
            new BarEditColumnSchema{ Field="Qty", Title="数量", EditRender=new BarEditRenderSchema{ Name=SchemaElType.InputNumber } },
            new BarEditColumnSchema{ Field="UnitNumber", Title="单位编码" },
            new BarEditColumnSchema{ Field="UnitName", Title="单位名称" },
            new BarEditColumnSchema{ Field="ExpPeriod", Title="保质期" },
            new BarEditColumnSchema{ Field="ProduceDate", Title="生产日期", EditRender=new BarEditRenderSchema{ Name=SchemaElType.Date } },
            new BarEditColumnSchema{ Field="ExpiryDate", Title="有效期至", EditRender=new BarEditRenderSchema{ Name=SchemaElType.Date } },
            new BarEditColumnSchema{ Field="StockNumber", Title="仓库编码" },
            new BarEditColumnSchema{ Field="StockName", Title="仓库名称" },
            new BarEditColumnSchema{ Field="StockLocNumber", Title="仓位编码" },
            new BarEditColumnSchema{ Field="StockLocName", Title="仓位名称" },
        };

        /// <summary>
        /// Key in a bill row whose value is the material number; it matches the FMaterialIdNumber
        /// column in BillColumns.
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIdNumber";
        /// <summary>
        /// Quantity key for a bill row: FQuaQty, the column titled as qualified quantity, while the
        /// return model uses FQty instead.
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQuaQty";

        /// <summary>
        /// Stores the service class as a Type object, K3CloudPrdMoRptService, not as an instance.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudPrdMoRptService);
    }
}
