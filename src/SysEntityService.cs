/*
 * Lists the non-abstract classes among App.EffectiveTypes that carry [SugarTable] themselves, not
 * by inheritance, with the table description. Classes sharing a simple name are reduced to the
 * first one found, and the list is sorted by name.
 */
using System.Reflection;

namespace Lanvirex.Application;

/// <summary>The program's entities (classes with [SugarTable]): name and table description.</summary>
public class SysEntityService : ITransient
{
    public Task<List<SysEntityOutput>> ListAsync()
    {
        return Task.FromResult(App.EffectiveTypes
            .Where(u => u.IsClass && !u.IsAbstract && u.IsDefined(typeof(SugarTable), false))
            .Select(u => new SysEntityOutput { EntityName = u.Name, Description = u.GetCustomAttribute<SugarTable>()?.TableDescription })
            .GroupBy(u => u.EntityName).Select(u => u.First())
            .OrderBy(u => u.EntityName).ToList());
    }
}
