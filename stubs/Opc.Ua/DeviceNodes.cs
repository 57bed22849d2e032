// Stand-in for Opc.Ua (the OPC UA device is not rebuilt): the values of the device's nodes, kept in memory; the program's start may preload them.
using System.Collections.Concurrent;

namespace Opc.Ua
{
    /// <summary>
    /// The device's node values by node id text ("ns=2;s=Line1.Temperature"). Reads of a session return them,
    /// writes keep them and report the change to the subscriptions. A node "A.B" is a child of "A"; a node
    /// without a dot in its name is a child of the Objects folder ("i=85").
    /// </summary>
    public static class DeviceNodes
    {
        static readonly ConcurrentDictionary<NodeId, DataValue> values = new();

        internal static event Action<NodeId, DataValue> Changed;

        public static void Set(string nodeId, object value) => Write(new NodeId(nodeId), value);

        public static bool TryGet(string nodeId, out object value)
        {
            var found = values.TryGetValue(new NodeId(nodeId), out var data);
            value = data?.Value;
            return found;
        }

        internal static DataValue Read(NodeId nodeId) =>
            values.TryGetValue(nodeId, out var data) ? data : new DataValue(null, StatusCodes.BadNodeIdUnknown) { ServerTimestamp = DateTime.UtcNow };

        internal static void Write(NodeId nodeId, object value)
        {
            var now = DateTime.UtcNow;
            var data = new DataValue(value, StatusCodes.Good) { SourceTimestamp = now, ServerTimestamp = now };
            var old = values.TryGetValue(nodeId, out var o) ? o : null;
            values[nodeId] = data;
            if (old == null || !Equals(old.Value, value)) Changed?.Invoke(nodeId, data);
        }

        /// <summary>The direct children of a node: stored nodes and the folders their names pass through.</summary>
        internal static IEnumerable<ReferenceDescription> Children(NodeId parent)
        {
            var parentText = parent.ToString();
            var prefix = parentText == "i=85" ? null : parentText + ".";
            return values.Keys.Select(u => u.ToString())
                .Select(text =>
                {
                    string rest;
                    if (prefix == null)
                    {
                        var nameAt = text.IndexOf(";s=", StringComparison.Ordinal);
                        rest = nameAt < 0 ? null : text[(nameAt + 3)..];
                        if (rest == null) return null;
                        var dot = rest.IndexOf('.');
                        return dot < 0 ? text : text[..(nameAt + 3 + dot)];
                    }
                    if (!text.StartsWith(prefix, StringComparison.Ordinal)) return null;
                    rest = text[prefix.Length..];
                    var next = rest.IndexOf('.');
                    return next < 0 ? text : prefix + rest[..next];
                })
                .Where(u => u != null).Distinct().OrderBy(u => u, StringComparer.Ordinal)
                .Select(text => new ReferenceDescription
                {
                    NodeId = new NodeId(text),
                    DisplayName = text[(Math.Max(text.LastIndexOf('.'), text.LastIndexOf('=')) + 1)..],
                    NodeClass = values.ContainsKey(new NodeId(text)) ? NodeClass.Variable : NodeClass.Object,
                });
        }
    }
}
