/*
 * Describes the edit form for energy media records through the generic standard service for
 * BdEnergyMedia. It has five columns, and only Name is required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// BdEnergyPropertyModel and BdInstrumentModel use this class name, as plain text, for the
    /// LookupKey of their EnergyMedia columns.
    /// </summary>
    public class BdEnergyMediaModel : BaseBdModel, ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdEnergyMedia>);

        /// <summary>
        /// StandardCoalCoefficient and Co2EmissionCoefficient use the Number input, while the other
        /// three columns take free text.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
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
                Prop = "EnergyUnit",
                Label = L.Text["能源单位"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "StandardCoalCoefficient",
                Label = L.Text["标准煤系数"],
                Col = 4,
                Type = SchemaEditInputType.Number
            },
            new BdEditColumn
            {
                Prop = "Co2EmissionCoefficient",
                Label = L.Text["CO2排放系数"],
                Col = 4,
                Type = SchemaEditInputType.Number
            },
        };

        public BdEnergyMediaModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
