/*
 * Describes the material master record for the shared base-data model. It names BdMaterialService
 * as the service type and lists the editable fields. When a model is fetched, it also fills the
 * options of the auxiliary property type checkbox from the database. GetModel first takes the
 * model from the base class. If that model's AuxPropTypeNumbers column has no options yet, it
 * loads every BdAuxPropType that isn't forbidden and turns each one into a checkbox option.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.Localization;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Furion;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// Marked with Furion's ITransient, so each resolution creates a new instance, and the property
/// initializer gives each instance its own EditColumns list.
/// </summary>
public class BdMaterialModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BdMaterialService);

    /// <summary>
    /// One entry per form field, in list order, and every field has Col 4. Only Name and Unit are
    /// marked required. MaterialGroup, Unit and Route are lookups whose LookupKey names another
    /// model class. ExpUnit takes its choices from the ExpUnit enum. AuxPropTypeNumbers starts with
    /// no options, which GetModel fills in. The labels of MaterialProp, Route and JobSwitchTime are
    /// plain strings that are not passed through L.Text.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "Specification", Label = L.Text["规格型号"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "MaterialGroup", Label = L.Text["物料分组"], Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = "BdMaterialGroupModel" },
        new() { Prop = "Unit", Label = L.Text["单位"], Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = "BdUnitModel", IsRequired = true },
        new() { Prop = "IsBatchManage", Label = L.Text["启用批号管理"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "IsSnManage", Label = L.Text["启用序列号管理"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "IsKfPeriod", Label = L.Text["启用保质期管理"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "ExpPeriod", Label = L.Text["保质期"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "ExpUnit", Label = L.Text["保质期单位"], Col = 4, Type = SchemaEditInputType.Enum, OptionEnum = typeof(ExpUnit) },
        new() { Prop = "AuxPropTypeNumbers", Label = L.Text["辅助属性类型编码"], Col = 4, Type = SchemaEditInputType.Checkbox },
        new() { Prop = "Price", Label = L.Text["含税单价"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "Length", Label = L.Text["长"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "Width", Label = L.Text["宽"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "Height", Label = L.Text["高"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "NetWeight", Label = L.Text["净重"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "GrossWeight", Label = L.Text["毛重"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "Volume", Label = L.Text["物料体积"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "PackingVolume", Label = L.Text["包装体积"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "MinInvQty", Label = L.Text["最小库存"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "StdPackingQty", Label = L.Text["标准装箱量"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "IsCheckReceive", Label = L.Text["启用收货检验"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "MaterialProp", Label = "物料属性", Col = 4, Type = SchemaEditInputType.Enum },
        new() { Prop = "Route", Label = "默认工艺路线", Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = "EngRouteModel" },
        new() { Prop = "JobSwitchTime", Label = "作业切换时间(分钟)", Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "IsUnpack", Label = L.Text["是否拆包"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "Group", Label = L.Text["原材料分类"], Col = 4, Type = SchemaEditInputType.Enum },
        new() { Prop = "StorageConditions", Label = L.Text["存储条件"], Col = 4, Type = SchemaEditInputType.Enum },
        new() { Prop = "UPC", Label = L.Text["UPC"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "MODEL", Label = L.Text["MODEL"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "MaterialBindingStation", Label = L.Text["物料绑定工位"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "ProductionWorkshop", Label = L.Text["生产车间"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "InventoryCategory", Label = L.Text["存货类别"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "StackingLayers", Label = L.Text["垒放层数"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "SafetyStock", Label = L.Text["安全库存"], Col = 4, Type = SchemaEditInputType.Number },
        new() { Prop = "IsValidateBom", Label = L.Text["是否校验齐套"], Col = 4, Type = SchemaEditInputType.Switch },
        new() { Prop = "TrayRule", Label = L.Text["托规"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "PackingRule", Label = L.Text["箱规"], Col = 4, Type = SchemaEditInputType.Input },
    };

    public BdMaterialModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    /// <summary>
    /// Returns the base model for the key with the auxiliary property type options filled in, and
    /// queries only when that column has none. Example: with two enabled types numbered A1 and B2,
    /// the column gets two options whose Value and Name are the number and whose Label is the type
    /// name. With none enabled, Options becomes an empty list, so the next call queries again.
    /// </summary>
    public override IBdModel GetModel(string key)
    {
        var model = base.GetModel(key);
        // FirstOrDefault yields null if the returned model has no such column, and the model is
        // then returned unchanged.
        var aux = model.EditColumns.FirstOrDefault(u => u.Prop == "AuxPropTypeNumbers");
        if (aux != null)
        {
            if (aux.Options == null || aux.Options.Count == 0)
            {
                // The repository is resolved from this model's ServiceProvider. GetList loads the
                // matching rows in one call, and the IsForbid == false condition leaves out
                // forbidden types.
                var rep = ServiceProvider.GetService<SqlSugarRepository<BdAuxPropType>>();
                var propTypes = rep.GetList(u => u.IsForbid == false);
                aux.Options = propTypes.Select(u => new EnumOptionSchema() { Value = u.Number, Name = u.Number, Label = u.Name }).ToList();
            }
        }
        return model;
    }
}
