/*
 * Code-behind for a panel that edits a view's camera position, orientation and sun position,
 * pushing numeric edits to the renderer and keeping command states current. Numeric fields push
 * their values through UpdateRenderer when they lose focus or receive a key found in keys.
 * UpdateRenderer chooses which renderer update to run by the group that contains the field. Each
 * DataContext change replaces a weak PropertyChanged subscription, whose handler loads linked
 * visual presets and requeries commands. Save requests are passed on to the parent element.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.EltadorSettings;
using Eltador.RendererApi;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.ViewManagement;

public partial class ViewEditPanel : UserControl
{
    public ViewItemEditViewModel? ViewModel => DataContext as ViewItemEditViewModel;

    public ViewEditPanel()
    {
        AvaloniaContext.Current.Resolve(out _visualSettingsManager);
        // Must be resolved before the tooltip below, which reads HostBrandName from it.
        AvaloniaContext.Current.Resolve(out _cadEnvironment);
        InitializeComponent();

        ToolTip.SetTip(ExplicitSunPositionCheckbox, string.Format(Localization.ViewManagement.EditingView_SaveSunPosition_HelpText, _cadEnvironment.HostBrandName));
        
        // Passing true for handledEventsToo lets this handler run even after the inner TextBox has
        // already handled the key. Only controls that exist once InitializeComponent has run get
        // the handler.
        LogicalExtensions.GetLogicalDescendants(this).OfType<NumericUpDown>().ForEach(n => n.AddHandler(KeyDownEvent, OnKeyDownHandler, RoutingStrategies.Direct | RoutingStrategies.Bubble, true));
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        if (ViewModel is not null)
        {
            
            // Focus loss is raised by the TextBox inside the NumericUpDown template, so the
            // control is found through TemplatedParent.
            if(e.Source is TextBox { TemplatedParent: NumericUpDown numericUpDown})
            {
                // An invalid pitch or yaw is not sent to the renderer; instead the text is reset
                // to the view model's current value, using the control's format string and the
                // current culture.
                if (numericUpDown == PitchNumericUpDown && ViewModel.PitchError)
                {
                    numericUpDown.Text = ViewModel.Pitch.ToString(numericUpDown.FormatString, CultureInfo.CurrentCulture);
                }
                else if (numericUpDown == YawNumericUpDown && ViewModel.YawError)
                {
                    numericUpDown.Text = ViewModel.Yaw.ToString(numericUpDown.FormatString, CultureInfo.CurrentCulture);
                }
                else
                {
                    UpdateRenderer(numericUpDown);
                }
            }
        }
    }

    protected void OnKeyDownHandler(object? sender, KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (ViewModel is not null)
        {    
            if(e.Source is TextBox { TemplatedParent: NumericUpDown { Name: not null } numericUpDown } &&
               keys.Contains(e.Key))
            {
                UpdateRenderer(numericUpDown);
            }
        }
    }

    private void UpdateRenderer(NumericUpDown numericUpDown)
    {
        // A null view model counts as having errors through ?? true, so nothing is sent.
        if (ViewModel?.HasErrors ?? true) return;

        // The first group that contains the field decides the update. A field outside all three
        // groups triggers none.
        if (CameraPositionControls.IsLogicalAncestorOf(numericUpDown))
        {
            ViewModel.UpdateRendererCameraPosition();
        }
        else if (CameraOrientationControls.IsLogicalAncestorOf(numericUpDown))
        {
            ViewModel.UpdateRendererCameraOrientation();
        }
        else if (ExplicitSunPositionGroupBox.IsLogicalAncestorOf(numericUpDown))
        {
            ViewModel.UpdateRendererSunPosition();
        }
    }

    private void ViewEditPanel_DataContextChanged(object? sender, EventArgs e)
    {
        // Disposing the old lifetime detaches the handler from the previous view model, so its
        // changes no longer reach this panel.
        _dataContextWeakSubscriptionLifetime?.Dispose();
        _dataContextWeakSubscriptionLifetime = null;

        if (ViewModel is not null)
        {
            _dataContextWeakSubscriptionLifetime = new WeakSubscriptionLifetime();
            PropertyChangedWeakEventManager.AddHandler(ViewModel, OnViewModelPropertyChanged, _dataContextWeakSubscriptionLifetime);
        }

        // Command availability depends on the view model, so it is requeried whenever the view
        // model changes.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void OnViewModelPropertyChanged(Object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ViewModel.LinkedVisualPreset):
                // The == true comparison also covers a null ViewModel. Clearing the link loads
                // nothing but still requeries.
                if (ViewModel?.LinkedVisualPreset.HasValue == true)
                {
                    _visualSettingsManager.LoadPresetSettings(ViewModel.LinkedVisualPreset.Value.Id);
                }
                RoutedCommand.InvalidateRequerySuggested();
                break;
            case nameof(ViewModel.ErrorBlocksSave):
            case nameof(ViewModel.HasUnsavedChanges):
                RoutedCommand.InvalidateRequerySuggested();
                break;
        }
    }

    private void FavoriteButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if(ViewModel is not null)
        {
            ViewModel.IsFavorite = !ViewModel.IsFavorite;
        }
    }

    private void UnlinkVisualPresetButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ViewModel is not null)
        {
            ViewModel.LinkedVisualPreset = null;
        }
    }

    private void UnlinkLightPresetButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ViewModel is not null)
        {
            ViewModel.LinkedLightPreset = null;
        }
    }

    private void ViewEditPanel_ElementGotFocus(object? sender, GotFocusEventArgs e)
    {
        if(ViewModel is not null)
        {
            // Each focus change inside the panel queues a refresh of the error states.
            ViewModel.QueueUpdateErrorStates();
        }
    }

    private void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        // Whether Save can run is decided by the parent element's command binding, not by this
        // panel.
        e.CanExecute = ApplicationCommands.Save.CanExecute(e.Parameter, (IInputElement?)Parent);
    }

    private void Save_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        ApplicationCommands.Save.Execute(e.Parameter, (IInputElement?)Parent);
    }
}
