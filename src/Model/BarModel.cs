namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型
/// </summary>
[SuppressSniffer]
public class BarModel : IBarModel
{
    /// <inheritdoc />
    public string ModelServiceName { get; set; }

    /// <inheritdoc />
    public BarModelParams ModelParams { get; set; }

    /// <inheritdoc />
    public BarModelSchema ModelSchema { get; set; }

    /// <inheritdoc />
    public DataQueryInfo BillDataQuery { get; set; }
}
