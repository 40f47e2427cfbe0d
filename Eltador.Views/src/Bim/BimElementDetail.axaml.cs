/*
 * Code-behind that returns the scroll position to the top when the items list gets a new data
 * context, and passes browse-back to the view model.
 */
using Avalonia;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Bim;

namespace Eltador.Views.Bim;

public partial class BimElementDetail : UserControl
{
    /// <summary>
    /// A null DataContext yields null here, which the call below allows for.
    /// </summary>
    public BimElementDetailViewModel ViewModel => (BimElementDetailViewModel)this.DataContext!;

    public BimElementDetail()
    {
        InitializeComponent();
    }

    private void ItemsList_OnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Other property changes are ignored.
        if (e.Property == DataContextProperty)
        {
            ScrollViewer.ScrollToHome();
        }
    }

    private void BrowseBack_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.ExitElementDetail();
    }
}
