/*
 * Configures the list screen for ProjPressLineData records: search fields, grid columns, a form
 * whose fields are all read-only, and a paged query that joins each record to a BarBarcode row.
 * Standard operations go through BaseBdModelStdService<ProjPressLineData>, which ServiceType
 * names. PageAsync does not page the entity alone; it hands the work to the PageJoin method of
 * ProjBdInspectionDataModel. Schema fields are taken with nameof, so renaming an entity property
 * renames the schema field with it, and removing a property breaks the build rather than leaving a
 * stale column.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Bd.Model;

public class ProjPressLineDataModel : BaseBdModel, ITransient
{
    /// <summary>
    /// Five filters, and only two of them set a Type: CreateTime and BeginDate use the Date input.
    /// Order number, material code and machine number leave Type at its default value.
    /// </summary>
    public override List<BdSearchSchema> Search { get; set; } = new List<BdSearchSchema>()
    {
        new BdSearchSchema()
        {
            Prop = nameof(ProjPressLineData.MoBillNo),
            Label = "生产订单号",
        },
         new BdSearchSchema()
        {
            Prop = nameof(ProjPressLineData.MaterialNumber),
            Label = "物料编码"
        },
         new BdSearchSchema()
        {
            Prop = nameof(ProjPressLineData.DeviceNo),
            Label = "机台号"
        },
         new BdSearchSchema()
        {
            Prop = nameof(ProjPressLineData.CreateTime),
            Label = "创建时间",
            Type=SchemaInputType.Date
        },
        new BdSearchSchema()
        {
            Prop = nameof(ProjPressLineData.BeginDate),
            Label = "每捆开始时间",
            Type=SchemaInputType.Date
        },
    };

    /// <summary>
    /// Twelve grid columns. Only MoBillNo is marked IsLink, and BeginDate and EndDate are the only
    /// columns that are not sortable. The two date columns use the Date formatter and the two
    /// quantity columns use Int.
    /// </summary>
    public override List<BdColumnSchema> Columns { get; set; } = new List<BdColumnSchema>()
    {
          new BdColumnSchema()
            {
                Field = nameof(ProjPressLineData.MoBillNo),
                Title = "生产订单号",
                Sortable=true,
                IsLink=true,
            },
        new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.BeginDate),
            Title = "每捆开始时间",
            Formatter=SchemaFormatter.Date,
        },
         new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.EndDate),
            Title = "每捆完成时间",
            Formatter=SchemaFormatter.Date,
        },
         new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.Status),
            Title = "状态(合格/不合格)",
            Sortable=true
        },
          new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.QualifiedQty),
            Title = "每捆合格数量",
            Sortable=true,
            Formatter=SchemaFormatter.Int
        },
          new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.ProduceQty),
            Title = "每捆生产总数量",
            Sortable=true,
            Formatter=SchemaFormatter.Int
        },
          new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.DeviceNo),
            Title = "机台号",
            Sortable=true
        },
          new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.Operator),
            Title = "操作员",
            Sortable=true
        },
          new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.DcPdaEmp),
            Title = "开线点检PDA人员",
            Sortable=true
        },
         new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.Barcode),
            Title = "生成条码号",
            Sortable=true
        },
        new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.MaterialNumber),
            Title = "物料编码",
            Sortable=true
        },
         new BdColumnSchema()
        {
            Field = nameof(ProjPressLineData.MaterialName),
            Title = "物料名称",
            Sortable=true
        },
    };

    /// <summary>
    /// Each of the twelve form fields sets Col=2 and IsReadOnly, so the form shows a record but
    /// does not let any of these fields be changed. The list is declared as BdEditColumn and filled
    /// with BdEditColumnSchema, which derives from it.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.MoBillNo),
             Label = "生产订单号",
             Col=2,
             IsReadOnly=true,
         },
          new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.BeginDate),
            Label = "每捆开始时间",
             Col=2,
             IsReadOnly=true,
         },
        new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.EndDate),
            Label = "每捆完成时间",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.Status),
             Label = "状态(合格/不合格)",
             Col=2,
             IsReadOnly=true,
         },
          new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.QualifiedQty),
             Label = "每捆合格数量",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.ProduceQty),
             Label = "每捆生产总数量",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.DeviceNo),
             Label = "机台号",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.Operator),
             Label = "操作员",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.DcPdaEmp),
             Label = "开线点检PDA人员",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.Barcode),
             Label = "生成条码号",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.MaterialNumber),
             Label = "物料编码",
             Col=2,
             IsReadOnly=true,
         },
         new BdEditColumnSchema()
         {
            Prop = nameof(ProjPressLineData.MaterialName),
             Label = "物料名称",
             Col=2,
             IsReadOnly=true,
         },
    };
    /// <summary>
    /// The generic standard service is used directly, with no subclass adding validation for this
    /// entity.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjPressLineData>);
    public ProjPressLineDataModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Returns one page of ProjPressLineData joined to BarBarcode. The join condition is passed as
    /// text that pairs t1.Barcode with t2.Barcode. The string list projects SourceBillNo,
    /// MaterialNumber and MaterialName from t2 under those same names, which match the
    /// MaterialNumber and MaterialName column fields above.
    /// </summary>
    public override async Task<object> PageAsync(JObject input)
    {
        // The helper model is resolved from this model's ServiceProvider instead of being
        // constructed here, so it must be registered with the container. The input JObject is
        // passed through unchanged.
        return await App.GetService<ProjBdInspectionDataModel>(ServiceProvider).PageJoin<ProjPressLineData,
                        BarBarcode>(input, "t1.Barcode==t2.Barcode", new List<string>()
       {
                       "t2.SourceBillNo AS SourceBillNo",
                       "t2.MaterialNumber AS MaterialNumber",
                       "t2.MaterialName AS MaterialName",
       });
    }
}
