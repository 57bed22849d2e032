/*
 * Reservoir energy report request, with inherited paging fields and nothing added.
 */
using OpcDemo.Report;

namespace Lanvirex.Application;

public class OpcReservoirEnergyReportInput : OpcBasePageInput
{
}
