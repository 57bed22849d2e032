/*
 * Describes the barcode screens for purchase receive bills: which bill fields can be searched,
 * which bill columns the grid shows, and the same search, grid and edit layout for the barcodes
 * made from those bills. Every member overrides a BaseBarModel property and only carries initial
 * values, with no logic of its own. Enum-backed fields (BarcodeStatus, BarcodeType) get their
 * options through OptionEnum, and the two date filters use DateRange inputs. Two string properties
 * name the bill fields that hold material number and quantity, and ServiceType points at
 * K3CloudPurReceiveBillService, the service that supplies the business data.
 */
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Model.Demo;

/// <summary>
/// Bill search props such as BillNo carry no "F" prefix, while the bill grid fields do, as in
/// FBillNo; MadeQty is the one bill column without that prefix. BillDataMaterialNumberFieldName and
/// BillDataQtyFieldName match the FMaterialIdNumber and FActReceiveQty columns except for a
/// lower-case first letter, so keep them in step if those columns are renamed. In
/// BarcodeEditColumns, six entries set an EditRender: Barcode, BarcodeType, BatchNo, Qty,
/// ProduceDate and ExpiryDate. The other edit columns, such as material, unit and stock fields, set
/// none.
/// </summary>
public class BarDemoK3CloudPurReceiveBillModel : BaseBarModel, ITransient
{
    /// <summary>
    /// 单据查询条件
    /// </summary>
    public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
        {
            new() { Prop = "BillNo", Label = "单据编号", Type = SchemaInputType.Input },
            new() { Prop = "MaterialIdNumber", Label = "物料编码", Type = SchemaInputType.Input },
            new() { Prop = "MaterialIdName", Label = "物料名称", Type = SchemaInputType.Input },
            new() { Prop = "Date", Label = "单据日期", Type = SchemaInputType.DateRange },
            new() { Prop = "SupplierIdNumber", Label = "供应商编码", Type = SchemaInputType.Input },
            new() { Prop = "SupplierIdName", Label = "供应商名称", Type = SchemaInputType.Input},
            new() { Prop= "SourceBillNo", Label= "源单编号", Type= SchemaInputType.Input},
            new() { Prop = "StockOrgIdNumber", Label = "收料组织编码", Type = SchemaInputType.Input },
            new() { Prop = "StockOrgIdName", Label = "收料组织名称", Type = SchemaInputType.Input },
        };

    /// <summary>
    /// 单据表格列
    /// </summary>
    public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
        {
            new() { Field = "FBillNo", Title = "单据编号", Sortable = true },
            new() { Field = "FDate", Title = "日期", Sortable = true,Formatter=SchemaFormatter.Date },
            new() { Field = "FMaterialIdNumber", Title = "物料编码", Sortable = true },
            new() { Field = "FMaterialIdName", Title = "物料名称", Sortable = true, Width = 200 },
            new() { Field = "FMaterialIdSpecification", Title = "规格型号", Sortable = true , Width = 200},
            new() { Field = "FActReceiveQty", Title = "交货数量", Sortable = true },
            new() { Field = "FUnitIdNumber", Title = "单位编码", Sortable = false },
            new() { Field = "FUnitIdName", Title = "单位名称", Sortable = false },
            new() { Field = "FLot_Text", Title = "批号", Sortable = true },
            new() { Field = "FMaterialIdIsBatchManage", Title = "启用批号管理", Sortable = true,Formatter=SchemaFormatter.Boolean },
            new() { Field = "FMaterialIdExpPeriod", Title = "保质期", Sortable = false },
            new() { Field = "FMaterialIdExpUnit", Title = "保质期单位", Sortable = false },
            new() { Field = "FProduceDate", Title = "生产日期", Sortable = true,Formatter=SchemaFormatter.Date },
            new() { Field= "FExpiryDate", Title= "有效期至", Sortable= true, Formatter= SchemaFormatter.Date },
            new() { Field = "FSourceBillNo", Title = "源单编号", Sortable = true },
            new() { Field = "FSupplierIdNumber", Title = "供应商编码", Sortable = false },
            new() { Field = "FSupplierIdName", Title = "供应商名称", Sortable = false },
            new() { Field = "FStockOrgIdNumber", Title = "收料组织编码", Sortable = false },
            new() { Field = "FStockOrgIdName", Title = "收料组织名称", Sortable = false },
            new() { Field="MadeQty", Title="已制作数量", Sortable = false }
        };

    /// <summary>
    /// 条码查询条件
    /// </summary>
    public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
        {
            new() { Prop = "Barcode", Label = "条码", Type = SchemaInputType.Input },
            new() { Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.Input },
            new() { Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.Input },
            new() { Prop = "Status", Label = "状态", Type = SchemaInputType.Select ,OptionEnum=typeof(BarcodeStatus)},
            new() { Prop = "SourceBillNo", Label = "单据编号", Type = SchemaInputType.Input },
            new() { Prop = "SupplierNumber", Label = "供应商编码", Type = SchemaInputType.Input },
            new() { Prop = "SupplierName", Label = "供应商名称", Type = SchemaInputType.Input },
            new() { Prop = "BatchNo", Label = "批号", Type = SchemaInputType.Input },
            new() { Prop = "CreateUserName", Label = "创建者名称", Type = SchemaInputType.Input },
            new() { Prop = "CreateTime", Label = "创建时间" , Type= SchemaInputType.DateRange},
        };

