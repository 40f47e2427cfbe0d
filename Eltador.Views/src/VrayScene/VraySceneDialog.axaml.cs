using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Views;
using Eltador.ViewModels.Screenshot;

namespace Eltador.Views.VrayScene;

/// <summary> Interaction logic for VraySceneDialog.xaml. </summary>
public partial class VraySceneDialog : AutoShrinkDialogWindow
{
    private readonly IDispatcher _dispatcher;

    /// <summary> Gets the selected views. </summary>
    public IEnumerable<ICadView>? SelectedViews => ViewSelectorViewModel.Views?.Where(view => view.IsSelected)
        .Select(view => view.View);

    private ViewSelectorViewModel ViewSelectorViewModel => ViewSelectorControl.ViewModel;

    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public VraySceneDialog()
    {
        AvaloniaContext.Current.Resolve(out _dispatcher);

        InitializeComponent();

        // Weak subscription, so the view model does not keep this dialog alive after it closes.
        PropertyChangedWeakEventManager.AddHandler(ViewSelectorViewModel, OnViewsChanged, this, nameof(ViewSelectorViewModel.Views));
    }

    /// <summary> Handle event, when the views have changed. </summary>
    private void OnViewsChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a list that exists and is empty closes the dialog; a null list leaves it open.
        // Close is queued on the dispatcher rather than called inside the property-change
        // notification.
        if (ViewSelectorViewModel.Views?.Count is 0)
            _ = _dispatcher.InvokeAsync(Close);
    }

    /// <summary> Export routed command </summary>
    public static RoutedCommand ExportCommand { get; } = new("Export", null);

    /// <summary> Whether Export Command can execute. </summary>
    private void Export_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        try
        {
            // A null view list counts as nothing selected, so Export stays disabled.
            e.CanExecute = ViewSelectorViewModel.Views?.Any(v => v.IsSelected) ?? false;
        }
        catch (Exception)
        {
            // catch and swallow the risk of exceptions within bindings.
        }
    }

    /// <summary> Executed event handler of Export command. </summary>
    private void Export_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // True reports that the user confirmed; SelectedViews then holds the views to export.
        Close(true);
    }

    /// <summary> Cancel. </summary>
    private void Cancel_Click(object? sender, RoutedEventArgs e)
    {
        // False reports cancellation to the caller.
        Close(false);
    }
}
