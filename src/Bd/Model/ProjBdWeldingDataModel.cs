/*
 * Describes the welding records for the base-data screen over ProjWeldingData: search fields, grid
 * columns and an empty edit column list. Paging does not use the base query. Instead it borrows
 * PageJoin from the inspection-data model, left-joining each welding record to BarBarcode by the
 * barcode's WeldingDataId. That join supplies the BarMaterialNumber and BarMaterialName columns in
 * the grid.
 */
using Newtonsoft.Json.Linq;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// 新基础资料-焊线数据
    /// </summary>
    public class ProjBdWeldingDataModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// 实体
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjWeldingData>);

        /// <summary>
        /// 查询
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new()
        {
        new BdSearchSchema(){Prop="MoBillNo",Label="生产订单号",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MaterialNumber",Label="物料编码",Type = SchemaInputType.text},
         new BdSearchSchema(){Prop="CreateTime",Label="创建时间",Type = SchemaInputType.date},
        };
        /// <summary>
        /// 表格
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
        new BdColumnSchema(){Field="MoBillNo",Title="生产订单号",Sortable=true},
        new BdColumnSchema(){Field="BeginDate",Title="开始时间",Sortable=true,Formatter=SchemaFormatter.date},
        new BdColumnSchema(){Field="EndDate",Title="完成时间",Sortable=true,Formatter=SchemaFormatter.date},
        new BdColumnSchema(){Field="Status",Title="状态(合格/不合格)",Sortable=true},
        new BdColumnSchema(){Field="ActualQty",Title="每捆实际数量",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ProduceQty",Title="生产总数量",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ArgsBus",Title="焊接参数-总线径",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ArgsPower",Title="焊接参数-能量",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ArgsAir",Title="焊接参数-气压",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ArgsAmplitude",Title="焊接参数-振幅",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="ArgsLineWidth",Title="焊接参数-线宽",Sortable=true,Formatter=SchemaFormatter.integer},
        new BdColumnSchema(){Field="CreateTime",Title="创建时间",Sortable=true},
        new BdColumnSchema(){Field="BarMaterialNumber",Title="物料编码",Sortable=true},
        new BdColumnSchema(){Field="BarMaterialName",Title="物料名称",Sortable=true},
        };
        /// <summary>
        /// 编辑
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new();

        /// <summary>
        /// Only passes the service provider to the base model. PageAsync uses the same provider to
        /// resolve the inspection-data model.
        /// </summary>
        public ProjBdWeldingDataModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Returns PageJoin's page as it is. Unlike the inspection model, blank barcode-side
        /// columns are not filled in afterwards.
        /// </summary>
        public override async Task<object> PageAsync(Newtonsoft.Json.Linq.JObject input)
        {
            // The inspection model is resolved from the container only to reach its generic
            // PageJoin. Its own schema lists and PageAsync play no part here.
            ProjBdInspectionDataModel me = App.GetService<ProjBdInspectionDataModel>(ServiceProvider);
            // The join is on the barcode's WeldingDataId, so a welding record with several
            // barcodes appears once per barcode, and one with none gets empty t2 columns.
            // MaterialNumber and MaterialName filters are matched on the barcode table.
            return await me.PageJoin<ProjWeldingData, BarBarcode>(input, "t1.Id==t2.WeldingDataId", new List<string>() { "t2.SourceBillNo AS SourceBillNo",
                "t2.MaterialNumber AS BarMaterialNumber",
                "t2.MaterialName AS BarMaterialName"});
        }
    }
}
