// Stand-in for Admin.NET.Core: the store's settings, bound from the "DbConnection" section of appsettings.
namespace Admin.NET.Core;

/// <summary>Store settings: one connection config a database.</summary>
public sealed class DbConnectionOptions
{
    /// <summary>Print each SQL statement to the console.</summary>
    public bool EnableConsoleSql { get; set; }

    public List<DbConnectionConfig> ConnectionConfigs { get; set; } = new();
}

/// <summary>One database: SqlSugar's connection config plus what to do with it at start.</summary>
public sealed class DbConnectionConfig : ConnectionConfig
{
    public DbSettings DbSettings { get; set; } = new();

    public TableSettings TableSettings { get; set; } = new();

    public SeedSettings SeedSettings { get; set; } = new();
}

public sealed class DbSettings
{
    /// <summary>Create the tables and write the seed rows at start.</summary>
    public bool EnableInitDb { get; set; }
}

public sealed class TableSettings
{
    /// <summary>Create the entity tables.</summary>
    public bool EnableInitTable { get; set; } = true;
}

public sealed class SeedSettings
{
    /// <summary>Write the seed rows.</summary>
    public bool EnableInitSeed { get; set; } = true;
}

/// <summary>Upload settings ("Upload" section).</summary>
public sealed class UploadOptions
{
    /// <summary>Folder under wwwroot; {format} parts are filled with the date.</summary>
    public string Path { get; set; } = "upload/{yyyy}/{MM}/{dd}";

    /// <summary>Largest file in KB.</summary>
    public long MaxSize { get; set; } = 51200;

    /// <summary>Content types allowed.</summary>
    public List<string> ContentType { get; set; } = new();

    /// <summary>Keep the file's MD5.</summary>
    public bool EnableMd5 { get; set; }
}
