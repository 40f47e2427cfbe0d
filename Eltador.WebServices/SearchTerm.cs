namespace Eltador.WebServices;

/// <summary>
/// A text criterion of a filter.
/// </summary>
public class SearchTerm
{
    public string Text { get; set; }

    public SearchTermMode Mode { get; set; }
}

public enum SearchTermMode
{
    /// <summary>
    /// The value contains the text, ignoring case.
    /// </summary>
    Contains,

    /// <summary>
    /// The value equals the text, ignoring case.
    /// </summary>
    Exact
}
