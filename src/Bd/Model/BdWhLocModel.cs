/*
 * Describes the storage-location record for the base-data layer: an edit form with warehouse,
 * area, ordering, capacity and stock-limit fields, and a lookup that pages through enabled
 * locations. The warehouse field is linked to the area field, whose lookup is BdWhAreaModel's and
 * accepts a WarehouseId argument. The lookup applies the warehouse and area filters on the
 * repository context, keyed by the location's own WarehouseId and WhAreaId, before building its
 * conditions.
 */
using Furion.Localization;
using Lanvirex.Application.Bd.Service;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanvirex.Application.Bd.Model;

public class BdWhLocModel : BaseBdModel, ITransient, IPrivateDependency
{
    public override Type ServiceType { get; set; } = typeof(BdWhLocService);

    /// <summary>
    /// Fields render at width 4 in list order; Name, Warehouse and WhArea are required. The
    /// ordering, capacity and stock-limit fields use the integer input type. Warehouse carries a
    /// link naming the WhArea field with WarehouseId and Id, matching the WarehouseId argument that
    /// BdWhAreaModel's lookup filters on. Group and Floor are option fields with no OptionEnum set
    /// here, unlike the area type on the area form.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
        new BdEditColumn
        {
            Prop = "Number",
            Label = L.Text["编码"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "Name",
            Label = L.Text["名称"],
            Col = 4,
            Type = SchemaEditInputType.Text,
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "EsId",
            Label = L.Text["外部系统主键Id"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "EsNumber",
            Label = L.Text["外部系统编码"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "Warehouse",
            Label =L.Text["仓库"],
            Col = 4,
            Type = SchemaEditInputType.Lookup,
            LookupKey = nameof(BdWarehouseModel),
            IsRequired = true,
            Links = new List<BdLookupLink>() { new BdLookupLink("WhArea","WarehouseId", "Id") },
        },
        new BdEditColumn
        {
            Prop = "WhArea",
            Label =L.Text["库区"],
            Col = 4,
            Type = SchemaEditInputType.Lookup,
            LookupKey = nameof(BdWhAreaModel),
            IsRequired = true,
        },
        new BdEditColumn
        {
            Prop = "PutAwayOrder",
            Label =L.Text["上架顺序"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "PickOrder",
            Label =L.Text["拣货顺序"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "QtyCapacity",
            Label =L.Text["数量容量"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "WeightCapacity",
            Label =L.Text["重量容量"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "VolumeCapacity",
            Label =L.Text["体积容量"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "PackageCapacity",
            Label =L.Text["箱数容量"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "MinInvQty",
            Label =L.Text["最小库存"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "MaxInvQty",
            Label =L.Text["最大库存"],
            Col = 4,
            Type = SchemaEditInputType.Integer,
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "Group",
            Label =L.Text["原材料分类"],
            Col = 4,
            Type = SchemaEditInputType.Options,
        },
        new BdEditColumn
        {
            Prop = "Floor",
            Label =L.Text["层数"],
            Col = 4,
            Type = SchemaEditInputType.Options,
        },
    };

    public BdWhLocModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }

    /// <summary>
    /// Reads the raw JObject twice: once as a case-insensitive map for the WhAreaId argument, and
    /// once, after a round trip through JSON text, as LookupInput for keyword, number, name,
    /// ordering and paging.
    /// </summary>
    public override async Task<object> LookupQueryAsync(JObject input)
    {
        var inputArgs = new Dictionary<string, object>((input.ToObject<Dictionary<string, object>>()!), StringComparer.OrdinalIgnoreCase);

        var service = App.GetService<BaseBdModelStdService<BdWhLoc>>(ServiceProvider);
        service.Rep.Context.AddWarehouseFilter<BdWhLoc>(ServiceProvider, u => u.WarehouseId);
        // The area filter targets WhAreaId here, while the area model's lookup points it at Id,
        // because a location refers to its area through that column.
        service.Rep.Context.AddWhAreaFilter<BdWhLoc>(ServiceProvider, u => u.WhAreaId);

        var inputObj = JsonConvert.DeserializeObject<LookupInput>(input.ToString());

        // Only locations that are not forbidden are listed, and only a WhAreaId argument narrows
        // them. For example, {"WhAreaId":"12","Name":"B"} returns the requested page of enabled
        // locations in area 12 whose name contains "B". A non-numeric WhAreaId throws in
        // Convert.ToInt64.
        var data = await service.Rep.AsQueryable()
                                .Where(u => u.IsForbid == false)
                                .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), u => u.Number.Contains(inputObj.Keyword) || u.Name.Contains(inputObj.Keyword))
                                .WhereIF(!string.IsNullOrEmpty(inputObj.Number), u => u.Number.Contains(inputObj.Number))
                                .WhereIF(!string.IsNullOrEmpty(inputObj.Name), u => u.Name.Contains(inputObj.Name))
                                .WhereIF(IsExistAndNotNull(inputArgs, "WhAreaId"), u => u.WhAreaId == Convert.ToInt64(inputArgs["WhAreaId"]))
                                .OrderBuilder(inputObj, "", "Id", true)
                                .Select(u => new LookupOutput(), true)
                                .ToPagedListAsync(inputObj.Page, inputObj.PageSize);
        return data;
    }
}
