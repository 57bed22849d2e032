using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Prd;

/// <summary>
/// 工序报工数据类
/// </summary>
public class PdaOperProcessFinishData : IPdaData
{
    /// <summary>
    /// Identifies which PDA model owns this session data.
    /// </summary>
    public string ModelKey { get; set; }
    /// <summary>
    /// 会话ID
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 用户ID
    /// </summary>
    public long UserId { get; set; }

    /// <summary>
    /// 工序
    /// </summary>
    public PrdOperProcess OperProcess{ get; set; }

    /// <summary>
    /// 工序设备
    /// </summary>
    public EngEquipment Equipment { get; set; } = null;

    /// <summary>
    /// 完工刀具
    /// </summary>
    public List<EngCutter> Cutters{ get; set; }

    /// <summary>
    /// 报工人
    /// </summary>
    public BdEmployee ReportEmp { get; set; } = null;

    /// <summary>
    /// 合格数量
    /// </summary>
    public decimal QualifiedQty { get; set; }

    /// <summary>
    /// 不合格数量
    /// </summary>
    public decimal UnQualifiedQty { get; set; }

    /// <summary>
    /// 是否释放设备
    /// </summary>
    public bool IsReleaseEquipment { get; set; } = false;

    /// <summary>
    /// 表头备注
    /// </summary>
    public string Memo { get; set; }

    /// <summary>
    /// The session counts as empty until a process has been chosen, whatever else is filled in.
    /// </summary>
    public bool IsEmptyData()
    {
        return OperProcess == null;
    }
    /// <summary>
    /// Each new instance gets its own display object.
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaOperProcessFinishShow();
}
