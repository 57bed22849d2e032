/*
 * Describes the edit form for auxiliary property types, served by BdAuxPropTypeService. Number,
 * name and input method are required. The input method is a select whose options come from the
 * BdAuxPropTypeInputType enum. LookupQueryAsync is not overridden, so lookups use BaseBdModel's
 * behavior.
 */
using Furion.DependencyInjection;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAuxPropTypeModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// This model uses a dedicated service, whereas the sibling models use the generic
        /// BaseBdModelStdService.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BdAuxPropTypeService);

        public override List<BdEditColumn> EditColumns { get; set; } =
        [
            new()
            {
                // Number is required here, whereas on auxiliary properties it is optional.
                Prop = "Number",
                Label = L.Text["编码"],
                Col = 4,
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
            new()
            {
                Prop = "Name",
                Label = L.Text["名称"],
                Col = 4,
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
            new()
            {
                Prop = "InputType",
                Label = L.Text["输入方式"],
                Col = 4,
                Type = SchemaEditInputType.Select,
                IsRequired = true,
                OptionEnum = typeof(BdAuxPropTypeInputType)
            },
            new()
            {
                Prop = "EsId",
                Label = L.Text["外部系统主键Id"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new()
            {
                Prop = "EsNumber",
                Label = L.Text["外部系统编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
            },
            new()
            {
                Prop = "Description",
                Label = L.Text["描述"],
                Col = 4,
                Type = SchemaEditInputType.Input
            }
        ];

        public BdAuxPropTypeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
