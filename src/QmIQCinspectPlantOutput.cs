/*
 * Pairs an inspection plan with its entries and URL strings; Urls starts as an empty list, not
 * null.
 */
using Lanvirex.Core.Entity.Qm;

namespace Lanvirex.Application
{
    public class QmIQCinspectPlantOutput
    {
        public QmInspectPlan plan { get; set; }
        public List<QmInspectPlanEntry> entries { get; set; }
        public List<string> Urls { get; set; } = new List<string>();

    }
}
