// Stand-in for Opc.Ua.Client (the OPC UA device is not rebuilt): a session on the in-memory device (DeviceNodes) with read, write, browse and subscriptions.
namespace Opc.Ua.Client
{
    public static class CoreClientUtils
    {
        /// <summary>The endpoint of the url as given (opc.tcp://host:port/...).</summary>
        public static EndpointDescription SelectEndpoint(string discoveryUrl, bool useSecurity, int operationTimeout)
        {
            // No server is contacted here. The url is only checked for the opc.tcp scheme and
            // wrapped, and useSecurity and operationTimeout are ignored, whereas the real
            // SelectEndpoint asks the server for its endpoints and picks one.
            if (!Uri.TryCreate(discoveryUrl, UriKind.Absolute, out var uri) || uri.Scheme != "opc.tcp")
                throw new ServiceResultException(StatusCodes.BadConfigurationError, $"Not an OPC UA endpoint url: {discoveryUrl}");
            return new EndpointDescription { EndpointUrl = discoveryUrl, Server = new ApplicationDescription { ApplicationName = "In-memory OPC UA device" } };
        }
    }

    public class KeepAliveEventArgs : EventArgs
    {
        public KeepAliveEventArgs(ServiceResult status) => Status = status;
        public ServiceResult Status { get; }
    }

    public delegate void KeepAliveEventHandler(ISession session, KeepAliveEventArgs e);

    public interface ISession : IDisposable
    {
        bool Connected { get; }
        event KeepAliveEventHandler KeepAlive;
    }

    public class Session : ISession
    {
        readonly List<Subscription> subscriptions = new();

        Session(ConfiguredEndpoint endpoint, string sessionName)
        {
            Endpoint = endpoint;
            SessionName = sessionName;
        }

        public static Task<Session> Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect,
            string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales)
        {
            // Only the nulls are checked and nothing connects, so this never fails on an
            // unreachable address; updateBeforeConnect, sessionTimeout, identity and locales are
            // ignored.
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (endpoint?.Description?.EndpointUrl == null) throw new ArgumentNullException(nameof(endpoint));
            return Task.FromResult(new Session(endpoint, sessionName));
        }

        public ConfiguredEndpoint Endpoint { get; }
        public string SessionName { get; }
        public NodeId SessionId { get; } = new($"ns=1;g={Guid.NewGuid()}");
        public bool Connected { get; private set; } = true;
        public Subscription DefaultSubscription { get; } = new();

        /// <summary>The in-memory device is always reachable: no keep-alive failure is reported.</summary>
        public event KeepAliveEventHandler KeepAlive;

        void CheckConnected()
        {
            if (!Connected) throw new ServiceResultException(StatusCodes.BadNotConnected, "Session is closed");
        }

        public Task<ReadResponse> ReadAsync(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn,
            ReadValueIdCollection nodesToRead, CancellationToken ct)
        {
            CheckConnected();
            var response = new ReadResponse();
            foreach (var item in nodesToRead)
                response.Results.Add(item.AttributeId == Attributes.Value ? DeviceNodes.Read(item.NodeId) : new DataValue(null, StatusCodes.BadAttributeIdInvalid));
            return Task.FromResult(response);
        }

        public Task<WriteResponse> WriteAsync(RequestHeader requestHeader, WriteValueCollection nodesToWrite, CancellationToken ct)
        {
            CheckConnected();
            var response = new WriteResponse();
            foreach (var item in nodesToWrite)
            {
                if (item.AttributeId != Attributes.Value) { response.Results.Add(StatusCodes.BadAttributeIdInvalid); continue; }
                // An unknown node id is created by the write and still answered with Good, where a
                // real server answers BadNodeIdUnknown.
                DeviceNodes.Write(item.NodeId, item.Value?.Value);
                response.Results.Add(StatusCodes.Good);
            }
            return Task.FromResult(response);
        }

        public Task<BrowseResponse> BrowseAsync(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode,
            BrowseDescriptionCollection nodesToBrowse, CancellationToken ct)
        {
            CheckConnected();
            var response = new BrowseResponse();
            foreach (var item in nodesToBrowse)
            {
                var refs = item.BrowseDirection == BrowseDirection.Inverse ? [] : DeviceNodes.Children(item.NodeId)
                    .Where(u => item.NodeClassMask == 0 || ((uint)u.NodeClass & item.NodeClassMask) != 0);
                if (requestedMaxReferencesPerNode > 0) refs = refs.Take((int)requestedMaxReferencesPerNode);
                var result = new BrowseResult { StatusCode = StatusCodes.Good };
                result.References.AddRange(refs);
                response.Results.Add(result);
            }
            return Task.FromResult(response);
        }

