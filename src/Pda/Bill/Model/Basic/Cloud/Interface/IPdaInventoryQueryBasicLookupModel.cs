/*
 * Base-data lookup whose queries read the data of the inventory query model named by ModelKey.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;

/// <summary>
/// 库存查询用的基础资料选择模型: 查询前由库存查询模型设置自己的 Key
/// </summary>
public interface IPdaInventoryQueryBasicLookupModel : IPdaBasicLookupModel
{
    string ModelKey { get; set; }
}
