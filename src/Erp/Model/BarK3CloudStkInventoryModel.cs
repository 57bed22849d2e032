/*
 * Supplies the settings for the on-hand inventory barcode screen as a BaseBarModel subclass whose
 * overridden properties are all filled by initializers. It provides search inputs and grid columns
 * for the inventory rows, search inputs and grid columns for barcode records, and an edit-grid
 * layout. It also gives the names of the material-code and quantity fields in the row data, and
 * K3CloudStkInventoryService as the service type. The class holds no logic of its own and only
 * supplies values. Because it implements Furion's ITransient, each resolution builds a fresh
 * instance with freshly built lists, so changes to one instance's lists do not reach another.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model
{
    /// <summary>
    /// 条码K3即时库存模块设置
    /// </summary>
    public class BarK3CloudStkInventoryModel : BaseBarModel, ITransient
    {
        #region 单据查询
        /// <summary>
        /// Fourteen search inputs over the inventory rows. Each Prop is a bare key such as
        /// MaterialIdNumber, while the matching grid column below uses an F-prefixed Field such as
        /// FMaterialIdNumber. Batch is searched as BatchNo but shown as FLot_Text. Nothing in this
        /// class ties a search key to a column, so renaming one side is a separate edit from
        /// renaming the other. ProduceDate and ExpiryDate use SchemaInputType.DateTime, every other
        /// entry is a plain text Input, and no entry here is a Select.
        /// </summary>
        public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){ Prop = "MaterialIdNumber", Label= "物料编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialIdName", Label = "物料名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialIdSpecification", Label = "规格型号", Type = SchemaInputType.Input },
            new BarSearchColumnSchema(){ Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "ProduceDate", Label = "生产日期", Type = SchemaInputType.DateTime, },
            new BarSearchColumnSchema(){ Prop = "ExpiryDate", Label = "有效期至", Type = SchemaInputType.DateTime, },
            new BarSearchColumnSchema(){ Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocNumber", Label = "仓位编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocName", Label = "仓位名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "AuxPropNumber", Label = "辅助属性编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "AuxPropName", Label = "辅助属性名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockOrgIdNumber", Label = "库存组织编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockOrgIdName", Label = "库存组织名称", Type = SchemaInputType.Input, },
        };

        /// <summary>
        /// Twenty-two grid columns for the inventory rows, every one marked Sortable. Field names
        /// carry the F prefix and the Id casing used throughout this file (FMaterialIdNumber,
        /// FStockIdName). FMaterialIdNumber and FQty are the exact strings given to
        /// BillDataMaterialNumberFieldName and BillDataQtyFieldName at the end of the class, so a
        /// rename here has to be repeated there. Only the name and specification columns set Width
        /// to 200; the rest leave Width unset. The batch-managed flag uses the yes/no boolean
        /// formatter and the two date columns use the date formatter.
        /// </summary>
        public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){ Field = "FMaterialIdNumber", Title = "物料编码", Sortable = true, },
            new BarBillColumnSchema(){ Field = "FMaterialIdName", Title = "物料名称", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "FMaterialIdSpecification", Title = "规格型号", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "FQty", Title = "库存量", Sortable = true, },
            new BarBillColumnSchema(){ Field = "FStockUnitIdNumber", Title = "库存主单位编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockUnitIdName", Title = "库存主单位名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FLot_Text", Title = "批号", Sortable = true },
            new BarBillColumnSchema(){ Field = "FMaterialIdIsBatchManage", Title = "启用批号管理", Sortable = true, Formatter = SchemaFormatter.传统布尔显示是否 },
            new BarBillColumnSchema(){ Field = "FMaterialIdExpPeriod", Title = "保质期", Sortable = true },
            new BarBillColumnSchema(){ Field = "FMaterialIdExpUnit", Title = "保质期单位", Sortable = true },
            new BarBillColumnSchema(){ Field = "FMaterialIdExpUnitName", Title = "保质期单位名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "FExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "FStockIdNumber", Title = "仓库编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockIdName", Title = "仓库名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockLocIdNumber", Title = "仓位编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockLocIdName", Title = "仓位名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FAuxPropIdNumber", Title = "辅助属性编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "FAuxPropIdName", Title = "辅助属性名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockOrgIdNumber", Title = "库存组织编码", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockOrgIdName", Title = "库存组织名称", Sortable = true },
            new BarBillColumnSchema(){ Field = "FStockStatusName", Title = "库存状态", Sortable = true },
        };
        #endregion

        #region 条码查询
        /// <summary>
        /// Eleven search inputs over barcode records. Unlike the inventory search, these Prop keys
        /// are the same strings as the barcode grid Fields below (Barcode, MaterialNumber,
        /// StockLocName and so on). Status is the only Select: its options come from the
        /// BarcodeStatus enum through OptionEnum, so a member added to that enum becomes a choice
        /// here without editing this list. CreateTime is the only date input.
        /// </summary>
        public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new BarSearchColumnSchema(){ Prop = "Barcode", Label = "条码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "Status", Label = "状态", Type = SchemaInputType.Select, OptionEnum = typeof(BarcodeStatus) },
            new BarSearchColumnSchema(){ Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.Input },
            new BarSearchColumnSchema(){ Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocNumber", Label = "仓位编码", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "StockLocName", Label = "仓位名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Input, },
            new BarSearchColumnSchema(){ Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.DateTime, },
        };

        /// <summary>
        /// Thirty-five columns for the barcode grid. BarcodeType and Status are rendered through
        /// their enums via OptionEnum instead of a Formatter. The batch and serial-number
        /// management flags use the yes/no formatter. Production and expiry dates use the date
        /// formatter, while LastPrintTime, CreateTime and UpdateTime use the date-time formatter
        /// instead. The three supplier columns set Sortable to false explicitly, and several others
        /// leave Sortable unset and take the schema type's default. FStockStatusName is the one
        /// entry spelled with the F prefix, the same string as the stock-status column of the
        /// inventory grid.
        /// </summary>
        public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
        {
            new BarBillColumnSchema(){ Field = "Barcode", Title = "条码", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "BarcodeType", Title = "条码类型", OptionEnum = typeof(BarcodeType),},
            new BarBillColumnSchema(){ Field = "Status", Title = "条码状态", OptionEnum = typeof(BarcodeStatus),},
            new BarBillColumnSchema(){ Field = "MaterialNumber", Title = "物料编码", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "MaterialName", Title = "物料名称", Sortable = true, Width=200 },
            new BarBillColumnSchema(){ Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true, },
            new BarBillColumnSchema(){ Field = "MaterialSpec", Title = "规格型号", Sortable = true, },
            new BarBillColumnSchema(){ Field = "BatchNo", Title = "批号", Sortable = true, },
            new BarBillColumnSchema(){ Field = "Qty", Title = "数量", Sortable = true },
            new BarBillColumnSchema(){ Field = "UnitNumber", Title = "单位编码", },
            new BarBillColumnSchema(){ Field = "UnitName", Title = "单位名称", },
            new BarBillColumnSchema(){ Field = "IsBatchManage", Title = "启用批号管理", Formatter = SchemaFormatter.传统布尔显示是否 },
            new BarBillColumnSchema(){ Field = "IsSnManage", Title = "启用序列号管理", Formatter = SchemaFormatter.传统布尔显示是否 },
            new BarBillColumnSchema(){ Field = "ExpPeriod", Title = "保质期（天）", Sortable = true },
            new BarBillColumnSchema(){ Field = "ProduceDate", Title = "生产日期", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "ExpiryDate", Title = "有效期至", Sortable = true, Formatter = SchemaFormatter.传统日期 },
            new BarBillColumnSchema(){ Field = "AuxPropNumber", Title = "辅助属性编码", },
            new BarBillColumnSchema(){ Field = "AuxPropName", Title = "辅助属性名称", },
            new BarBillColumnSchema(){ Field = "StockNumber", Title = "仓库编码", },
            new BarBillColumnSchema(){ Field = "StockName", Title = "仓库名称", },
            new BarBillColumnSchema(){ Field = "StockLocNumber", Title = "仓位编码", },
            new BarBillColumnSchema(){ Field = "StockLocName", Title = "仓位名称", },
            new BarBillColumnSchema(){ Field = "IsOnceInStock", Title = "是否曾经入库", },
            new BarBillColumnSchema(){ Field = "IsInStock", Title = "是否在库", },
            new BarBillColumnSchema(){ Field = "LastPrintTime", Title = "最后打印时间", Sortable = true, Formatter = SchemaFormatter.传统日期时间 },
            new BarBillColumnSchema(){ Field = "PrintedQty", Title = "已打印数量", Sortable = true },
            new BarBillColumnSchema(){ Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true, },
            new BarBillColumnSchema(){ Field = "CreateTime", Title = "创建时间", Sortable = true, Formatter = SchemaFormatter.传统日期时间 },
            new BarBillColumnSchema(){ Field = "UpdateTime", Title = "更新时间", Sortable = true, Formatter = SchemaFormatter.传统日期时间 },
            new BarBillColumnSchema(){ Field = "CreateUserName", Title = "创建者名称", Sortable = true, },
            new BarBillColumnSchema(){ Field = "UpdateUserName", Title = "修改者名称", Sortable = true, },
            new BarBillColumnSchema(){ Field = "SupplierBatchNo", Title = "供应商批号", Sortable = false, },
            new BarBillColumnSchema(){ Field = "SupplierNumber", Title = "供应商编码", Sortable = false, },
            new BarBillColumnSchema(){ Field = "SupplierName", Title = "供应商名称", Sortable = false, },
            new BarBillColumnSchema(){ Field = "FStockStatusName", Title = "库存状态", Sortable = true },
        };
        #endregion

        #region 条码编辑
        /// <summary>
        /// Nineteen columns for editing a barcode record. An entry with an EditRender names the
        /// input element to draw: ElInput for the barcode text and the three supplier fields,
        /// ElSelect for BarcodeType (its options again taken from the BarcodeType enum), and
        /// ElInputNumber for Qty. The other thirteen set EditRender to null and so carry no editor
        /// element. That leaves six entries with an editor: Barcode, BarcodeType, Qty,
        /// SupplierBatchNo, SupplierNumber and SupplierName.
        /// </summary>
        public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new List<BarEditColumnSchema>()
        {
            new BarEditColumnSchema(){ Field = "Barcode", Title = "条码", EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElInput} },
            new BarEditColumnSchema(){ Field = "BarcodeType", Title = "条码类型", EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElSelect}, OptionEnum = typeof(BarcodeType)},
            new BarEditColumnSchema(){ Field = "MaterialNumber", Title = "物料编码", EditRender = null, },
            new BarEditColumnSchema(){ Field = "MaterialName", Title = "物料名称", EditRender = null, },
            new BarEditColumnSchema(){ Field = "MaterialSpec", Title = "规格型号", EditRender = null, },
            new BarEditColumnSchema(){ Field = "BatchNo", Title = "批号", EditRender = null, },
            new BarEditColumnSchema(){ Field = "Qty", Title = "数量", EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElInputNumber} },
            new BarEditColumnSchema(){ Field = "UnitNumber", Title = "单位编码", EditRender = null, },
            new BarEditColumnSchema(){ Field = "UnitName", Title = "单位名称", EditRender = null },
            new BarEditColumnSchema(){ Field = "ExpPeriod", Title = "保质期", EditRender = null, },
            new BarEditColumnSchema(){ Field = "ProduceDate", Title = "生产日期", EditRender = null, },
            new BarEditColumnSchema(){ Field = "ExpiryDate", Title = "有效期至", EditRender = null, },
            new BarEditColumnSchema(){ Field = "StockNumber", Title = "仓库编码", EditRender = null, },
            new BarEditColumnSchema(){ Field = "StockName", Title = "仓库名称", EditRender = null, },
            new BarEditColumnSchema(){ Field = "StockLocNumber", Title = "仓位编码", EditRender = null, },
            new BarEditColumnSchema(){ Field = "StockLocName", Title = "仓位名称", EditRender = null },
            new BarEditColumnSchema(){ Field = "SupplierBatchNo", Title = "供应商批号", EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElInput} },
            new BarEditColumnSchema(){ Field = "SupplierNumber", Title = "供应商编码",  EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElInput} },
            new BarEditColumnSchema(){ Field = "SupplierName", Title = "供应商名称", EditRender = new BarEditRenderSchema{ Name = SchemaElType.ElInput} },
        };
        #endregion

        /// <summary>
        /// 单据数据物料编码字段名称
        /// </summary>
        public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIdNumber";

        /// <summary>
        /// 单据数据数量字段名称
        /// </summary>
        public override string BillDataQtyFieldName { get; set; } = "FQty";

        /// <summary>
        /// 服务类型
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(K3CloudStkInventoryService);
    }
}
