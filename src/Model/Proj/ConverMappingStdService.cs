/*
 * Validates BdConverMapping rows before they are saved. An add requires a non-blank Number
 * (original month-day) and a non-blank Name (converted month-day). Both add and update reject a
 * row whose Number, MonthDay and ConverType all equal those of another row.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Model.Proj;

public class ConverMappingStdService : BaseBdModelStdService<BdConverMapping>
{
    public ConverMappingStdService(IServiceProvider serviceProvider, SqlSugarRepository<BdConverMapping> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnBeforeAdd(BdConverMapping entity)
    {
        if (string.IsNullOrWhiteSpace(entity.Number))
            throw Oops.Bah("请输入原月日");
        if (string.IsNullOrWhiteSpace(entity.Name))
            throw Oops.Bah("请输入转换月日");
        // Name is not part of the match, so a second row that differs only in Name still counts as
        // a duplicate. Both enums are compared as integers.
        var isExists = Rep.GetFirst(u => u.Number == entity.Number && (int)u.MonthDay == (int)entity.MonthDay && (int)u.ConverType == (int)entity.ConverType && u.Id != entity.Id);
        if (isExists != null)
            throw Oops.Bah("对应映射关系已存在");
    }

    protected override void OnBeforeUpdate(BdConverMapping entity)
    {
        var isExists = Rep.GetFirst(u => u.Number == entity.Number && (int)u.MonthDay == (int)entity.MonthDay && (int)u.ConverType == (int)entity.ConverType && u.Id != entity.Id);
        if (isExists != null)
            throw Oops.Bah("对应映射关系已存在");
    }
}
