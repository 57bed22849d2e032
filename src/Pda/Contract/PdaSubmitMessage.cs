namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// pd审表头
/// </summary>
public class PdaSubmitMessage : ExtensionObject
{
    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrCode { get; set; }

    /// <summary>
    /// 提示消息
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// 单据内码
    /// </summary>
    public string InterId { get; set; }

    /// <summary>
    /// 单据编码
    /// </summary>
    public string BillNo { get; set; }
}
