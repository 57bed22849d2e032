namespace Lanvirex.Application.Pda.Model.BillParam;

/// <summary>
/// 中台服务: 把单据(JSON)提交到地址, 返回中台的应答(JSON)
/// </summary>
public interface ICentralService
{
    Task<string> StartAsync(string submitUrl, string json);
}
