namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 单据关联关系实体
/// </summary>
public class FormLinkEntity
{
    /// <summary>
    /// 关联父级实体唯一标识
    /// </summary>
    public string ParentEntityKey { get; set; }

    /// <summary>
    /// 源单单据类型的标识
    /// </summary>
    public string SrcBillTypeKey { get; set; }

    /// <summary>
    /// 源单编码标识
    /// </summary>
    public string SrcBillNoKey { get; set; }

    /// <summary>
    /// 实体唯一标识
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 关联的数据库表名称
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// 可用于写回的字段唯一标识集合
    /// </summary>
    public string[] WriteBackFieldKeys { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public override string ToString()
    {
        // Only the parent and own keys are printed; the table name and write-back keys are left
        // out of the text.
        return $"ParentEntityKey: {ParentEntityKey}, Key: {Key}";
    }
}
