using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using Opc.Ua;
using OpcDemo.Report;
using SqlSugar;
using Mapster;
using System.Data.SqlTypes;
namespace Lanvirex.Application;

/// <summary>
/// OPCUA报表
/// </summary>
[ApiDescriptionSettings("OPCUA报表" , Name = "OpcTotalWeightReport", Order = 100)]
public class OpcTotalWeightReportService : OpcReportBase<OpcTotalWeightReportInput, OpcTotalWeightReportOutput>
{
    /// <summary>
    /// Adds no behaviour of its own and passes the service provider and change-event repository
    /// unchanged to the base report class, so paging and export come entirely from OpcReportBase.
    /// </summary>
    public OpcTotalWeightReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
    {

    }

}
