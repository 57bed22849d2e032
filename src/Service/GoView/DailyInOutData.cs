/*
 * Holds one day's package-in and package-out quantities, both as decimals, under a DateTime date.
 */
using System;

namespace Lanvirex.Application.Service.GoView
{
    public class DailyInOutData
    {
        public DateTime Date { get; set; }
        public decimal PackageInQty { get; set; }
        public decimal PackageOutQty { get; set; }
    }
}
