// Stand-in for Admin.NET.Core: the shared paging and id inputs.
namespace Admin.NET.Core;

/// <summary>Paging, sorting and keyword of a page query.</summary>
public class BasePageInput
{
    /// <summary>Keyword to search.</summary>
    public virtual string Keyword { get; set; }

    /// <summary>Page number (from 1).</summary>
    public virtual int Page { get; set; } = 1;

    /// <summary>Rows a page.</summary>
    public virtual int PageSize { get; set; } = 20;

    /// <summary>Field to sort by.</summary>
    public virtual string Field { get; set; }

    /// <summary>Sort order; equal to DescStr means descending.</summary>
    public virtual string Order { get; set; }

    /// <summary>The Order value that means descending.</summary>
    public virtual string DescStr { get; set; } = "descending";
}

/// <summary>Input holding one id.</summary>
public class BaseIdInput
{
    [Required(ErrorMessage = "Id不能为空")]
    public virtual long Id { get; set; }
}
