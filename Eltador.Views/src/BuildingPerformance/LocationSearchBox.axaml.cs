/*
 * Provides a location search input whose results popup stays open while the search text is not
 * blank or the input has focus. The settings view model is resolved from the app context, made the
 * DataContext, and given the stream of SearchText values as its search query. The search text is
 * cleared when the view model's Location changes, when focus leaves the input, when Escape is
 * pressed or when the popup closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.SiteContext;
using Eltador.ViewModels;
using Eltador.ViewModels.SiteContext;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    public partial class LocationSearchBox :  UserControl
    {
        private readonly BuildingPerformanceSettingsViewModel _viewModel;

        public string SearchText
        {
            get => GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public static readonly StyledProperty<string> SearchTextProperty =
            AvaloniaProperty.Register<LocationSearchBox, string>(
                nameof(SearchText),
                null,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly RoutedCommand ResetLocationCommand = new("ResetLocation");

        public LocationSearchBox()
        {
            AvaloniaContext.Current.Resolve(out _viewModel);

            DataContext = _viewModel;

            InitializeComponent();

            // A weak handler keeps the view model from holding this control alive, and only
            // Location changes reach it.
            PropertyChangedWeakEventManager.AddHandler(_viewModel, OnLocationChanged, this, nameof(BuildingPerformanceSettingsViewModel.Location));

            var searchTextObservable = this.GetObservable(SearchTextProperty)!;
            // LocationSearch exists only after InitializeComponent, so this has to come after it.
            var isFocused = LocationSearch!.GetObservable(IsFocusedProperty)!;
            // For example, text "  " with no focus gives false and the popup closes, while empty
            // text with focus gives true.
            var searchVisibilityObservable = searchTextObservable
                .CombineLatest(isFocused, (text, isFocused) => new { text, isFocused })
                .Select(x => !string.IsNullOrWhiteSpace(x.text) || x.isFocused);

            LocationSearchResultsPopup!.Bind(Popup.IsOpenProperty, searchVisibilityObservable);
            _viewModel.ApplySearchQuery(searchTextObservable);
        }

        private void OnLocationChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The change may be raised off the UI thread, so the call is re-posted to it before
            // touching SearchText.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(() => OnLocationChanged(sender, e));
                return;
            }

            SearchText = null;
        }

        private void LocationSearch_FocusLost(object? sender, RoutedEventArgs e)
        {
            CloseSearch();
        }

        private void LocationSearch_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseSearch();

                // Marking the key handled keeps Escape from travelling further up.
                e.Handled = true;
            }
        }

        private void Popup_Closed(object? sender, EventArgs e)
        {
            CloseSearch();
        }

        private void CloseSearch()
        {
            //Clear the SearchText
            SearchText = null;
            //Update layout
            LocationSearch!.UpdateLayout();
        }

        private void Grid_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Clicking anywhere in the grid focuses the input, which by itself opens the popup.
            LocationSearch!.Focus();
        }

        // We cannot use EltadorApp.RegisterCommand because of a bug in avalonia, where popup can not find properly
        // the registered command of the parent UserControl.
        private void ResetLocationCommand_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.Location = null;
        }
    }
}
