using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 源单选择模型
/// </summary>
public interface IPdaBillLookupModel : IPdaLookupModel
{
    /// <summary>按关键字查询源单头</summary>
    DataTable QuerySourceHead(long tranId, string filter);

    /// <summary>按内码取源单头</summary>
    DataTable GetSourceHeadForId(long tranId, string sourceId);

    /// <summary>按单号取源单头</summary>
    DataTable GetSourceHeadForBillNo(long tranId, string billNo);

    /// <summary>取源单明细</summary>
    DataTable GetSourceDetailForIds(long tranId, List<string> ids);

    /// <summary>查询结果转为选择列表</summary>
    List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table);
}
