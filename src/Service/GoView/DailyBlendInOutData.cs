/*
 * Holds one day's blend-in and blend-out quantities, both as decimals, under a DateTime date.
 */
using System;

namespace Lanvirex.Application.Service.GoView
{
    public class DailyBlendInOutData
    {
        public DateTime Date { get; set; }
        public decimal BlendInQty { get; set; }
        public decimal BlendOutQty { get; set; }
    }
}
