/*
 * Describes the edit form for changing a production line's shift length over a date range, and
 * validates each add or update before passing it to the generic standard service. Picking a line
 * copies its id and its shiftDuration into the form. Validation checks the required fields, then
 * rejects any range that overlaps a stored range for the same line.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Aps.Model;

/// <summary>
/// 产线班次时间调整-编辑模型
/// </summary>
public class ApsLineShiftDurationAdjustModel : BaseBdModel, ITransient
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ApsLineShiftDurationAdjust>);

    /// <summary>
    /// 编辑列定义
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn
        {
            Prop = "BeginDate", Label = L.Text["调整开始时间"], Col = 4, Type = SchemaEditInputType.Date,
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "EndDate", Label = L.Text["调整结束时间"], Col = 4, Type = SchemaEditInputType.Date,
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "Line", Label = L.Text["产线"], Col = 4, Type = SchemaEditInputType.Input, LookupKey = "PrdLineModel",
            LookupMapping =
            {
                new SchemaLookupMapping { SourceFieldName = "id", TargetFieldName = "lineId" },
                new SchemaLookupMapping { SourceFieldName = "shiftDuration", TargetFieldName = "shiftDuration" }
            }
        },
        new BdEditColumn
            {Prop = "ShiftDuration", Label = L.Text["产线上班时长（小时）"], Col = 4, Type = SchemaEditInputType.Double},
    };

    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="serviceProvider"></param>
    public ApsLineShiftDurationAdjustModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 新增
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<object> AddAsync(JObject input)
    {
        // Validation runs first; with isUpdate false the overlap check compares against every
        // stored record for the line.
        await CheckValue(input, false);
        var id = YitIdHelper.NextId();
        //赋值编号与名称
        input["Number"] = id.ToString();
        input["Name"] = id.ToString();

        return await base.AddAsync(input);
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task UpdateAsync(JObject input)
    {
        // Update runs the same checks with isUpdate true, so the record being edited is left out
        // of the overlap search.
        await CheckValue(input, true);
        await base.UpdateAsync(input);
    }

    private async Task CheckValue(JObject input, bool isUpdate)
    {
        // 获取当前数据
        var current = JsonConvert.DeserializeObject<ApsLineShiftDurationAdjust>(input.ToString());
        if (current == null)
        {
            throw Oops.Bah("数据为空");
        }

        // A date left at DateTime.MinValue is treated as not filled in.
        if (current.BeginDate == DateTime.MinValue)
        {
            throw Oops.Bah("请填写调整开始时间");
        }

        if (current.EndDate == DateTime.MinValue)
        {
            throw Oops.Bah("请填写调整结束时间");
        }

        // Equal begin and end dates pass, allowing a one-day adjustment.
        if (current.BeginDate > current.EndDate)
        {
            throw Oops.Bah("调整开始时间不能大于调整结束时间");
        }

        if (current.ShiftDuration <= 0)
        {
            throw Oops.Bah("产线上班时长（小时）必须大于0");
        }

        // LineId 0 means no line was picked from the lookup.
        if (current.LineId == 0)
        {
            throw Oops.Bah("请选择产线");
        }


        //取重复日期、产线条件数据
        var dataList = await App.GetService<SqlSugarRepository<ApsLineShiftDurationAdjust>>(ServiceProvider)
            .AsQueryable()
            .Where(r => r.LineId == current.LineId)
            .Where(r => r.BeginDate <= current.EndDate && r.EndDate >= current.BeginDate)
            .WhereIF(isUpdate, r => r.Id != current.Id)
            .ToListAsync();
        // The query above counts ranges as overlapping when each begins on or before the other
        // ends, with ends inclusive: a stored 1–10 blocks a new 10–15 but not 11–15; on update the
        // record's own Id is excluded so it does not clash with itself.
        if (dataList.Count > 0)
        {
            throw Oops.Bah("已有重复日期同产线的记录,请检查");
        }
    }
}
