/*
 * Describes the edit form for air compressor records: ServiceType ties the model to the generic
 * standard service closed over BdAirCompressor, and EditColumns lists eight fields, each with its
 * entity property name, label, width and input kind. Only Name is marked required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAirCompressorModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// No dedicated service subclass is named for this entity, unlike
        /// BdAlcoholConcentrationModel, so the generic standard service type is used as it is.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdAirCompressor>);

        /// <summary>
        /// Every column uses Col = 4, and WhLoc is the one Lookup column, with its LookupKey
        /// holding a model class name as plain text.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // Prop holds the entity property name as a plain string, so the compiler does not
                // check it against the properties of BdAirCompressor.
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
                Prop = "AirCompressorType",
                Label = L.Text["空压机类型"],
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
                Prop = "RepairTimeSetting",
                Label = L.Text["维修时间设定"],
                Col = 4,
                Type = SchemaEditInputType.Input
            }
        };

        public BdAirCompressorModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
