/*
 * Shows a licensing dialog and reports, as a task, whether the user accepted it, or opens an
 * external page in the shell. The constructor resolves the view model and services from the
 * current container. ShowDialogAsync starts the modal and hands back a task that OnClosing
 * completes with the value CloseWithResult stored. CloseWithResult must store its value before
 * closing, because OnClosing reads it during the close.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Execution;
using Eltador.Localization;
using Eltador.Settings;
using Eltador.ViewModels.Licensing;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Licensing;

public partial class LicensingWindow : DialogWindow
{
    private readonly LicensingViewModel _viewModel;
    private readonly IProcessProvider _processProvider;
    private readonly ShellExecutor _shellExecutor;
    private readonly ICadEnvironment _cadEnvironment;
    /// <summary>
    /// Stays false unless CloseWithResult(true) ran, so closing from the title bar reports false.
    /// </summary>
    private bool _dialogResult;
    private readonly TaskCompletionSource<bool> _resultTask;
    
    /// <summary>
    /// With the error flag set, direct calls fail to compile, while reflection-based construction
    /// by the container still works.
    /// </summary>
    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public LicensingWindow()
    {
        _resultTask = new TaskCompletionSource<bool>();
        DataContext = _viewModel = AvaloniaContext.Current.Resolve<LicensingViewModel>();
        
        AvaloniaContext.Current.Resolve(out _processProvider);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _cadEnvironment);
        InitializeComponent();
    }

    public Task<bool> ShowDialogAsync(Window owner)
    {
        // The task from ShowDialog is dropped; callers await _resultTask, which resolves only on a
        // close that is not cancelled.
        _ = ShowDialog(owner);
        return _resultTask.Task;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);

        if (e.Cancel == false)
        {
            // Completes the task handed out by ShowDialogAsync after base handlers had their chance
            // to cancel, so a cancelled close leaves the awaiting caller pending; a second close
            // (the owner closing it, then its own) keeps the first result.
            _resultTask.TrySetResult(_dialogResult);
        }
    }

    protected void CloseWithResult(bool result)
    {
        // Set before Close, since Close raises OnClosing, which reads this field.
        _dialogResult = result;
        Close();
    }

    private void LeftColumnActionButton_Click(object? sender, RoutedEventArgs e)
    {
        CloseWithResult(true);
        e.Handled = true;
    }

    private void RightColumnActionButton_Click(object? sender, RoutedEventArgs e)
    {
        // Trial users get the store page for the current host CAD; other users get the account
        // page.
        if (_viewModel.IsTrial)
        {
            NavigateToPurchaseEltador();
        }
        else
        {
            NavigateToMyAccount();
        }

        e.Handled = true;
    }

    private void NavigateToPurchaseEltador()
    {
        try
        {
            _processProvider.Start(new ProcessStartInfo(ExternalLinks.EltadorStoreTrial(_cadEnvironment.HostCad))
            {
                UseShellExecute = true,
                Verb = "open"
            });
        }
        catch (Exception ex)
        {
            // The message box is not awaited, so the dialog stays open after a failed launch.
            _ = MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Title, ex.Message, b => b.WithOkButton());
        }
    }

    private void NavigateToMyAccount()
    {
        _shellExecutor.Execute(ExternalLinks.MyChaosAccount);
    }
}
