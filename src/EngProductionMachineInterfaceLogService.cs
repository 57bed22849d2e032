/*
 * Queries the interface call log recorded for production machines and adds each row's equipment
 * number and name, found by matching the log's AccessToken against non-deleted EngEquipment. Two
 * paths produce this. The generic custom query removes the two virtual equipment columns from the
 * SQL select, forces AccessToken into it, and fills the columns after paging. PageAsync and
 * ExportByQuery instead use BuildQuery, which does a left join in SQL and applies a WhereIF per
 * filled input field. The select-field override must run before AfterCustomQueryPage, because the
 * latter reads AccessToken from each row.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.Localization;
using Furion.DynamicApiController;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application;

/// <summary>
/// 设备接口日志通用查询服务。
/// </summary>
[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "EngProductionMachineInterfaceLog")]
public class EngProductionMachineInterfaceLogService : LanvirexBaseQueryService<SysProductionMachineInterfaceLog>, IDynamicApiController, ITransient
{
    public EngProductionMachineInterfaceLogService(IServiceProvider serviceProvider, SqlSugarRepository<SysProductionMachineInterfaceLog> rep)
        : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// These are the default filters for the generic query: both timestamps as Between date ranges,
    /// IsSuccess as an Equals select, and the rest as Like text inputs.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new List<LiteSearchColumn>
        {
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.InterfaceName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.RequestTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.Sn), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.ResponseCode), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.IsSuccess), Op = DataQueryOp.Equals, InputCtrl = InputCtrlType.Select },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.AccessToken), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.RequestFrom), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.Result), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.ClientIp), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.ResponseTime), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
            new() { FieldName = nameof(SysProductionMachineInterfaceLog.ErrorMessage), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input }
        };
    }

    /// <summary>
    /// These are the default visible columns. RequestBody is included even though it has no default
    /// filter.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            nameof(SysProductionMachineInterfaceLog.InterfaceName),
            nameof(SysProductionMachineInterfaceLog.RequestTime),
            nameof(SysProductionMachineInterfaceLog.ResponseTime),
            nameof(SysProductionMachineInterfaceLog.ElapsedMs),
            nameof(SysProductionMachineInterfaceLog.IsSuccess),
            nameof(SysProductionMachineInterfaceLog.ResponseCode),
            nameof(SysProductionMachineInterfaceLog.Sn),
            nameof(SysProductionMachineInterfaceLog.Result),
            nameof(SysProductionMachineInterfaceLog.AccessToken),
            nameof(SysProductionMachineInterfaceLog.RequestFrom),
            nameof(SysProductionMachineInterfaceLog.ClientIp),
            nameof(SysProductionMachineInterfaceLog.RequestBody),
            nameof(SysProductionMachineInterfaceLog.ErrorMessage)
        ];
    }

    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // The two equipment columns are appended to the base column list so the grid can show
        // them, even though the log entity has no such properties.
        var listColumns = base.GetCustomQueryListColumns(columnInfos);
        listColumns.Add(new ListColumn
        {
            FieldName = "EquipmentNumber",
            Title = "设备编码",
            FieldDataType = FieldDataType.String,
            IsHide = false
        });
        listColumns.Add(new ListColumn
        {
            FieldName = "EquipmentName",
            Title = "设备名称",
            FieldDataType = FieldDataType.String,
            IsHide = false
        });
        return listColumns;
    }

    protected override List<string> GetCustomQueryPageSelectFieldNames(CustomPageInput input, IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // If neither equipment column is requested, the base select list is returned unchanged and
        // AccessToken is not forced in.
        var selectFieldNames = base.GetCustomQueryPageSelectFieldNames(input, columnInfos);
        // 设备编码与名称这里先移除，并确保查询 AccessToken，后续在 AfterCustomQueryPage 中按需写回。
        if (!selectFieldNames.Contains("EquipmentNumber", StringComparer.OrdinalIgnoreCase) &&
            !selectFieldNames.Contains("EquipmentName", StringComparer.OrdinalIgnoreCase))
        {
            return selectFieldNames;
        }

        // The equipment names are dropped from the select list, matched case-insensitively, since
        // they are not columns of the log table.
        selectFieldNames.RemoveAll(fieldName =>
            fieldName.Equals("EquipmentNumber", StringComparison.OrdinalIgnoreCase) ||
            fieldName.Equals("EquipmentName", StringComparison.OrdinalIgnoreCase));

        // AccessToken is the join key used after paging, so it is added when missing. For example,
        // requesting [Sn, EquipmentName] selects [Sn, AccessToken].
        if (!selectFieldNames.Contains(nameof(SysProductionMachineInterfaceLog.AccessToken), StringComparer.OrdinalIgnoreCase))
        {
            selectFieldNames.Add(nameof(SysProductionMachineInterfaceLog.AccessToken));
        }

        return selectFieldNames;
    }

    protected override void AfterCustomQueryPage(
        IDictionary<string, QueryColumnInfo> columnInfos,
        CustomPageInput input,
        SqlSugarPagedList<Dictionary<string, object>> result)
    {
        base.AfterCustomQueryPage(columnInfos, input, result);

        // The check reads input.FieldNames, the fields the caller asked for, rather than the
        // select list that was trimmed earlier.
        var hasEquipmentNumber = input.FieldNames.Contains("EquipmentNumber", StringComparer.OrdinalIgnoreCase);
        var hasEquipmentName = input.FieldNames.Contains("EquipmentName", StringComparer.OrdinalIgnoreCase);
        if (!hasEquipmentNumber && !hasEquipmentName)
        {
            return;
        }

        // Tokens from the current page are collected once, with blank ones dropped and
        // case-insensitive duplicates merged, so a page with "AB12", "ab12" and "" yields
        // ["AB12"].
        var accessTokens = result.Items
            .Select(item => item.TryGetValue(nameof(SysProductionMachineInterfaceLog.AccessToken), out var token) ? token?.ToString() : null)
            .Where(token => !string.IsNullOrWhiteSpace(token))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // With no usable token there is nothing to look up, and the rows are returned without
        // equipment values.
        if (!accessTokens.Any())
        {
            return;
        }

        // One query fetches every matching equipment for the page instead of querying row by row.
        // Soft-deleted equipment is excluded.
        var equipmentQueryable = Rep.Change<EngEquipment>().AsQueryable()
            .Where(equipment => accessTokens.Contains(equipment.AccessToken) && !equipment.IsDelete);

        // If several equipment rows share a token, the first one returned is used. Keys compare
        // case-insensitively, matching how the tokens were gathered.
        var equipmentMap = equipmentQueryable.Select(equipment => new { equipment.AccessToken, equipment.Number, equipment.Name })
            .ToList()
            .GroupBy(equipment => equipment.AccessToken, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

        foreach (var row in result.Items)
        {
            var accessToken = row.TryGetValue(nameof(SysProductionMachineInterfaceLog.AccessToken), out var token)
                ? token?.ToString()
                : null;

            // Rows with a blank token, or whose token matches no equipment, are left without the
            // two columns.
            if (string.IsNullOrWhiteSpace(accessToken) || !equipmentMap.TryGetValue(accessToken, out var equipment))
            {
                continue;
            }

            // Only the columns the caller requested are written back onto the row dictionary.
            if (hasEquipmentNumber)
            {
                row["EquipmentNumber"] = equipment.Number;
            }

            if (hasEquipmentName)
            {
                row["EquipmentName"] = equipment.Name;
            }
        }
    }

    [HttpPost("page")]
    public async Task<SqlSugarPagedList<EngProductionMachineInterfaceLogOutput>> PageAsync(EngProductionMachineInterfaceLogInput input)
    {
        // Sorting comes from the input, with Id as the fallback sort field, and paging uses
        // input.Page and input.PageSize.
        return await BuildQuery(input)
            .OrderBuilder(input, "", "Id", true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(EngProductionMachineInterfaceLogInput input)
    {
        // Export reuses the paged query with page 1 and a page size of 50000, so at most 50000
        // rows matching the filters go into the file.
        input.Page = 1;
        input.PageSize = 50000;
        var pageResult = await PageAsync(input);

        var exporter = new ExcelExporter();
        // Rows are written with the ExporterHeader settings on the output type: Id is hidden, and
        // both timestamps use the given date format and width.
        var bytes = await exporter.ExportAsByteArray(pageResult.Items.ToList());

        // A timestamp down to the second goes into the localized file name, and the result is
        // returned as an xlsx download.
        var fileName = L.Text["设备接口日志_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        return new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = fileName
        };
    }

    private ISugarQueryable<EngProductionMachineInterfaceLogOutput> BuildQuery(EngProductionMachineInterfaceLogInput input)
    {
        // The left join keeps log rows that have no matching non-deleted equipment, and their
        // equipment number and name come back null. Each WhereIF applies only when its input is
        // set: text filters match substrings, and the begin and end times are inclusive bounds.
        return Rep.AsQueryable()
            .LeftJoin<EngEquipment>((u, equipment) => u.AccessToken == equipment.AccessToken && !equipment.IsDelete)
            .WhereIF(!string.IsNullOrWhiteSpace(input.InterfaceName), (u, equipment) => u.InterfaceName.Contains(input.InterfaceName!))
            .WhereIF(input.RequestTimeBegin.HasValue, (u, equipment) => u.RequestTime >= input.RequestTimeBegin!.Value)
            .WhereIF(input.RequestTimeEnd.HasValue, (u, equipment) => u.RequestTime <= input.RequestTimeEnd!.Value)
            .WhereIF(input.ResponseTimeBegin.HasValue, (u, equipment) => u.ResponseTime >= input.ResponseTimeBegin!.Value)
            .WhereIF(input.ResponseTimeEnd.HasValue, (u, equipment) => u.ResponseTime <= input.ResponseTimeEnd!.Value)
            .WhereIF(!string.IsNullOrWhiteSpace(input.AccessToken), (u, equipment) => u.AccessToken.Contains(input.AccessToken!))
            .WhereIF(!string.IsNullOrWhiteSpace(input.RequestFrom), (u, equipment) => u.RequestFrom.Contains(input.RequestFrom!))
            .WhereIF(!string.IsNullOrWhiteSpace(input.Sn), (u, equipment) => u.Sn.Contains(input.Sn!))
            .WhereIF(!string.IsNullOrWhiteSpace(input.Result), (u, equipment) => u.Result.Contains(input.Result!))
            .WhereIF(!string.IsNullOrWhiteSpace(input.ResponseCode), (u, equipment) => u.ResponseCode.Contains(input.ResponseCode!))
            .WhereIF(!string.IsNullOrWhiteSpace(input.ClientIp), (u, equipment) => u.ClientIp.Contains(input.ClientIp!))
            .WhereIF(input.IsSuccess.HasValue, (u, equipment) => u.IsSuccess == input.IsSuccess!.Value)
            .WhereIF(!string.IsNullOrWhiteSpace(input.ErrorMessage), (u, equipment) => u.ErrorMessage.Contains(input.ErrorMessage!))
            .Select((u, equipment) => new EngProductionMachineInterfaceLogOutput
            {
                Id = u.Id,
                InterfaceName = u.InterfaceName,
                RequestTime = u.RequestTime,
                ResponseTime = u.ResponseTime,
                ElapsedMs = u.ElapsedMs,
                AccessToken = u.AccessToken,
                EquipmentNumber = equipment.Number,
                EquipmentName = equipment.Name,
                RequestFrom = u.RequestFrom,
                Sn = u.Sn,
                Result = u.Result,
                ResponseCode = u.ResponseCode,
                RequestBody = u.RequestBody,
                ClientIp = u.ClientIp,
                IsSuccess = u.IsSuccess,
                ErrorMessage = u.ErrorMessage
            });
    }
}
