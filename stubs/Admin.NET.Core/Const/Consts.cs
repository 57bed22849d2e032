// Stand-in for Admin.NET.Core: the claim names, store constants and enums that the program reads.
namespace Admin.NET.Core;

/// <summary>Claim types of the signed-in user.</summary>
public class ClaimConst
{
    public const string UserId = "UserId";
    public const string Account = "Account";
    public const string RealName = "RealName";
    public const string AccountType = "AccountType";
    public const string TenantId = "TenantId";
    public const string OrgId = "OrgId";
    public const string OrgName = "OrgName";
    public const string OrgType = "OrgType";
    public const string TokenVersion = "TokenVersion";
}

/// <summary>Store constants.</summary>
public class SqlSugarConst
{
    /// <summary>Config id of the main connection.</summary>
    public const string MainConfigId = "1300000000001";
}

public enum AccountTypeEnum
{
    [Description("超级管理员")] SuperAdmin = 999,
    [Description("系统管理员")] SysAdmin = 888,
    [Description("普通账号")] NormalUser = 777,
    [Description("供应商")] Supplier = 666,
    供应商 = Supplier,
}

public enum MenuTypeEnum
{
    [Description("目录")] Dir = 1,
    [Description("菜单")] Menu = 2,
    [Description("按钮")] Btn = 3,
}

public enum StatusEnum
{
    [Description("启用")] Enable = 1,
    [Description("停用")] Disable = 2,
}

public enum TenantTypeEnum
{
    /// <summary>Tenant rows share the main database, told apart by TenantId.</summary>
    [Description("Id隔离")] Id = 0,
    /// <summary>Tenant has its own database (connection config id = tenant id).</summary>
    [Description("库隔离")] Db = 1,
}

/// <summary>Framework error codes (upload checks).</summary>
[ErrorCodeType]
public enum ErrorCodeEnum
{
    [ErrorCodeItemMetadata("上传文件为空")] D8000,
    [ErrorCodeItemMetadata("文件格式不允许")] D8001,
    [ErrorCodeItemMetadata("文件超过允许大小")] D8002,
    [ErrorCodeItemMetadata("文件后缀错误")] D8003,
    [ErrorCodeItemMetadata("已存在同编码字典类型")] D3000,
    [ErrorCodeItemMetadata("字典类型中已存在该值")] D3003,
    [ErrorCodeItemMetadata("已存在同名或同编码参数配置")] D9000,
}
