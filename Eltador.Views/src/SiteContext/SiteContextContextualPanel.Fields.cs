/*
 * Declares the panel's view model, which is assignable only during construction.
 */
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.SiteContext;

public partial class SiteContextContextualPanel
{
    private SiteContextPanelViewModel ViewModel { get; }
}
