/*
 * Extends the PDA schema with a title and the column definitions used for source bill data.
 */
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;


namespace Lanvirex.Application.Pda.Proj.InventoryQuery;

internal interface IProjPdaInventorySchema : IPdaSchema
{
  string Title { get; set; }
  /// <summary>
  /// 源单据列定义
  /// </summary>
  List<PdaColumn> SourceCells { get; set; }
}
