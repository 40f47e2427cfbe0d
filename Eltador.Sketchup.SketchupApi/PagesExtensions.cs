/*
 * Selecting a scene without the host's animated transition: the transition is switched off for
 * the selection and put back after it.
 */
namespace Eltador.Sketchup.SketchupApi.Sketchup;

public static class PagesExtensions
{
    /// <summary>Selects the page with the model's scene transitions switched off.</summary>
    public static void SelectPageWithoutAnimation(this IPages pages, IPage page)
    {
        var pageOptions = pages.Parent.Options.PageOptions;
        var showTransition = pageOptions.ShowTransition;
        pageOptions.ShowTransition = false;
        try
        {
            pages.SelectedPage = page;
        }
        finally
        {
            pageOptions.ShowTransition = showTransition;
        }
    }

    /// <summary>Selects the page with its own transition time at zero as well.</summary>
    public static void SelectPageInstantly(this IPages pages, IPage page)
    {
        var transitionTime = page.TransitionTime;
        page.TransitionTime = 0;
        try
        {
            pages.SelectPageWithoutAnimation(page);
        }
        finally
        {
            page.TransitionTime = transitionTime;
        }
    }
}
