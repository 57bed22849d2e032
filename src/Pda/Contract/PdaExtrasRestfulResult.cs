using Microsoft.Extensions.Localization;

namespace Lanvirex.Application.Pda.Contract;

public class PdaExtrasRestfulResult<T>
{
    public int Code { get; set; }
    public T Message { get; set; }
    public T Data { get; set; }
    public long Timestamp { get; set; }
    public bool IsSuccess { get; set; }
}
