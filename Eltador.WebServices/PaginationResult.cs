namespace Eltador.WebServices;

/// <summary>
/// One page of values, and how many values match in all.
/// </summary>
public class PaginationResult<T>
{
    public ICollection<T> Values { get; set; } = new List<T>();

    public int PageIndex { get; set; }

    public int PageSize { get; set; }

    public int TotalCount { get; set; }
}
