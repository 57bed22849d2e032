/*
 * Describes the edit form for line freeze dates: a line picker whose chosen record's id fills
 * lineId, and a date field. New records are saved through the generic standard service for
 * ApsLineDateFreeze after Number and Name are filled in.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Aps.Model;

/// <summary>
/// 产线冻结日期-编辑模型
/// </summary>
public class ApsLineDateFreezeModel : BaseBdModel, ITransient
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ApsLineDateFreeze>);
    
    /// <summary>
    /// 编辑列定义
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn
        {
            Prop = "Line", Label = L.Text["产线"], Col = 4, Type = SchemaEditInputType.Input, LookupKey = "PrdLineModel", LookupMapping =
            {
                new SchemaLookupMapping { SourceFieldName = "id", TargetFieldName = "lineId"}
            }
        },
        new BdEditColumn { Prop = "Date", Label = L.Text["冻结日期"], Col = 4, Type = SchemaEditInputType.Date},
    };

    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="serviceProvider"></param>
    public ApsLineDateFreezeModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 新增
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<object> AddAsync(JObject input)
    {
        // A fresh id from the Yitter generator is written as text into both Number and Name,
        // replacing anything the client sent, so every new freeze record gets a generated code.
        var id = YitIdHelper.NextId();
        //赋值编号与名称
        input["Number"] = id.ToString();
        input["Name"] = id.ToString();

        return await base.AddAsync(input);
    }
}
