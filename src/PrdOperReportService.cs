using Furion.DependencyInjection;
using Furion.DistributedIDGenerator;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NewLife;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.Json;
using Yitter.IdGenerator;
using static System.Collections.Specialized.BitVector32;
namespace Lanvirex.Application;

/// <summary>
/// Start-work request for one dispatched job; EquipmentId and CutterIds may be null when no machine
/// or cutters are given.
/// </summary>
public class PrdOperReportStartWorkInput
{
    public long DispatchId { get; set; }


    public long OperEmpId { get; set; }


    /// <summary>
    /// 设备id
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 今日适用的刀垫List
    /// </summary>
    public List<long>? CutterIds { get; set; }

    /// <summary>
    /// 开工时间
    /// </summary>
    public DateTime StartTime { get; set; }

}

/// <summary>
/// Finish-work request, keyed by processing order rather than by dispatch.
/// </summary>
public class PrdOperReportFinishWorkInput
{
    public long EntryId { get; set; }

    /// <summary>
    /// Finished quantity, as a decimal.
    /// </summary>
    public decimal ExecQty { get; set; }

    /// <summary>
    /// Worker reporting completion, kept separate from the worker who started.
    /// </summary>
    public long ReportEmpId { get; set; }


    /// <summary>
    /// 设备id
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 完工时间
    /// </summary>
    public DateTime FinishTime { get; set; }

}


/// <summary>
/// Both ids are non-nullable here, unlike the optional EquipmentId in the start and finish inputs.
/// </summary>
public class PrdOperReportGetCutterForMiEntryEquipmentInput
{
    public long EntryId { get; set; }

    public long EquipmentId { get; set; }
}
