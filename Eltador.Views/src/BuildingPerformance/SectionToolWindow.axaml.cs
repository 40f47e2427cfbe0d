/*
 * A floating tool window for picking a building and floor, backed by a view model resolved from
 * the Autofac container. Routed commands clear the selection and step one floor up or down. Each
 * view model property change makes every command re-check whether it can run. A text input paired
 * with a popup lets the user type a floor name, which is committed on Enter, Escape or loss of
 * focus.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public partial class SectionToolWindow : FloatingRendererWindow
{
    public static RoutedCommand ClearSelectionCommand { get; } = new("ClearSelection", default);
    public static RoutedCommand FloorUpCommand { get; } = new("FloorUp", default);
    public static RoutedCommand FloorDownCommand { get; } = new("FloorDown", default);

    private readonly SectionToolWindowViewModel _viewModel;

    public SectionToolWindow(IRendererWindow renderer) : base(renderer)
    {
        // The DataContext is set before InitializeComponent, so the bindings it creates resolve
        // against this view model.
        DataContext = _viewModel = AvaloniaContext.Current.Resolve<SectionToolWindowViewModel>();
        InitializeComponent();

        _viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // Measuring with infinite space gives the input's natural width. Both Width and MinWidth
        // are then pinned to that value.
        FloorInput.Measure(Avalonia.Size.Infinity);
        var size = FloorInput.DesiredSize.Width;

        FloorInput.Width = size;
        FloorInput.MinWidth = size;
    }

    protected override void OnClosed(EventArgs e)
    {
        // Clears the selection, then unsubscribes so the resolved view model keeps no reference to
        // the closed window.
        _viewModel.ClearSelection();
        _viewModel.PropertyChanged -= ViewModel_PropertyChanged;

        base.OnClosed(e);
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Every command's CanExecute reads several view model properties, so any change triggers a
        // requery.
        Eltador.AvaloniaTheme.RoutedCommand.InvalidateRequerySuggested(null);
    }

    private void ClearSelection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Because && binds tighter than ||, the command is enabled when a building is selected
        // while CanSelectBuilding is true, or whenever a floor is selected.
        e.CanExecute = _viewModel.CanSelectBuilding && _viewModel.SelectedBuilding != null || _viewModel.SelectedFloor != null;
    }
    private void ClearSelection_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        _viewModel.ClearSelection();
    }

    private void FloorUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Levels run from 0 to Floors.Count - 1. With 4 floors, level 2 can move up and level 3
        // cannot.
        e.CanExecute = _viewModel.SelectedFloor != null && _viewModel.SelectedFloor.Floor.Level < _viewModel.SelectedBuilding!.Floors.Count - 1;
    }
    private void FloorUp_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        ChangeFloor(1);
    }

    private void FloorDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = _viewModel.SelectedFloor != null && _viewModel.SelectedFloor.Floor.Level > 0;
    }
    private void FloorDown_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        ChangeFloor(-1);
    }

    private void ChangeFloor(int mod)
    {
        // Picks the floor whose level is the current level plus mod. If no floor has that level,
        // FirstOrDefault returns null and the floor selection is cleared.
        _viewModel.SelectedFloor = _viewModel.SelectedBuilding!.Floors.FirstOrDefault(f => f.Floor.Level == _viewModel.SelectedFloor!.Floor.Level + mod);
    }

    private void FloorPopup_Opened(object sender, EventArgs e)
    {
        FloorInput.Focus();
    }

    private void FloorInput_LostFocus(object sender, RoutedEventArgs e)
    {
        // Editing continues while focus stays inside the input or the pointer is over the popup.
        if (FloorInput.IsKeyboardFocusWithin || FloorPopup.IsPointerOverPopup) return;

        ResetValues();
    }

    private void FloorInput_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Escape)
        {
            ResetValues();
        }
    }

    private void FloorInput_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == InputElement.IsKeyboardFocusWithinProperty)
        {
            // Gaining keyboard focus opens the floor popup if it is not already open.
            if (e.NewValue is bool hasKeyboardFocus && hasKeyboardFocus && FloorPopup.IsOpen == false)
            {
                FloorPopup.Open();
            }
        }
    }

    private void ResetValues()
    {
        // Text must equal a floor's DisplayName exactly, and unmatched text clears the selected
        // floor. If the typed text resolves to the floor already selected, the input text is
        // rewritten to that floor's display name instead.
        var targetFloor = _viewModel.SelectedBuilding?.Floors.FirstOrDefault(f => f.DisplayName == FloorInput.Text);
        if (_viewModel.SelectedFloor != targetFloor)
        {
            _viewModel.SelectedFloor = targetFloor;
        }
        else
        {
            FloorInput.Text = _viewModel.SelectedFloor?.DisplayName;
        }

        FloorPopup.Close();

        // Moving focus to the window keeps the input from reopening the popup.
        if (FloorInput.IsKeyboardFocusWithin)
        {
            Focus();
        }
    }

    private void ListBox_GotFocus(object sender, GotFocusEventArgs e)
    {
        FloorPopup.Close();
        if (FloorInput.IsKeyboardFocusWithin)
        {
            Focus();
        }
    }

    private void BuildingComboBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Choosing the entry at index 0 resets the index to -1, so that entry acts as a "no
        // building" choice.
        if (BuildingComboBox?.SelectedIndex == 0)
        {
            BuildingComboBox.SelectedIndex = -1;
        }
    }
}
