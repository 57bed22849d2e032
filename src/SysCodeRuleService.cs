/*
 * Serves page and lookup queries over code rules and builds document numbers from them. Each
 * GenerateNoAsync overload ends in Generate, which needs the rule's entries loaded. A Serial entry
 * calls NextSerial, which keeps one counter row in SysCodeRuleSerial per rule and per text built
 * before it. Counter reads and writes wait on one static lock.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// 编码规则服务：规则的增删改查，以及按规则生成编号（GenerateNoAsync）
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "SysCodeRule", Order = 100)]
public class SysCodeRuleService : BaseBdService<SysCodeRule, SysCodeRuleLookupInput, LookupOutput>, IDynamicApiController, ITransient
{
    /// <summary>
    /// The lock is static, so every transient instance of the service waits on the same one.
    /// </summary>
    private static readonly object SerialLock = new();

    public SysCodeRuleService(IServiceProvider serviceProvider, SqlSugarRepository<SysCodeRule> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 分页查询
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<SysCodeRule>> PageAsync(SysCodeRuleInput input)
    {
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.EntityName), u => u.EntityName == input.EntityName)
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            .WhereIF(input.IsBarcodeCodeRule.HasValue, u => u.IsBarcodeCodeRule == input.IsBarcodeCodeRule)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <inheritdoc />
    [HttpPost("lookupQuery")]
    public override async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(SysCodeRuleLookupInput input)
    {
        // Only rules that are not forbidden and are of the requested barcode kind are offered.
        return await Rep.AsQueryable().Where(u => u.IsForbid == false && u.IsBarcodeCodeRule == input.IsBarcodeCodeRule)
            .WhereIF(!string.IsNullOrEmpty(input.EntityName), u => u.EntityName == input.EntityName)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            .OrderBuilder(input, "", "Id", true)
            .Select(u => new LookupOutput(), true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>A number by the enabled rule whose Number is ruleNumber (e.g. BdUnit_Number).</summary>
    [NonAction]
    public async Task<string> GenerateNoAsync(string ruleNumber, object entity)
    {
        // A forbidden rule counts as missing and raises SysCodeRule1000 with the number asked for.
        var rule = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Number == ruleNumber && u.IsForbid == false)
            ?? throw Oops.Bah(SysErrorCode.SysCodeRule1000, ruleNumber);
        return Generate(rule, entity).GenerateNo;
    }

    /// <summary>A number by the rule with this id.</summary>
    [NonAction]
    public async Task<string> GenerateNoAsync(long ruleId, object entity)
    {
        var rule = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == ruleId && u.IsForbid == false)
            ?? throw Oops.Bah(SysErrorCode.SysCodeRule1000, ruleId);
        return Generate(rule, entity).GenerateNo;
    }

    /// <summary>A number by the given rule (its entries are loaded when missing).</summary>
    [NonAction]
    public async Task<string> GenerateNoAsync(SysCodeRule rule, object entity)
    {
        // When entries are already given, the forbid flag is not checked. Without them the rule is
        // reloaded by id, which requires it to be enabled.
        if (rule.Entries == null) return await GenerateNoAsync(rule.Id, entity);
        return Generate(rule, entity).GenerateNo;
    }

    /// <summary>
    /// Joins the rule's entries in order; the serial counts per rule and per the text made before it,
    /// so "PO" + yyyyMMdd + serial restarts every day.
    /// </summary>
    private SysCodeRuleGenerateInfo Generate(SysCodeRule rule, object entity)
    {
        var info = new SysCodeRuleGenerateInfo { CodeRule = rule };
        var sb = new StringBuilder();
        // Entries are appended in Seq order; the text built so far is what a Serial entry counts
        // under.
        foreach (var entry in rule.Entries.OrderBy(u => u.Seq))
        {
            switch (entry.ElementType)
            {
                case ElementType.Const:
                    sb.Append(entry.ElementValue);
                    break;
                case ElementType.Date:
                    // Uses the current local time, in the entry's format or in yyyyMMdd when the
                    // entry has none.
                    sb.Append(DateTime.Now.ToString(string.IsNullOrEmpty(entry.ElementValue) ? "yyyyMMdd" : entry.ElementValue));
                    break;
                case ElementType.Field:
                    // Reads the entity property named by ElementValue. A DateTime becomes
                    // yyyyMMdd, anything else its text, and a null entity or value an empty
                    // string. A positive Length keeps the leftmost characters, so "ABCDEFG" with
                    // Length 4 gives "ABCD".
                    var value = entity?.GetPropertyValue(entry.ElementValue) is DateTime d ? d.ToString("yyyyMMdd") : entity?.GetPropertyValue(entry.ElementValue)?.ToString() ?? "";
                    sb.Append(entry.Length > 0 && value.Length > entry.Length ? value[..entry.Length] : value);
                    break;
                case ElementType.Serial:
                    // The counter key is the prefix built so far, so with "PO" plus the day's date
                    // the serial starts at 1 again on each new day, and text after the serial does
                    // not affect it. The number is left-padded to Length but never cut: 7 with
                    // Length 4 gives "0007", while 12345 stays "12345".
                    info.SerialNo = NextSerial(rule.Id, sb.ToString());
                    info.FormatSerialNo = ((long)info.SerialNo).ToString().PadLeft(entry.Length, '0');
                    sb.Append(info.FormatSerialNo);
                    break;
            }
        }
        info.GenerateNo = sb.ToString();
        return info;
    }

    /// <summary>
    /// Returns 1 for a new rule and key, inserting its row, and otherwise the stored value plus
    /// one. The database calls are synchronous because await cannot be used inside a lock.
    /// </summary>
    private decimal NextSerial(long ruleId, string serialKey)
    {
        lock (SerialLock)
        {
            var rep = Rep.Change<SysCodeRuleSerial>();
            var serial = rep.GetFirst(u => u.CodeRuleId == ruleId && u.SerialKey == serialKey);
            if (serial == null)
            {
                serial = new SysCodeRuleSerial { Id = Yitter.IdGenerator.YitIdHelper.NextId(), CodeRuleId = ruleId, SerialKey = serialKey, SerialNo = 1 };
                rep.Insert(serial);
            }
            else
            {
                serial.SerialNo++;
                rep.Update(serial);
            }
            return serial.SerialNo;
        }
    }
}
