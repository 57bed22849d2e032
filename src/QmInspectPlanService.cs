/*
 * Serves inspection plan records through dynamic API routes: a filtered, paged list joined to
 * warehouse, inspection material category, material and supplier; an Excel export that flattens
 * plans into one row per joined entry; unit lookups; and image upload. Overrides of the base
 * service's hooks set the plan status as a plan is added, audited, unaudited or cancelled, and
 * after audit they copy the plan's inspection category onto its material. Image uploads run from
 * UploadImage through the two base64 overloads into UploadImgFile and HandleUploadImgFile. That
 * last method stores the bytes in object storage or under the web root and inserts a SysFile row.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.VirtualFileServer;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.IE.Core;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using OnceMi.AspNetCore.OSS;
using SqlSugar;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 检验方案管理 API
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmInspectPlan", Order = 100)]
public class QmInspectPlanService : StkBaseBillService<QmInspectPlan, QmInspectPlanInput, Dictionary<string, object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Upload limits read by HandleUploadImgFile: the MD5 switch, the default path template, the
    /// allowed content types and MaxSize, which is compared against the file size in whole
    /// kilobytes.
    /// </summary>
    private readonly UploadOptions _uploadOptions;
    private readonly OSSProviderOptions _OSSProviderOptions;
    /// <summary>
    /// Assigned only when object storage is enabled and null otherwise. HandleUploadImgFile touches
    /// it only inside its IsEnable branch, so both must keep checking the same flag.
    /// </summary>
    private readonly IOSSService _OSSService;
    public QmInspectPlanService(IServiceProvider serviceProvider,
                                SqlSugarRepository<QmInspectPlan> rep,
                                IOptions<UploadOptions> uploadOptions,
                                IOptions<OSSProviderOptions> oSSProviderOptions,
                                IOSSServiceFactory ossServiceFactory) : base(serviceProvider, rep)
    {
        // Options are read once here, so later configuration reloads do not reach an existing
        // instance.
        _uploadOptions = uploadOptions.Value;
        _OSSProviderOptions = oSSProviderOptions.Value;
        if (_OSSProviderOptions.IsEnable)
        {
            // The factory is keyed by the enum member's name; for example, OSSProvider.Minio
            // becomes "Minio".
            _OSSService = ossServiceFactory.Create(Enum.GetName(_OSSProviderOptions.Provider));
        }
    }



    /// <summary>
    /// 分页列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(QmInspectPlanInput input)
    {
        // Every join is a left join, so plans with no warehouse, category, material or supplier
        // still appear with nulls in those columns. Each filter applies only when its input value
        // is set, and text filters use Contains. MaterialIsNull accepts exactly "empty" or
        // "notEmpty" and tests the joined material number, so a MaterialId pointing to a missing
        // material counts as empty. Any other value adds no filter.
        return await Rep.Context
          .AddWarehouseFilter<QmInspectPlan>(ServiceProvider, u => u.WarehouseId)
          .Queryable<QmInspectPlan, BdWarehouse, BdInspectMaterialCategory, BdMaterial, BdSupplier>((t, t1, t2, t3, t4) => new JoinQueryInfos(
              JoinType.Left, t.WarehouseId == t1.Id,
              JoinType.Left, t.InspectMaterialCategoryId == t2.Id,
              JoinType.Left, t.MaterialId == t3.Id,
              JoinType.Left, t.SupplierId == t4.Id))
          .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t, t1, t2, t3, t4) => t.BillNo.Contains(input.BillNo))
          .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t, t1, t2, t3, t4) => t1.Number.Contains(input.WarehouseNumber))
          .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), (t, t1, t2, t3, t4) => t1.Name.Contains(input.WarehouseName))
          .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryNumber), (t, t1, t2, t3, t4) => t2.Number.Contains(input.InspectMaterialCategoryNumber))
          .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryName), (t, t1, t2, t3, t4) => t2.Name.Contains(input.InspectMaterialCategoryName))
          .WhereIF(input.DateBegin != null, (t, t1, t2, t3, t4) => t.Date >= input.DateBegin)
          .WhereIF(input.DateEnd != null, (t, t1, t2, t3, t4) => t.Date <= input.DateEnd)
          .WhereIF(input.Status != null, (t, t1, t2, t3, t4) => t.Status == input.Status)
          .WhereIF(!string.IsNullOrEmpty(input.Standard), (t, t1, t2, t3, t4) => t.Standard.Contains(input.Standard))
          .WhereIF(input.DataSource != null, (t, t1, t2, t3, t4) => t.DataSource == input.DataSource)
          .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t, t1, t2, t3, t4) => t3.Number.Contains(input.MaterialNumber))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, t1, t2, t3, t4) => t3.Name.Contains(input.MaterialName))
          .WhereIF(!string.IsNullOrEmpty(input.InspectionBasis), (t, t1, t2, t3, t4) => t.InspectionBasis.Contains(input.InspectionBasis))
          .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t, t1, t2, t3, t4) => t4.Number.Contains(input.SupplierNumber))
          .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t, t1, t2, t3, t4) => t4.Name.Contains(input.SupplierName))
          .WhereIF(!string.IsNullOrEmpty(input.VersionNumber), (t, t1, t2, t3, t4) => t.VersionNumber.Contains(input.VersionNumber))
          .WhereIF(!string.IsNullOrEmpty(input.Memo), (t, t1, t2, t3, t4) => t.Memo.Contains(input.Memo))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialIsNull) && input.MaterialIsNull == "empty", (t, t1, t2, t3, t4) => string.IsNullOrEmpty(t3.Number))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialIsNull) && input.MaterialIsNull == "notEmpty", (t, t1, t2, t3, t4) => !string.IsNullOrEmpty(t3.Number))
          .Select((t, t1, t2, t3, t4) => (object)new
          {
              // Joined numbers and names are renamed to match the input's filter names. Id, status
              // and audit fields come from the plan row itself.
              t.Id,
              t.BillNo,
              WarehouseNumber = t1.Number,
              WarehouseName = t1.Name,
              InspectMaterialCategoryNumber = t2.Number,
              InspectMaterialCategoryName = t2.Name,
              t.Date,
              t.Status,
              t.Standard,
              t.DataSource,
              MaterialNumber = t3.Number,
              MaterialName = t3.Name,
              t.InspectionBasis,
              SupplierNumber = t4.Number,
              SupplierName = t4.Name,
              t.VersionNumber,
              t.Memo,
              t.CreateTime,
              t.CreateUserName,
              t.ApproveTime,
              t.ApproveUserName,
              t.UpdateTime,
              t.UpdateUserName
          })
          .Clone().OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// Runs before insert. It resets Date to today's date with the time part zeroed and starts the
    /// plan at TEMPORARY with DocumentStatus.Create, whatever the client sent.
    /// </summary>
    protected override void OnBeforeAdd(QmInspectPlan entity)
    {
        entity.Date = DateTime.Now.Date;
        entity.Status = QmInspectPlanStatus.TEMPORARY;
        entity.DocumentStatus = DocumentStatus.Create;
        // Entries must be non-null here, because Count() is called on the collection directly.
        if (entity.Entries.Count() > 0)
        {
            entity.Entries.ForEach(e =>
            {
                // Copies whatever creation stamp the header holds at this point, so entries only
                // get real values if the header's CreateTime and user fields are already filled
                // when this hook runs.
                e.EntryCreateTime = entity.CreateTime;
                e.EntryCreateUserId = entity.CreateUserId;
                e.EntryCreateUserName = entity.CreateUserName;
            });
        }

        // The base hook runs after these assignments, so it sees the forced status and the entry
        // stamps.
        base.OnBeforeAdd(entity);
    }

    /// <summary>
    /// Mirrors OnBeforeAdd for updates: each entry takes the header's current update time and user.
    /// Date and status are left unchanged.
    /// </summary>
    protected override void OnBeforeUpdate(QmInspectPlan entity)
    {
        if (entity.Entries.Count() > 0)
        {
            entity.Entries.ForEach(e =>
            {
                e.EntryUpdateTime = entity.UpdateTime;
                e.EntryUpdateUserId = entity.UpdateUserId;
                e.EntryUpdateUserName = entity.UpdateUserName;
            });
        }

        base.OnBeforeUpdate(entity);
    }
    /// <summary>
    /// Audit moves the plan to INFORCE. Unaudit returns it to TEMPORARY and cancel sets Invalid,
    /// which together make up the status lifecycle.
    /// </summary>
    protected override void OnBeforeAudit(QmInspectPlan entity)
    {
        entity.Status = QmInspectPlanStatus.INFORCE;
        base.OnBeforeAudit(entity);

    }

    /// <summary>
    /// The base audit hook runs first, then the material write-back follows.
    /// </summary>
    protected override void OnAfterAudit(QmInspectPlan entity)
    {
        //审核成功后操作
        base.OnAfterAudit(entity);
        // Looks up the plan's material only if it is neither deleted nor forbidden. If the
        // material is missing, deleted or forbidden, nothing is written back.
        var b = Rep.Change<BdMaterial>().AsQueryable().Where(f => f.Id == entity.MaterialId
                                       && f.IsDelete == false && f.IsForbid == false).First();
        if (b != null)
        {
            b.InspectionCategoryId = entity.InspectMaterialCategoryId;//检验物料类别Id
            // Reads number and name through the InspectMaterialCategory navigation, so that
            // navigation must be loaded on the entity passed to the audit hooks.
            b.InspectionCategoryNumber = entity.InspectMaterialCategory.Number;//检验物料类别编码
            b.InspectionCategoryName = entity.InspectMaterialCategory.Name;//检验物料类别名称
            // Overwrites all three inspection category fields on the material, so the most
            // recently audited plan for a material decides its category.
            Rep.Change<BdMaterial>().Update(b);
        }
    }

    protected override void OnBeforeUnAudit(QmInspectPlan entity)
    {
        entity.Status = QmInspectPlanStatus.TEMPORARY;
        base.OnBeforeUnAudit(entity);
    }

    protected override void OnBeforeCancel(QmInspectPlan entity)
    {
        entity.Status = QmInspectPlanStatus.Invalid;
        base.OnBeforeCancel(entity);
    }

    /// <summary>
    /// 检验单位查询（分页）
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("unitLookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(LookupInput input)
    {
        // Only units whose Description is exactly "IQC" can be listed. Keyword matches either
        // number or name, and the Number and Name filters narrow the result further when they are
        // also given.
        var query = Rep.Change<BdUnit>().AsQueryable()
                        .Where(u => u.Description == "IQC")
                         .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword)
                                                                         || u.Name.Contains(input.Keyword))
                         .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
                         .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name));
        // Sorting is applied before projection, so OrderBuilder works on BdUnit columns. Pages
        // come from input.Page and input.PageSize.
        return await query.OrderBuilder(input)
                         .Select(u => new LookupOutput
                         {
                             Id = u.Id,
                             Number = u.Number,
                             Name = u.Name
                         })
                         .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 检验单位查询（根据ID查询）
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpGet("getUnitLookupData")]
    public async Task<Object> GetLookupDataAsync([FromQuery] StringIdInput input)
    {
        // Uses the same "IQC" restriction as the paged lookup, so a unit id outside that set is
        // not found. input.Id is converted with Convert.ToInt64, so a non-numeric id throws before
        // the query runs.
        return await Rep.Change<BdUnit>().AsQueryable()
                .Where(u => u.Description == "IQC")
                .Select(u => new LookupOutput
                {
                    Id = u.Id,
                    Number = u.Number,
                    Name = u.Name
                })
                .FirstAsync(u => u.Id == Convert.ToInt64(input.Id));

    }

    /// <summary>
    /// 检验标准明细检验图片上传
    /// </summary>
    /// <param name="base64"></param>
    /// <returns></returns>
    [HttpPost("uploadImage")]
    public async Task<string> UploadImage([FromBody] List<string> base64)
    {
        // Each element is expected to be a data URL such as "data:image/png;base64,AAAA". Only the
        // part after the first comma is decoded, so an element without a comma throws an index
        // exception.
        List<string> imgs = new List<string>() { };
        foreach (var i in base64)
        {
            var DataBase64 = i.Split(",")[1];
            // No file name or content type is passed, so the private overload names the file
            // "InspectPlan+<id>.jpg" and labels it "image/jpg" whatever the actual image format
            // is. "image/jpg" must therefore be in the allowed content types.
            var fileOutput = await ProjUploadFileFromBase64(new Admin.NET.Core.Service.UploadFileFromBase64Input
            {
                FileDataBase64 = DataBase64,
                ContentType = null,
                FileName = null,
                Path = "Upload/QmInspectPlan"
            });
            // The returned string is built from FilePath and Name joined by "/", not from the
            // stored Url.
            var imageUrl = fileOutput.FilePath + "/" + fileOutput.Name;
            imgs.Add(imageUrl);
        }
        // Returns all stored paths joined with commas in input order. An empty input list gives an
        // empty string, and a failure on any element aborts the whole call, leaving earlier files
        // already stored.
        return string.Join(',', imgs);
    }


    /// <summary>
    /// 上传文件Base64
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [DisplayName("上传文件Base64")]
    [HttpPost]
    public async Task<Admin.NET.Core.Service.ImageFileOutput> ProjUploadFileFromBase64(Admin.NET.Core.Service.UploadFileFromBase64Input input)
    {
        // Public route entry. It unpacks the input and calls the private four-argument overload,
        // which is chosen by parameter count.
        return await ProjUploadFileFromBase64(input.FileDataBase64, input.FileName, input.ContentType, input.Path);
    }

    /// <summary>
    /// 上传文件Base64类型
    /// </summary>
    /// <returns></returns>
    [NonAction]
    private async Task<Admin.NET.Core.Service.ImageFileOutput> ProjUploadFileFromBase64(string strBase64, string fileName, string contentType, string path)
    {
        // Convert.FromBase64String throws FormatException on text that is not valid base64, before
        // any stream or file is created.
        byte[] imageBytes = Convert.FromBase64String(strBase64);
        // The stream is rewound after writing; otherwise the FormFile would read from the end and
        // yield no bytes.
        MemoryStream file = new MemoryStream();
        // 将数据写入MemoryStream
        file.Write(imageBytes);
        // 确保将流的位置重置到起始点
        file.Seek(0, SeekOrigin.Begin);
        if (string.IsNullOrEmpty(fileName))
        {
            // The default name gets a new Yitter id so every upload has its own name. Its ".jpg"
            // suffix is what HandleUploadImgFile later takes as the extension.
            fileName = "InspectPlan+" + YitIdHelper.NextId() + ".jpg";
        }
        if (string.IsNullOrEmpty(contentType))
        {
            contentType = "image/jpg";
        }
        // Wraps the decoded bytes as a form upload of their full length, so base64 uploads go
        // through the same checks as multipart uploads.
        IFormFile formFile = new FormFile(file, 0, imageBytes.Length, "file", fileName.ToString())
        {
            Headers = new HeaderDictionary(),
            ContentType = contentType
        };
        return await UploadImgFile(formFile, path);
    }


    /// <summary>
    /// 上传图片
    /// </summary>
    /// <param name="file"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("上传图片")]
    public async Task<Admin.NET.Core.Service.ImageFileOutput> UploadImgFile([Required] IFormFile file, [FromQuery] string path)
    {
        // Copies the stored SysFile fields into the output DTO. Validation failures surface as
        // exceptions from HandleUploadImgFile.
        SysFile newFile = await HandleUploadImgFile(file, path);
        return new Admin.NET.Core.Service.ImageFileOutput
        {
            Id = newFile.Id,
            Url = newFile.Url,
            SizeKb = newFile.SizeKb,
            Suffix = newFile.Suffix,
            FilePath = newFile.FilePath,
            FileName = newFile.FileName
        };
    }


    /// <summary>
    /// 处理图片上传逻辑
    /// </summary>
    /// <param name="file"></param>
    /// <param name="savePath"></param>
    /// <returns></returns>
    [NonAction]
    private async Task<SysFile> HandleUploadImgFile(IFormFile file, string savePath)
    {
        // D8000 is thrown when no file is supplied.
        if (file == null)
            throw Oops.Oh(ErrorCodeEnum.D8000);
        // Size is truncated to whole kilobytes; for example, 1536 bytes gives 1.5, stored as 1,
        // and anything under 1024 bytes becomes 0.
        var size = (long)(file.Length / 1024d);
        var fileMd5 = string.Empty;
        if (_uploadOptions.EnableMd5)
        {
            using var md5 = file.OpenReadStream();
            // The MD5 is computed only when EnableMd5 is set. Otherwise FileMd5 stays an empty
            // string.
            fileMd5 = Aliyun.OSS.Util.OssUtils.ComputeContentMd5(md5, md5.Length);
        }
        var path = savePath;
        // With no explicit path, the configured template is used, and each {…} token is replaced
        // by the current time formatted with the text inside the braces. For example, a token
        // {yyyy} becomes the four-digit year. UploadImage always passes "Upload/QmInspectPlan", so
        // it skips this step.
        if (string.IsNullOrWhiteSpace(savePath))
        {
            path = _uploadOptions.Path;
            var r = new Regex(@"(\{.+?})");
            r.Matches(path).ToList().ForEach(a =>
            {
                var date = DateTime.Now.ToString(a.ToString().Substring(1, a.Length - 2));
                path = path.Replace(a.ToString(), date);
            });
        }
        // The declared content type must be in the allow list (D8001), and the size must not
        // exceed MaxSize (D8002).
        if (!_uploadOptions.ContentType.Contains(file.ContentType))
            throw Oops.Oh(ErrorCodeEnum.D8001);
        if (size > _uploadOptions.MaxSize)
            throw Oops.Oh(ErrorCodeEnum.D8002);
        // The extension comes from the file name, lower-cased. If the name has none, the first
        // extension whose MIME mapping equals the declared content type is used instead, with
        // ".jpe" rewritten to ".jpg".
        var extension = Path.GetExtension(file.FileName).ToLower();
        if (string.IsNullOrWhiteSpace(extension))
        {
            // 从文件的 ContentType 获取文件后缀
            extension = FS.GetFileExtensionContentTypeProvider().Mappings.FirstOrDefault(u => u.Value == file.ContentType).Key;

            if (extension == ".jpe")
                extension = ".jpg";
        }
        // D8003 is thrown when no extension can be found from the name or the content type.
        if (string.IsNullOrWhiteSpace(extension))
            throw Oops.Oh(ErrorCodeEnum.D8003);
        // Checks the extension separately. Its mapped MIME type must also be allowed, so a file
        // declared with an allowed type but named with a disallowed extension is still rejected
        // with D8001.
        if (!FS.GetFileExtensionContentTypeProvider().Mappings.TryGetValue(extension, out var extensionContentType)
            || !_uploadOptions.ContentType.Contains(extensionContentType))
            throw Oops.Oh(ErrorCodeEnum.D8001);

        // The record gets a fresh id. The id plus the extension, not the client's file name,
        // becomes the stored object name, while FileName keeps the original name without its
        // extension.
        SysFile newFile = new()
        {
            Id = YitIdHelper.NextId(),
            BucketName = _OSSProviderOptions.IsEnable ? _OSSProviderOptions.Bucket : "Local",
            FileName = Path.GetFileNameWithoutExtension(file.FileName),
            Suffix = extension,
            SizeKb = size.ToString(),
            FilePath = path,
            FileMd5 = fileMd5,
        };
        // For example, id 123 with ".jpg" is stored as "123.jpg" inside the chosen directory or
        // object prefix.
        string dbFilePath = newFile.Id + extension; // 存储路径，带文件名
        if (_OSSProviderOptions.IsEnable)
        {
            newFile.Provider = Enum.GetName(_OSSProviderOptions.Provider);
            string filePath = path + "/" + dbFilePath; // 存储路径，带文件名
            // Opens a new read stream on the form file, independent of the stream used earlier for
            // MD5.
            await _OSSService.PutObjectAsync(newFile.BucketName, filePath, file.OpenReadStream());
            // Only Minio and Aliyun produce a Url. For any other enabled provider, Url stays unset
            // while the object is still stored and the row is still inserted.
            switch (_OSSProviderOptions.Provider)
            {
                case OSSProvider.Minio:
                    // Minio uses path-style addressing, endpoint/bucket/path. Aliyun below puts
                    // the bucket in the host name.
                    newFile.Url = $"{(_OSSProviderOptions.IsEnableHttps ? "https" : "http")}://{_OSSProviderOptions.Endpoint}/{newFile.BucketName}/{filePath}";
                    break;
                case OSSProvider.Aliyun:
                    newFile.Url = $"{(_OSSProviderOptions.IsEnableHttps ? "https" : "http")}://{newFile.BucketName}.{_OSSProviderOptions.Endpoint}/{filePath}";
                    break;
            }
        }
        else
        {
            newFile.Provider = "";
            // The target directory is resolved against the web root, and any path that resolves
            // outside it is rejected. This covers relative results of "..", a leading "../" or
            // "..\", and a rooted result.
            var rootPath = Path.GetFullPath(App.WebHostEnvironment.WebRootPath);
            var dirPath = Path.GetFullPath(Path.Combine(rootPath, path));
            var relativePath = Path.GetRelativePath(rootPath, dirPath);
            if (relativePath == ".."
                || relativePath.StartsWith(".." + Path.DirectorySeparatorChar)
                || relativePath.StartsWith(".." + Path.AltDirectorySeparatorChar)
                || Path.IsPathRooted(relativePath))
                throw Oops.Oh("文件路径无效");
            // Missing directories are created on demand, including nested date folders produced
            // from the template.
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            var absoluteFilePath = Path.Combine(dirPath, dbFilePath);
            using var stream = File.Create(absoluteFilePath);
            await file.CopyToAsync(stream);
            // The local Url combines the host address, the unresolved FilePath and the id-based
            // file name. This matches where the file was written only because FilePath is relative
            // to the web root.
            newFile.Url = $"{CommonUtil.GetLocalhost()}/{newFile.FilePath}/{newFile.Id + newFile.Suffix}";
        }
        // The SysFile row is inserted only after the bytes are stored. If the insert fails, the
        // stored file remains without a record.
        await Rep.Change<SysFile>().AsInsertable(newFile).ExecuteCommandAsync();

        return newFile;
    }

    /// <summary>
    /// 获取仓库
    /// </summary>
    /// <returns></returns>
    [HttpGet("getWarehouse")]
    public async Task<BdWarehouse> GetWarehouse()
    {
        // Returns the first warehouse whose Number is "100" and that is neither deleted nor
        // forbidden, regardless of any input.
        return await Rep.Change<BdWarehouse>().AsQueryable()
                     .Where(f => f.Number == "100" && f.IsDelete == false && f.IsForbid == false).FirstAsync();
    }

    /// <summary>
    /// 导出Excel
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> Export([FromBody] QmInspectPlanInput input)
    {
        // Uses the same filters as PageAsync, except MaterialIsNull. The entry table is
        // inner-joined, so the result has one row per joined entry with the plan's columns
        // repeated on each, and plans with no joined entry are left out. Entry category and unit
        // are left-joined by their own ids.
        var query = Rep.Context
             .AddWarehouseFilter<QmInspectPlan>(ServiceProvider, u => u.WarehouseId)
             .Queryable<QmInspectPlan, QmInspectPlanEntry, BdWarehouse, BdInspectMaterialCategory, BdMaterial, BdSupplier, BdInspectMaterialCategory, BdUnit>
          ((t1, t2, t3, t4, t5, t6, t7, t8) => new JoinQueryInfos(
              JoinType.Inner, t1.Id == t2.Id,
              JoinType.Left, t1.WarehouseId == t3.Id,
              JoinType.Left, t1.InspectMaterialCategoryId == t4.Id,
              JoinType.Left, t1.MaterialId == t5.Id,
              JoinType.Left, t1.SupplierId == t6.Id,
              JoinType.Left, t2.InspectMaterialCategoryEntryId == t7.Id,
              JoinType.Left, t2.UnitId == t8.Id
              ))
          .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.BillNo.Contains(input.BillNo))
          .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Number.Contains(input.WarehouseNumber))
          .WhereIF(!string.IsNullOrEmpty(input.WarehouseName), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Name.Contains(input.WarehouseName))
          .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t4.Number.Contains(input.InspectMaterialCategoryNumber))
          .WhereIF(!string.IsNullOrEmpty(input.InspectMaterialCategoryName), (t1, t2, t3, t4, t5, t6, t7, t8) => t4.Name.Contains(input.InspectMaterialCategoryName))
          .WhereIF(input.DateBegin != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date >= input.DateBegin)
          .WhereIF(input.DateEnd != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date <= input.DateEnd)
          .WhereIF(input.Status != null, (t1, t2, t3, t4, t5, t6, t7, t8) => (int?)t1.Status == (int?)input.Status)
          .WhereIF(!string.IsNullOrEmpty(input.Standard), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Standard.Contains(input.Standard))
          .WhereIF(input.DataSource != null, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.DataSource == input.DataSource)
          .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t5.Number.Contains(input.MaterialNumber))
          .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5, t6, t7, t8) => t5.Name.Contains(input.MaterialName))
          .WhereIF(!string.IsNullOrEmpty(input.InspectionBasis), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.InspectionBasis.Contains(input.InspectionBasis))
          .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t6.Number.Contains(input.SupplierNumber))
          .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t1, t2, t3, t4, t5, t6, t7, t8) => t6.Name.Contains(input.SupplierName))
          .WhereIF(!string.IsNullOrEmpty(input.VersionNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.VersionNumber.Contains(input.VersionNumber))
          .WhereIF(!string.IsNullOrEmpty(input.Memo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Memo.Contains(input.Memo))
          .Select((t1, t2, t3, t4, t5, t6, t7, t8) => new QmInspectPlanExportOutput
          {
              Id = t1.Id,
              WarehourseId = t3.Id,
              WarehourseNumber = t3.Number,
              WarehourseName = t3.Name,
              InspectMaterialCategoryId = t4.Id,
              InspectMaterialCategoryNumber = t4.Number,
              InspectMaterialCategoryName = t4.Name,
              Date = (DateTime)t1.Date,
              Status = t1.Status,
              Standard = t1.Standard,
              DataSource = t1.DataSource,
              MaterialId = t5.Id,
              MaterialNumber = t5.Number,
              MaterialName = t5.Name,
              InspectionBasis = t1.InspectionBasis,
              SupplierId = t6.Id,
              SupplierNumber = t6.Number,
              SupplierName = t6.Name,
              VersionNumber = t1.VersionNumber,
              BillNo = t1.BillNo,
              DocumentStatus = t1.DocumentStatus,
              Memo = t1.Memo,
              InspectItem = (InspectItem)t2.InspectItem,
              InspectItemSeq = t2.InspectItemSeq,
              InspectMaterialCategoryEntryId = t7.Id,
              InspectMaterialCategoryEntryNumber = t7.Number,
              InspectMaterialCategoryEntryName = t7.Name,
              InspectContent = t2.InspectContent,
              InspectStdValue = t2.InspectStdValue,
              InspectWay = t2.InspectWay,
              InspectToplimit = t2.InspectToplimit,
              InspectLowlimit = t2.InspectLowlimit,
              UnitId = t8.Id,
              UnitNumber = t8.Number,
              UnitName = t8.Name,
              Tool = t2.Tool,
              Image = t2.Image,
              EntryMemo = t2.Memo,
              EntryCreateTime = t2.EntryCreateTime,
              EntryUpdateTime = t2.EntryUpdateTime,
              EntryCreateUserId = t2.EntryCreateUserId,
              EntryCreateUserName = t2.EntryCreateUserName,
              EntryUpdateUserId = t2.EntryUpdateUserId,
              EntryUpdateUserName = t2.EntryUpdateUserName,
              Seq = t2.Seq
          });
        // All matching rows are loaded into memory at once with no paging, then written to a
        // single worksheet through QmInspectPlanExportOutput.
        var data = await query.ToArrayAsync();
        var content = await new ExcelExporter().ExportAsByteArray(data);
        // The localized file name template gets a timestamp in yyyyMMddHHmmss format, so exports
        // made in different seconds get different names.
        var fileName = L.Text["检验方案_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        return await Task.FromResult(new FileContentResult(content, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = fileName
        });
    }
}
