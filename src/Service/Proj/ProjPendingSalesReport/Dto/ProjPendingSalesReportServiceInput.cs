/*
 * Carries the optional start and end dates passed to the pending-sales report query.
 */
namespace Lanvirex.Application.Service.Proj.ProjPendingSalesReport.Dto
{
    public class ProjPendingSalesReportServiceInput
    {
        public DateTime? DateBegin { get; set; }
        public DateTime? DateEnd { get; set; }
    }
}
