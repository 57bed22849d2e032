/*
 * Carries the head and detail tables of a source-bill query.
 */
using System.Data;

namespace Lanvirex.Application.Pda.Contract;

public class PdaFindSourceInfo
{
    public DataTable DetailTable { get; set; }
    public DataTable HeadTable { get; set; }
}
