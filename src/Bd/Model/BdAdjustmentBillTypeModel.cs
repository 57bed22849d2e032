/*
 * Serves the adjustment bill type lookup by querying enabled stock bill types, optionally narrowed
 * by entity name. Each row is projected to string Id, Number and Name and then paged. When a
 * Direction value is supplied, rows are then filtered in memory against the "StkAdjustment"
 * extension list. The edit schema has two required text inputs.
 */
using Furion.DependencyInjection;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    public class BdAdjustmentBillTypeModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// LookupQueryAsync resolves this same generic service type to reach the repository.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<StkBillType>);

        public override List<BdEditColumn> EditColumns { get; set; } =
        [
            new()
            {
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
            }
        ];

        public BdAdjustmentBillTypeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override async Task<object> LookupQueryAsync(JObject inputObject)
        {
            var billTypeService = App.GetService<BaseBdModelStdService<StkBillType>>(ServiceProvider);
            var input = inputObject.Adapt<LookupInput>();
            var extensionObject = inputObject.ToObject<Lanvirex.Application.Pda.Contract.ExtensionObject>();

            // An empty Direction skips all extension filtering; a non-empty one raises the page
            // size to 999 because matching happens after paging, so only rows inside the fetched
            // page can survive.
            var direction = extensionObject["Direction"]?.ToString() ?? "";
            if (!string.IsNullOrEmpty(direction))
                input.PageSize = 999;

            var entityName = extensionObject["EntityName"]?.ToString() ?? "";

            var query = billTypeService.Rep.AsQueryable()
                .Where(t1 => t1.IsForbid == false)
                .WhereIF(!string.IsNullOrEmpty(entityName), t1 => t1.EntityName == entityName);

            // All three fields are formatted as strings, so the Id comparison below is a text
            // comparison.
            var data = await query
                .Select<object>(t1 => new
                {
                    Id = $"{t1.Id}",
                    Number = $"{t1.Number}",
                    Name = $"{t1.Name}"
                })
                .OrderBuilder(input)
                .ToPagedListAsync(input.Page, input.PageSize);

            if (string.IsNullOrEmpty(direction))
                return data;

            // Each tuple pairs a bill type (Item1) with its adjustment extension (Item2), which
            // carries the Direction checked below.
            var types = await App.GetService<StkBillTypeExtService>(ServiceProvider).GetExtList<StkBillTypeExtStkAdjustment>("StkAdjustment");
            var items = new List<Dictionary<string, object>>();
            data.Items.ToList().ForEach(r =>
            {
                // A row without a matching extension gets a default tuple whose Item1 is null and
                // is dropped. Example: a row with Id "12" is kept only when type 12's Direction
                // renders exactly as the input Direction text.
                var type = types.FirstOrDefault(x => x.Item1.Id.ToString() == (r["Id"]?.ToString() ?? ""));
                if (type.Item1 == null) return;

                if (type.Item2.Direction.ToString() != direction)
                    return;
                items.Add(r);
            });
            // Only the item list is replaced; the paging totals still come from the unfiltered
            // database query.
            data.Items = items;

            return data;
        }
    }
}