        public bool AddSubscription(Subscription subscription)
        {
            if (subscriptions.Contains(subscription)) return false;
            subscription.Session = this;
            subscriptions.Add(subscription);
            return true;
        }

        public Task<bool> RemoveSubscriptionAsync(Subscription subscription)
        {
            subscription.Stop();
            return Task.FromResult(subscriptions.Remove(subscription));
        }

        public void Close()
        {
            foreach (var s in subscriptions) s.Stop();
            subscriptions.Clear();
            Connected = false;
        }

        public void Dispose() => Close();
    }

    public class Subscription : IDisposable
    {
        readonly List<MonitoredItem> items = new();
        readonly HashSet<MonitoredItem> started = new();
        bool created;

        public Subscription() { }

        /// <summary>A new subscription with the settings of the template.</summary>
        public Subscription(Subscription template)
        {
            if (template == null) return;
            PublishingInterval = template.PublishingInterval;
            KeepAliveCount = template.KeepAliveCount;
            LifetimeCount = template.LifetimeCount;
            DisplayName = template.DisplayName;
        }

        public int PublishingInterval { get; set; }
        public uint KeepAliveCount { get; set; }
        public uint LifetimeCount { get; set; }
        public string DisplayName { get; set; }
        public Session Session { get; internal set; }

        public void AddItems(IEnumerable<MonitoredItem> monitoredItems) => items.AddRange(monitoredItems);

        /// <summary>Starts reporting: each item first gets the current value of its node, then every change.</summary>
        public void Create()
        {
            if (Session == null) throw new InvalidOperationException("The subscription is not added to a session");
            if (created) return;
            created = true;
            DeviceNodes.Changed += OnChanged;
            ApplyChanges();
        }

        public Task CreateAsync(CancellationToken ct = default)
        {
            Create();
            return Task.CompletedTask;
        }

        /// <summary>Items added after Create start reporting here, with the current value first.</summary>
        public void ApplyChanges()
        {
            if (!created) return;
            foreach (var item in items.Where(u => !started.Contains(u)).ToList())
            {
                started.Add(item);
                var current = DeviceNodes.Read(item.StartNodeId);
                if (StatusCode.IsGood(current.StatusCode)) item.Report(current);
            }
        }

        /// <summary>
        /// Changes are reported at once, on the thread that wrote the value. Publishing and
        /// sampling intervals, queue size and DiscardOldest have no effect here, unlike a real
        /// subscription, which delivers notifications in publish cycles.
        /// </summary>
        void OnChanged(NodeId nodeId, DataValue value)
        {
            foreach (var item in items.Where(u => started.Contains(u) && u.StartNodeId.Equals(nodeId) && u.MonitoringMode == MonitoringMode.Reporting).ToList())
                item.Report(value);
        }

        internal void Stop()
        {
            if (!created) return;
            created = false;
            started.Clear();
            DeviceNodes.Changed -= OnChanged;
        }

        public Task DeleteAsync(bool silent, CancellationToken ct = default)
        {
            Stop();
            return Task.CompletedTask;
        }

        public void Dispose() => Stop();
    }

    public class MonitoredItemNotificationEventArgs : EventArgs
    {
        public MonitoredItemNotificationEventArgs(object notificationValue) => NotificationValue = notificationValue;
        public object NotificationValue { get; }
    }

    public delegate void MonitoredItemNotificationEventHandler(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e);

    public class MonitoredItem
    {
        public NodeId StartNodeId { get; set; }
        public uint AttributeId { get; set; } = Attributes.Value;
        public string DisplayName { get; set; }
        public int SamplingInterval { get; set; }
        public MonitoringMode MonitoringMode { get; set; } = MonitoringMode.Reporting;
        public uint QueueSize { get; set; } = 1;
        public bool DiscardOldest { get; set; } = true;

        public event MonitoredItemNotificationEventHandler Notification;

        internal void Report(DataValue value) =>
            Notification?.Invoke(this, new MonitoredItemNotificationEventArgs(new MonitoredItemNotification { Value = value }));
    }
}
