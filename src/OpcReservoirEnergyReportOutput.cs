namespace Lanvirex.Application;

public class OpcReservoirEnergyReportConfig
{
    public List<string> Labels { get; set; }

    public List<decimal> Data { get; set; }
}

/// <summary>
/// The top-level Labels and Data duplicate the shape of Pie. Nothing here fills either.
/// </summary>
public class OpcReservoirEnergyReportOutput
{
    /// <summary>
    /// 饼图
    /// </summary>
    public List<string> Labels { get; set; }
    /// <summary>
    /// 饼图数据
    /// </summary>
    public List<decimal> Data { get; set; }

    public OpcReservoirEnergyReportConfig Pie { get; set; }
}

public class OpcStockReservoirEnergyReportOutput
{
    /// <summary>
    /// X轴
    /// </summary>
    public List<string> Labels { get; set; }

    /// <summary>
    /// 堆叠数据
    /// </summary>
    public List<OpcStockReservoirEnergyReportOutputDetail>? Details { get; set; }
}

/// <summary>
/// Each Data list is expected to line up index by index with the parent Labels list, one value per
/// X-axis label.
/// </summary>
public class OpcStockReservoirEnergyReportOutputDetail
{
    /// <summary>
    /// 库区名称
    /// </summary>
    public string? Name {  get; set; }

    /// <summary>
    /// 库区数据
    /// </summary>
    public List<decimal>? Data { get; set; }

    /// <summary>
    /// 颜色
    /// </summary>
    public string? Color { get; set; }
}
