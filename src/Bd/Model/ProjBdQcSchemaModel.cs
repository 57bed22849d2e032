/*
 * Describes the inspection-scheme entries for the base-data screen: search fields, grid columns
 * and an empty edit column list, all over ProjQcSchemaEntry. Paging goes through the base model,
 * but PageAsync first adds a fixed IsSuccess condition. As a result, the listing only requests
 * entries with IsSuccess set to true, and the user's other search fields apply on top of that
 * condition. The comparison-symbol column is shown through the ProjCompareSymbolType enum, so
 * stored values are displayed as that enum's options.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Application.Proj.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Bd.Model;
/// <summary>
/// 新基础资料-检验方案
/// </summary>
public class ProjBdQcSchemaModel : BaseBdModel, ITransient
{
    /// <summary>
    /// 实体
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjQcSchemaEntry>);

    /// <summary>
    /// 查询
    /// </summary>
    public override List<BdSearchSchema> Search { get; set; } = new()
    {
        new BdSearchSchema(){Prop="Number",Label="单号编号",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MoBillNo",Label="生产订单号",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MaterialNumber",Label="物料编码",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MaterialName",Label="物料名称",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="CreateTime",Label="创建时间",Type = SchemaInputType.date},
    };
    /// <summary>
    /// 表格
    /// </summary>
    public override List<BdColumnSchema> Columns { get; set; } = new()
    {
        new BdColumnSchema(){Field="Number",Title="单号编号",Sortable=true,IsLink=true},
        new BdColumnSchema(){Field="MoBillNo",Title="生产订单号",Sortable=true},
        new BdColumnSchema(){Field="MaterialNumber",Title="物料编码",Sortable=true},
        new BdColumnSchema(){Field="MaterialName",Title="物料名称"},
        new BdColumnSchema(){Field="DetailMaterialNumber",Title="子物料编码"},
        new BdColumnSchema(){Field="DetailMaterialName",Title="子物料名称"},
        new BdColumnSchema(){Field="DetailMaterialSpec",Title="子物料规格型号"},
        new BdColumnSchema(){Field="InspectItemNumber",Title="检验项目编码"},
        new BdColumnSchema(){Field="InspectItemName",Title="检验项目名称"},
        new BdColumnSchema(){Field="InspectMethodNumber",Title="检验方法编码"},
        new BdColumnSchema(){Field="InspectMethodName",Title="检验方法名称"},
        new BdColumnSchema(){Field="QualityStdNumber",Title="质检标准编码"},
        new BdColumnSchema(){Field="QualityStdName",Title="质检标准名称"},
        new BdColumnSchema(){Field="InspectInstrumentNumber",Title="检验仪器编码"},
        new BdColumnSchema(){Field="InspectInstrumentName",Title="检验仪器名称"},
        new BdColumnSchema(){Field="UpLimitQ",Title="上限值数量"},
        new BdColumnSchema(){Field="DownLimitQ",Title="下限值数量"},
        new BdColumnSchema(){Field="TargetValQ",Title="目标值数量"},
        new BdColumnSchema(){Field="CompareSymbol",Title="比较符",OptionEnum=typeof(ProjCompareSymbolType)},
        new BdColumnSchema(){Field="CheckQty",Title="录入数量"},

        new BdColumnSchema(){Field="CreateTime",Title="创建时间",Sortable=true},
    };
    /// <summary>
    /// 编辑
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new();

    /// <summary>
    /// Only passes the service provider to the base model, which holds it for later paging calls.
    /// </summary>
    public ProjBdQcSchemaModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Adds IsSuccess = true to the caller's JObject before handing it to the base paging. This
    /// means the input object itself is changed. If the input already has an IsSuccess property,
    /// JObject.Add throws instead of overwriting it.
    /// </summary>
    public override Task<object> PageAsync(JObject input)
    {
        input.Add("IsSuccess", true);
        return base.PageAsync(input);
    }
}
