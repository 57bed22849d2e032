/*
 * Describes the edit form for energy property records, handled by the generic standard service for
 * BdEnergyProperty. Its seven columns link a record to an energy medium through a lookup, give it
 * BeginTime and EndTime date pickers and a numeric MediaPrice. Only Name is required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdEnergyPropertyModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// No entity-specific add or update hook like those in BdAlcoholConcentrationService is
        /// defined for this entity, since the generic service type is used directly.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdEnergyProperty>);

        /// <summary>
        /// The EnergyMedia column's LookupKey is the class name of BdEnergyMediaModel, and nothing
        /// in these columns relates BeginTime to EndTime.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } =
            new()
            {
                new BdEditColumn
                {
                    // Each Prop string names a BdEnergyProperty property as plain text, so the
                    // compiler does not check it.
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
                    Prop = "EnergyMedia",
                    Label = L.Text["能源介质"],
                    Col = 4,
                    Type = SchemaEditInputType.Lookup,
                    LookupKey = "BdEnergyMediaModel"
                },
                new BdEditColumn
                {
                    Prop = "BeginTime",
                    Label = L.Text["开始时间"],
                    Col = 4,
                    Type = SchemaEditInputType.DateTimePicker
                },
                new BdEditColumn
                {
                    Prop = "EndTime",
                    Label = L.Text["结束时间"],
                    Col = 4,
                    Type = SchemaEditInputType.DateTimePicker
                },
                new BdEditColumn
                {
                    Prop = "MediaPrice",
                    Label = L.Text["介质价格"],
                    Col = 4,
                    Type = SchemaEditInputType.Number
                },
                new BdEditColumn
                {
                    Prop = "PropertyName",
                    Label = L.Text["属性名称   "],
                    Col = 4,
                    Type = SchemaEditInputType.Input
                }
            };

        public BdEnergyPropertyModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
