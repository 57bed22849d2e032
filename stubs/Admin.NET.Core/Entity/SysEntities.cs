// Stand-in for Admin.NET.Core: the framework's system tables (users, roles, orgs, tenants, menus, dictionaries, files, configs).
namespace Admin.NET.Core;

/// <summary>
/// Declares the framework's system tables as SqlSugar entities: each class maps to the table named
/// in its SugarTable attribute, and each property's SugarColumn gives its description, length and
/// nullability. The tenant-owned tables (users, roles, orgs, files) derive from EntityTenant;
/// tenants, menus, dictionary types and values, and configs derive from EntityBase; SysUserRole
/// derives from EntityBaseId alone, so it has no audit or soft-delete columns. Navigate attributes
/// link SysUser to its SysOrg through OrgId, SysUserRole to its SysRole through RoleId, and
/// SysDictType to its SysDictData rows through DictTypeId. SysDictDataTenant has every SysDictData
/// column, in its own table, plus a TenantId.
/// </summary>
[SugarTable("SysUser", "系统用户表")]
public class SysUser : EntityTenant
{
    [SugarColumn(ColumnDescription = "账号", Length = 32)]
    public virtual string Account { get; set; }

    [SugarColumn(ColumnDescription = "密码", Length = 512, IsNullable = true)]
    public virtual string Password { get; set; }

    [SugarColumn(ColumnDescription = "真实姓名", Length = 32, IsNullable = true)]
    public virtual string RealName { get; set; }

    [SugarColumn(ColumnDescription = "昵称", Length = 32, IsNullable = true)]
    public string NickName { get; set; }

    [SugarColumn(ColumnDescription = "手机号码", Length = 16, IsNullable = true)]
    public string Phone { get; set; }

    [SugarColumn(ColumnDescription = "邮箱", Length = 64, IsNullable = true)]
    public string Email { get; set; }

    [SugarColumn(ColumnDescription = "工号", Length = 32, IsNullable = true)]
    public string JobNum { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;

    [SugarColumn(ColumnDescription = "备注", Length = 256, IsNullable = true)]
    public string Remark { get; set; }

    [SugarColumn(ColumnDescription = "电子签名", ColumnDataType = "text", IsNullable = true)]
    public string Signature { get; set; }

    [SugarColumn(ColumnDescription = "地址", Length = 256, IsNullable = true)]
    public string Address { get; set; }

    [SugarColumn(ColumnDescription = "账号类型")]
    public AccountTypeEnum AccountType { get; set; } = AccountTypeEnum.NormalUser;

    [SugarColumn(ColumnDescription = "直属机构Id")]
    public long OrgId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(OrgId))]
    public SysOrg SysOrg { get; set; }

    [SugarColumn(ColumnDescription = "职位Id")]
    public long PosId { get; set; }

    [SugarColumn(ColumnDescription = "绑定供应商编码", Length = 64, IsNullable = true)]
    public string BindSupplierNumber { get; set; }

    [SugarColumn(ColumnDescription = "ERP账号", Length = 64, IsNullable = true)]
    public string ErpUserName { get; set; }

    [SugarColumn(ColumnDescription = "ERP密码", Length = 128, IsNullable = true)]
    public string ErpPassword { get; set; }
}

[SugarTable("SysRole", "系统角色表")]
public class SysRole : EntityTenant
{
    [SugarColumn(ColumnDescription = "名称", Length = 64)]
    public virtual string Name { get; set; }

    [SugarColumn(ColumnDescription = "编码", Length = 64, IsNullable = true)]
    public string Code { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "备注", Length = 128, IsNullable = true)]
    public string Remark { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;
}

[SugarTable("SysUserRole", "系统用户角色表")]
public class SysUserRole : EntityBaseId
{
    [SugarColumn(ColumnDescription = "用户Id")]
    public long UserId { get; set; }

    [SugarColumn(ColumnDescription = "角色Id")]
    public long RoleId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(RoleId))]
    public SysRole SysRole { get; set; }
}

[SugarTable("SysOrg", "系统机构表")]
public class SysOrg : EntityTenant
{
    [SugarColumn(ColumnDescription = "父Id")]
    public long Pid { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 64)]
    public virtual string Name { get; set; }

    [SugarColumn(ColumnDescription = "编码", Length = 64, IsNullable = true)]
    public string Code { get; set; }

    [SugarColumn(ColumnDescription = "机构类型", Length = 64, IsNullable = true)]
    public string Type { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;

    [SugarColumn(ColumnDescription = "备注", Length = 128, IsNullable = true)]
    public string Remark { get; set; }
}

[SugarTable("SysTenant", "系统租户表")]
public class SysTenant : EntityBase
{
    [SugarColumn(ColumnDescription = "管理员Id")]
    public long UserId { get; set; }

    [SugarColumn(ColumnDescription = "机构Id")]
    public long OrgId { get; set; }

    [SugarColumn(ColumnDescription = "主机", Length = 128, IsNullable = true)]
    public string Host { get; set; }

    [SugarColumn(ColumnDescription = "租户类型")]
    public TenantTypeEnum TenantType { get; set; }

    [SugarColumn(ColumnDescription = "数据库类型")]
    public SqlSugar.DbType DbType { get; set; }

    [SugarColumn(ColumnDescription = "数据库连接", Length = 256, IsNullable = true)]
    public string Connection { get; set; }

    [SugarColumn(ColumnDescription = "数据库标识", Length = 64, IsNullable = true)]
    public string ConfigId { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "备注", Length = 128, IsNullable = true)]
    public string Remark { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;
}

[SugarTable("SysMenu", "系统菜单表")]
public class SysMenu : EntityBase
{
    [SugarColumn(ColumnDescription = "父Id")]
    public long Pid { get; set; }

