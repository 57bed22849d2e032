// Stand-in for Opc.Ua (OPC UA stack; the device is not rebuilt): the application and certificate configuration, kept as plain data.
namespace Opc.Ua
{
    public enum ApplicationType { Server = 0, Client = 1, ClientAndServer = 2, DiscoveryServer = 3 }

    public class ApplicationConfiguration
    {
        public string ApplicationName { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public ClientConfiguration ClientConfiguration { get; set; }
        public ServerConfiguration ServerConfiguration { get; set; }
        public TransportConfigurationCollection TransportConfigurations { get; set; }
        public TransportQuotas TransportQuotas { get; set; }
        public SecurityConfiguration SecurityConfiguration { get; set; }

        /// <summary>Checks that the parts a client needs are there.</summary>
        public Task Validate(ApplicationType applicationType)
        {
            // Only these three parts are checked here; no certificate is loaded or created and no
            // store is opened, unlike the real Validate.
            if (string.IsNullOrEmpty(ApplicationName)) throw new ServiceResultException(StatusCodes.BadConfigurationError, "ApplicationName is missing");
            if (SecurityConfiguration?.ApplicationCertificate == null) throw new ServiceResultException(StatusCodes.BadConfigurationError, "SecurityConfiguration.ApplicationCertificate is missing");
            if (applicationType != ApplicationType.Server && ClientConfiguration == null) throw new ServiceResultException(StatusCodes.BadConfigurationError, "ClientConfiguration is missing");
            ApplicationType = applicationType;
            return Task.CompletedTask;
        }
    }

    public class ClientConfiguration
    {
        public int DefaultSessionTimeout { get; set; }
        public int MinSubscriptionLifetime { get; set; }
    }

    public class ServerConfiguration
    {
        public int MaxSubscriptionCount { get; set; }
        public int MaxSessionCount { get; set; }
    }

    public class TransportConfiguration
    {
        public string UriScheme { get; set; }
    }

    public class TransportConfigurationCollection : List<TransportConfiguration> { }

    public class TransportQuotas
    {
        public int OperationTimeout { get; set; }
        public int MaxStringLength { get; set; }
        public int MaxByteStringLength { get; set; }
        public int MaxArrayLength { get; set; }
        public int MaxMessageSize { get; set; }
        public int MaxBufferSize { get; set; }
        public int ChannelLifetime { get; set; }
        public int SecurityTokenLifetime { get; set; }
    }

    public class SecurityConfiguration
    {
        public CertificateIdentifier ApplicationCertificate { get; set; }
        public CertificateTrustList TrustedPeerCertificates { get; set; }
        public CertificateTrustList RejectedCertificateStore { get; set; }
        public bool AutoAcceptUntrustedCertificates { get; set; }
    }

    public class CertificateIdentifier
    {
        public string StoreType { get; set; }
        public string StorePath { get; set; }
        public string SubjectName { get; set; }
    }

    public class CertificateTrustList
    {
        public string StoreType { get; set; }
        public string StorePath { get; set; }
    }

    /// <summary>Where a client connects: the endpoint as selected.</summary>
    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public ApplicationDescription Server { get; set; }
    }

    public class ApplicationDescription
    {
        public string ApplicationName { get; set; }
    }

    public class EndpointConfiguration
    {
        public int OperationTimeout { get; set; }

        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration) =>
            new() { OperationTimeout = applicationConfiguration?.TransportQuotas?.OperationTimeout ?? 120000 };
    }

    public class ConfiguredEndpointCollection : List<ConfiguredEndpoint> { }

    public class ConfiguredEndpoint
    {
        public ConfiguredEndpoint(ConfiguredEndpointCollection collection, EndpointDescription description, EndpointConfiguration configuration)
        {
            // The collection argument is ignored.
            Description = description;
            Configuration = configuration;
        }

        public EndpointDescription Description { get; }
        public EndpointConfiguration Configuration { get; }
        public ApplicationDescription Server => Description?.Server;
    }

    public interface IUserIdentity
    {
        string DisplayName { get; }
    }

    public class UserIdentity : IUserIdentity
    {
        public UserIdentity() => DisplayName = "Anonymous";
        /// <summary>
        /// The password is dropped and only the name is kept; the real UserIdentity builds a
        /// user-name token that carries the password.
        /// </summary>
        public UserIdentity(string username, string password) => DisplayName = username;
        public string DisplayName { get; }
    }
}
