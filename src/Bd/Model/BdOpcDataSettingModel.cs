/*
 * Describes the edit form for OPC data point settings, handled by the generic standard service for
 * OpcDataSetting. Name, Equipment and DataPointType are required. Equipment is a lookup keyed to
 * EngEquipmentModel, and DataPointType is picked from the DataPointType enum.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Plc;
using OpcDataSetting = Lanvirex.Core.Entity.Plc.OpcDataSetting;

namespace Lanvirex.Application.Bd.Model;

public class BdOpcDataSettingModel : BaseBdModel, ITransient
{
    /// <summary>
    /// The six point lookups in BdOpcProcessConfigModel use this class name as their LookupKey.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<OpcDataSetting>);

    // 编辑列
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn
        {
            // Col is 3 for every column here, against 4 in the other models, and the Number column
            // is labelled as the node.
            Prop = "Number",
            Label = L.Text["节点"],
            Col = 3,
            Type = SchemaEditInputType.Input
        },
        new BdEditColumn
        {
            Prop = "Name",
            Label = L.Text["节点名称"],
            IsRequired = true,
            Col = 3,
            Type = SchemaEditInputType.Input
        },
        new BdEditColumn
        {
            Prop = "Equipment",
            Label = L.Text["设备"],
            Col = 3,
            IsRequired = true,
            Type = SchemaEditInputType.Lookup,
            LookupKey = "EngEquipmentModel"
        },
        new BdEditColumn
        {
            Prop = "DataPointType",
            Label = L.Text["类型"],
            Col = 3,
            IsRequired = true,
            Type = SchemaEditInputType.OptionEnum,
            OptionEnum = typeof(DataPointType)
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 3,
            Type = SchemaEditInputType.Input
        }
    };

    public BdOpcDataSettingModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
