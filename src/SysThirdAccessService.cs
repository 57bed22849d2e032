/*
 * Manages third-party access records, each with an app key, a secret and entries that bind
 * third-party accounts to user ids. The paged query gains a BindTenantName column: the select list
 * swaps it for BindTenantId, and the names are filled in after the page loads. Adds and updates
 * both pass through BeforeSave, which rejects a reused app key or duplicate accounts.
 * GetThirdLoginData builds a signed, hex-encoded login payload, and GetAppSecret and GetBindUser
 * look up a secret and a bound user by app key.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;

namespace Lanvirex.Application;

/// <summary>
/// 第三方登录绑定服务
/// </summary>
[ApiDescriptionSettings(Order = 100)]
public class SysThirdAccessService : LanvirexBaseService<SysThirdAccess>
{
    public SysThirdAccessService(IServiceProvider serviceProvider, SqlSugarRepository<SysThirdAccess> rep) : base(serviceProvider, rep)
    {
    }
    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var result = base.GetCustomQueryListColumns(columnInfos);

        result.Add(new ListColumn
        {
            FieldName = "BindTenantName",
            Title = L.Text["绑定租户名称"],
        });

        return result;
    }

    protected override List<string> GetCustomQueryPageSelectFieldNames(CustomPageInput input, IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var fieldNames = base.GetCustomQueryPageSelectFieldNames(input, columnInfos);
        // BindTenantName is not selected directly. BindTenantId is requested in its place (matched
        // case-insensitively, first occurrence removed) so that AfterCustomQueryPage can resolve
        // the name.
        if (fieldNames.Contains("BindTenantName", StringComparer.OrdinalIgnoreCase))
        {
            fieldNames.Add("BindTenantId");
            fieldNames.Remove(fieldNames.Find(fieldName => fieldName.Equals("BindTenantName", StringComparison.OrdinalIgnoreCase)));
        }
        return fieldNames;
    }

    protected override void AfterCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugarPagedList<Dictionary<string, object>> result)
    {
        base.AfterCustomQueryPage(columnInfos, input, result);

        // Checks the caller's original field list, because the rewritten select list no longer
        // contains BindTenantName.
        if (input.FieldNames.Contains("BindTenantName", StringComparer.OrdinalIgnoreCase))
        {
            var bindTenantIds = result.Items.Select(u => Convert.ToInt64(u["BindTenantId"])).ToList();
            if (bindTenantIds.Any())
            {
                // A single query covers the whole page: tenants are matched by id, and each name
                // comes from the tenant's organisation through the left join.
                var bindTenants = Rep.Change<SysTenant>()
                    .AsQueryable()

                    .LeftJoin<SysOrg>((t, o) => t.OrgId == o.Id)
                    .Where((t, o) => bindTenantIds.Contains(t.Id))
                    .Select((t, o) => new { t.Id, o.Name })
                    .ToList();

                foreach (var item in result.Items)
                {
                    // A row whose tenant id has no match gets null. For example, ids [5, 7] with
                    // only tenant 5 found leave row 7's BindTenantName null.
                    item["BindTenantName"] = bindTenants.FirstOrDefault(o => o.Id == Convert.ToInt64(item["BindTenantId"]))?.Name;
                }
            }
        }
    }

    protected override string? GetDeleteSuccessMsg(SysThirdAccess entity)
    {
        return L.Text["应用标识: {0} 删除成功", entity.AppKey];
    }

    /// <summary>
    /// 添加前处理
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAdd(SysThirdAccess entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSave(entity);
    }

    /// <summary>
    /// 修改前处理
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUpdate(SysThirdAccess entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSave(entity);
    }

    /// <summary>
    /// 保存前强校验
    /// </summary>
    /// <param name="entity"></param>
    private void BeforeSave(SysThirdAccess entity)
    {
        // The record's own Id is excluded, so an update that keeps its app key passes, while any
        // other record with the same key fails.
        if (Rep.AsQueryable().Any(u => u.AppKey == entity.AppKey && u.Id != entity.Id))
        {
            throw Oops.Oh(SysErrorCode.SysThirdAccess1000); //"应用标识, 已经存在";
        }
        // Accounts are grouped exactly as stored. Entries a, b, a give repeats [a], and several
        // repeats are joined by commas in the error message.
        var repeats = entity.Entries.GroupBy(u => u.ThirdUserAccount).Where(u => u.Count() > 1).Select(u => u.Key).ToList();
        if (repeats.Any())
        {
            throw Oops.Bah(SysErrorCode.SysThirdAccess1001, string.Join(",", repeats)); //第三方登录账号重复
        }
    }

    /// <summary>
    /// 第三方登录页面参数
    /// </summary>
    /// <param name="id"></param>
    /// <param name="thirdUserAccount"></param>
    /// <returns></returns>
    [HttpGet("getThirdLoginData")]
    public async Task<string> GetThirdLoginData([FromQuery] long id, [FromQuery] string thirdUserAccount)
    {
        var entity = await Rep.GetFirstAsync(u => u.Id == id);
        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, id);
        }

        var thirdLoginData = new SysThirdLoginData
        {
            AppKey = entity.AppKey,
            UserAccount = thirdUserAccount,
            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };

        // The secret's UTF-8 bytes key the signature. Sign is still null when the message is built
        // and is set only afterwards.
        var secretKey = Encoding.UTF8.GetBytes(entity.AppSecret);
        var message = SysThirdAuthService.GetMessageForSign(thirdLoginData);
        var sign = SysThirdAuthService.SignData(secretKey, message);
        thirdLoginData.Sign = sign;

        var json = JSON.Serialize(thirdLoginData);
        // The JSON is returned as the hex of its UTF-8 bytes, two uppercase characters per byte,
        // so 100 bytes of JSON become 200 characters.
        var hex = Convert.ToHexString(Encoding.UTF8.GetBytes(json));

        return hex;
    }

    /// <summary>
    /// 创建密钥
    /// </summary>
    /// <returns></returns>
    [DisplayName("创建密钥")]
    public Task<string> CreateSecret()
    {
        var secret = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        // A GUID is 16 bytes, which Base64 encodes as 24 characters ending in "=="; dropping the
        // last two leaves a 22-character secret.
        return Task.FromResult(secret.Substring(0, secret.Length - 2));
    }

    /// <summary>
    /// 获取签名密钥
    /// </summary>
    /// <param name="appKey"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<string> GetAppSecret(string appKey)
    {
        var query = await Rep.AsQueryable()
            .FirstAsync(u => u.AppKey == appKey);
        if (query == null)
        {
            // An unknown app key yields an empty string rather than null.
            return "";
        }
        return query.AppSecret;
    }

    /// <summary>
    /// 获取绑定的用户
    /// </summary>
    /// <param name="appKey"></param>
    /// <param name="thirdUserAccount"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<SysUser> GetBindUser(string appKey, string thirdUserAccount)
    {
        var userId = await Rep.Change<SysThirdAccessEntry>().AsQueryable()
            .LeftJoin<SysThirdAccess>((te, t) => te.Id == t.Id)
            .Where((te, t) => t.AppKey == appKey && te.ThirdUserAccount == thirdUserAccount)
            .Select((te, t) => te.BindUserId).FirstAsync();
        // Loads the user with first-layer navigation properties and with query filters cleared, so
        // filters registered on SysUser do not hide the bound user.
        return await Rep.Change<SysUser>().AsQueryable()
                .IncludesAllFirstLayer()
                .ClearFilter()
                .FirstAsync(u => u.Id == userId);
    }
}
