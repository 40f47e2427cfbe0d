namespace Eltador.WebServices;

/// <summary>
/// Which page to ask for; <see cref="LoadAll"/> asks for every page.
/// </summary>
public class PageOptions
{
    /// <summary>
    /// The page size used while loading all pages.
    /// </summary>
    public const int LoadAllPageSize = 100;

    public static PageOptions LoadAll => new() { PageIndex = 0, PageSize = 0 };

    public int PageIndex { get; set; }

    public int PageSize { get; set; }

    public bool IsLoadAll => PageSize <= 0;
}
