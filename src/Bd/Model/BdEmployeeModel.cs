/*
 * Configures the employee base-data model and its lookup query. In the edit form, the department
 * is picked from the department lookup and the bound user from the user lookup, which copies the
 * chosen user's Id and Name into BindUserId and BindUserName. The query lists enabled employees,
 * filters them by keyword, number and name as substring matches, and pages the result. Before
 * filtering, TryParse strips a leading "ZY" from the requested number, so the number filter
 * searches only the remaining text.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Furion.DependencyInjection;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Application.Sys.Model;

namespace Lanvirex.Application.Bd.Model;

public class BdEmployeeModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdEmployee>);

    public BdEmployeeModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 自定义编辑项
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn { Prop = nameof(BdEmployee.Number), Label = L.Text["编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdEmployee.Name), Label = L.Text["名称"], Col = 4, IsRequired = true },
        new BdEditColumn
        {
            Prop = nameof(BdEmployee.Department), Label = L.Text["部门"], Col = 4, Type = SchemaEditInputType.Lookup,
            LookupKey = nameof(BdDepartmentModel),
        },
        new BdEditColumn
        {
            Prop = nameof(BdEmployee.BindUserName), Label = L.Text["绑定用户姓名"], Col = 4,
            Type = SchemaEditInputType.Lookup, LookupKey = nameof(SysUserModel),
            LookupMapping =
            {
                new SchemaLookupMapping { SourceFieldName = "Id", TargetFieldName = nameof(BdEmployee.BindUserId) },
                new SchemaLookupMapping { SourceFieldName = "Name", TargetFieldName = nameof(BdEmployee.BindUserName) },
            }
        },
        new BdEditColumn { Prop = nameof(BdEmployee.EsId), Label = L.Text["外部系统主键Id"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdEmployee.EsNumber), Label = L.Text["外部系统编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdEmployee.Description), Label = L.Text["描述"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdEmployee.JobNumber), Label = L.Text["员工任岗编码"], Col = 4 },
    };

    public override async Task<object> LookupQueryAsync(JObject inputObject)
    {
        var service = App.GetService<BaseBdModelStdService<BdEmployee>>(this.ServiceProvider);

        // Maps the request onto the typed lookup input, whose Keyword, Number, Name, Page and
        // PageSize drive the query below.
        LookupInput input = inputObject.Adapt<LookupInput>();
        var dic = new Dictionary<string, object>(inputObject.ToObject<Dictionary<string, object>>(),
            StringComparer.OrdinalIgnoreCase);

        // Example: Number "ZY1024" becomes "1024" and then matches any employee number containing
        // "1024"; "zy1024" and "1024" stay unchanged, because the match is case-sensitive and
        // needs the prefix.
        if (TryParse(input.Number, out var empNumber))
        {
            input.Number = empNumber;
        }



        // Sorting is applied before the projection, so sort fields refer to BdEmployee columns
        // rather than LookupOutput members. The keyword filter uses the raw keyword, without
        // prefix stripping.
        return await service.Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword)) // 关键字
            .WhereIF( !string.IsNullOrEmpty(input.Number),  u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name)) // 名称
            .OrderBuilder(input)
            .Select(u => new LookupOutput
            {
                Id = u.Id, // 下拉页面, Id是必须的
                Number = u.Number, // 编码
                Name = u.Name, // 名称
            })
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// Returns true with the text after a leading "ZY" when the value starts with that prefix and
    /// has at least one more character; otherwise it returns false and leaves empNumber null. "ZY"
    /// on its own does not match, because the group needs at least one character.
    /// </summary>
    public bool TryParse(string value, out string empNumber)
    {
        empNumber = null;
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        // 定义正则表达式模式
        string pattern = "^ZY(.+)";

        // 创建正则表达式对象并匹配
        Match match = Regex.Match(value, pattern);

        // 检查是否匹配成功
        if (!match.Success)
        {
            return false;
        }
        // Group 1 holds everything after the prefix up to the first line break, because '.' does
        // not match a newline.
        empNumber = match.Groups[1].Value;
        return true;
    }
}
