/*
 * Carries paging plus number, name and entity-name search text for allocation policies.
 */
using Admin.NET.Core;

namespace Lanvirex.Application
{
    public class StkAllocatePolicyInput : BasePageInput
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string EntityName { get; set; }
    }
}
