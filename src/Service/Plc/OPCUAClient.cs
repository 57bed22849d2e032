/*
 * Wraps one OPC UA client session. It builds a fixed client application configuration, opens a
 * session to the server URL read from the "OpcUa:Url" setting, and offers single and batch reads,
 * a single-value write, a browse that only logs, and value-change subscriptions. ConnectAsync and
 * ReconnectAsync build the session the same way and attach OnSessionKeepAlive, which starts
 * ReconnectAsync when the keep-alive status is bad. The subscribed node ids, callback, models and
 * interval are kept in fields so that a new session can rebuild the subscription through
 * CreateSubscriptionInternalAsync. CreateSubscriptionAsync connects on its own, but the read,
 * write and browse methods expect an earlier successful ConnectAsync.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.Logging;
using Opc.Ua;
using Opc.Ua.Client;
using ISession = Opc.Ua.Client.ISession;
using OpcDemo.Dto;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Plc;

/// <summary>
/// 真正的 OPC UA 客户端实现
/// </summary>
[SuppressSniffer]
public class OPCUAClient
{
    /// <summary>
    /// The live session. ConnectAsync and ReconnectAsync replace it, and Disconnect sets it to
    /// null. Every read, write, browse and subscription call goes through whatever instance it
    /// holds at that moment.
    /// </summary>
    private Session _session;
    /// <summary>
    /// Built once in the constructor and reused for every endpoint and session creation.
    /// </summary>
    private ApplicationConfiguration _appConfig;
    /// <summary>
    /// These hold the credentials from the last ConnectAsync call. ReconnectAsync uses them to
    /// choose the same endpoint security and rebuild the same user identity.
    /// </summary>
    private string _username;
    private string _password;

    /// <summary>
    /// Counter that only SetTestId changes. It starts at 0 for each instance.
    /// </summary>
    private int TestId { get; set; }

    /// <summary>
    /// Increments and returns the per-instance counter, so the first call returns 1, the second 2,
    /// and so on. The increment has no locking.
    /// </summary>
    public int SetTestId()
    {
        TestId += 1;
        return TestId;
    }
    /// <summary>
    /// 重连状态
    /// </summary>
    private bool _isReconnecting = false;

    /// <summary>
    /// 最大重试次数
    /// </summary>
    private const int MaxRetryCount = 3;

    /// <summary>
    /// 重试延迟（毫秒）
    /// </summary>
    private const int RetryDelayMs = 5000;

    /// <summary>
    /// 重连取消令牌源
    /// </summary>
    private CancellationTokenSource _reconnectCts;

    /// <summary>
    /// 当前订阅的节点列表（用于重连后恢复）
    /// </summary>
    private List<string> _subscribedNodeIds;

    /// <summary>
    /// 订阅通知回调
    /// </summary>
    private Action<string, object, List<OpcPointProcessConfigModel>> _action;
    
    /// <summary>
    /// 点位配置模型列表
    /// </summary>
    private List<OpcPointProcessConfigModel> _models;
    
    /// <summary>
    /// 当前订阅对象
    /// </summary>
    private Subscription _subscription;

    /// <summary>
    /// 发布间隔（毫秒）
    /// </summary>
    private int _publishingInterval = 1000;

    /// <summary>
    /// 获取日志器
    /// </summary>
    private Microsoft.Extensions.Logging.ILogger Logger => Furion.App.GetService<Microsoft.Extensions.Logging.ILogger<OPCUAClient>>();

    /// <summary>
    /// 构造函数，初始化应用程序配置
    /// </summary>
    public OPCUAClient()
    {
        // Runs before any connection is possible. Certificate validation in Initialize blocks the
        // constructor synchronously.
        Initialize();
    }

    /// <summary>
    /// 初始化应用程序配置
    /// </summary>
    private void Initialize()
    {
        // 创建应用程序配置
        _appConfig = new ApplicationConfiguration()
        {
            ApplicationName = "OPC UA Client",
            ApplicationType = ApplicationType.Client,
            ClientConfiguration = new ClientConfiguration()
            {
                DefaultSessionTimeout = 60000,
                MinSubscriptionLifetime = 10000
            },
            TransportConfigurations = new TransportConfigurationCollection(),
            TransportQuotas = new TransportQuotas()
            {
                OperationTimeout = 15000,
                MaxStringLength = 1048576,
                MaxByteStringLength = 1048576,
                MaxArrayLength = 65535,
                MaxMessageSize = 4194304,
                MaxBufferSize = 65535,
                ChannelLifetime = 300000,
                SecurityTokenLifetime = 3600000
            },
            ServerConfiguration = new ServerConfiguration()
            {
                MaxSubscriptionCount = 100,
                MaxSessionCount = 100
            },
            SecurityConfiguration = new SecurityConfiguration()
            {
                ApplicationCertificate = new CertificateIdentifier()
                {
                    StoreType = "Directory",
                    StorePath = "OPC UA Client",
                    SubjectName = "OPC UA Client"
                },
                TrustedPeerCertificates = new CertificateTrustList()
                {
                    StoreType = "Directory",
                    StorePath = "OPC UA Client\\Trusted"
                },
                RejectedCertificateStore = new CertificateTrustList()
                {
                    StoreType = "Directory",
                    StorePath = "OPC UA Client\\Rejected"
                },
                AutoAcceptUntrustedCertificates = false
            }
        };


        // 验证应用程序配置
        _appConfig.Validate(ApplicationType.Client).GetAwaiter().GetResult();
    }



    /// <summary>
    /// 连接到 OPC UA 服务器
    /// </summary>
    /// <param name="username">用户名（可选）</param>
    /// <param name="password">密码（可选）</param>
    public async Task ConnectAsync(string username = null, string password = null)
    {
        // An existing connected session is kept as is, so the username and password passed in this
        // call are ignored in that case.
        if (IsConnected())
        {
            return;
        }

        // Releases any session that exists but is no longer connected, so the new session does not
        // run alongside a stale one.
        Disconnect();

        // The URL is read from configuration on every connect rather than cached.
        var serverUrl = Furion.App.GetConfig<string>("OpcUa:Url");
        try
        {
            Logger.LogWarning($"正在连接到服务器: {serverUrl}");

            // Stored before the session is created, so a later reconnect uses these credentials
            // even if this attempt fails.
            _username = username;
            _password = password;

            // 创建端点描述
            var endpointDescription = CoreClientUtils.SelectEndpoint(
                serverUrl,
                !string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password),
                15000);

            // 创建端点配置
            var endpointConfiguration = EndpointConfiguration.Create(_appConfig);
            // The endpoint is not tied to any endpoint collection (null), only to the selected
            // description and the client configuration.
            var endpoint = new ConfiguredEndpoint(
                null,
                endpointDescription,
                endpointConfiguration);

            // 创建会话
            IUserIdentity identity;
            // Anonymous login is used only when both values are empty. A username with a null
            // password still builds a username identity, and it also asks SelectEndpoint for a
            // secured endpoint.
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
            {
                identity = new UserIdentity();
            }
            else
            {
                identity = new UserIdentity(username, password);
            }

            // Arguments in order: do not update the endpoint before connecting, session name, a
            // 60000 ms requested session timeout, the chosen identity, and no preferred locales.
            _session = await Session.Create(
                _appConfig,
                endpoint,
                false,
                "OPC UA Client",
                60000,
                identity,
                null).ConfigureAwait(false);

            // 注册会话断开事件处理
            _session.KeepAlive += OnSessionKeepAlive;

            // These log lines are the first access to the new session's name, id and server
            // application name.
            Logger.LogWarning($"已连接到服务器: {_session.SessionName}");
            Logger.LogWarning($"会话ID: {_session.SessionId}");
            Logger.LogWarning($"服务器信息: {_session.Endpoint.Server.ApplicationName}");

            // 重新创建订阅（旧会话及其订阅已由 Disconnect 释放）
            if (_subscription != null && _subscribedNodeIds != null && _subscribedNodeIds.Any())
            {
                // Disconnect does not clear _subscription, so a non-null value here marks a
                // subscription that existed before this connect. It is rebuilt with the stored
                // node ids, callback, models and interval.
                await CreateSubscriptionInternalAsync(_subscribedNodeIds, _action, _models, _publishingInterval);
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning($"连接失败: {ex.Message}");
            // With a debugger attached, the failure is only logged and the method returns with no
            // session. Otherwise the exception reaches the caller.
            if (Debugger.IsAttached)
            {
                return;
            }
            else
            {
                throw;
            }
        }
    }

    /// <summary>
    /// 会话保持事件处理
    /// </summary>
    private void OnSessionKeepAlive(ISession sender, KeepAliveEventArgs e)
    {
        // A null status is treated as healthy. Only a status that is present and not good starts a
        // reconnect.
        if (e.Status != null && ServiceResult.IsNotGood(e.Status))
        {
            Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}] 检测到连接断开 (状态: {e.Status})，触发自动重连...");

            // 触发重连
            Task.Run(async () =>
            {
                // Runs on the thread pool so the keep-alive callback returns at once. The
                // exception is caught inside because nothing awaits this task.
                try
                {
                    await ReconnectAsync();
                }
                catch (Exception ex)
                {
                    Logger.LogWarning($"自动重连失败: {ex.Message}");
                }
            });
        }
    }

    /// <summary>
    /// 检查是否已连接
    /// </summary>
    public bool IsConnected()
    {
        // Both checks are needed: the session can be null after Disconnect, or present but no
        // longer connected.
        return _session != null && _session.Connected;
    }

    /// <summary>
    /// 自动重连方法
    /// </summary>
    private async Task<bool> ReconnectAsync()
    {
        // Bad keep-alives arrive repeatedly while the server is down. This flag makes only the
        // first one run the retry loop, and the later ones return false at once.
        if (_isReconnecting)
        {
            Logger.LogWarning("已在重连过程中，跳过本次重连");
            return false;
        }

        _isReconnecting = true;
        // Only the wait between attempts uses this token. Cancelling it ends the loop through the
        // OperationCanceledException handler.
        _reconnectCts = new CancellationTokenSource();

        try
        {
            Logger.LogWarning("开始重连到服务器:");

            // Trace for a server that stays down: attempt 1 fails, 5000 ms wait; attempt 2 fails,
            // 5000 ms wait; attempt 3 fails with no wait. The method then logs and returns false,
            // after about 10 seconds plus connection time.
            for (int retry = 1; retry <= MaxRetryCount; retry++)
            {
                try
                {
                    Logger.LogWarning($"重连尝试 {retry}/{MaxRetryCount}");

                    // 关闭旧会话
                    if (_session != null)
                    {
                        try
                        {
                            // Close is only attempted on a connected session, but Dispose always
                            // runs. Errors here are logged so that a broken old session cannot
                            // stop the new attempt.
                            if (_session.Connected)
                            {
                                _session.Close();
                            }
                            _session.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogWarning("清理旧会话时出错: " + ex.Message);
                        }
                        // Cleared before the new session is built, so IsConnected reports false if
                        // the creation below throws.
                        _session = null;
                    }

                    // 创建端点描述
                    var endpointDescription = CoreClientUtils.SelectEndpoint(
                        Furion.App.GetConfig<string>("OpcUa:Url"),
                        !string.IsNullOrEmpty(_username) || !string.IsNullOrEmpty(_password),
                        15000);

                    // 创建端点配置
                    var endpointConfiguration = EndpointConfiguration.Create(_appConfig);
                    var endpoint = new ConfiguredEndpoint(
                        null,
                        endpointDescription,
                        endpointConfiguration);

                    // 创建会话
                    IUserIdentity identity;
                    // The same rule as ConnectAsync: anonymous only when both stored credentials
                    // are empty.
                    if (string.IsNullOrEmpty(_username) && string.IsNullOrEmpty(_password))
                    {
                        identity = new UserIdentity();
                    }
                    else
                    {
                        identity = new UserIdentity(_username, _password);
                    }

                    // Same arguments as in ConnectAsync. KeepAlive is attached again below because
                    // each new session starts with no handlers.
                    _session = await Session.Create(
                        _appConfig,
                        endpoint,
                        false,
                        "OPC UA Client",
                        60000,
                        identity,
                        null).ConfigureAwait(false);

                    // 注册会话断开事件处理
                    _session.KeepAlive += OnSessionKeepAlive;

                    Logger.LogWarning($"重连成功: {_session.SessionName}");

                    // 重新创建订阅（如果之前有订阅）
                    if (_subscribedNodeIds != null && _subscribedNodeIds.Any())
                    {
                        // Unlike ConnectAsync, this only needs stored node ids, not an existing
                        // _subscription. The subscription is rebuilt on the new session with the
                        // stored callback and models.
                        Logger.LogWarning("重新创建订阅...");
                        await CreateSubscriptionInternalAsync(_subscribedNodeIds, _action, _models, _publishingInterval);
                    }

                    // Cleared here as well as in finally, so the flag is already false when the
                    // caller sees true.
                    _isReconnecting = false;
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogWarning($"重连尝试 {retry}/{MaxRetryCount} 失败: {ex.Message}");

                    // No wait follows the last attempt, so a full failure has two delays, not
                    // three.
                    if (retry < MaxRetryCount)
                    {
                        Logger.LogWarning($"等待 {RetryDelayMs}ms 后重试...");
                        // If the token is cancelled during this wait, the exception escapes the
                        // inner catch and is handled by the outer OperationCanceledException
                        // handler.
                        await Task.Delay(RetryDelayMs, _reconnectCts.Token);
                    }
                }
            }

            Logger.LogWarning($"重连失败，已达到最大重试次数 {MaxRetryCount}");
            return false;
        }
        catch (OperationCanceledException)
        {
            // A cancelled reconnect returns false like an exhausted one, so callers cannot tell
            // the two apart from the result.
            Logger.LogWarning("重连操作被取消");
            return false;
        }
        finally
        {
            // Runs on every exit, including the early success return, so the next bad keep-alive
            // can start a new reconnect and each token source is disposed once.
            _isReconnecting = false;
            _reconnectCts?.Dispose();
            _reconnectCts = null;
        }
    }

    /// <summary>
    /// 读取节点值
    /// </summary>
    public async Task<object> ReadNodeAsync(string nodeId)
    {
        try
        {
            Logger.LogWarning($"\n读取节点: {nodeId}");

            // The string is parsed as an OPC UA node id, for example "ns=2;s=Tag1". A malformed
            // string throws, and the catch below turns that into null.
            var nodeToRead = new NodeId(nodeId);
            var readValues = new ReadValueIdCollection
            {
                new ReadValueId
                {
                    NodeId = nodeToRead,
                    AttributeId = Attributes.Value
                }
            };

            // maxAge 0 asks the server for a current value instead of a cached one. Both server
            // and source timestamps are requested, though only the value is returned.
            var response = await _session.ReadAsync(
                null,
                0,
                TimestampsToReturn.Both,
                readValues,
                CancellationToken.None);

            // The DataValue's inner value is returned, not the DataValue, so status and timestamps
            // are lost. A null result can mean a bad status, an exception, or a value that is
            // itself null.
            if (response.Results.Count > 0 && StatusCode.IsGood(response.Results[0].StatusCode))
            {
                var value = response.Results[0].Value;
                Logger.LogWarning($"节点值: {value}");
                return value;
            }
            else
            {
                Logger.LogWarning($"读取失败: {response.Results[0].StatusCode}");
                return null;
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning($"读取节点失败: {ex.Message}");
            // Any failure becomes null, including a null _session before ConnectAsync has
            // succeeded.
            return null;
        }
    }

    /// <summary>
    /// 写入节点值
    /// </summary>
    public async Task<bool> WriteNodeAsync(string nodeId, object value)
    {
        try
        {
            Logger.LogWarning($"\n写入节点: {nodeId}, 值: {value}");

            var nodeToWrite = new NodeId(nodeId);
            // The value is sent as given, with no type conversion, so its .NET type must match the
            // node's data type for the server to accept it. Both timestamps are set to the
            // client's current UTC time.
            var writeValues = new WriteValueCollection
            {
                new WriteValue
                {
                    NodeId = nodeToWrite,
                    AttributeId = Attributes.Value,
                    Value = new DataValue
                    {
                        Value = value,
                        ServerTimestamp = DateTime.UtcNow,
                        SourceTimestamp = DateTime.UtcNow
                    }
                }
            };

            var response = await _session.WriteAsync(
                null,
                writeValues,
                CancellationToken.None);

            // Success requires a good status code for the single item. Any exception also makes
            // the method return false rather than throw.
            if (response.Results.Count > 0 && StatusCode.IsGood(response.Results[0]))
            {
                Logger.LogWarning("写入成功");
                return true;
            }
            else
            {
                Logger.LogWarning($"写入失败: {response.Results[0]}");
                return false;
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning($"写入节点失败: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// 读取多个节点
    /// </summary>
    public async Task<Dictionary<string, object>> ReadMultipleNodesAsync(List<string> nodeIds)
    {
        try
        {
            var readValues = new ReadValueIdCollection();
            // One read item per input id, in the same order, so results can be matched back by
            // index.
            foreach (var nodeId in nodeIds)
            {
                readValues.Add(new ReadValueId
                {
                    NodeId = new NodeId(nodeId),
                    AttributeId = Attributes.Value
                });
            }

            // All nodes are read in a single service call with the same options as ReadNodeAsync.
            var response = await _session.ReadAsync(
                null,
                0,
                TimestampsToReturn.Both,
                readValues,
                CancellationToken.None);

            var result = new Dictionary<string, object>();
            // OPC UA returns results in request order, so index i belongs to nodeIds[i]. Duplicate
            // ids are assigned to the same key, and the later result wins.
            for (int i = 0; i < nodeIds.Count; i++)
            {
                if (StatusCode.IsGood(response.Results[i].StatusCode))
                {
                    result[nodeIds[i]] = response.Results[i].Value;
                }
                else
                {
                    // Nodes with a bad status are left out of the dictionary, so a missing key
                    // means that node failed.
                    Logger.LogError($"{nodeIds[i]} 读取失败: {response.Results[i].StatusCode}");
                }
            }

            return result;
        }
        catch (Exception ex)
        {
            Logger.LogError($"批量读取失败: {ex.Message}", ex);
            // Unlike the single read and write, a failed batch read is rethrown to the caller.
            throw;
        }
    }

    /// <summary>
    /// 浏览节点
    /// </summary>
    public async Task BrowseNodeAsync(string nodeId)
    {
        try
        {
            Logger.LogWarning($"\n浏览节点: {nodeId}");

            var nodeToBrowse = new NodeId(nodeId);
            // Follows forward references and their subtypes, keeps only Object and Variable
            // targets, and requests every result field.
            var browseDescription = new BrowseDescription
            {
                NodeId = nodeToBrowse,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                ResultMask = (uint)BrowseResultMask.All
            };

            var response = await _session.BrowseAsync(
                null,
                null,
                0,
                new BrowseDescriptionCollection { browseDescription },
                CancellationToken.None);

            if (response.Results.Count > 0)
            {
                // Only the references returned by this single call for the first browse
                // description are logged. Nothing is returned to the caller.
                foreach (var reference in response.Results[0].References)
                {
                    Logger.LogWarning($"  - {reference.DisplayName} ({reference.NodeId})");
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the caller cannot tell a failed browse from an
            // empty one.
            Logger.LogWarning($"浏览节点失败: {ex.Message}");
        }
    }

    /// <summary>
    /// 内部方法：创建订阅（不包含重试逻辑）
    /// </summary>
    private async Task CreateSubscriptionInternalAsync(List<string> nodeIds, Action<string, object, List<OpcPointProcessConfigModel>> action, List<OpcPointProcessConfigModel> models, int publishingInterval)
    {
        // Both checks throw InvalidOperationException. Callers rely on the throw: the retry loop
        // in CreateSubscriptionAsync catches it, and ReconnectAsync's attempt catch logs it.
        if (_session == null)
        {
            throw new InvalidOperationException("会话未初始化，无法创建订阅");
        }

        if (!_session.Connected)
        {
            throw new InvalidOperationException("会话未连接，无法创建订阅");
        }

        Logger.LogWarning($"\n创建订阅，发布间隔: {publishingInterval}ms");

        // 创建订阅
        var subscription = new Subscription(_session.DefaultSubscription)
        {
            PublishingInterval = publishingInterval,
            KeepAliveCount = 10,
            LifetimeCount = 100,
            DisplayName = "OPC UA Subscription"
        };

        // 创建监控项
        var monitoredItems = new List<MonitoredItem>();
        foreach (var nodeId in nodeIds)
        {
            // Sampling uses the same interval as publishing. With a queue size of 1 and
            // DiscardOldest, only the latest value between publishes is kept; for example, three
            // changes within one 1000 ms interval deliver one notification.
            var item = new MonitoredItem
            {
                StartNodeId = new NodeId(nodeId),
                AttributeId = Attributes.Value,
                DisplayName = nodeId,
                SamplingInterval = publishingInterval,
                MonitoringMode = MonitoringMode.Reporting,
                QueueSize = 1,
                DiscardOldest = true
            };

            // The handler catches all its own exceptions so that a bad notification is logged
            // instead of escaping into the client library's notification processing.
            item.Notification += (MonitoredItem item, MonitoredItemNotificationEventArgs e) =>
            {
                Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}]值变化");
                try
                {
                    var notification = e.NotificationValue as MonitoredItemNotification;
                    if (notification != null)
                    {
                        var dataValue = notification.Value;

                        // 调用回调
                        if (StatusCode.IsGood(notification.Value.StatusCode))
                        {
                            // DisplayName was set to the node id string, so the callback receives
                            // the same id the caller subscribed with.
                            var capturedNodeId = item.DisplayName;
                            var capturedValue = dataValue.Value;

                            // 在新线程中处理回调，避免阻塞 OPC UA 通知线程
                            Task.Run(() =>
                            {
                                // Each change is handed to the thread pool separately, so
                                // callbacks for fast consecutive changes can run at the same time
                                // and finish out of order.
                                action?.Invoke(capturedNodeId, capturedValue, models);
                            });
                        }

                        // The logging below runs whether or not the status was good, so bad-status
                        // notifications are logged but never passed to the callback.
                        if (dataValue != null)
                        {
                            Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}] 节点 {item.DisplayName} 值改变: {dataValue.Value} (状态: {dataValue.StatusCode}, 时间: {dataValue.SourceTimestamp})");
                        }
                        else
                        {
                            Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}] 节点 {item.DisplayName} 收到通知，但 Value 为 null");
                        }
                    }
                    else
                    {
                        // 尝试直接作为 DataValue 访问
                        var dataValue = e.NotificationValue as DataValue;
                        // Handles a notification value that is a plain DataValue instead of a
                        // MonitoredItemNotification; in that case only a log line is written and
                        // the callback is not called.
                        if (dataValue != null)
                        {
                            Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}] 节点 {item.DisplayName} 值改变: {dataValue.Value} (状态: {dataValue.StatusCode}, 时间: {dataValue.SourceTimestamp})");
                        }
                        else
                        {
                            Logger.LogWarning($"[{DateTime.Now:HH:mm:ss.fff}] 节点 {item.DisplayName} 收到通知，但类型不是 MonitoredItemNotification 或 DataValue: {e.NotificationValue?.GetType().Name}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Passing ex as a second argument makes it a message format argument, not the
                    // logged exception.
                    Logger.LogError($"[{DateTime.Now:HH:mm:ss.fff}] 处理通知时出错: {ex.Message}", ex);
                }
            };

            monitoredItems.Add(item);
        }

        // 添加监控项到订阅
        _session.AddSubscription(subscription);
        // The subscription is attached to the session and filled with items before CreateAsync
        // creates it on the server together with its monitored items.
        subscription.AddItems(monitoredItems);
        await subscription.CreateAsync(CancellationToken.None);
        // Assigned only after CreateAsync succeeds, so a failed creation leaves the previous value
        // of _subscription in place.
        _subscription = subscription;
        Logger.LogWarning($"已创建订阅，监视 {monitoredItems.Count} 个节点");
    }

    /// <summary>
    /// 订阅值变化（支持自动重连）
    /// </summary>
    public async Task CreateSubscriptionAsync(List<string> nodeIds, Action<string, object, List<OpcPointProcessConfigModel>> action = null, List<OpcPointProcessConfigModel> models = null, int publishingInterval = 1000)
    {
        // Any existing subscription is cancelled first. If cancelling throws, the exception leaves
        // this method before the new settings are stored.
        if (_subscription != null)
        {
            Logger.LogWarning($"检测到已有订阅，先取消旧订阅");
            await CancelSubscriptionAsync();
        }
        
        // Duplicates are removed before storing, for example ["A","A","B"] becomes ["A","B"].
        // These stored ids are the ones used here and on every reconnect.
        _subscribedNodeIds = nodeIds.Distinct().ToList();
        _publishingInterval = publishingInterval;
        _action = action;
        // A copy of the list is kept for reconnects, so later changes to the caller's list do not
        // affect a rebuilt subscription.
        _models = models?.ToList();

        // 确保已连接
        await ConnectAsync();

        // 尝试创建订阅，最多重试 MaxRetryCount 次
        for (int retry = 1; retry <= MaxRetryCount; retry++)
        {
            // Each pass either creates the subscription on the live session or, if the session is
            // down, leaves it to ReconnectAsync, which rebuilds the subscription itself.
            try
            {
                // 检查连接状态
                if (!IsConnected())
                {
                    Logger.LogWarning($"连接已断开，尝试重连 (尝试 {retry}/{MaxRetryCount})");
                    // ReconnectAsync recreates the subscription from the fields set above, so a
                    // successful reconnect with a non-null _subscription needs no further work.
                    var reconnected = await ReconnectAsync();
                    if (reconnected && _subscription != null)
                    {
                        Logger.LogWarning("创建订阅成功");
                        break;
                    }
                    if (!reconnected)
                    {
                        Logger.LogWarning("重连失败，继续尝试创建订阅");
                    }
                    // This path skips the 5000 ms delay. If all three passes take it, the loop
                    // ends without an exception.
                    continue;
                }

                Logger.LogWarning($"创建订阅尝试 {retry}/{MaxRetryCount}");
                // The attempt uses the de-duplicated stored ids but the callback and models passed
                // to this call.
                await CreateSubscriptionInternalAsync(_subscribedNodeIds, action, models, publishingInterval);
                Logger.LogWarning("创建订阅成功");
                break;
            }
            catch (Exception ex)
            {
                Logger.LogError($"创建订阅尝试 {retry}/{MaxRetryCount} 失败: {ex.Message}");

                // Failures on the first two attempts wait 5000 ms and try again. The third failure
                // is rethrown to the caller.
                if (retry < MaxRetryCount)
                {
                    Logger.LogWarning($"等待 {RetryDelayMs}ms 后重试...");
                    await Task.Delay(RetryDelayMs);
                }
                else
                {
                    Logger.LogError($"创建订阅失败，已达到最大重试次数 {MaxRetryCount}");
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// 取消订阅
    /// </summary>
    public async Task CancelSubscriptionAsync()
    {
        // Calling this with no subscription only logs, so it can be called more than once.
        if (_subscription == null)
        {
            Logger.LogWarning("没有活动的订阅需要取消");
            return;
        }

        try
        {
            Logger.LogWarning($"\n正在取消订阅: {_subscription.DisplayName}");

            // The server-side delete and removal from the session are only attempted while
            // connected. The local cleanup below happens either way.
            if (_session != null && _session.Connected)
            {
                // 删除订阅
                await _subscription.DeleteAsync(true, CancellationToken.None);
                // 从会话中移除订阅
                await _session.RemoveSubscriptionAsync(_subscription);
            }

            // The local object is disposed even when the server could not be reached, so it cannot
            // be reused.
            _subscription.Dispose();
            _subscription = null;
            // Clearing the node ids stops ConnectAsync and ReconnectAsync from rebuilding this
            // subscription later.
            _subscribedNodeIds = null;

            Logger.LogWarning("订阅已取消");
        }
        catch (Exception ex)
        {
            Logger.LogError($"取消订阅时出错: {ex.Message}", ex);
            // 即使出错，也清理本地引用
            _subscription = null;
            // On failure the references are cleared without disposing the subscription, and the
            // error still reaches the caller.
            _subscribedNodeIds = null;
            throw;
        }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void Disconnect()
    {
        // Does nothing when there is no session. _subscription and the stored node ids are kept,
        // which lets a later ConnectAsync rebuild the subscription.
        if (_session != null)
        {
            // 取消事件订阅
            _session.KeepAlive -= OnSessionKeepAlive;

            // Close is only called on a connected session. Detaching OnSessionKeepAlive beforehand
            // means later keep-alive events from this session no longer reach it, so a deliberate
            // disconnect does not start the reconnect loop.
            if (_session.Connected)
            {
                Logger.LogWarning($"\n断开连接...");
                _session.Close();
            }
            // Dispose runs whether or not the session was connected, and the field is cleared so
            // IsConnected returns false.
            _session.Dispose();
            _session = null;
        }
    }
}
