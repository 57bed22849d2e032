namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// Reply to an HQUID request; the upper-case names follow the service's own JSON keys.
/// </summary>
public class ProjAlnedorQueryHqUidDto
{
    /// <summary>
    /// 数据批次号
    /// </summary>
    public string HQUID_BATCH_NO { get; set; }
    
    /// <summary>
    /// HQUID总数量
    /// </summary>
    public int TOTAL_NUM { get; set; }

    /// <summary>
    /// One entry per issued code; TOTAL_NUM is sent as a separate figure and is not worked out from
    /// this list.
    /// </summary>
    public List<ProjAlnedorQueryHqUidDetailDto> HQUIDLIST { get; set; }
}

public class ProjAlnedorQueryHqUidDetailDto
{
    /// <summary>
    /// HQUID
    /// </summary>
    public string HQUID { get; set; }
}
