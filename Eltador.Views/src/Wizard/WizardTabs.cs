using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Eltador.AvaloniaTheme;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Eltador.Localization;
using Avalonia.Metadata;

namespace Eltador.Views.Wizard;

/// <summary>
/// Provides attached properties for <see cref="TabControl" /> to exhibit Wizard behaviors.
/// </summary>
public abstract class WizardTabs
{
    private static readonly ConditionalWeakTable<TabControl, Stack<object?>> TabHistories = new();

    /// <summary>
    /// Specifies the name of the next <see cref="TabItem" /> to display.
    /// </summary>
    public static readonly AttachedProperty<object?> NextTabProperty
        = AvaloniaProperty.RegisterAttached<AvaloniaObject, object?>("NextTab", typeof(WizardTabs));

    /// <summary>
    /// Specifies an async method to invoke before the next tab is displayed. This method must return a <see cref="Task&lt;Boolean&gt;" />
    /// indicating whether or not the display of the next tab should continue.
    /// </summary>
    public static readonly AttachedProperty<Func<Task<bool>>?> NextTabFuncProperty
        = AvaloniaProperty.RegisterAttached<AvaloniaObject, Func<Task<bool>>?>("NextTabFunc", typeof(WizardTabs));

    /// <summary>
    /// Specifies whether or not the wizard can display the next tab.
    /// </summary>
    public static readonly AttachedProperty<bool> CanSelectNextPageProperty
        = AvaloniaProperty.RegisterAttached<AvaloniaObject, bool>("CanSelectNextPage", typeof(WizardTabs), true);

    /// <summary>
    /// Specifies the header content for the <see cref="TabControl" />.
    /// </summary>
    public static readonly AttachedProperty<object?> HeaderProperty
        = AvaloniaProperty.RegisterAttached<TabControl, object?>("Header", typeof(WizardTabs));

    /// <summary>
    /// Specifies the content to display on buttons that will navigate to the next step in the Wizard's process.
    /// </summary>
    public static readonly AttachedProperty<string> NextButtonContentProperty
        = AvaloniaProperty.RegisterAttached<TabItem, string>("NextButtonContent", typeof(WizardTabs), Miscellaneous.Generic_Next_Button);

    /// <summary>
    /// Specifies the content to display on buttons that will complete the Wizard's process.
    /// </summary>
    public static readonly AttachedProperty<string> CompletionButtonContentProperty
        = AvaloniaProperty.RegisterAttached<TabControl, string>("CompletionButtonContent", typeof(WizardTabs), Miscellaneous.Generic_Save_Button);
    
    /// <summary>
    /// Specifies whether or not the Previous button is visible.
    /// </summary>
    public static readonly AttachedProperty<bool> DisplayBackButtonProperty
        = AvaloniaProperty.RegisterAttached<TabControl, bool>("DisplayBackButton", typeof(WizardTabs), false);

    /// <summary>
    /// Specifies whether or not the wizard is finished.
    /// </summary>
    public static readonly AttachedProperty<bool> IsCompletedProperty
        = AvaloniaProperty.RegisterAttached<TabControl, bool>("IsCompleted", typeof(WizardTabs), false);

    static WizardTabs()
    {
        RoutedCommand.RegisterClassBinding<TabControl>(new CommandBinding(NavigationCommands.NextPage, NextPage_Executed, NextPage_CanExecute));
        RoutedCommand.RegisterClassBinding<TabControl>(new CommandBinding(NavigationCommands.PreviousPage, PreviousPage_Executed, PreviousPage_CanExecute));
    }
    
