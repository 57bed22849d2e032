namespace Lanvirex.Application;

/// <summary>
/// 未履行项目通用报表
/// </summary>
public class ProjUnfulfilledReportInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 作业单号
    /// </summary>
    public string WorkBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 任务单号
    /// </summary>
    public string TaskBillNo { get; set; }

    /// <summary>
    /// 单据类型
    /// </summary>
    public string BillType { get; set; }

    /// <summary>
    /// 生产分组
    /// </summary>
    public List<string> WorkGroup { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 创建时间开始
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 创建时间结束
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }


    /// <summary>
    /// 交货日期开始
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 交货日期结束
    /// </summary>
    public DateTime? DateEnd { get; set; }



    /// <summary>
    /// 工作日报填报人
    /// </summary>
    public string TaskUpdateUserName { get; set; }
}
