/*
 * Paging input for material type queries, with no extra fields.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Application
{
    public class ProjMaterialTypeInput: BasePageInput
    {
    }
}
