/*
 * Sets up a delivery-notice barcode module bound to PackageK3CloudSalDeliveryNoticeToHnInService.
 * It adds warehouse and warehouse-location fields to both the bill search and the bill grid of
 * PackageK3CloudSalDeliveryNoticeModel. The barcode search list is filled, while the barcode grid
 * and barcode edit lists are empty. FMaterialIDNumber and FQty name the material-code and quantity
 * fields in the row data. TypeofIReportData is not overridden here, so that property keeps
 * whatever value BaseBarModel gives it. As an ITransient class, each resolution builds a fresh
 * instance with its own lists.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// 装配发货通知条码模块设置（湖南调拨入库版）
    /// </summary>
    public class PackageK3CloudSalDeliveryNoticeToHnInModel : BaseBarModel, ITransient
    {
        #region 单据查询
        /// <summary>
        /// Fifteen search inputs. They are the eight of PackageK3CloudSalDeliveryNoticeModel plus
        /// BatchNo, ProduceDate, ExpiryDate and four warehouse and location keys. Date, ProduceDate
        /// and ExpiryDate are DateTime inputs, and the rest are text. The entries match the list in
        /// PackageK3CloudSalDeliveryNoticeToHnOutModel key for key and in the same order, so a
        /// change meant for both the in and out variants has to be made in both files.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){ Prop = "BillNo", Label= "单据编号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialIdNumber", Label= "物料编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialIdName", Label = "物料名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "Date", Label = "单据日期", Type = SchemaInputType.DateTime, },
            new BarSearchColumnSchema(){ Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "ProduceDate", Label = "生产日期", Type = SchemaInputType.DateTime, },
            new BarSearchColumnSchema(){ Prop = "ExpiryDate", Label = "有效期至", Type = SchemaInputType.DateTime, },
            new BarSearchColumnSchema(){ Prop = "CustIdNumber", Label = "客户编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CustIdName", Label = "客户名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "DeliveryOrgIdNumber", Label = "发货组织编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "DeliveryOrgIdName", Label = "发货组织名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocNumber", Label = "仓位编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocName", Label = "仓位名称", Type = SchemaInputType.Input, },
        };

        /// <summary>
        /// Thirty bill columns. They are the twenty-six of PackageK3CloudSalDeliveryNoticeModel
        /// plus FStockIdNumber, FStockIdName, FStockLocIdNumber and FStockLocIdName, all four not
        /// sortable. The warehouse fields are spelled with Id while the material, unit and customer
        /// fields use ID, so copy Field strings exactly rather than normalising their case.
        /// FMaterialIDNumber and FQty here are the same strings as the two field-name properties
        /// below.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){ Field = "FBillNo", Title = "单据编号", Sortable = true, },
            new BarBillColumnSchema(){ Field = "FDate", Title = "日期", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "FMaterialIDNumber", Title = "物料编码", Sortable = true  },
            new BarBillColumnSchema(){ Field = "FMaterialIDName", Title = "物料名称", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "FMaterialIDSpecification", Title = "规格型号", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "FQty", Title = "数量", Sortable = true },
            new BarBillColumnSchema(){ Field = "FUnitIDNumber", Title = "单位编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FUnitIDName", Title = "单位名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "FLot_Text", Title = "批号", Sortable = true },
            new BarBillColumnSchema(){ Field = "FMaterialIDIsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.传统布尔显示是否 },
            new BarBillColumnSchema(){ Field = "FMaterialIDExpPeriod", Title = "保质期", Sortable = false },
            new BarBillColumnSchema(){ Field = "FMaterialIDExpUnit", Title = "保质期单位", Sortable = false },
            new BarBillColumnSchema(){ Field = "FProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "FExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "FCustomerIDNumber", Title = "客户编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FCustomerIDName", Title = "客户名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "FDeliveryOrgIDNumber", Title = "发货组织编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FDeliveryOrgIDName", Title = "发货组织名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "FStockIdNumber", Title = "仓库编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FStockIdName", Title = "仓库名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "FStockLocIdNumber", Title = "仓位编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FStockLocIdName", Title = "仓位名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "MadeQty", Title = "已制作数量", Sortable = false },
            new BarBillColumnSchema(){ Field = "Version", Title = "版本号", Sortable = false },
            new BarBillColumnSchema(){ Field = "CustomerBillNo", Title = "客户订单号", Sortable = false },
            new BarBillColumnSchema(){ Field = "FMapNumber", Title = "客户料号编码", Sortable = false },
            new BarBillColumnSchema(){ Field = "FMapName", Title = "客户料号名称", Sortable = false },
            new BarBillColumnSchema(){ Field = "NetWeight", Title = "净重", Sortable = false },
            new BarBillColumnSchema(){ Field = "GrossWeight", Title = "毛重", Sortable = false },
            new BarBillColumnSchema(){ Field = "FHelpCode", Title = "助记码", Sortable = false },
        };
        #endregion

        #region 条码查询
        /// <summary>
        /// Ten barcode search inputs, identical to those of the other delivery-notice models.
        /// Status takes its options from BarcodeStatus, and CreateTime is the only date input.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){ Prop = "Barcode", Label = "条码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "Status", Label = "状态", Type = SchemaInputType.Select, OptionEnum = typeof(BarcodeStatus) },
            new BarSearchColumnSchema(){ Prop = "SourceBillNo", Label = "单据编号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CustomerNumber", Label = "客户编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CustomerName", Label = "客户名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.DateTime, },
        };

        /// <summary>
        /// Empty rather than null, so this module defines no barcode grid columns and consumers see
        /// a zero-length list.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new() { };
        #endregion

        #region 条码编辑
        /// <summary>
        /// Also empty: no barcode edit columns are defined for this module.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new() { };
        #endregion

        /// <summary>
        /// 单据数据物料编码字段名称
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIDNumber";

        /// <summary>
        /// 单据数据数量字段名称
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQty";

        /// <summary>
        /// 服务类型
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(PackageK3CloudSalDeliveryNoticeToHnInService);
    }
}
