/*
 * Saves a bill through a service by adding it, then reading it back for its generated number, and
 * turns friendly business errors into a failed result. Also reads typed values from JSON by path,
 * with a fallback.
 */
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>保存本地单据的结果</summary>
public class LocalBillSaveResult
{
    public bool IsSuccess { get; set; }
    public long Id { get; set; }
    public string BillNo { get; set; }
    public string Message { get; set; }
}

/// <summary>
/// 本地单据的保存(经目标单的服务新增后读回单号)和中台应答的取值
/// </summary>
public static class LocalBillSaveExtension
{
    /// <summary>新增单据并读回单号; 新增时的业务错误成为失败的结果</summary>
    public static async Task<LocalBillSaveResult> SaveBillAsync(this ILanvirexService service, object bill)
    {
        try
        {
            var id = await service.AddAsync(bill);
            // The bill is read back because AddAsync yields only the id; BillNo stays null when
            // the saved object is not a BillEntityBase.
            var saved = await service.GetAsync(new IdInput { Id = id });
            return new LocalBillSaveResult { IsSuccess = true, Id = id, BillNo = (saved as BillEntityBase)?.BillNo };
        }
        catch (AppFriendlyException e)
        {
            return new LocalBillSaveResult { IsSuccess = false, Message = e.Message };
        }
    }

    /// <summary>按路径(a.b[0].c)取值, 没有时为默认值</summary>
    public static T Get<T>(this JToken token, string path, T defaultValue)
    {
        var value = token.SelectToken(path);
        // A JSON null counts as missing, so {"a":null} gives defaultValue, not default(T).
        return value == null || value.Type == JTokenType.Null ? defaultValue : value.ToObject<T>();
    }
}