    [SugarColumn(ColumnDescription = "菜单类型")]
    public MenuTypeEnum Type { get; set; }

    [SugarColumn(ColumnDescription = "路由名称", Length = 64, IsNullable = true)]
    public string Name { get; set; }

    [SugarColumn(ColumnDescription = "路由地址", Length = 128, IsNullable = true)]
    public string Path { get; set; }

    [SugarColumn(ColumnDescription = "组件路径", Length = 128, IsNullable = true)]
    public string Component { get; set; }

    [SugarColumn(ColumnDescription = "权限标识", Length = 128, IsNullable = true)]
    public string Permission { get; set; }

    [SugarColumn(ColumnDescription = "菜单名称", Length = 64)]
    public string Title { get; set; }

    [SugarColumn(ColumnDescription = "图标", Length = 128, IsNullable = true)]
    public string Icon { get; set; }

    [SugarColumn(ColumnDescription = "是否隐藏")]
    public bool IsHide { get; set; }

    [SugarColumn(ColumnDescription = "是否缓存")]
    public bool IsKeepAlive { get; set; } = true;

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;

    [SugarColumn(ColumnDescription = "备注", Length = 256, IsNullable = true)]
    public string Remark { get; set; }
}

[SugarTable("SysDictType", "系统字典类型表")]
public class SysDictType : EntityBase
{
    [SugarColumn(ColumnDescription = "名称", Length = 64)]
    public virtual string Name { get; set; }

    [SugarColumn(ColumnDescription = "编码", Length = 64)]
    public virtual string Code { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "备注", Length = 256, IsNullable = true)]
    public string Remark { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;

    [Navigate(NavigateType.OneToMany, nameof(SysDictData.DictTypeId))]
    public List<SysDictData> Children { get; set; }
}

[SugarTable("SysDictData", "系统字典值表")]
public class SysDictData : EntityBase
{
    [SugarColumn(ColumnDescription = "字典类型Id")]
    public long DictTypeId { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 256, IsNullable = true)]
    public virtual string Name { get; set; }

    [SugarColumn(ColumnDescription = "显示文本", Length = 256, IsNullable = true)]
    public virtual string Label { get; set; }

    [SugarColumn(ColumnDescription = "值", Length = 256)]
    public virtual string Value { get; set; }

    [SugarColumn(ColumnDescription = "编码", Length = 256, IsNullable = true)]
    public virtual string Code { get; set; }

    [SugarColumn(ColumnDescription = "多语言名称", Length = 256, IsNullable = true)]
    public string MultiLangName { get; set; }

    [SugarColumn(ColumnDescription = "拓展数据", Length = 2048, IsNullable = true)]
    public string ExtData { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "备注", Length = 256, IsNullable = true)]
    public string Remark { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public StatusEnum Status { get; set; } = StatusEnum.Enable;
}

/// <summary>Dictionary values kept per tenant.</summary>
[SugarTable("SysDictDataTenant", "系统租户字典值表")]
public class SysDictDataTenant : SysDictData, ITenantIdFilter
{
    [SugarColumn(ColumnDescription = "租户Id", IsNullable = true)]
    public virtual long? TenantId { get; set; }
}

[SugarTable("SysConfig", "系统配置参数表")]
public class SysConfig : EntityBase
{
    [SugarColumn(ColumnDescription = "名称", Length = 64)]
    public string Name { get; set; }

    [SugarColumn(ColumnDescription = "编码", Length = 64)]
    public string Code { get; set; }

    [SugarColumn(ColumnDescription = "属性值", Length = 512, IsNullable = true)]
    public string Value { get; set; }

    [SugarColumn(ColumnDescription = "分组编码", Length = 64, IsNullable = true)]
    public string GroupCode { get; set; }

    [SugarColumn(ColumnDescription = "排序")]
    public int OrderNo { get; set; } = 100;

    [SugarColumn(ColumnDescription = "备注", Length = 256, IsNullable = true)]
    public string Remark { get; set; }
}

[SugarTable("SysFile", "系统文件表")]
public class SysFile : EntityTenant
{
    [SugarColumn(ColumnDescription = "提供者", Length = 128, IsNullable = true)]
    public string Provider { get; set; }

    [SugarColumn(ColumnDescription = "仓储名称", Length = 128, IsNullable = true)]
    public string BucketName { get; set; }

    [SugarColumn(ColumnDescription = "文件名称", Length = 128, IsNullable = true)]
    public string FileName { get; set; }

    [SugarColumn(ColumnDescription = "文件后缀", Length = 16, IsNullable = true)]
    public string Suffix { get; set; }

    [SugarColumn(ColumnDescription = "存储路径", Length = 512, IsNullable = true)]
    public string FilePath { get; set; }

    [SugarColumn(ColumnDescription = "文件大小KB", Length = 16, IsNullable = true)]
    public string SizeKb { get; set; }

    [SugarColumn(ColumnDescription = "文件大小信息", Length = 64, IsNullable = true)]
    public string SizeInfo { get; set; }

    [SugarColumn(ColumnDescription = "外链地址", Length = 512, IsNullable = true)]
    public string Url { get; set; }

    [SugarColumn(ColumnDescription = "文件MD5", Length = 128, IsNullable = true)]
    public string FileMd5 { get; set; }

    [SugarColumn(ColumnDescription = "文件类别", Length = 128, IsNullable = true)]
    public string FileType { get; set; }

    [SugarColumn(ColumnDescription = "是否公开")]
    public bool IsPublic { get; set; }

    [SugarColumn(ColumnDescription = "业务数据Id", IsNullable = true)]
    public long? DataId { get; set; }
}
