/*
 * Describes the rework reports for the base-data screen over ProjReWork: six search fields, the
 * grid columns and an empty edit column list. The class overrides no methods, so paging, searching
 * and editing all come from the base model, driven by the schema lists here. The Date field is
 * listed twice, once formatted as a date and once as a time, so one stored value fills two grid
 * columns. The search labels for LineBrand and LineBrandName are the material code and name, while
 * the grid's MaterialNumber, MaterialName, MaterialSpec and BatchNo columns describe the
 * replacement material. ReWorkCardNo is both a text search field and a sortable column.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// 新基础资料-返工报工
    /// </summary>
    public class ProjBdReWorkModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// 实体
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjReWork>);

        /// <summary>
        /// 查询
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new()
        {
         new BdSearchSchema(){Prop="ReWorkBrand",Label="返工牌号",Type = SchemaInputType.text},
         new BdSearchSchema(){Prop="MoBillNo",Label="生产订单号",Type = SchemaInputType.text},
         new BdSearchSchema(){Prop="LineBrand",Label="物料编码",Type = SchemaInputType.text},
         new BdSearchSchema(){Prop="LineBrandName",Label="物料名称",Type = SchemaInputType.text},
         new BdSearchSchema(){Prop="CreateTime",Label="创建时间",Type = SchemaInputType.date},
         new BdSearchSchema(){Prop="ReWorkCardNo",Label="ID号",Type = SchemaInputType.text},
        };
        /// <summary>
        /// 表格
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
        new BdColumnSchema(){Field="Date",Title="日期",Sortable=true ,Formatter=SchemaFormatter.date},
         new BdColumnSchema(){Field="Date",Title="时间",Formatter=SchemaFormatter.time},
         new BdColumnSchema(){Field="Classes",Title="班次"},
         new BdColumnSchema(){Field="ReWorkBrand",Title="返工牌号"},
         new BdColumnSchema(){Field="MoBillNo",Title="生产订单号"},
         new BdColumnSchema(){Field="LineBrand",Title="物料编码"},
         new BdColumnSchema(){Field="LineBrandName",Title="物料名称"},
         new BdColumnSchema(){Field="LineBrandSpec",Title="规格型号"},
         new BdColumnSchema(){Field="OperNo",Title="工序组号/机器号"},
         new BdColumnSchema(){Field="DefectNo",Title="缺陷工位"},
         new BdColumnSchema(){Field="Operator",Title="返工人"},
         new BdColumnSchema(){Field="FindDefect",Title="发现缺陷的工序"},
         new BdColumnSchema(){Field="DefectPosition",Title="缺陷位置&孔号"},
         new BdColumnSchema(){Field="DefectDescription",Title="缺陷详细描述"},
         new BdColumnSchema(){Field="BadQty",Title="不良数量"},
         new BdColumnSchema(){Field="HandleMode",Title="处理方式",Sortable=true},
         new BdColumnSchema(){Field="MaterialNumber",Title="更换物料编码",Sortable=true},
         new BdColumnSchema(){Field="MaterialName",Title="更换物料名称",Sortable=true},
         new BdColumnSchema(){Field="MaterialSpec",Title="更换物料规格型号",Sortable=true},
         new BdColumnSchema(){Field="BatchNo",Title="更换物料批号",Sortable=true},
         new BdColumnSchema(){Field="CreateTime",Title="创建时间",Sortable=true},
         new BdColumnSchema(){Field="CreateUserName",Title="创建人",Sortable=true},
         new BdColumnSchema(){Field="Memo",Title="备注",Sortable=true},
         new BdColumnSchema(){Field="ReWorkCardNo",Title="ID号",Sortable=true},
    };
        /// <summary>
        /// 编辑
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new();

        /// <summary>
        /// Only passes the service provider to the base model. There is no other setup, because the
        /// schema lists are initialised with the object.
        /// </summary>
        public ProjBdReWorkModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
