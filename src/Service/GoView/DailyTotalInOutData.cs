/*
 * Holds one day's total-in and total-out quantities, both as decimals, under a DateTime date.
 */
using System;

namespace Lanvirex.Application.Service.GoView
{
    public class DailyTotalInOutData
    {
        public DateTime Date { get; set; }
        public decimal TotalInQty { get; set; }
        public decimal TotalOutQty { get; set; }
    }
}