    private static void NextPage_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        var tabControl = (TabControl)sender!;
        e.CanExecute = !GetIsCompleted(tabControl) &&
                       tabControl.SelectedItem is AvaloniaObject tabItem &&
                       GetNextTab(tabItem) is not null &&
                       GetCanSelectNextPage(tabItem);
    }    
    
    private static async void NextPage_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        var tabControl = (TabControl)sender!;
        // If there's an anonymous function that needs to be executed on enter of the next tab, then invoke it, but
        // it must return true in order to display the next tab. If it returns false, the current tab will stay.
        if (GetNextTabFunc((AvaloniaObject)tabControl.SelectedItem!) is { } nextTabFunc)
        {
            if (!await nextTabFunc())
            {
                // Ensure IsEnabled gets re-evaluated if this after the async call
                RoutedCommand.InvalidateRequerySuggested(null);
                
                e.Handled = true;

                return;
            }
        }
        
        TabHistories.GetOrCreateValue(tabControl).Push(tabControl.SelectedItem);
        tabControl.SelectedItem = GetNextTab((AvaloniaObject)tabControl.SelectedItem!);
        
        // Ensure IsEnabled gets re-evaluated if this after the async call
        RoutedCommand.InvalidateRequerySuggested(null);
        
        e.Handled   = true;
    }

    private static void PreviousPage_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        var tabControl = (TabControl)sender!;
        e.CanExecute = !GetIsCompleted(tabControl) && 
                       GetDisplayBackButton(tabControl) && 
                       TabHistories.TryGetValue(tabControl, out var history)
                       && history.Count > 0;
    }
    
    private static void PreviousPage_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        var tabContainer                 = (TabControl)sender!;
        var history                      = TabHistories.GetOrCreateValue(tabContainer);
        tabContainer.SelectedItem = history.Pop();
        
        // Ensure IsEnabled gets re-evaluated if this after the async call
        RoutedCommand.InvalidateRequerySuggested(null);

        e.Handled = true;
    }
    
    // Attached properties

    public static object? GetNextTab(AvaloniaObject obj)
    {
        return obj.GetValue(NextTabProperty);
    }

    public static void SetNextTab(AvaloniaObject obj, object? value)
    {
        obj.SetValue(NextTabProperty, value);
    }

    
    public static Func<Task<bool>>? GetNextTabFunc(AvaloniaObject obj)
    {
        return obj.GetValue(NextTabFuncProperty);
    }

    public static void SetNextTabFunc(AvaloniaObject obj, Func<Task<bool>>? value)
    {
        obj.SetValue(NextTabFuncProperty, value);
    }

    
    public static bool GetCanSelectNextPage(AvaloniaObject obj)
    {
        return obj.GetValue(CanSelectNextPageProperty);
    }        
    
    public static void SetCanSelectNextPage(AvaloniaObject obj, bool value)
    {
        obj.SetValue(CanSelectNextPageProperty, value);
    }

    
    public static object? GetHeader(TabControl obj)
    {
        return obj.GetValue(HeaderProperty);
    }

    public static void SetHeader(TabControl obj, object? value)
    {
        obj.SetValue(HeaderProperty, value);
    }

    
    public static string GetNextButtonContent(TabItem obj)
    {
        return obj.GetValue(NextButtonContentProperty);
    }

    public static void SetNextButtonContent(TabItem obj, string value)
    {
        obj.SetValue(NextButtonContentProperty, value);
    }

    
    public static string GetCompletionButtonContent(TabControl obj)
    {
        return obj.GetValue(CompletionButtonContentProperty);
    }

    public static void SetCompletionButtonContent(TabControl obj, string value)
    {
        obj.SetValue(CompletionButtonContentProperty, value);
    }

    
    public static bool GetDisplayBackButton(TabControl obj)
    {
        return obj.GetValue(DisplayBackButtonProperty);
    }

    public static void SetDisplayBackButton(TabControl obj, bool value)
    {
        obj.SetValue(DisplayBackButtonProperty, value);
    }

    
    public static bool GetIsCompleted(TabControl obj)
    {
        return obj.GetValue(IsCompletedProperty);
    }

    public static void SetIsCompleted(TabControl obj, bool value)
    {
        obj.SetValue(IsCompletedProperty, value);
    }
}
