namespace Lanvirex.Core.Entity;

public class SysModelBar
{
    public string ModelKey { get; set; }
    public string ModelContent { get; set; }
    public long? Id { get; set; }
    public string ModelName { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public DateTime? UpdateTime { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
}
