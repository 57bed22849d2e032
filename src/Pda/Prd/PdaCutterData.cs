/*
 * Holds the state of one handheld-terminal cutter transaction. The header fields (bill date,
 * employee, department, current warehouse area and location, current operation) apply to the whole
 * entry, while each CutterInfo row carries a per-cutter source and destination. IsEmptyData looks
 * only at the cutter rows, so a filled-in header with no rows still counts as empty.
 */
using Kingdee.CDP.WebApi.SDK;
using Microsoft.Extensions.Primitives;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using SqlSugar;

namespace Lanvirex.Application.Pda.Prd;

public class PdaCutterData:IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get; set; }

    public long UserId { get; set; }

    public DateTime BillDate { get; set; }

    public BdEmployee Employee { get; set; }

    public BdDepartment Department { get; set; }


    public BdWhArea CurrWhArea { get; set; }

    public BdWhLoc CurrWhLoc { get; set; }


    public string Title { get; set; }

    /// <summary>
    /// 需升级工单单号
    /// </summary>
    public string OrderBillNo { get; set; }

    public EngOper CurrEngOper { get; set; }

    /// <summary>
    /// One cutter row, pairing where the cutter sits (WhArea, WhLoc) with where it goes
    /// (DestWhArea, DestWhLoc), plus its finished quantity and upkeep flag.
    /// </summary>
    public class CutterInfo
    {
        public EngCutter Cutter { get; set; }

        public BdWhArea WhArea { get; set; }

        public BdWhLoc WhLoc { get; set; }

        public BdWhArea DestWhArea { get; set; }

        public BdWhLoc DestWhLoc { get; set; }

        public EngOper InEngOper { get; set; }

        public decimal FinishQty { get; set; }

        public bool IsUpkeep { get; set; }


 
    }

    /// <summary>
    /// Starts as an empty list, so IsEmptyData can read Count without a null check.
    /// </summary>
    public List<CutterInfo> CutterInfos { get; set; } = new List<CutterInfo>();

    public PdaShow DataShow { get; set; } = new PdaCutterShow();

    /// <summary>
    /// A separate dictionary from the HeadCells on DataShow; filling one leaves the other
    /// unchanged.
    /// </summary>
    public Dictionary<string, string> HeadCells = new Dictionary<string, string>();

    /// <summary>
    /// 判断是否为空数据
    /// </summary>
    /// <returns></returns>
    public bool IsEmptyData()
    {
        // Zero rows returns true.
        return this.CutterInfos.Count <= 0;
    }


}
