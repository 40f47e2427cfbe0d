/*
 * Hosts the account-settings view that lists panoramas and lets the user delete local copies,
 * upload to the cloud, remove from the cloud or replace a cloud panorama. Routed commands are
 * wired from the markup to the CanExecute and Executed handlers, and each operation shows a modal
 * progress overlay, disables and closes popups, then re-enables them and clears the overlay in a
 * finally block. The view model is resolved in the constructor and loads its data through
 * RefreshAsync. The Project property narrows the view model's filtered list to one project.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Views.UploadsMigration;
using Avalonia;
using Chaos.Accounts.Services;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.ViewModels.Uploads;
using System.Net;
using System.Threading.Tasks;

namespace Eltador.Views.Settings.Account;

using Panorama = Eltador.Localization.Panorama;

public partial class PanoramaManagement : UserControl
{
  /// <summary>
  /// Routed commands bound in markup; each name pairs with a CanExecute or Executed handler below.
  /// </summary>
  public static readonly RoutedCommand DeletePanoramaCommand = new RoutedCommand("DeletePanorama", null);
  public static readonly RoutedCommand ReplacePanoramaCommand = new RoutedCommand("ReplacePanorama", null);
  public static readonly RoutedCommand RemovePanoramaFromCloudCommand = new RoutedCommand("RemovePanoramaFromCloud", null);
  public static readonly RoutedCommand UploadPanoramaToCloudCommand = new RoutedCommand("UploadPanoramaToCloud", null);
  public static readonly RoutedCommand DeleteMultipleLocalPanoramasCommand = new RoutedCommand("DeleteMultipleLocalPanoramas", null);
  public static readonly RoutedCommand RemoveMultiplePanoramasFromCloudCommand = new RoutedCommand("RemoveMultiplePanoramasFromCloud", null);

  /// <summary>
  /// Direct event raised on this control only, so listeners must subscribe on this instance to
  /// close their open popups.
  /// </summary>
  public static readonly RoutedEvent ClosePopupsEvent =
    RoutedEvent.Register<PanoramaManagement, RoutedEventArgs>(nameof (ClosePopups), RoutingStrategies.Direct);

  /// <summary>
  /// Carries a flag: false while an operation is running so popups stay shut, true once it ends.
  /// </summary>
  public static readonly RoutedEvent EnablePopupsEvent =
    RoutedEvent.Register<PanoramaManagement, EnablePopupEventArgs>(nameof (EnablePopups), RoutingStrategies.Direct);

  /// <summary>
  /// True while RefreshAsync is loading, so the markup can react to the pending load.
  /// </summary>
  public static readonly StyledProperty<bool> IsLoadingProperty =
    AvaloniaProperty.Register<PanoramaManagement, bool>(nameof (IsLoading));

  public static readonly StyledProperty<string> ProjectProperty =
    AvaloniaProperty.Register<PanoramaManagement, string>(nameof (Project));

  /// <summary>
  /// Resolved from the container in the constructor and held for the control's lifetime.
  /// </summary>
  private readonly ILogger _logger;
  private readonly Func<PanoramaViewModel, PanoramaManagementViewModel, PanoramaReplaceWindow> _panoramaReplaceWindowFactory;
  /// <summary>
  /// Taken from the control's resources after InitializeComponent, because those resources only
  /// exist once the markup has loaded.
  /// </summary>
  private readonly DataTemplate _uploadModalOperationTemplate;
  private readonly DataTemplate _deletionModalOperationTemplate;
  private readonly IChaosAccountManager _accountManager;
  private readonly IUploadMigrationDialogs _uploadMigrationDialogs;
  private readonly Func<IProgressInfo> _progressInfoFactory;

  public bool IsLoading
  {
    get => GetValue<bool>(IsLoadingProperty);
    // Only RefreshAsync sets this, around the view model load.
    private set => SetValue<bool>(IsLoadingProperty, value);
  }

  public string Project
  {
    get => GetValue<string>(ProjectProperty);
    set => SetValue<string>(ProjectProperty, value);
  }

  /// <summary>
  /// Registers one class-wide handler so every instance refilters whenever its Project value
  /// changes.
  /// </summary>
  static PanoramaManagement() => ProjectProperty.Changed.AddClassHandler<PanoramaManagement>(OnProjectChanged);

  private static void OnProjectChanged(
    PanoramaManagement control,
    AvaloniaPropertyChangedEventArgs e)
  {
    // The predicate reads control.Project at filter time, so setting Project to "A" keeps only
    // panoramas whose Project equals "A".
    control.ViewModel.FilteredPanoramas.Filter(panorama => panorama.Project == control.Project);
  }

  public PanoramaManagement()
  {
    // The same view model serves as DataContext for bindings and as the ViewModel reference for
    // the handlers.
    DataContext = ViewModel = AvaloniaContext.Current.Resolve<PanoramaManagementViewModel>();
    AvaloniaContext.Current.Resolve<IChaosAccountManager>(out this._accountManager);
    AvaloniaContext.Current.Resolve<IUploadMigrationDialogs>(out this._uploadMigrationDialogs);
    AvaloniaContext.Current.Resolve<Func<IProgressInfo>>(out this._progressInfoFactory);
    AvaloniaContext.Current.Resolve<ILogger>(out this._logger);
    AvaloniaContext.Current.Resolve<Func<PanoramaViewModel, PanoramaManagementViewModel, PanoramaReplaceWindow>>(out this._panoramaReplaceWindowFactory);
    // Started without awaiting; the constructor goes on to load the markup while the refresh runs.
    _ = RefreshAsync();
    this.InitializeComponent();
    // The keys must match resource entries in the markup, or the lookup or the cast throws.
    this._uploadModalOperationTemplate = (DataTemplate) this.Resources["PanoramaUploadModalOperationTemplate"];
    this._deletionModalOperationTemplate = (DataTemplate) this.Resources["PanoramaDeletionModalOperationTemplate"];
  }

  /// <summary>
  /// With disablePopups set, popups are first told to stay disabled and then closed, so none can
  /// reopen during the operation.
  /// </summary>
  private void ClosePopups(bool disablePopups = false)
  {
    if (disablePopups)
      this.RaiseEvent(new EnablePopupEventArgs(false, PanoramaManagement.EnablePopupsEvent));
    this.RaiseEvent(new RoutedEventArgs(PanoramaManagement.ClosePopupsEvent));
  }

  private void EnablePopups()
  {
    this.RaiseEvent(new EnablePopupEventArgs(true, PanoramaManagement.EnablePopupsEvent));
  }

  /// <summary>
  /// Shows an indeterminate loading overlay, reloads the view model, and always clears the overlay
  /// and re-enables popups, even when the load fails.
  /// </summary>
  public async Task RefreshAsync()
  {
    try
    {
      ModalOperation.SetModalOperation(this, new ModalOperation(Miscellaneous.Generic_Loading_Name, new ProgressBar()
      {
        IsIndeterminate = true
      }, null));
      this.IsLoading = true;
      this.ClosePopups(true);
      await this.ViewModel.RefreshAsync();
    }
    catch (Exception ex)
    {
      // A failed load is logged only; the user sees the list as it stood.
      _logger.LogException(ex, "Could not load panoramas");
    }
    finally
    {
      this.EnablePopups();
      ModalOperation.ClearModalOperation(this, null);
      this.IsLoading = false;
    }
  }

  /// <summary>
  /// Accepts either one panorama or a collection. Example: a list of two where one is processing
  /// gives false; a single local panorama that is not processing gives true.
  /// </summary>
  private void CanExecuteIf_NotUploadedYet(object sender, CanExecuteRoutedEventArgs e)
  {
    bool singleIsProcessing = e.Parameter is PanoramaViewModel parameter && parameter.IsProcessing;
    bool anyIsProcessing = e.Parameter is IEnumerable<object> source && source.OfType<PanoramaViewModel>().Any<PanoramaViewModel>(p => p.IsProcessing);
    bool singleIsLocal = e.Parameter is PanoramaViewModel panoramaViewModel && !panoramaViewModel.IsInCloud;
    bool anyIsLocal = e.Parameter is IEnumerable<object> objects && objects.OfType<PanoramaViewModel>().Any<PanoramaViewModel>(p => !p.IsInCloud);
    // The bitwise OR evaluates both flags; at most one can be true, since the parameter is either
    // one panorama or a collection.
    e.CanExecute = !singleIsProcessing && !anyIsProcessing && (singleIsLocal | anyIsLocal);
  }

  /// <summary>
  /// Async void because it is a command handler; all failures after the login check are caught
  /// below.
  /// </summary>
  private async void UploadToCloud_Executed(object? sender, ExecutedRoutedEventArgs e)
  {
    await this._accountManager.EnsureInitializedAsync(new CancellationToken());
    // When the account is not authenticated, the user is asked to log in, and declining ends the
    // command before any overlay appears.
    if (this._accountManager.State != AccountState.Authenticated && !await this._uploadMigrationDialogs.ShowPromptToLoginDialogAsync(EltadorWindow.GetWindow(this), new CancellationToken()))
      return;
    PanoramaViewModel panorama = (PanoramaViewModel) e.Parameter;
    // Builds the upload overlay from the template and binds it to the panorama, so it can show
    // that panorama's progress.
    Control control = this._uploadModalOperationTemplate.Build(null);
    control.DataContext = panorama;
    ModalOperation.SetModalOperation(this, new ModalOperation(Panorama.Uploading_Progress_Title, control, null));
    this.ClosePopups(true);
    try
    {
      await panorama.UploadAsync();
    }
    catch (WebException ex)
    {
      string body = Panorama.Upload_Error_Body;
      if (ex.Response is HttpWebResponse response)
        body = string.Format(Panorama.CloudDelete_Error_Http_Body, (int) response.StatusCode, response.StatusDescription);
      EltadorWindow? window = EltadorWindow.GetWindow(this);
      // The dialog appears only when a host window can be found.
      if (window != null)
        await window.ShowAsync(Panorama.Upload_Error_Title, body, b => b.WithOkButton(null, null), null, "", new CancellationToken());
    }
    catch (Exception ex)
    {
      this._logger.LogException(ex);
      if (EltadorWindow.GetWindow(this) != null)
        await EltadorWindow.GetWindow(this).ShowAsync(Panorama.Upload_Error_Title, Panorama.Upload_Error_Body, b => b.WithOkButton(null, null), null, "", new CancellationToken());
    }
    finally
    {
      this.EnablePopups();
      ModalOperation.ClearModalOperation(this, null);
      // Makes command states be evaluated again, so items that changed during the upload update
      // their menu and button states.
      RoutedCommand.InvalidateRequerySuggested(null);
    }
  }

  /// <summary>
  /// Starts the deletion without awaiting it; any other parameter type throws.
  /// </summary>
  private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
  {
    switch (e.Parameter)
    {
      case PanoramaViewModel _:
        this.DeletePanoramasAsync((PanoramaViewModel) e.Parameter);
        break;
      case IEnumerable<object> _:
        this.DeletePanoramasAsync(((IEnumerable<object>) e.Parameter).Cast<PanoramaViewModel>().ToArray<PanoramaViewModel>());
        break;
      default:
        throw new ArgumentException("Unrecognised command parameter.");
    }
  }

  /// <summary>
  /// Only panoramas that are not in the cloud are deleted; cloud ones in the same selection are
  /// skipped.
  /// </summary>
  private async Task DeletePanoramasAsync(params PanoramaViewModel[] panoramas)
  {
    if (panoramas.Length == 0)
      return;
    PanoramaViewModel[] localPanoramas = panoramas.Where<PanoramaViewModel>(p => !p.IsInCloud).ToArray<PanoramaViewModel>();
    // The confirmation shows the local count. Example: 4 selected with 1 in the cloud gives the
    // plural text formatted with 3.
    if (await EltadorWindow.GetWindow(this).ShowAsync(Miscellaneous.Generic_Delete_Button, localPanoramas.Length == 1 ? Panorama.DeletePanorama_Confirmation_Body : string.Format(Panorama.DeleteMultiplePanoramas_Body, localPanoramas.Length), b => b.WithOkButton(Miscellaneous.Generic_Delete_Button, null).WithCancelButton(null, null)) != DialogResult.Ok)
      return;
    IProgressInfo progressInfo = this._progressInfoFactory();
    int completedCount = 0;
    // Shows the overlay and closes popups before the loop starts.
    this.StartModalOperation(localPanoramas, progressInfo, Panorama.deleting_Progress_Title);
    try
    {
      foreach (PanoramaViewModel panoramaViewModel in localPanoramas)
      {
        // Deletion runs one panorama after another. An exception stops the loop, so the rest are
        // left in place, and the error is only logged.
        panoramaViewModel.DeletePanorama();
        ++completedCount;
        // Example: 3 panoramas report 1/3, 2/3 and 3/3 in turn.
        progressInfo.SetProgress(completedCount, localPanoramas.Length, Panorama.deleting_Progress_Title, null);
      }
    }
    catch (Exception ex)
    {
      this._logger.LogException(ex);
    }
    finally
    {
      // Completes the progress and removes the overlay whether the loop finished or not.
      progressInfo.Complete();
      this.EnablePopups();
      ModalOperation.ClearModalOperation(this, null);
    }
  }

  /// <summary>
  /// A single item gets an indeterminate bar; several get the template bound to progressInfo,
  /// starting at 0 of N, which the callers' loops then advance.
  /// </summary>
  private void StartModalOperation(
    PanoramaViewModel[] panoramas,
    IProgressInfo progressInfo,
    string title)
  {
    if (panoramas.Length == 1)
    {
      ModalOperation.SetModalOperation(this, new ModalOperation(title, new ProgressBar()
      {
        IsIndeterminate = true
      }, null));
    }
    else
    {
      Control control = this._deletionModalOperationTemplate.Build(null);
      control.DataContext = progressInfo;
      progressInfo.SetProgress(0, panoramas.Length, title, null);
      ModalOperation.SetModalOperation(this, new ModalOperation(title, control, null));
    }
    this.ClosePopups(true);
  }

  private void RemoveFromCloud_CanExecute(object sender, CanExecuteRoutedEventArgs e)
  {
    // Each collection element is cast to a panorama; the command is enabled if at least one can be
    // removed from the cloud.
    bool singleCanBeRemoved = e.Parameter is PanoramaViewModel parameter && parameter.CanRemoveFromCloud();
    bool anyCanBeRemoved = e.Parameter is IEnumerable<object> source && source.Cast<PanoramaViewModel>().Any<PanoramaViewModel>(p => p.CanRemoveFromCloud());
    e.CanExecute = singleCanBeRemoved | anyCanBeRemoved;
  }

  /// <summary>
  /// Awaits the removal, unlike Delete_Executed; any other parameter type throws.
  /// </summary>
  private async void RemoveFromCloud_Executed(object sender, ExecutedRoutedEventArgs e)
  {
    switch (e.Parameter)
    {
      case PanoramaViewModel _:
        await this.RemovePanoramasFromCloudAsync((PanoramaViewModel) e.Parameter);
        break;
      case IEnumerable<object> _:
        await this.RemovePanoramasFromCloudAsync(((IEnumerable<object>) e.Parameter).Cast<PanoramaViewModel>().ToArray<PanoramaViewModel>());
        break;
      default:
        throw new ArgumentException("Unrecognised command parameter.");
    }
  }

  private async Task RemovePanoramasFromCloudAsync(params PanoramaViewModel[] panoramas)
  {
    if (panoramas.Length != 0)
    {
      // Only panoramas that report they can be removed are processed, and the confirmation count
      // uses that subset.
      PanoramaViewModel[] cloudPanoramas = panoramas.Where<PanoramaViewModel>(p => p.CanRemoveFromCloud()).ToArray<PanoramaViewModel>();
      if (await EltadorWindow.GetWindow(this).ShowAsync(Panorama.RemoveFromCloud_Title, cloudPanoramas.Length == 1 ? Panorama.RemoveFromCloud_Body : string.Format(Panorama.RemoveMultiplePanoramasFromCloud_Body, cloudPanoramas.Length), b => b.WithOkButton(Miscellaneous.Generic_Remove_Button, null).WithCancelButton(null, null)) != DialogResult.Ok)
        return;
      IProgressInfo progressInfo = this._progressInfoFactory();
      int completedCount = 0;
      this.StartModalOperation(cloudPanoramas, progressInfo, Panorama.Removing_Progress_Title);
      try
      {
        foreach (PanoramaViewModel panoramaViewModel in cloudPanoramas)
        {
          // Removals run in sequence; the first failure ends the loop and shows one generic error
          // dialog.
          await panoramaViewModel.RemoveFromCloudAsync();
          ++completedCount;
          progressInfo.SetProgress(completedCount, cloudPanoramas.Length, Panorama.Removing_Progress_Title, null);
        }
      }
      catch (Exception ex)
      {
        this._logger.LogException(ex);
        await EltadorWindow.GetWindow(this).ShowAsync(Panorama.CloudDelete_Error_Title, Panorama.CloudDelete_Error_Generic_Body, b => b.WithOkButton(null, null), null, "", new CancellationToken());
      }
      finally
      {
        progressInfo.Complete();
        this.EnablePopups();
        ModalOperation.ClearModalOperation(this, null);
      }
    }
  }

  /// <summary>
  /// Disables popups while the context menu is open and updates the headers of its two items with
  /// counts from the current selection.
  /// </summary>
  private void ContextMenu_Opened(object? sender, EventArgs e)
  {
    this.ClosePopups(true);
    MenuFlyout menu = (MenuFlyout) sender;
    // Single requires exactly one item with each name in the menu; otherwise it throws.
    MenuItem deleteMenuItem = menu.Items.OfType<MenuItem>().Single<MenuItem>(mi => mi.Name == "DeleteMenuItem");
    MenuItem removeFromCloudMenuItem = menu.Items.OfType<MenuItem>().Single<MenuItem>(mi => mi.Name == "RemoveFromCloudMenuItem");
    IEnumerable<PanoramaViewModel> selectedPanoramas = this.PanoramasList.SelectedItems.Cast<PanoramaViewModel>();
    IEnumerable<PanoramaViewModel> localPanoramas = selectedPanoramas.Where<PanoramaViewModel>(p => !p.IsInCloud);
    IEnumerable<PanoramaViewModel> cloudPanoramas = selectedPanoramas.Where<PanoramaViewModel>(p => p.CanRemoveFromCloud());
    // Example: with 5 selected, 2 local and 3 removable, the headers are formatted with 2 and 3.
    deleteMenuItem.Header = string.Format(Panorama.DeletePanoramasLocally_Header, localPanoramas.Count<PanoramaViewModel>());
    removeFromCloudMenuItem.Header = string.Format(Panorama.RemovePanoramasFromCloud_Header, cloudPanoramas.Count<PanoramaViewModel>());
  }

  /// <summary>
  /// Re-enables popups that were disabled when the menu opened.
  /// </summary>
  private void ContextMenu_Closed(object? sender, EventArgs e) => this.EnablePopups();

  private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
  {
    this.SelectAllPanoramas();
    // Marks the command handled so it does not route further.
    e.Handled = true;
  }

  /// <summary>
  /// Internal so other views can select every row in the list.
  /// </summary>
  internal void SelectAllPanoramas()
  {
    this.PanoramasList.SelectAll();
  }

  private void Replace_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
  {
    bool canReplace = false;
    // Requires a logged-in user with cloud modification support, and a single panorama that can be
    // removed from the cloud but is not itself in the cloud.
    if (this.ViewModel.IsUserLoggedIn && this.ViewModel.SupportsCloudModification && e.Parameter is PanoramaViewModel parameter && parameter.CanRemoveFromCloud() && !parameter.IsInCloud)
      canReplace = this.ViewModel.Panoramas.Any<PanoramaViewModel>(p => p.IsInCloud);
    e.CanExecute = canReplace;
  }

  private void Replace_Executed(object? sender, ExecutedRoutedEventArgs e)
  {
    // The factory builds the window from the chosen panorama and this view model.
    PanoramaReplaceWindow replaceWindow = this._panoramaReplaceWindowFactory((PanoramaViewModel) e.Parameter, this.ViewModel);
    replaceWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    // Opens as a dialog owned by the host window and centred over it; the returned task is not
    // awaited.
    replaceWindow.ShowDialog(EltadorWindow.GetWindow(this));
  }
}
