// Stand-in for Admin.NET.Core: keeps uploaded files on local disk under wwwroot, one SysFile row each.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;

namespace Admin.NET.Core.Service;

/// <summary>
/// Stores an upload on local disk under the web root as {id}{suffix}, in a folder whose {format}
/// parts take the current time, after checking its content type, size in KB and suffix, then
/// inserts its SysFile row; DeleteFile removes the disk file if present, then the row.
/// </summary>
public class SysFileService
{
    private readonly SqlSugarRepository<SysFile> _rep;
    private readonly UploadOptions _uploadOptions;
    private readonly IWebHostEnvironment _env;

    public SysFileService(SqlSugarRepository<SysFile> rep, IOptions<UploadOptions> uploadOptions, IWebHostEnvironment env)
    {
        _rep = rep;
        _uploadOptions = uploadOptions.Value;
        _env = env;
    }

    /// <summary>
    /// Saves the file as wwwroot/{path}/{id}{suffix} and records it; path defaults to UploadOptions.Path,
    /// and each {format} in it is filled with the current date (e.g. {yyyy}).
    /// </summary>
    public async Task<SysFile> UploadFile(UploadFileInput input, string targetPath = "")
    {
        var file = input.File ?? throw Oops.Oh(ErrorCodeEnum.D8000);
        if (_uploadOptions.ContentType.Count > 0 && !_uploadOptions.ContentType.Contains(file.ContentType))
            throw Oops.Oh(ErrorCodeEnum.D8001);
        var sizeKb = (long)(file.Length / 1024d);
        if (sizeKb > _uploadOptions.MaxSize) throw Oops.Oh(ErrorCodeEnum.D8002);
        var suffix = Path.GetExtension(file.FileName).ToLower();
        if (string.IsNullOrWhiteSpace(suffix)) throw Oops.Oh(ErrorCodeEnum.D8003);

        var path = string.IsNullOrWhiteSpace(targetPath) ? _uploadOptions.Path : targetPath;
        path = Regex.Replace(path, @"\{(.+?)\}", m => DateTime.Now.ToString(m.Groups[1].Value)).Trim('/');
        var sysFile = new SysFile
        {
            Id = YitIdHelper.NextId(),
            Provider = "",
            BucketName = "Local",
            FileName = Path.GetFileNameWithoutExtension(file.FileName),
            Suffix = suffix,
            SizeKb = sizeKb.ToString(),
            FilePath = path,
            FileType = input.FileType,
            IsPublic = input.IsPublic,
            DataId = input.DataId,
        };
        sysFile.Url = $"{CommonUtil.GetLocalhost()}/{path}/{sysFile.Id}{suffix}";

        var folder = Path.Combine(WebRoot(), path);
        Directory.CreateDirectory(folder);
        await using (var stream = File.Create(Path.Combine(folder, $"{sysFile.Id}{suffix}")))
            await file.CopyToAsync(stream);
        await _rep.InsertAsync(sysFile);
        return sysFile;
    }

    /// <summary>Deletes the file and its row.</summary>
    public async Task DeleteFile(BaseIdInput input)
    {
        var sysFile = await _rep.GetFirstAsync(u => u.Id == input.Id) ?? throw Oops.Oh(ErrorCodeEnum.D8000);
        var fullPath = Path.Combine(WebRoot(), sysFile.FilePath ?? "", $"{sysFile.Id}{sysFile.Suffix}");
        if (File.Exists(fullPath)) File.Delete(fullPath);
        await _rep.DeleteAsync(sysFile);
    }

    private string WebRoot() => _env.WebRootPath ?? Path.Combine(_env.ContentRootPath, "wwwroot");
}
