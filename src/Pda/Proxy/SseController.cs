/*
 * Streams server-sent events to a client and runs an inventory sync for a cached PDA bill while
 * reporting progress. Connect writes the SSE headers, registers the response in the static Clients
 * map under the caller's id, sends a "connected" event and then runs the supplied callback,
 * removing the id when it finishes. SCTLDBDSyncInv passes a callback that blocks on
 * SendTestDataAsync, which validates the bill and compares K3 Cloud stock against WMS in both
 * directions. Each difference list is turned into one stock adjustment, and progress goes out as
 * "get" events via InvMsgSend. The callback ends with an "end" event carrying either success text
 * or the exception message.
 */
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Proj.ProjInventoryComparisonReport;
using Lanvirex.Application.Proj.ProjInventoryComparisonReport.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.Proxy;

[ApiDescriptionSettings("SSE", Name = "Sse", Order = 900)]
public class SseController : IDynamicApiController
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILogger<SseController> _logger;
    /// <summary>
    /// Static and shared by every controller instance, so GetClients sees connections opened
    /// through any request; keyed by the caller-supplied id.
    /// </summary>
    private static readonly ConcurrentDictionary<string, HttpResponse> Clients = new();

    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Resolved again on each access from the stored service provider; GetInvFilters uses it for
    /// its dictionary query.
    /// </summary>
    private SqlSugarRepository<SysDictType> Req => App.GetService<SqlSugarRepository<SysDictType>>(_serviceProvider);

    /// <summary>
    /// 用户ID
    /// </summary>
    protected long CurUserId
    {
        // A missing "UserId" claim parses as 0, so the temp table name built from it becomes
        // "Temp0".
        get { return long.Parse(App.User.FindFirst("UserId")?.Value ?? "0"); }
    }
    public SseController(
        IHttpContextAccessor httpContextAccessor,
        ILogger<SseController> logger,
        IServiceProvider serviceProvider)
    {
        _httpContextAccessor = httpContextAccessor;
        _logger = logger;
        _serviceProvider = serviceProvider; // 保存服务提供者
    }

    [HttpGet("/api/sse/sseGet/{id}")]
    [AllowAnonymous]
    public async Task Connect(string id, CancellationToken cancellationToken, Action<HttpResponse, CancellationToken> action)
    {
        // 获取httpresponse
        var context = _httpContextAccessor.HttpContext;
        var response = context.Response;

        // 设置响应头
        response.Headers.Append("Content-Type", "text/event-stream");
        response.Headers.Append("Cache-Control", "no-cache");
        response.Headers.Append("Connection", "keep-alive");
        response.Headers.Append("X-Accel-Buffering", "no");
        response.Headers.Append("Access-Control-Allow-Origin", "*");

        // For a duplicate id, TryAdd keeps the entry already stored and this response is not
        // registered.
        Clients.TryAdd(id, response);

        try
        {
            // 发送连接成功消息
            await SendEventAsync(response, "connected", new { id, message = "连接成功", timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, cancellationToken);

            // Flushing right away pushes the "connected" event to the client before the callback's
            // long-running work starts.
            await response.Body.FlushAsync(cancellationToken);

            // The callback runs synchronously inside the try, so the finally block removes the id
            // only after the callback has returned.
            action?.Invoke(response, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            _logger.LogInformation("Client {Id} disconnected normally", id);
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Error in SSE connection for client {Id}", id);
        }
        finally
        {
            // Runs on success, cancellation and error alike, so Clients only holds ids whose
            // Connect call is still running.
            Clients.TryRemove(id, out _);
            _logger.LogInformation("Client {Id} removed from connections", id);
        }
    }

    private async Task SendEventAsync(HttpResponse response, string eventType, object data, CancellationToken cancellationToken)
    {
        var builder = new StringBuilder();

        // 事件类型
        if (!string.IsNullOrEmpty(eventType))
        {
            builder.AppendLine($"event: {eventType}");
        }

        // 数据 - 支持多行
        var json = data is string str ? str : JsonSerializer.Serialize(data);
        // Each line gets its own "data:" prefix because an SSE data field cannot span lines; for
        // example "a\nb" becomes "data: a" and "data: b", which the client joins back with a
        // newline.
        var lines = json.Split('\n');
        foreach (var line in lines)
        {
            builder.AppendLine($"data: {line}");
        }

        // The blank line ends the event; without it the client keeps buffering and never
        // dispatches the event.
        builder.AppendLine(); // 空行表示事件结束

        var bytes = Encoding.UTF8.GetBytes(builder.ToString());

        await response.Body.WriteAsync(bytes, cancellationToken);
    }

    // 调试端点
    [HttpGet("clients")]
    public object GetClients()
    {
        return new
        {
            code = 200,
            success = true,
            data = new
            {
                Count = Clients.Count,
                ClientIds = Clients.Keys.ToList()
            }
        };
    }

    /// <summary>
    /// 呆滞库存同步
    /// </summary>
    /// <param name="key">扫描key</param>
    /// <param name="tranId">TranId</param>
    /// <returns></returns>
    [HttpGet("/api/sse/syncInv/{key}/{tranId}/{id}")]
    public async Task SCTLDBDSyncInv(string key, long tranId, string id)
    {
        // Passes default as the token, so the writes and flushes inside the callback are not tied
        // to the request's cancellation.
        await Connect(id, default, (response, token) =>
        {
            // Success and failure both finish with an "end" event followed by a flush, so the
            // client always receives a final message; on failure the data is the exception text.
            try
            {
                SendTestDataAsync(key, tranId, response, token)
                    .GetAwaiter()
                    .GetResult();
                SendEventAsync(response, "end", "同步完成", token)
                    .GetAwaiter()
                    .GetResult();
                response.Body.FlushAsync(token)
                    .GetAwaiter()
                    .GetResult();
            }
            catch (System.Exception ex)
            {
                // 发送错误信息
                SendEventAsync(response, "end", ex.Message, token)
                    .GetAwaiter()
                    .GetResult();
                response.Body.FlushAsync(token)
                    .GetAwaiter()
                    .GetResult();
            }
        });
    }

    /// <summary>
    /// 测试方法
    /// </summary>
    /// <param name="response"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task SendTestDataAsync(string key, long tranId, HttpResponse response, CancellationToken cancellationToken)
    {
        await InvMsgSend("正在检查单据", response, cancellationToken);
        var dataCacheService = App.GetService<PdaDataCacheService>(_serviceProvider);
        // The cached bill object is cast through object to PdaLocalBillData; a cached object of
        // another type throws InvalidCastException.
        var billData = (PdaLocalBillData)(object)dataCacheService.GetBillData(key, tranId);
        if (dataCacheService.GetPdaModelBill(key) == null)
        {
            throw Oops.Bah("Model需继承接口IPdaModelBill");
        }
        // Thrown exceptions surface through the callback's catch as the "end" event's message.
        if (billData.BarcodeList.Count <= 0)
        {
            throw Oops.Bah("没有可提交的数据");
        }
        // 检查是否有来源库区为2D1-100的条码
        if (billData.BarcodeList.All(r => r.CalcBarcode.SrcWhAreaNumber != "2D1-100"))
        {
            // The sync runs only when at least one barcode's source area number is "2D1-100";
            // otherwise the method returns and the caller still sends the completion "end".
            return;
        }
        // 检查单据类型
        var billTypeNumber = billData.ScanHead["DestBillType"]?.ToString() ?? "";
        // A missing DestBillType becomes "", and the comparison ignores case, so "sctldbd" also
        // passes.
        if (!billTypeNumber.Equals("SCTLDBD", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        await InvMsgSend("查询云星空库存", response, cancellationToken);
        // Material numbers are taken per barcode, so duplicates can remain; the list feeds both
        // the K3 filter and the second comparison.
        var materialNumbers = billData.BarcodeList.Select(r => r.CalcBarcode.Material.Number).ToList();
        var k3List = await GetInvFilters(materialNumbers);
        var invService = App.GetService<ProjInventoryComparisonReportService>(_serviceProvider);
        // The per-user temp table written by GetK3Inventory is what both AccordingTo calls read,
        // so those calls must come after it.
        string tableName = "Temp" + CurUserId.ToString();
        await invService.GetK3Inventory(k3List, tableName);
        await InvMsgSend("查询Erp=>WMS差异", response, cancellationToken);
        // Page 1 with a page size of 999999 fetches all difference rows in a single page.
        var result = await invService.AccordingTo2(tableName, new ProjInventoryComparisonInput()
        {
            Page = 1,
            PageSize = 999999
        });
        await InvMsgSend($"Erp=>WMS共需处理: {result.Items.Count()} 条", response, cancellationToken);
        if (result.Items.Any())
        {
            // A null Difference becomes a quantity of 0, and WhLocNo is left null while WhLocId is
            // kept.
            var errorDatas = result.Items.Select(r => new CreateStkAdjustmentInputDetail()
            {
                EsBillNo = r.WarehouseNumber,
                WarehouseId = r.WarehouseId,
                MaterialId = r.MaterialId,
                BatchNo = r.BatchNo,
                WhAreaId = r.WhAreaId,
                Qty = r.Difference ?? 0,
                UnitId = r.UnitId,
                OwnerId = r.OwnerId,
                WhLocId = r.WhLocId,
                WhLocNo = null,
                ProduceDate = r.ProduceDate,
                ExpiryDate = r.ExpiryDate
            }).ToList();
            var stkAdjInput = new CreateStkAdjustmentInput() { List = errorDatas };
            await invService.CreateStkAdjustment(stkAdjInput);
        }
        await InvMsgSend("查询WMS=>Erp差异", response, cancellationToken);
        // Unlike the first comparison, this one is narrowed to area number "2D1" and the bill's
        // material numbers.
        var result1 = await invService.AccordingTo1(tableName, new ProjInventoryComparisonInput()
        {
            Page = 1,
            PageSize = 999999,
            WhAreaNumber = "2D1",
            MaterialNumberList = materialNumbers,
        });
        await InvMsgSend($"WMS=>Erp共需处理: {result1.Items.Count()} 条", response, cancellationToken);
        if (result1.Items.Any())
        {
            var errorDatas = result1.Items.Select(r => new CreateStkAdjustmentInputDetail()
            {
                EsBillNo = r.WarehouseNumber,
                WarehouseId = r.WarehouseId,
                MaterialId = r.MaterialId,
                BatchNo = r.BatchNo,
                WhAreaId = r.WhAreaId,
                Qty = r.Difference ?? 0,
                UnitId = r.UnitId,
                OwnerId = r.OwnerId,
                WhLocId = r.WhLocId,
                WhLocNo = null,
                ProduceDate = r.ProduceDate,
                ExpiryDate = r.ExpiryDate
            }).ToList();
            var stkAdjInput = new CreateStkAdjustmentInput() { List = errorDatas };
            await invService.CreateStkAdjustment(stkAdjInput);
        }
    }

    /// <summary>
    /// Sends each progress message as a "get" event and flushes it at once, so the client sees
    /// every step while the sync is still running.
    /// </summary>
    private async Task InvMsgSend(string msg, HttpResponse response, CancellationToken cancellationToken)
    {
        await SendEventAsync(response, "get", msg, cancellationToken);
        await response.Body.FlushAsync(cancellationToken);
    }

    /// <summary>
    /// Builds K3 query filters for a positive base quantity, a stock number containing "2D1", and a
    /// material number in the given list, then adds an organization filter.
    /// </summary>
    private async Task<List<QueryFilter>> GetInvFilters(List<string> materialNumbers)
    {
        // 司内组织
        List<string> orgList = new List<string>();
        var k3List = new List<QueryFilter>();
        k3List.Add(new QueryFilter("FBaseQty", QueryType.GreaterThan, 0));
        k3List.Add(new QueryFilter("FStockId.FNumber", QueryType.Contains, "2D1"));
        k3List.Add(new QueryFilter("FMaterialId.FNumber", QueryType.StdIn, materialNumbers));
        // Reads the enabled entries of the enabled dictionary type with code
        // "InventoryOrganization" as anonymous rows of Value, Code and Name.
        var org = await Req.Context.Queryable<object>(Req.AsQueryable()
            .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
            .Where((t, d) => t.Code == "InventoryOrganization")
            .Where((t, d) => d.Status == StatusEnum.Enable)
            .Where((t, d) => t.Status == StatusEnum.Enable)
            .Select<object>((t, d) => new
            {
                d.Value,
                d.Code,
                d.Name,
            })).ToListAsync();
        if (org != null)
        {
            foreach (var dict in org)
            {
                // Each row is read back as a dictionary, and its Code value becomes an
                // organization number.
                orgList.Add(dict.ToDictionary()["Code"].ToString());
            }
            // With no enabled organization entries, no organization filter is added and the query
            // covers every organization.
            if (orgList.Count > 0)
            {
                k3List.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.StdIn, orgList));
            }
        }

        return k3List;
    }
}
