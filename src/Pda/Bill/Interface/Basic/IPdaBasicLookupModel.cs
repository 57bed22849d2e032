using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 基础资料选择模型
/// </summary>
public interface IPdaBasicLookupModel : IPdaLookupModel
{
    /// <summary>按关键字查询</summary>
    DataTable QueryBasicData(long tranId, string lookupValue);

    /// <summary>按内码取一行</summary>
    DataTable GetBasicData(long tranId, string valueKey);

    /// <summary>按自定义条件(编码)查询</summary>
    DataTable QueryCustomData(long tranId, string filter);

    /// <summary>查询结果转为选择列表</summary>
    List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable dtLookup);
}
