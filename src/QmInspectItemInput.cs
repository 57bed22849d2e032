/*
 * Carries paging plus optional filters for listing inspection items by number, name, material,
 * material group, Oper, business type, inspect type and special flag.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class QmInspectItemInput : BasePageInput
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string MaterialNumber { get; set; }
        public string MaterialGroupName { get; set; }
        public string OperName { get; set; }
        /// <summary>
        /// The enum, id and flag filters are nullable, so an unset filter differs from the type's
        /// default.
        /// </summary>
        public QmInspectBusinessType? InspectBusinessType { get; set; }
        public QmInspectType? InspectType { get; set; }
        public long? MaterialId { get; set; }
        public long? MaterialGroupId { get; set; }
        public long? OperId { get; set; }
        public bool? IsSpecial { get; set; }
    }
}
