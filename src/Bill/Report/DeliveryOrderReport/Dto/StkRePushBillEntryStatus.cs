/*
 * Status values for a re-push bill entry; only Unschedule is defined.
 */
namespace Lanvirex.Application.Bill.Report.DeliveryOrderReport.Dto;

public enum StkRePushBillEntryStatus
{
    Unschedule,
}
