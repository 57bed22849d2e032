/*
 * Describes the edit form for liquor product records, handled by the generic standard service for
 * BdLiquor. Its nine columns hold the code and name, MesCode and SapCode, aroma type, type, a
 * numeric AlcoholDegree, a Unit lookup keyed to BdUnitModel, and a description. Only Name is
 * required.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// Each instance gets its own new EditColumns list, because instance property initializers run
    /// on every construction.
    /// </summary>
    public class BdLiquorModel : BaseBdModel, ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdLiquor>);

        // 编辑列
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new BdEditColumn
            {
                // The column whose Prop is "Type" shares its text with BdEditColumn's own Type
                // property, but the two differ: Prop names the entity field, while Type picks the
                // input kind.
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
                Prop = "MesCode",
                Label = L.Text["MES编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "SapCode",
                Label = L.Text["SAP编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "AromaType",
                Label = L.Text["香型"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "Type",
                Label = L.Text["类型"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new BdEditColumn
            {
                Prop = "AlcoholDegree",
                Label = L.Text["酒度"],
                Col = 4,
                Type = SchemaEditInputType.Number
            },
            new BdEditColumn
            {
                Prop = "Unit",
                Label = L.Text["单位"],
                Col = 4,
                Type = SchemaEditInputType.Lookup,
                LookupKey = "BdUnitModel"
            },
            new BdEditColumn
            {
                Prop = "Description",
                Label = L.Text["描述"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
        };

        public BdLiquorModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
