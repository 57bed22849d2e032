/*
 * Wraps one OPC UA client session for console use, logging each step and its outcome. The
 * constructor builds and validates the application configuration synchronously. ConnectAsync uses
 * that configuration to create the session that every read, write, browse and subscribe call
 * needs, so it must complete first, and Disconnect closes that session. Failures are handled
 * differently by method: the connect and batch-read paths log and rethrow, the single read and
 * write return null or false, and browse and subscribe log and continue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Opc.Ua;
using Opc.Ua.Client;

namespace OpcDemo
{
    /// <summary>
    /// OPC UA 客户端封装
    /// </summary>
    public class OPCUAClient
    {
        /// <summary>
        /// Null until ConnectAsync succeeds; the node operations dereference it with the
        /// null-forgiving operator, so they depend on a prior successful connect.
        /// </summary>
        private Session? _session;
        /// <summary>
        /// Built once in the constructor and reused by ConnectAsync both for the endpoint
        /// configuration and for Session.Create.
        /// </summary>
        private ApplicationConfiguration? _appConfig;

        public OPCUAClient()
        {
            // Runs synchronously, so construction blocks until validation finishes, and a
            // validation exception escapes the constructor.
            Initialize();
        }

        /// <summary>
        /// 初始化应用程序配置
        /// </summary>
        private void Initialize()
        {
            // Durations are in milliseconds: the session timeout is 60000 (60 s), operations 15000
            // (15 s), channel lifetime 300000 (5 min) and security tokens 3600000 (1 h). The
            // string and byte-string limits are 1048576 bytes (1 MiB) and messages are capped at
            // 4194304 (4 MiB). The certificate stores are directory stores at relative paths, and
            // untrusted server certificates are not accepted automatically.
            _appConfig = new ApplicationConfiguration
            {
                ApplicationName = "OPC UA Demo Client",
                ApplicationType = ApplicationType.Client,
                ClientConfiguration = new ClientConfiguration
                {
                    DefaultSessionTimeout = 60000,
                    MinSubscriptionLifetime = 10000
                },
                TransportConfigurations = new TransportConfigurationCollection(),
                TransportQuotas = new TransportQuotas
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
                ServerConfiguration = new ServerConfiguration
                {
                    MaxSubscriptionCount = 100,
                    MaxSessionCount = 100
                },
                SecurityConfiguration = new SecurityConfiguration
                {
                    ApplicationCertificate = new CertificateIdentifier
                    {
                        StoreType = "Directory",
                        StorePath = "OPC UA Demo Client",
                        SubjectName = "OPC UA Demo Client"
                    },
                    TrustedPeerCertificates = new CertificateTrustList
                    {
                        StoreType = "Directory",
                        StorePath = "OPC UA Demo Client\\Trusted"
                    },
                    RejectedCertificateStore = new CertificateTrustList
                    {
                        StoreType = "Directory",
                        StorePath = "OPC UA Demo Client\\Rejected"
                    },
                    AutoAcceptUntrustedCertificates = false
                }
            };

            // The constructor cannot await, so the validation task is waited on here; GetResult
            // rethrows the original exception rather than an AggregateException.
            _appConfig.Validate(ApplicationType.Client).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 连接到 OPC UA 服务器
        /// </summary>
        public async Task ConnectAsync(string serverUrl, string? username = null, string? password = null)
        {
            // Any failure is logged and rethrown, so the caller still sees it and _session keeps
            // whatever it held before.
            try
            {
                // A secured endpoint is requested whenever either credential is non-empty, with
                // 15000 ms allowed for endpoint discovery.
                Console.WriteLine($"正在连接到服务器: {serverUrl}");

                // 选择端点
                var endpoint = CoreClientUtils.SelectEndpoint(serverUrl, !string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password), 15000);

                // 创建端点配置
                var endpointConfiguration = EndpointConfiguration.Create(_appConfig);
                // Pairs the discovered endpoint description with settings derived from _appConfig;
                // the null means it belongs to no endpoint collection.
                var configuredEndpoint = new ConfiguredEndpoint(null, endpoint, endpointConfiguration);

                // 创建用户身份
                IUserIdentity identity;
                // Anonymous identity only when both credentials are empty; supplying just one,
                // such as username "op" with a null password, still builds a username identity.
                if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                {
                    identity = new UserIdentity();
                }
                else
                {
                    identity = new UserIdentity(username, password);
                }

                // 创建会话
                _session = (Session)await Session.Create(
                    _appConfig,
                    configuredEndpoint,
                    false,
                    "OPC UA Demo Client",
                    60000,
                    identity,
                    null).ConfigureAwait(false);

                // Reached only after Session.Create returned, with no pre-connect endpoint update,
                // a 60000 ms session timeout and no preferred locales.
                Console.WriteLine($"已连接到服务器: {_session.SessionName}");
                Console.WriteLine($"会话ID: {_session.SessionId}");
                Console.WriteLine($"服务器信息: {_session.Endpoint.Server.ApplicationName}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"连接失败: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// 读取单个节点的值
        /// </summary>
        public async Task<object?> ReadNodeAsync(string nodeId)
        {
            try
            {
                Console.WriteLine($"\n读取节点: {nodeId}");

                // A malformed id string throws here, and the catch below turns that into a null
                // result.
                var nodeIdObj = new NodeId(nodeId);
                var readValueIds = new ReadValueIdCollection
                {
                    new ReadValueId
                    {
                        NodeId = nodeIdObj,
                        AttributeId = Attributes.Value
                    }
                };

                // A maxAge of 0 asks the server for a fresh value instead of a cached one, and
                // source and server timestamps are both requested.
                var response = await _session!.ReadAsync(
                    null,
                    0,
                    TimestampsToReturn.Both,
                    readValueIds,
                    System.Threading.CancellationToken.None);

                // Exactly one id was requested, so only the first result is inspected.
                if (response.Results.Count > 0 && StatusCode.IsGood(response.Results[0].StatusCode))
                {
                    var value = response.Results[0].Value;
                    Console.WriteLine($"节点值: {value}");
                    // Null is also returned for a bad status or an exception, so a good read whose
                    // value is null looks the same to the caller.
                    return value;
                }
                else
                {
                    // An empty Results collection makes this index throw, and the catch turns that
                    // into a null return.
                    Console.WriteLine($"读取失败: {response.Results[0].StatusCode}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"读取节点失败: {ex.Message}");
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
                Console.WriteLine($"\n写入节点: {nodeId}, 值: {value}");

                var nodeIdObj = new NodeId(nodeId);
                var writeValues = new WriteValueCollection
                {
                    new WriteValue
                    {
                        // Both timestamps come from the local clock in UTC at the moment the
                        // request is built.
                        NodeId = nodeIdObj,
                        AttributeId = Attributes.Value,
                        Value = new DataValue
                        {
                            Value = value,
                            ServerTimestamp = DateTime.UtcNow,
                            SourceTimestamp = DateTime.UtcNow
                        }
                    }
                };

                // Write results are plain status codes, so Results[0] is compared directly instead
                // of through a StatusCode property as in the reads.
                var response = await _session!.WriteAsync(
                    null,
                    writeValues,
                    System.Threading.CancellationToken.None);

                if (response.Results.Count > 0 && StatusCode.IsGood(response.Results[0]))
                {
                    Console.WriteLine("写入成功");
                    return true;
                }
                else
                {
                    Console.WriteLine($"写入失败: {response.Results[0]}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"写入节点失败: {ex.Message}");
                // Exceptions, including a malformed node id, are reported as false rather than
                // rethrown.
                return false;
            }
        }

        /// <summary>
        /// 读取多个节点的值
        /// </summary>
        public async Task<Dictionary<string, object?>> ReadMultipleNodesAsync(List<string> nodeIds)
        {
            try
            {
                Console.WriteLine($"\n批量读取 {nodeIds.Count} 个节点");

                // Request order matches nodeIds, which the loop below relies on to pair each
                // result with its id by index.
                var readValueIds = new ReadValueIdCollection();
                foreach (var nodeId in nodeIds)
                {
                    readValueIds.Add(new ReadValueId
                    {
                        NodeId = new NodeId(nodeId),
                        AttributeId = Attributes.Value
                    });
                }

                var response = await _session!.ReadAsync(
                    null,
                    0,
                    TimestampsToReturn.Both,
                    readValueIds,
                    System.Threading.CancellationToken.None);

                var results = new Dictionary<string, object?>();
                // Failed nodes are left out of the dictionary, and a repeated id keeps the last
                // good value. For example, reading ["a","b"] where b returns a bad status yields
                // {a: value}, so callers test ContainsKey.
                for (int i = 0; i < nodeIds.Count; i++)
                {
                    if (StatusCode.IsGood(response.Results[i].StatusCode))
                    {
                        results[nodeIds[i]] = response.Results[i].Value;
                        Console.WriteLine($"{nodeIds[i]} = {response.Results[i].Value}");
                    }
                    else
                    {
                        Console.WriteLine($"{nodeIds[i]} 读取失败: {response.Results[i].StatusCode}");
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"批量读取失败: {ex.Message}");
                // Unlike ReadNodeAsync, failures here propagate to the caller.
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
                Console.WriteLine($"\n浏览节点: {nodeId}");

                var nodeIdObj = new NodeId(nodeId);
                var browseDescription = new BrowseDescription
                {
                    NodeId = nodeIdObj,
                    BrowseDirection = BrowseDirection.Forward,
                    IncludeSubtypes = true,
                    NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                    ResultMask = (uint)(BrowseResultMask.All)
                };

                // No view, and 0 leaves the per-node reference limit to the server. Continuation
                // points are not followed, so only the first batch of references is printed.
                var response = await _session!.BrowseAsync(
                    null,
                    null,
                    0,
                    new BrowseDescriptionCollection { browseDescription },
                    System.Threading.CancellationToken.None);

                if (response.Results.Count > 0)
                {
                    foreach (var reference in response.Results[0].References)
                    {
                        // The target is an expanded node id, so it can show a namespace URI or
                        // server index.
                        Console.WriteLine($"  - {reference.DisplayName} ({reference.NodeId})");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"浏览节点失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 创建订阅（实时监控节点值变化）
        /// </summary>
        public async Task CreateSubscriptionAsync(List<string> nodeIds, int publishingInterval = 1000)
        {
            try
            {
                Console.WriteLine($"\n创建订阅，发布间隔: {publishingInterval}ms");

                // Copies the session's default subscription settings and then overrides them. At
                // the 1000 ms default, a keep-alive is sent after 10 quiet intervals (10 s), and
                // the lifetime of 100 intervals (100 s) stays above three keep-alive periods.
                var subscription = new Subscription(_session!.DefaultSubscription)
                {
                    PublishingInterval = publishingInterval,
                    KeepAliveCount = 10,
                    LifetimeCount = 100
                };

                // The subscription must belong to the session before Create, which sends the
                // create request through that session.
                _session.AddSubscription(subscription);
                subscription.Create();

                // 创建监视项
                var monitoredItems = new List<MonitoredItem>();
                foreach (var nodeId in nodeIds)
                {
                    // Sampling uses the same interval as publishing, so each publish carries at
                    // most about one sample per node.
                    var monitoredItem = new MonitoredItem
                    {
                        StartNodeId = new NodeId(nodeId),
                        AttributeId = Attributes.Value,
                        DisplayName = nodeId,
                        SamplingInterval = publishingInterval
                    };

                    // Only data-change values are printed; other notification types fail the
                    // pattern match and are ignored.
                    monitoredItem.Notification += (item, e) =>
                    {
                        if (e.NotificationValue is DataValue notification)
                        {
                            Console.WriteLine($"节点 {item.DisplayName} 值改变: {notification.Value} (时间: {notification.ServerTimestamp})");
                        }
                    };

                    monitoredItems.Add(monitoredItem);
                }

                // AddItems only queues the items locally, and ApplyChanges creates them on the
                // server.
                subscription.AddItems(monitoredItems);
                subscription.ApplyChanges();

                Console.WriteLine($"已创建订阅，监视 {monitoredItems.Count} 个节点");
            }
            catch (Exception ex)
            {
                // Errors are swallowed, and a subscription already added to the session stays
                // attached to it.
                Console.WriteLine($"创建订阅失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            // Does nothing when never connected or already disconnected; the field keeps its
            // reference after disposal.
            if (_session != null && _session.Connected)
            {
                Console.WriteLine("\n断开连接...");
                _session.Close();
                _session.Dispose();
            }
        }
    }
}
