// Stand-in for Opc.Ua (OPC UA stack; the device is not rebuilt): node ids, status codes, data values and the service request/response types.
namespace Opc.Ua
{
    public static class Attributes
    {
        public const uint Value = 13;
    }

    public static class StatusCodes
    {
        public const uint Good = 0;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadConfigurationError = 0x80890000;
        public const uint BadNotConnected = 0x808A0000;
    }

    public struct StatusCode
    {
        public StatusCode(uint code) => Code = code;
        public uint Code { get; }
        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;
        public static bool IsBad(StatusCode code) => (code.Code & 0x80000000) != 0;
        public static implicit operator StatusCode(uint code) => new(code);
        public override string ToString() => IsGood(this) ? "Good" : $"Bad (0x{Code:X8})";
    }

    public class ServiceResult
    {
        public ServiceResult(StatusCode code) => StatusCode = code;
        public StatusCode StatusCode { get; }
        public static bool IsNotGood(ServiceResult result) => result != null && !StatusCode.IsGood(result.StatusCode);
        public override string ToString() => StatusCode.ToString();
    }

    public class ServiceResultException : Exception
    {
        public ServiceResultException(uint statusCode, string message) : base(message) => StatusCode = statusCode;
        public uint StatusCode { get; }
    }

    /// <summary>A node id as text ("ns=2;s=Tank.Level", "i=85"); "ns=0;" is dropped, so equal ids have equal text.</summary>
    public class NodeId : IEquatable<NodeId>
    {
        readonly string text;

        public NodeId(string text)
        {
            // After the blank check the trimmed text is kept without any check of its format,
            // unlike the library's NodeId, which holds a namespace index and an identifier and
            // compares those rather than text.
            if (string.IsNullOrWhiteSpace(text)) throw new ArgumentException("Empty node id", nameof(text));
            text = text.Trim();
            this.text = text.StartsWith("ns=0;", StringComparison.Ordinal) ? text[5..] : text;
        }

        public override string ToString() => text;
        public bool Equals(NodeId other) => other != null && other.text == text;
        public override bool Equals(object obj) => Equals(obj as NodeId);
        public override int GetHashCode() => text.GetHashCode();
    }

    public class DataValue
    {
        public DataValue() { }
        public DataValue(object value, StatusCode statusCode) { Value = value; StatusCode = statusCode; }
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
        public DateTime SourceTimestamp { get; set; }
        public DateTime ServerTimestamp { get; set; }
    }

    public enum TimestampsToReturn { Source = 0, Server = 1, Both = 2, Neither = 3 }

    public enum BrowseDirection { Forward = 0, Inverse = 1, Both = 2 }

    [Flags]
    public enum NodeClass { Unspecified = 0, Object = 1, Variable = 2, Method = 4, ObjectType = 8, VariableType = 16, ReferenceType = 32, DataType = 64, View = 128 }

    [Flags]
    public enum BrowseResultMask { None = 0, ReferenceTypeId = 1, IsForward = 2, NodeClass = 4, BrowseName = 8, DisplayName = 16, TypeDefinition = 32, All = 63 }

    public enum MonitoringMode { Disabled = 0, Sampling = 1, Reporting = 2 }

    public class RequestHeader { }

    public class ViewDescription { }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
    }

    public class WriteValue
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public DataValue Value { get; set; }
    }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
    }

    public class ReferenceDescription
    {
        public NodeId NodeId { get; set; }
        /// <summary>
        /// DisplayName is a plain string here, while the library's ReferenceDescription uses
        /// LocalizedText for it and an ExpandedNodeId for NodeId.
        /// </summary>
        public string DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
    }

    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new();
    }

    public class ReadValueIdCollection : List<ReadValueId> { }
    public class WriteValueCollection : List<WriteValue> { }
    public class BrowseDescriptionCollection : List<BrowseDescription> { }
    public class DataValueCollection : List<DataValue> { }
    public class StatusCodeCollection : List<StatusCode> { }
    public class BrowseResultCollection : List<BrowseResult> { }
    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }

    public class ReadResponse
    {
        public DataValueCollection Results { get; set; } = new();
    }

    public class WriteResponse
    {
        public StatusCodeCollection Results { get; set; } = new();
    }

    public class BrowseResponse
    {
        public BrowseResultCollection Results { get; set; } = new();
    }

    /// <summary>A change reported by a monitored item.</summary>
    public class MonitoredItemNotification
    {
        public DataValue Value { get; set; }
    }
}
