/*
 * Runs an onboarding list in which only the selected step is open. Each step is numbered and wired
 * up as its list container is prepared. When a step reports completion, the selection moves to the
 * next step. Setting a location while the location step is selected also counts as completing it,
 * and focusing a step selects it. Arrow-key presses are marked handled as they tunnel through each
 * item. Event handlers are attached through weak-event helpers tied to this panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

using Eltador.BuildingPerformance;
using Eltador.Localization;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public partial class ImpactOnboardingPanel : UserControl
{
    readonly BuildingPerformanceSettingsViewModel _viewModel;
    /// <summary>
    /// A container can be prepared more than once for the same step, so this set makes sure each
    /// step's handlers are attached only once.
    /// </summary>
    readonly HashSet<StepControl> _wiredSteps = new();

    public ImpactOnboardingPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        DataContext = _viewModel;

        InitializeComponent();

        PropertyChangedWeakEventManager.AddHandler(_viewModel, OnLocationChanged, this, nameof(BuildingPerformanceSettingsViewModel.Location));
        StepsList.SelectionChanged += WeakEventHandler.Build<SelectionChangedEventArgs>(OnSelectionChanged, this, h => StepsList.SelectionChanged -= h);
        StepsList.ContainerPrepared += WeakEventHandler.Build<ContainerPreparedEventArgs>(OnContainerPrepared, this, h => StepsList.ContainerPrepared -= h);
    }

    void OnLocationChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (_viewModel.Location is not null
            && StepsList.SelectedItem == LocationStep)
        {
            // Goes through the same path as a step reporting completion, so selection advances by
            // one.
            OnStepComplete(LocationStep, EventArgs.Empty);
        }
    }

    static void OnArrowKeyPressed(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
        {
            e.Handled = true;
        }
    }

    void OnContainerPrepared(object? sender, ContainerPreparedEventArgs e)
    {
        if (e.Container is ListBoxItem { Content: StepControl stepControl } listBoxItem)
        {
            // Numbers are one-based, so the container at index 0 shows step 1.
            stepControl.StepNumber = e.Index + 1;
            if (_wiredSteps.Add(stepControl))
            {
                stepControl.OnCompleteChanged += WeakEventHandler.Build(new EventHandler(OnStepComplete), this, (EventHandler h) => stepControl.OnCompleteChanged -= h);
                stepControl.GotFocus += WeakEventHandler.Build<GotFocusEventArgs>(OnStepFocused, this, h => stepControl.GotFocus -= h);
            }
            // Removing the handler before adding it leaves exactly one handler when the same item
            // is prepared again.
            listBoxItem.RemoveHandler(InputElement.KeyDownEvent, OnArrowKeyPressed);
            listBoxItem.AddHandler(InputElement.KeyDownEvent, OnArrowKeyPressed, RoutingStrategies.Tunnel);
        }
    }

    void OnStepFocused(object? sender, GotFocusEventArgs e)
    {
        if (sender is StepControl stepControl)
        {
            StepsList.SelectedItem = stepControl;
        }
    }

    void OnStepComplete(object? sender, EventArgs e)
    {
        if (sender is StepControl stepControl)
        {
            ListBox listBox = StepsList;
            int selectedIndex = listBox.SelectedIndex;

            // For example, completing the step at index 2 selects index 3, which opens that step
            // through OnSelectionChanged.
            listBox.SelectedIndex = selectedIndex + 1;
        }
    }

    void OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        for (int i = 0; i < StepsList.Items.Count; i++)
        {
            if (StepsList.Items[i] is StepControl stepControl)
            {
                // When SelectedIndex is -1, every step is closed.
                stepControl.IsOpen = i == StepsList.SelectedIndex;
            }
        }
    }

    public void ClosePopups()
    {
        // Posting defers the closing to a later pass of the UI thread's dispatcher instead of
        // running it within the current call.
        Dispatcher.UIThread.Post(()
         =>
        {
            BuildYearSelector.ClosePopup();
            LastRenovationYearSelector.ClosePopup();
        });
    }
}
