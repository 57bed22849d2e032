/*
 * Paged query input for the workload report, with an optional date range, a bill key and a user
 * name filter.
 */
using Admin.NET.Core;
using System;

namespace Lanvirex.Application.Service.Proj.ProjWorkloadAnalysis.Dto
{
    public class ProjWorkloadAnalysisReportInput : BasePageInput
    {
        public DateTime? DateBegin { get; set; }
        public DateTime? DateEnd { get; set; }
        public string RelBillKey { get; set; }
        public string UserName { get; set; }
    }
}
