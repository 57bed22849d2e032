/*
 * Inventory query schema that adds a title and the condition columns, which PdaInventoryQueryModel
 * searches for its lookup columns.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 库存查询界面结构: 标题和查询条件列
/// </summary>
public interface IPdaInventorySchema : IPdaSchema
{
    string Title { get; set; }

    /// <summary>查询条件列</summary>
    List<PdaColumn> SourceCells { get; set; }
}
