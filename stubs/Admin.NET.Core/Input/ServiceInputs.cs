// Stand-in for Admin.NET.Core: the inputs of the framework services (parameters, dictionaries, files).
namespace Admin.NET.Core.Service;

/// <summary>Dictionary type by code.</summary>
public class GetDataDictTypeInput
{
    [Required(ErrorMessage = "字典类型编码不能为空")]
    public string Code { get; set; }
}

/// <summary>Page of system parameters by name, code and group code.</summary>
public class PageConfigInput : BasePageInput
{
    public string Name { get; set; }
    public string Code { get; set; }
    public string GroupCode { get; set; }
}

/// <summary>Page of dictionary types by code and name.</summary>
public class PageDictTypeInput : BasePageInput
{
    public string Code { get; set; }
    public string Name { get; set; }
}

/// <summary>Page of the values of a dictionary type by code and value.</summary>
public class PageDictDataInput : BasePageInput
{
    public long DictTypeId { get; set; }
    public string Code { get; set; }
    public string Value { get; set; }
}

/// <summary>A file to upload.</summary>
public class UploadFileInput
{
    [Required]
    public IFormFile File { get; set; }

    /// <summary>File category.</summary>
    public string FileType { get; set; }

    /// <summary>Whether the file is public.</summary>
    public bool IsPublic { get; set; }

    /// <summary>Business row the file belongs to.</summary>
    public long? DataId { get; set; }
}

/// <summary>A file to upload, as Base64.</summary>
public class UploadFileFromBase64Input
{
    [Required]
    public string FileDataBase64 { get; set; }

    public string ContentType { get; set; }

    public string FileName { get; set; }

    public string Path { get; set; }
}
