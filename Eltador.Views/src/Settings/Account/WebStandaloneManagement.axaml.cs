/*
 * An Avalonia control that lists web standalones from a resolved view model, filters them by the
 * selected project, and handles the delete, replace and select-all routed commands. The
 * constructor resolves the view model and two factories from AvaloniaContext, adds a data template
 * that builds one tile per item, and starts a refresh it does not await. Refresh and delete both
 * place a modal operation on the control and clear it in a finally block, so the overlay goes away
 * whether the work succeeds or throws. Deletion asks for confirmation, then deletes items one at a
 * time under one cancellation token.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Uploads;
using WebStandaloneStrings = Eltador.Localization.WebStandalone;

namespace Eltador.Views.Settings.Account;

public partial class WebStandaloneManagement : UserControl
{
    public static readonly StyledProperty<bool> IsLoadingProperty =
        AvaloniaProperty.Register<WebStandaloneManagement, bool>(nameof(IsLoading));

    public static readonly StyledProperty<string> SelectedProjectProperty =
        AvaloniaProperty.Register<WebStandaloneManagement, string>(nameof(SelectedProject));

    public static readonly RoutedCommand DeleteWebStandaloneCommand = new RoutedCommand("DeleteWebStandalone");
    public static readonly RoutedCommand ReplaceWebStandaloneCommand = new RoutedCommand("ReplaceWebStandalone");
    public static readonly RoutedCommand SelectAllWebStandalonesCommand = new RoutedCommand("SelectAllWebStandalones");

    private readonly Func<WebStandaloneTile> _webStandaloneTileFactory;
    private readonly Func<WebStandaloneViewModel, WebStandaloneManagementViewModel, WebStandaloneReplaceWindow> _webStandaloneReplaceWindowFactory;

    static WebStandaloneManagement()
    {
        // Registered once in the static constructor, so every instance reapplies its project
        // filter whenever SelectedProject changes.
        SelectedProjectProperty.Changed.AddClassHandler<WebStandaloneManagement>(OnProjectChanged);
    }

    public WebStandaloneManagement()
    {
        // DataContext and ViewModel hold the same resolved instance, so XAML bindings and this
        // code-behind work on the same collections.
        DataContext = ViewModel = AvaloniaContext.Current.Resolve<WebStandaloneManagementViewModel>();
        AvaloniaContext.Current.Resolve(out _webStandaloneTileFactory);
        DataTemplates.Add(new FuncDataTemplate<WebStandaloneViewModel>(BuildWebStandaloneViewModelTemplate, false));
        AvaloniaContext.Current.Resolve(out _webStandaloneReplaceWindowFactory);
        // The task is discarded, but RefreshAsync catches every exception itself, so this call
        // cannot leave a faulted task unobserved.
        _ = RefreshAsync();
        InitializeComponent();
    }

    public WebStandaloneManagementViewModel ViewModel { get; }

    public bool IsLoading
    {
        get => GetValue(IsLoadingProperty);
        private set => SetValue(IsLoadingProperty, value);
    }

    public string SelectedProject
    {
        get => GetValue(SelectedProjectProperty);
        set => SetValue(SelectedProjectProperty, value);
    }

    private static void OnProjectChanged(WebStandaloneManagement control, AvaloniaPropertyChangedEventArgs e)
    {
        // The predicate reads control.SelectedProject when it runs, not the value in the event
        // args, and keeps items whose ProjectName equals it.
        control.ViewModel.FilteredWebStandalones.Filter(webStandalone => webStandalone.ProjectName == control.SelectedProject);
    }

    private Control BuildWebStandaloneViewModelTemplate(WebStandaloneViewModel viewModel, INameScope scope)
    {
        // The viewModel argument is not passed on; each item built by the template gets a fresh
        // tile from the factory.
        var tile = _webStandaloneTileFactory();
        tile.Padding = new Thickness(8, 4);
        return tile;
    }

    public async Task RefreshAsync()
    {
        try
        {
            // No cancellation source is given, so loading cannot be cancelled from the overlay.
            ModalOperation.SetModalOperation(this, new ModalOperation(Miscellaneous.Generic_Loading_Name, new ProgressBar { IsIndeterminate = true }, null));
            IsLoading = true;
            await ViewModel.RefreshAsync();
        }
        catch
        {
        }
        finally
        {
            // Runs after both success and a swallowed failure, so the overlay and IsLoading never
            // stay set.
            ModalOperation.ClearModalOperation(this, null);
            IsLoading = false;
        }
    }

    private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // The parameter is either one item or a collection such as the list's selection; a
        // collection enables the command only if it holds at least one WebStandaloneViewModel.
        e.CanExecute = e.Parameter switch
        {
            WebStandaloneViewModel => true,
            IEnumerable items => items.OfType<WebStandaloneViewModel>().Any(),
            _ => false
        };
    }

    private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        switch (e.Parameter)
        {
            case WebStandaloneViewModel standalone:
                _ = DeleteStandalonesAsync(standalone);
                break;
            case IEnumerable items:
                // Cast needs every element to be a WebStandaloneViewModel; ToArray takes a
                // snapshot, so later changes to the source collection do not affect the loop.
                _ = DeleteStandalonesAsync(items.Cast<WebStandaloneViewModel>().ToArray());
                break;
            default:
                throw new ArgumentException("Unrecognised command parameter.");
        }
    }

    private async Task DeleteStandalonesAsync(params WebStandaloneViewModel[] standalones)
    {
        if (standalones.Length == 0)
        {
            return;
        }

        // Captured before any await and reused for the error box.
        var window = EltadorWindow.GetWindow(this);
        string body;
        string title;
        if (standalones.Length == 1)
        {
            // One item names its project and short date; several items show the count and only the
            // first item's project name.
            body = string.Format(WebStandaloneStrings.DeleteConfirm_Body, standalones[0].ProjectName, standalones[0].CreateTime.ToString("d"));
            title = WebStandaloneStrings.DeleteConfirm_Title;
        }
        else
        {
            body = string.Format(WebStandaloneStrings.DeleteMultiple_Body, standalones.Length, standalones[0].ProjectName);
            title = string.Format(WebStandaloneStrings.DeleteMultiple_Confirm_Title, standalones.Length);
        }

        var result = await MessageBox.ShowAsync(
            EltadorWindow.GetWindow(this),
            title,
            body,
            b => b.WithOkButton(Miscellaneous.Generic_Delete_Button, null).WithCancelButton(null, null),
            null,
            "",
            default);
        // Any result other than OK, such as Cancel, ends without deleting.
        if (result != DialogResult.OK)
        {
            return;
        }

        var cts = new CancellationTokenSource();
        // One deletion shows an indeterminate bar; for five items Maximum is 5, and after two
        // deletions Value is 2, showing 40 percent.
        var progressBar = new ProgressBar
        {
            IsIndeterminate = standalones.Length == 1,
            Maximum = standalones.Length
        };
        ModalOperation.SetModalOperation(this, new ModalOperation(WebStandaloneStrings.Delete_Button, progressBar, cts));
        try
        {
            foreach (var standalone in standalones)
            {
                // Deletions run in order, each awaited before the next, so the first failure or
                // cancellation stops the rest.
                await ViewModel.DeleteStandaloneAsync(standalone, cts.Token);
                progressBar.Value++;
            }
        }
        catch (OperationCanceledException)
        {
            // Items deleted before cancellation are gone, so the list is reloaded; RefreshAsync
            // shows and clears its own overlay, and the finally below clears again.
            await RefreshAsync();
        }
        catch
        {
            // Not awaited, so the finally clears the overlay while the error box is still open.
            _ = MessageBox.ShowAsync(
                window,
                WebStandaloneStrings.Delete_Button,
                WebStandaloneStrings.DeleteError_Body,
                b => b.WithOkButton(null, null),
                MessageBox.ErrorIcon,
                "",
                default);
        }
        finally
        {
            ModalOperation.ClearModalOperation(this, null);
        }
    }

    private void WebStandaloneContextMenu_Opened(object sender, EventArgs e)
    {
        var deleteMenuItem = ((MenuFlyout)sender).Items.OfType<MenuItem>().Single(mi => mi.Name == "DeleteMenuItem");
        // Zero or one selected item keeps the plain label; two or more put the count in it.
        deleteMenuItem.Header = WebStandalonesList.SelectedItems?.Count is 0 or 1
            ? WebStandaloneStrings.Delete_Button
            : string.Format(WebStandaloneStrings.DeleteMultiple_Button, WebStandalonesList.SelectedItems?.Count);
    }

    private void Replace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Needs a signed-in user, a single item as the parameter, and more than one standalone in
        // the full list.
        e.CanExecute = ViewModel.IsUserLoggedIn && e.Parameter is WebStandaloneViewModel && ViewModel.WebStandalones.Count > 1;
    }

    private void Replace_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // The cast relies on Replace_CanExecute having accepted only a WebStandaloneViewModel
        // parameter.
        var replaceWindow = _webStandaloneReplaceWindowFactory((WebStandaloneViewModel)e.Parameter, ViewModel);
        replaceWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        _ = replaceWindow.ShowDialog(EltadorWindow.GetWindow(this));
    }

    private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        WebStandalonesList.SelectAll();
        // Marking it handled stops the select-all command from routing any further.
        e.Handled = true;
    }
}
