/*
 * Pairs one process record with its list of log info entries.
 */
using Lanvirex.Core.Entity.Lannolia;

namespace Lanvirex.Application.Proj.ZfReport;


public class LannoliaDetailInfo
{
    public LannoliaProcessRecord ProcessRecord { get; set; }

    public List<LannoliaProcessRecordLogInfo> ProcessRecordLogInfos { get; set; }



}
