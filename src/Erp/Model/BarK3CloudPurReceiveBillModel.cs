/*
 * Declares, as data only, how a receiving-bill screen is built: the fields a user can search bills
 * by, the grid columns for bill rows, and the search fields, grid columns and edit columns for the
 * barcodes made from those rows. It also names the bill field for material number and the bill
 * field for quantity, and the service type the model is tied to. Every member is an override of
 * BaseBarModel set by a property initializer, and the class holds no logic. Because it implements
 * ITransient, Furion registers it with a transient lifetime, so each resolution gets a new
 * instance with freshly built lists. A change made through a setter stays on that one instance.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Model;

/// <summary>
/// All values come from initializers, which run when the object is created, so a consumer sees the
/// full schema without calling anything first. Replacing or mutating a list through its setter
/// affects only the current instance; the next resolved instance starts again from these defaults.
/// Any Field or Prop renamed here only changes the string handed to whatever reads the model, so it
/// has to be renamed wherever that string is matched.
/// </summary>
public class BarK3CloudPurReceiveBillModel : BaseBarModel,ITransient,IPrivateDependency
{
    /// <summary>
    ///     获取或设置单据搜索
    /// </summary>
    public override List<BarSearchColumnSchema> BillSearch { get; set; } = new()
    {
        new BarSearchColumnSchema
        {
            // The nine bill search entries use Prop keys without the leading F that the matching
            // grid fields below carry, for example BillNo here against FBillNo in the columns. The
            // two lists are independent strings, so renaming one does not carry over to the other.
            // Only the Date entry uses SchemaInputType.Date; the other eight are plain text
            // inputs. Order in the list is the only ordering given, so moving an entry moves where
            // it appears among the inputs.
            Prop = "BillNo",
            Label = "单据编号",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialIdNumber",
            Label = "物料编码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialIdName",
            Label = "物料名称",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "Date",
            Label = "单据日期",
            Type = SchemaInputType.Date
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierIdNumber",
            Label = "供应商编码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierIdName",
            Label = "供应商名称",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "SourceBillNo",
            Label = "源单编号",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "StockOrgIdNumber",
            Label = "收料组织编码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "StockOrgIdName",
            Label = "收料组织名称",
            Type = SchemaInputType.Text
        }
    };

    /// <summary>
    ///     获取或设置单据列定义
    /// </summary>
    public override List<BarBillColumnSchema> BillColumns { get; set; } = new()
    {
        new BarBillColumnSchema
        {
            // Most bill fields carry an F prefix. Qty, SourceQty, MadeQty, AssistantNumber,
            // AssistantName and SupplierBatchNo do not, so they are separate names and are not
            // related to the prefixed ones. FMaterialIdNumber and SourceQty in this list are the
            // exact strings named by BillDataMaterialNumberFieldName and BillDataQtyFieldName
            // further down, so renaming either column needs the matching property changed too.
            // FDate, FProduceDate and FExpiryDate use the Date formatter, FMaterialIdIsBatchManage
            // uses the Boolean one, and only the material name and specification set a width, 200.
            // Unit, shelf-life, supplier, receiving-organization and MadeQty columns are not
            // sortable.
            Field = "FBillNo",
            Title = "单据编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FDate",
            Title = "日期",
            Sortable = true,
            Formatter = SchemaFormatter.Date
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdNumber",
            Title = "物料编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdName",
            Title = "物料名称",
            Sortable = true,
            Width = 200
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdSpecification",
            Title = "规格型号",
            Sortable = true,
            Width = 200
        },
        new BarBillColumnSchema
        {
            Field = "Qty",
            Title = "应收数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SourceQty",
            Title = "交货数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FUnitIdNumber",
            Title = "单位编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FUnitIdName",
            Title = "单位名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FLot_Text",
            Title = "批号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdIsBatchManage",
            Title = "启用批号管理",
            Sortable = true,
            Formatter = SchemaFormatter.Boolean
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdExpPeriod",
            Title = "保质期",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FMaterialIdExpUnit",
            Title = "保质期单位",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FProduceDate",
            Title = "生产日期",
            Sortable = true,
            Formatter = SchemaFormatter.Date
        },
        new BarBillColumnSchema
        {
            Field = "FExpiryDate",
            Title = "有效期至",
            Sortable = true,
            Formatter = SchemaFormatter.Date
        },
        new BarBillColumnSchema
        {
            Field = "FSourceBillNo",
            Title = "源单编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "FSupplierIdNumber",
            Title = "供应商编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FSupplierIdName",
            Title = "供应商名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FStockOrgIdNumber",
            Title = "收料组织编码",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "FStockOrgIdName",
            Title = "收料组织名称",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "MadeQty",
            Title = "已制作数量",
            Sortable = false
        },
        new BarBillColumnSchema
        {
            Field = "AssistantNumber",
            Title = "生产商编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AssistantName",
            Title = "生产商名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierBatchNo",
            Title = "供应商批号",
            Sortable = true
        }
    };

    /// <summary>
    ///     获取或设置条码搜索
    /// </summary>
    public override List<BarSearchColumnSchema> BarcodeSearch { get; set; } = new()
    {
        new BarSearchColumnSchema
        {
            // The barcode search keys are separate from the bill search keys above. SourceBillNo
            // appears in both lists, labelled 源单编号 for bills and 单据编号 for barcodes, and each list
            // keeps its own label. Status is the only Select input, and OptionEnum passes the
            // BarcodeStatus type itself rather than a fixed set of options, so the choices follow
            // that enum's members. CreateTime is the only Date input here; the rest are text.
            Prop = "Barcode",
            Label = "条码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialNumber",
            Label = "物料编码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "MaterialName",
            Label = "物料名称",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "Status",
            Label = "状态",
            Type = SchemaInputType.Select,
            OptionEnum = typeof(BarcodeStatus)
        },
        new BarSearchColumnSchema
        {
            Prop = "SourceBillNo",
            Label = "单据编号",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierNumber",
            Label = "供应商编码",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "SupplierName",
            Label = "供应商名称",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "BatchNo",
            Label = "批号",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "CreateUserName",
            Label = "创建者名称",
            Type = SchemaInputType.Text
        },
        new BarSearchColumnSchema
        {
            Prop = "CreateTime",
            Label = "创建时间",
            Type = SchemaInputType.Date
        }
    };

    /// <summary>
    ///     获取或设置条码列定义
    /// </summary>
    public override List<BarBillColumnSchema> BarcodeColumns { get; set; } = new()
    {
        new BarBillColumnSchema
        {
            // Every barcode column is sortable, and field names here have no F prefix. BarcodeType
            // and Status use OptionEnum with the same enum types as the search list above.
            // IsBatchManage, IsSnManage, IsOnceInStock and IsInStock use the Boolean formatter,
            // and no column here sets a Formatter of Date. Qty and SourceQty sit side by side,
            // titled 数量 and 源单数量, so a barcode row shows both its own quantity and the source
            // quantity it came from. The generic columns, such as customer, workshop, print and
            // audit fields, are listed here whatever values a receiving barcode actually fills.
            Field = "Barcode",
            Title = "条码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "BarcodeType",
            Title = "条码类型",
            Sortable = true,
            OptionEnum = typeof(BarcodeType)
        },
        new BarBillColumnSchema
        {
            Field = "Status",
            Title = "条码状态",
            Sortable = true,
            OptionEnum = typeof(BarcodeStatus)
        },
        new BarBillColumnSchema
        {
            Field = "SourceBillNo",
            Title = "单据编号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierNumber",
            Title = "供应商编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierName",
            Title = "供应商名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialNumber",
            Title = "物料编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialName",
            Title = "物料名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialShortNumber",
            Title = "物料短编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "MaterialSpec",
            Title = "规格型号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "BatchNo",
            Title = "批号",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "Qty",
            Title = "数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SourceQty",
            Title = "源单数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UnitNumber",
            Title = "单位编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UnitName",
            Title = "单位名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "IsBatchManage",
            Title = "启用批号管理",
            Sortable = true,
            Formatter = SchemaFormatter.Boolean
        },
        new BarBillColumnSchema
        {
            Field = "IsSnManage",
            Title = "启用序列号管理",
            Sortable = true,
            Formatter = SchemaFormatter.Boolean
        },
        new BarBillColumnSchema
        {
            Field = "ExpPeriod",
            Title = "保质期（天）",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "ProduceDate",
            Title = "生产日期",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "ExpiryDate",
            Title = "有效期至",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AuxPropNumber",
            Title = "辅助属性编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AuxPropName",
            Title = "辅助属性名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockNumber",
            Title = "仓库编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockName",
            Title = "仓库名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockLocNumber",
            Title = "仓位编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "StockLocName",
            Title = "仓位名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "IsOnceInStock",
            Title = "是否曾经入库",
            Sortable = true,
            Formatter = SchemaFormatter.Boolean
        },
        new BarBillColumnSchema
        {
            Field = "IsInStock",
            Title = "是否在库",
            Sortable = true,
            Formatter = SchemaFormatter.Boolean
        },
        new BarBillColumnSchema
        {
            Field = "CustomerNumber",
            Title = "客户编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CustomerName",
            Title = "客户名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "WorkShopNumber",
            Title = "生产车间编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "WorkShopName",
            Title = "生产车间名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "LastPrintTime",
            Title = "最后打印时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "PrintedQty",
            Title = "已打印数量",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "LastPrintUserName",
            Title = "最后打印者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CreateTime",
            Title = "创建时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UpdateTime",
            Title = "更新时间",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "CreateUserName",
            Title = "创建者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "UpdateUserName",
            Title = "修改者名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AssistantNumber",
            Title = "生产商编码",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "AssistantName",
            Title = "生产商名称",
            Sortable = true
        },
        new BarBillColumnSchema
        {
            Field = "SupplierBatchNo",
            Title = "供应商批号",
            Sortable = true
        }
    };

    /// <summary>
    /// This list has sixteen columns for the barcode edit grid. Only six carry an EditRender:
    /// Barcode, BarcodeType, BatchNo, Qty, ProduceDate and ExpiryDate. The other ten give just
    /// Field and Title, with no render element named for them. Unlike the other overrides, this one
    /// has no XML summary, but it follows the same pattern of an initializer on an overridable
    /// property.
    /// </summary>
    public override List<BarEditColumnSchema> BarcodeEditColumns { get; set; } = new()
    {
        new BarEditColumnSchema
        {
            // EditRender.Name picks the input element per column: ElInput for text, ElSelect with
            // an OptionEnum for BarcodeType, ElInputNumber for Qty, and ElDatePicker for the two
            // dates. To make another column editable, add an EditRender the same way. Giving
            // BarcodeType an ElSelect without its OptionEnum would leave that select with no enum
            // type to draw options from.
            Field = "Barcode",
            Title = "条码",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElInput
            }
        },
        new BarEditColumnSchema
        {
            Field = "BarcodeType",
            Title = "条码类型",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElSelect
            },
            OptionEnum = typeof(BarcodeType)
        },
        new BarEditColumnSchema
        {
            Field = "MaterialNumber",
            Title = "物料编码"
        },
        new BarEditColumnSchema
        {
            Field = "MaterialName",
            Title = "物料名称"
        },
        new BarEditColumnSchema
        {
            Field = "MaterialSpec",
            Title = "规格型号"
        },
        new BarEditColumnSchema
        {
            Field = "BatchNo",
            Title = "批号",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElInput
            }
        },
        new BarEditColumnSchema
        {
            Field = "Qty",
            Title = "数量",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElInputNumber
            }
        },
        new BarEditColumnSchema
        {
            Field = "UnitNumber",
            Title = "单位编码"
        },
        new BarEditColumnSchema
        {
            Field = "UnitName",
            Title = "单位名称"
        },
        new BarEditColumnSchema
        {
            Field = "ExpPeriod",
            Title = "保质期"
        },
        new BarEditColumnSchema
        {
            Field = "ProduceDate",
            Title = "生产日期",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElDatePicker
            }
        },
        new BarEditColumnSchema
        {
            Field = "ExpiryDate",
            Title = "有效期至",
            EditRender = new BarEditRenderSchema
            {
                Name = SchemaElType.ElDatePicker
            }
        },
        new BarEditColumnSchema
        {
            Field = "StockNumber",
            Title = "仓库编码"
        },
        new BarEditColumnSchema
        {
            Field = "StockName",
            Title = "仓库名称"
        },
        new BarEditColumnSchema
        {
            Field = "StockLocNumber",
            Title = "仓位编码"
        },
        new BarEditColumnSchema
        {
            Field = "StockLocName",
            Title = "仓位名称"
        }
    };

    /// <summary>
    ///     获取或设置物料编码绑定字段
    /// </summary>
    public override string BillDataMaterialNumberFieldName { get; set; } = "FMaterialIdNumber";

    /// <summary>
    ///     获取或设置数量绑定字段
    /// </summary>
    public override string BillDataQtyFieldName { get; set; } = "SourceQty";

    /// <summary>
    /// typeof binds a compile-time Type rather than a string name, so renaming or removing
    /// K3CloudPurReceiveBillService breaks the build here instead of failing later. The binding
    /// covers only the type. Like the other members, the setter can swap it per instance, and the
    /// next resolved instance starts again from this value.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(K3CloudPurReceiveBillService);
}
