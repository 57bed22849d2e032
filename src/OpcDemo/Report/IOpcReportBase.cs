/*
 * Contract for paged reports: takes a BasePageInput-derived query and returns a SqlSugar paged
 * list of outputs.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using System.Threading.Tasks;

namespace OpcDemo.Report;

public interface IOpcReportBase<InputT, OutT> : ITransient where OutT : class, new()
                                                               where InputT: BasePageInput
{
    Task<SqlSugarPagedList<OutT>> PageAsync(InputT input);
}
