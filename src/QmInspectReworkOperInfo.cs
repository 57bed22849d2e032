/*
 * A plain data holder for one operation: its id, sequence number, number and name. It has no
 * behavior of its own.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public class QmInspectReworkOperInfo
{
    public long OperId { get; set; }
    public int OperNo { get; set; }
    public string OperNumber { get; set; }
    public string OperName { get; set; }
}
