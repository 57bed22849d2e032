// Stand-in for OnceMi.AspNetCore.OSS (cloud object storage, not rebuilt): every provider keeps the objects in a local folder, RootFolder/<bucket>/<object name>.
namespace OnceMi.AspNetCore.OSS
{
    public enum OSSProvider
    {
        Invalid = 0,
        Minio = 1,
        Aliyun = 2,
    }

    /// <summary>The storage settings (appsettings section of the program's choice).</summary>
    public class OSSProviderOptions
    {
        public OSSProvider Provider { get; set; }
        public string Endpoint { get; set; }
        public string Bucket { get; set; }
        public bool IsEnable { get; set; }
        public bool IsEnableHttps { get; set; }
    }

    public interface IOSSService
    {
        Task<bool> PutObjectAsync(string bucketName, string objectName, Stream data);
    }

    public interface IOSSServiceFactory
    {
        IOSSService Create(string name);
    }

    public class OSSServiceFactory : IOSSServiceFactory
    {
        /// <summary>Folder that holds the buckets; by default "oss" beside the program.</summary>
        public static string RootFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "oss");

        /// <summary>The storage of a provider named as in <see cref="OSSProvider"/>.</summary>
        public IOSSService Create(string name)
        {
            if (!Enum.TryParse<OSSProvider>(name, true, out var provider) || provider == OSSProvider.Invalid)
                throw new ArgumentException($"Unknown OSS provider: {name}", nameof(name));
            return new LocalOSSService(RootFolder);
        }
    }

    public class LocalOSSService(string rootFolder) : IOSSService
    {
        public async Task<bool> PutObjectAsync(string bucketName, string objectName, Stream data)
        {
            if (string.IsNullOrWhiteSpace(bucketName)) throw new ArgumentException("Bucket name is empty", nameof(bucketName));
            var path = Path.Combine(rootFolder, bucketName, objectName.TrimStart('/', '\\'));
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            await using var file = File.Create(path);
            await data.CopyToAsync(file);
            return true;
        }
    }
}
