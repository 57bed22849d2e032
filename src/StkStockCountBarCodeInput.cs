using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// 盘点单条码记录查询条件
/// </summary>
public class StkStockCountBarCodeInput: BasePageInput
{
    /// <summary>
    /// 盘点单Id
    /// </summary>
    public long Id { get; set; }
}
