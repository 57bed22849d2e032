/*
 * Holds a defect reason type's id, number and name, and the id of its defect reason.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Application
{
    public class DefectReasonTypeOutput
    {
        public long Id { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }

        public long DefectReasonId { get; set; }
    }
}
