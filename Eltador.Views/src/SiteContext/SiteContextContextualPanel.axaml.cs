/*
 * Keeps a tab strip and the view model's active interaction tool in step both ways: selecting a
 * tab writes that tab's Tag into ActiveTool, and a change to ActiveTool selects the tab whose Tag
 * matches. The view model is resolved from the application context and also serves as DataContext,
 * and the panel listens only to its ActiveTool property through a weak event handler.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.SiteContext;
using Eltador.ViewModels.SiteContext;

namespace Eltador.Views.SiteContext;

public partial class SiteContextContextualPanel : UserControl
{
    /// <summary>
    /// Fills the help text with the display names of the T and left Control keys.
    /// </summary>
    public string TranslateToolTip =>
        string.Format(global::Eltador.Localization.SiteContext.Translate_Mode_HelpText,
                      PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.T),
                      PhysicalKeyToStringConverter.Convert(Avalonia.Input.PhysicalKey.ControlLeft));

    public SiteContextContextualPanel()
    {
        AvaloniaContext.Current.Resolve(out SiteContextPanelViewModel viewModel);
        DataContext = ViewModel = viewModel;
        InitializeComponent();
        PropertyChangedWeakEventManager.AddHandler(
            ViewModel,
            OnActiveToolChange,
            this,
            nameof(SiteContextPanelViewModel.ActiveTool));
    }

    private void OnActiveToolChange(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The property change may be raised off the UI thread, so the tab lookup and selection run
        // on it.
        Dispatcher.UIThread.Invoke(() => {
            TabStripItem? activeTabItem = TabStripBar.Items
                                                     .Cast<TabStripItem>()
                                                     .FirstOrDefault(i => (SiteContextInteractionTool)i.Tag! == ViewModel.ActiveTool);

            if (activeTabItem is not null) {
                activeTabItem.IsSelected = true;
            }
        });
    }

    private void TabStrip_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Uses the Tag of the first newly selected control; null when nothing was added.
        object? item = e.AddedItems.OfType<Control>()
                        .Select(c => c.Tag)
                        .FirstOrDefault();
        if (item is null) {
            return;
        }

        ViewModel.ActiveTool = (SiteContextInteractionTool)item;
    }
}
