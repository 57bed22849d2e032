public class UnLockInput
{
    /// <summary>
    /// Key of the entry to unlock.
    /// </summary>
    public  long Id { get; set; }
    /// <summary>
    /// 返回数量
    /// </summary>
    public decimal? ReturnQty { get; set; }
}