    /// <summary>
    /// 条码表格列
    /// </summary>
    public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
        {
            new() { Field = "Barcode", Title = "条码", Sortable = true },
            new() { Field = "BarcodeType", Title = "条码类型", Sortable = true ,OptionEnum=typeof(BarcodeType)},
            new() { Field = "Status", Title = "条码状态", Sortable = true ,OptionEnum=typeof(BarcodeStatus)},
            new() { Field = "SourceBillNo", Title = "单据编号", Sortable = true },
            new() { Field = "SupplierNumber", Title = "供应商编码", Sortable = true },
            new() { Field = "SupplierName", Title = "供应商名称", Sortable = true },
            new() { Field = "MaterialNumber", Title = "物料编码", Sortable = true },
            new() { Field = "MaterialName", Title = "物料名称", Sortable = true },
            new() { Field = "MaterialShortNumber", Title = "物料短编码", Sortable = true},
            new() { Field = "MaterialSpec", Title = "规格型号", Sortable = true},
            new() { Field = "BatchNo", Title = "批号", Sortable = true },
            new() { Field = "Qty", Title = "数量", Sortable = true },
            new() { Field = "UnitNumber", Title = "单位编码", Sortable = true },
            new() { Field = "UnitName", Title = "单位名称", Sortable = true },
            new() { Field = "IsBatchManage", Title = "启用批号管理", Sortable = true,Formatter=SchemaFormatter.Boolean },
            new() { Field = "IsSnManage", Title = "启用序列号管理", Sortable = true,Formatter = SchemaFormatter.Boolean },
            new() { Field = "ExpPeriod", Title = "保质期（天）", Sortable = true },
            new() { Field = "ProduceDate", Title = "生产日期", Sortable = true },
            new() { Field = "ExpiryDate", Title = "有效期至", Sortable = true },
            new() { Field = "AuxPropNumber", Title = "辅助属性编码", Sortable = true },
            new() { Field = "AuxPropName", Title = "辅助属性名称", Sortable = true },
            new() { Field = "StockNumber", Title = "仓库编码", Sortable = true },
            new() { Field = "StockName", Title = "仓库名称", Sortable = true },
            new() { Field = "StockLocNumber", Title = "仓位编码", Sortable = true },
            new() { Field = "StockLocName", Title = "仓位名称", Sortable = true },
            new() { Field = "IsOnceInStock", Title = "是否曾经入库", Sortable = true,Formatter=SchemaFormatter.Boolean  },
            new() { Field = "IsInStock", Title = "是否在库", Sortable = true,Formatter = SchemaFormatter.Boolean  },
            new() { Field = "CustomerNumber", Title = "客户编码", Sortable = true },
            new() { Field = "CustomerName", Title = "客户名称", Sortable = true },
            new() { Field = "WorkShopNumber", Title = "生产车间编码", Sortable = true },
            new() { Field = "WorkShopName", Title = "生产车间名称", Sortable = true },
            new() { Field = "LastPrintTime", Title = "最后打印时间", Sortable = true },
            new() { Field = "PrintedQty", Title = "已打印数量", Sortable = true },
            new() { Field = "LastPrintUserName", Title = "最后打印者名称", Sortable = true },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
            new() { Field = "UpdateTime", Title = "更新时间", Sortable = true },
            new() { Field = "CreateUserName", Title = "创建者名称", Sortable = true },
            new() { Field = "UpdateUserName", Title = "修改者名称", Sortable = true },
        };

    /// <summary>
    /// 条码编辑表格列
    /// </summary>
    public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
        {
            new() { Field = "Barcode", Title = "条码", EditRender = new BarEditRenderSchema { Name = SchemaElType.Input } },
            new() { Field = "BarcodeType", Title = "条码类型" , EditRender = new BarEditRenderSchema{ Name=SchemaElType.Select }, OptionEnum=typeof(BarcodeType)
        },
            new() { Field = "MaterialNumber", Title = "物料编码"},
            new() { Field = "MaterialName", Title = "物料名称"},
            new() { Field = "MaterialSpec", Title = "规格型号"},
            new() { Field = "BatchNo", Title = "批号", EditRender = new BarEditRenderSchema { Name = SchemaElType.Input } },
            new() { Field = "Qty", Title = "数量" ,EditRender = new BarEditRenderSchema { Name = SchemaElType.InputNumber } },
            new() { Field = "UnitNumber", Title = "单位编码"},
            new() { Field = "UnitName", Title = "单位名称"},
            new() { Field = "ExpPeriod", Title = "保质期"},
            new() { Field = "ProduceDate", Title = "生产日期" ,EditRender = new BarEditRenderSchema { Name = SchemaElType.Datepicker } },
            new() { Field = "ExpiryDate", Title = "有效期至" ,EditRender = new BarEditRenderSchema { Name = SchemaElType.Datepicker } },
            new() { Field = "StockNumber", Title = "仓库编码"},
            new() { Field = "StockName", Title = "仓库名称"},
            new() { Field = "StockLocNumber", Title = "仓位编码"},
            new() { Field = "StockLocName", Title = "仓位名称"}
        };

    /// <summary>
    /// 单据物料编码字段名
    /// </summary>
    public override string BillDataMaterialNumberFieldName { get; set; } = "fMaterialIdNumber";
    /// <summary>
    /// 单据数量字段名
    /// </summary>
    public override string BillDataQtyFieldName { get; set; } = "fActReceiveQty";

    /// <summary>
    /// 提供业务的服务
    /// </summary>
    public override Type? ServiceType { get; set; } = typeof(K3CloudPurReceiveBillService);
}
