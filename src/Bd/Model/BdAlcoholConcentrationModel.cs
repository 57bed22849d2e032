/*
 * Describes the edit form for alcohol concentration rows. All four columns are numeric, and
 * ServiceType is the dedicated BdAlcoholConcentrationService rather than the generic standard
 * service.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAlcoholConcentrationModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// The dedicated service builds Number and Name from Temperature and Concentration, which
        /// is why neither of them appears among the edit columns below.
        /// </summary>
        public override Type ServiceType { get; set; } =
            typeof(BdAlcoholConcentrationService);

        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // Temperature and Concentration are both required because together they form the
                // generated Number and Name. For example, 20 and 52 give "20_52".
                Prop = "Temperature",
                Label = L.Text["温度"],
                Col = 4,
                Type = SchemaEditInputType.Number,
                IsRequired = true
            },
            new BdEditColumn
            {
                Prop = "Concentration",
                Label = L.Text["浓度"],
                IsRequired = true,
                Col = 4,
                Type = SchemaEditInputType.Number
            },
            new BdEditColumn
            {
                Prop = "VolumeFraction",
                Label = L.Text["体积分数"],
                Col = 4,
                Type = SchemaEditInputType.Number
            },
            new BdEditColumn
            {
                Prop = "MassFraction",
                Label = L.Text["质量分数"],
                Col = 4,
                Type = SchemaEditInputType.Number
            }
        };

        public BdAlcoholConcentrationModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
