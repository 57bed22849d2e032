/*
 * Describes the edit form for pump records through the generic standard service for BdPump. Its
 * eight columns match BdAirCompressorModel one for one, with PumpType in place of the compressor
 * type and RepairSwitchCount in place of RepairTimeSetting. Only Name is required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdPumpModel : BaseBdModel, ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdPump>);

        /// <summary>
        /// WhLoc is the only Lookup column, keyed to BdWhLocModel as in the compressor and
        /// instrument models, and every column is four units wide.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // Prop strings are matched to BdPump properties by text only, so a renamed entity
                // property is not caught at compile time.
                Prop = "Number",
                Label = L.Text["编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "Name",
                Label = L.Text["名称"],
                IsRequired = true,
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "PumpType",
                Label = L.Text["泵类型"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "Specification",
                Label = L.Text["规格型号"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "EsCode",
                Label = L.Text["外部编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "WhLoc",
                Label = L.Text["关联库区"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdWhLocModel"
            },
            new BdEditColumn
            {
                Prop = "Description",
                Label = L.Text["描述"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "RepairSwitchCount",
                Label = L.Text["维修开关次数"],
                Col = 4,
                Type = SchemaEditInputType.Input
            }
        };

        public BdPumpModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
