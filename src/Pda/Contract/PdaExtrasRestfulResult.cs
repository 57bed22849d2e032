namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 放在返回结果 extras 中的手持端提示(Code 为 PdaRestfulCode)
/// </summary>
public class PdaExtrasRestfulResult<T>
{
    public int Code { get; set; }
    public string Message { get; set; }
    public T Data { get; set; }
    public long Timestamp { get; set; }
    public bool IsSuccess { get; set; }
}
