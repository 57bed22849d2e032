/*
 * Describes the edit form for instrument records via the generic standard service for
 * BdInstrument. It has six columns: two lookups, keyed to BdWhLocModel and BdEnergyMediaModel, tie
 * an instrument to other records, and the rest are text inputs, with only Name required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdInstrumentModel : BaseBdModel, ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdInstrument>);

        /// <summary>
        /// EnergyUnit is a free text input here, as in BdEnergyMediaModel, so this form does not
        /// tie the two values to each other.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // Prop strings are plain text names of BdInstrument properties and are not checked
                // at compile time.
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
                Prop = "WhLoc",
                Label = L.Text["库区"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdWhLocModel"
            },
            new BdEditColumn
            {
                Prop = "EnergyMedia",
                Label = L.Text["能源介质"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdEnergyMediaModel"
            },
            new BdEditColumn
            {
                Prop = "EnergyPoint",
                Label = L.Text["能源点位"],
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
        };

        public BdInstrumentModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
