using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 提交检验结果提交输入
/// </summary>
public class QmInspectDeskSubmitInspectEntryResult
{
    /// <summary>
    /// 检验项目主键
    /// </summary>
    public long InspectItemId { get; set; }

    /// <summary>
    /// 检验项目子表主键
    /// </summary>
    public long InspectItemEntryId { get; set; }

    /// <summary>
    /// 检验数据1
    /// </summary>
    public string InspectData1 { get; set; }

    /// <summary>
    /// 检验数据2
    /// </summary>
    public string InspectData2 { get; set; }

    /// <summary>
    /// 检验数据3
    /// </summary>
    public string InspectData3 { get; set; }

    /// <summary>
    /// 检验数据4
    /// </summary>
    public string InspectData4 { get; set; }

    /// <summary>
    /// 检验数据5
    /// </summary>
    public string InspectData5 { get; set; }

    /// <summary>
    /// 不良缺陷信息列表
    /// </summary>
    public List<QmInspectDeskDefectProcess> DefectProcesses { get; set; }
}
