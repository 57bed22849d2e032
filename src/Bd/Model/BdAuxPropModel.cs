/*
 * Defines the auxiliary property edit form and its lookup query. The form has six fields, with
 * name and property type required and the type picked through the BdAuxPropTypeModel lookup.
 * LookupQueryAsync reads paging and filter values from the request and also copies the raw
 * arguments into a case-insensitive dictionary for the extra auxPropTypeNumber filter. It returns
 * a paged list of enabled records.
 */
using SqlSugar.Extensions;
using Furion.DependencyInjection;
using Newtonsoft.Json.Linq;
using Lanvirex.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAuxPropModel : BaseBdModel, ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdAuxProp>);

        public override List<BdEditColumn> EditColumns { get; set; } =
        [
            new()
            {
                // Unlike the name and property type, the number may be left empty on edit.
                Prop = "Number",
                Label = L.Text["编码"],
                Col = 4,
                Type = SchemaEditInputType.Input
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
                Prop = "AuxPropType",
                Label = L.Text["辅助属性类型"],
                Col = 4,
                Type = SchemaEditInputType.ForeignKeyLookup,
                LookupKey = "BdAuxPropTypeModel",
                IsRequired = true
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

        public BdAuxPropModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override async Task<object> LookupQueryAsync(JObject inputObject)
        {
            var clinet = App.GetService<BaseBdModelStdService<BdAuxProp>>(ServiceProvider);
            var input = inputObject.Adapt<LookupInput>();
            // Ordinal case-insensitive keys let "auxPropTypeNumber" match however the client cases
            // it.
            var inputArgs = new Dictionary<string, object>(inputObject.ToObject<Dictionary<string, object>>(),
                StringComparer.OrdinalIgnoreCase);

            // Every WhereIF applies only when its value is present, and all conditions combine
            // with AND. Example: Keyword "A1" plus Name "B" keeps rows whose number or name
            // contains "A1" and whose name contains "B". The auxPropTypeNumber filter matches on
            // the related type's number. Select with true auto-maps same-named fields into
            // LookupOutput after ordering.
            return await clinet.Rep.AsQueryable()
                .Where(u => u.IsForbid == false)
                .WhereIF(!string.IsNullOrEmpty(input.Keyword),
                    u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
                .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
                .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
                .WhereIF(IsExistAndNotNull(inputArgs, "auxPropTypeNumber"),
                    u => u.AuxPropType.Number.Contains(inputArgs["auxPropTypeNumber"].ObjToString()))
                .OrderBuilder(input)
                .Select(u => new LookupOutput(), true)
                .ToPagedListAsync(input.Page, input.PageSize);
        }
    }
}
