/*
 * Shows a library of materials for the active CAD document, lets the user filter it by category
 * and import the selected materials, or replace one target material in the document. Each active
 * document gets its own Autofac child scope that resolves the view model, and a document switch
 * tears down the old subscriptions, DataContext and scope before building new ones. Material tiles
 * load their metadata lazily as list containers are prepared, and cancel or unload that data when
 * containers are cleared. An import runs under a CancellationTokenSource whose non-null value
 * marks the import as running; the command checks and close buttons read it, and the progress
 * panel is updated through the UI dispatcher.
 */
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.EltadorSettings;
using Eltador.Settings;
using Eltador.Settings.Logger;
using Eltador.Views.Licensing;
using Eltador.Views.Materials;
using Eltador.ViewModels;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.ViewModels.Materials.Listing;
using System;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Markup.Xaml;
using Avalonia.Reactive;
using Avalonia;
using CanExecuteRoutedEventArgs = Eltador.AvaloniaTheme.CanExecuteRoutedEventArgs;
using ExecutedRoutedEventArgs = Eltador.AvaloniaTheme.ExecutedRoutedEventArgs;

namespace Eltador.Views.MaterialLibrary
{
   [LicenseRequired]
   public partial class MaterialLibraryWindow : EltadorWindow
   {
      #region --- Construction ---

      /// <summary>
      /// CSS-style class removed from SuccessFeedback at the start of each import.
      /// </summary>
      private const string IsFadingOutClass = "IsFadingOut";

      /// <summary>
      /// Root scope from which one child scope per active document is begun.
      /// </summary>
      private readonly ILifetimeScope _lifetimeScope;
      /// <summary>
      /// Child scope of the current document; replaced by RefreshViewModel and disposed in
      /// OnClosed.
      /// </summary>
      private ILifetimeScope _documentLifetimeScope;
      /// <summary>
      /// Shared by every listing metadata load and cancelled only in OnClosed, so loads still
      /// pending at close end in the Waiting state.
      /// </summary>
      private readonly CancellationTokenSource _queryCancellationTokenSource = new();
      private readonly MaterialLoadingOperationManager _loadingOperationManager;
      private readonly MaterialFavoritesManager _favoritesManager;
      private readonly Func<MaterialTextureOverwriteConfirmationDialog> _materialTextureOverwriteConfirmationDialogFactory;
      private readonly ILogger _logger;
      private readonly Func<ImportedTexturePathWindow> _texturePathWindowFactory;
      private readonly SettingsDataProvider _settingsDataProvider;
      private readonly RecentlyImportedMaterialCache _recentlyImportedMaterialCache;
      private readonly IWindowLicense _windowLicense;

      /// <summary>
      /// Null while no document is active and after close, which is why the handlers below test it
      /// before use.
      /// </summary>
      private MaterialLibraryViewModel ViewModel => DataContext as MaterialLibraryViewModel;

      /// <summary>
      /// Disposed in OnClosed so the weak ActiveDocumentChanged handler stops calling into this
      /// window.
      /// </summary>
      private readonly WeakSubscriptionLifetime _activeDocumentChangedSubscription;
      /// <summary>
      /// Groups the IsLoading, QueryError and PreviewError subscriptions of the current view model;
      /// disposed before each view model swap.
      /// </summary>
      private WeakSubscriptionLifetime _vmLifetime;

      /// <summary>
      /// Non-null only while an import or replace runs; the import command, the close command and
      /// the close buttons read it to block a second import or defer closing.
      /// </summary>
      private CancellationTokenSource? _importCancellationTokenSource;

      /// <summary>
      /// Direct property exposing NoActiveDocument to bindings; only the window itself can write
      /// it.
      /// </summary>
      public static readonly DirectProperty<MaterialLibraryWindow, bool> NoActiveDocumentProperty = AvaloniaProperty.RegisterDirect<MaterialLibraryWindow, bool>(nameof(NoActiveDocument), o => o.NoActiveDocument, (o, v) => o.NoActiveDocument = v);
      private bool _noActiveDocument;
      public bool NoActiveDocument
      {
         get => _noActiveDocument;
         private set => SetAndRaise(NoActiveDocumentProperty, ref _noActiveDocument, value);
      }

      [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.")]
      public MaterialLibraryWindow() : this(null)
      {
      }

      /// <summary>
      /// Resolves its services from AvaloniaContext.Current; a non-null replaceTarget turns the
      /// later import into a replace, because Import_Executed branches on TargetMaterialName.
      /// </summary>
      [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.")]
      public MaterialLibraryWindow(MaterialEntry? replaceTarget = null)
      {
         _lifetimeScope = AvaloniaContext.Current.Resolve<ILifetimeScope>();
         _loadingOperationManager = AvaloniaContext.Current.Resolve<MaterialLoadingOperationManager>();
         _favoritesManager = AvaloniaContext.Current.Resolve<MaterialFavoritesManager>();
         _materialTextureOverwriteConfirmationDialogFactory = AvaloniaContext.Current.Resolve<Func<MaterialTextureOverwriteConfirmationDialog>>();
         _texturePathWindowFactory = AvaloniaContext.Current.Resolve<Func<ImportedTexturePathWindow>>();
         _settingsDataProvider = AvaloniaContext.Current.Resolve<SettingsDataProvider>();
         _recentlyImportedMaterialCache = AvaloniaContext.Current.Resolve<RecentlyImportedMaterialCache>();
         ICadDocuments documents = AvaloniaContext.Current.Resolve<ICadDocuments>();
         _logger = AvaloniaContext.Current.Resolve<ILogger>();
         _windowLicense = AvaloniaContext.Current.Resolve<IWindowLicense>();

         // Builds the view model before InitializeComponent; the replace target below is written
         // into that view model, so it must come after this call.
         RefreshViewModel(documents.ActiveDocument);

         if (replaceTarget != null)
         {
            ViewModel.TargetMaterialId = replaceTarget.Id;
            ViewModel.TargetMaterialName = replaceTarget.Name;
         }
         
         InitializeComponent();
         // Tunnel-phase handler so a right press is marked handled before list items see it;
         // events already handled are skipped.
         MaterialList.AddHandler(PointerPressedEvent, MaterialList_PreviewMouseRightButtonDown, RoutingStrategies.Tunnel, handledEventsToo: false);
         MaterialList.ItemsView.CollectionChanged += OnMaterialListItemsChanged;
         MaterialList.ContainerPrepared += OnMateralContainerPrepared;
         MaterialList.ContainerClearing += OnMateralContainerCleared;
         AllCategory.ContainerPrepared += OnCategoryContainerPrepared;
         // Weak handler so the document service does not keep this window alive; its lifetime is
         // stored for disposal in OnClosed.
         documents.ActiveDocumentChanged += WeakEventHandler.Build<ActiveDocumentChangedEventArgs>(OnActiveDocumentChanged, _activeDocumentChangedSubscription = new WeakSubscriptionLifetime(), h => documents.ActiveDocumentChanged -= h);
      }

      /// <summary>
      /// Swaps the view model for the given document, or leaves DataContext null when the document
      /// is null, then re-queries commands because every CanExecute below depends on ViewModel.
      /// </summary>
      private void RefreshViewModel(ICadDocument document)
      {
         // Subscriptions are dropped and DataContext cleared before the old scope is disposed, so
         // nothing on the window still points at a view model whose scope is gone.
         _vmLifetime?.Dispose();
         DataContext = null;
         _documentLifetimeScope?.Dispose();

         if (document != null)
         {
            // The scope is tagged with the document and registers it, so services resolved from it
            // get this document.
            _documentLifetimeScope = _lifetimeScope.BeginLifetimeScope(document, builder =>
            {
               builder.RegisterInstance(document);
               // A MaterialImporter is registered per document scope only when the root scope has
               // no IMaterialImporter of its own.
               if (!_lifetimeScope.IsRegistered<IMaterialImporter>())
               {
                  builder.RegisterType<MaterialImporter>().As<IMaterialImporter>().SingleInstance();
               }
            });
            DataContext = _documentLifetimeScope.Resolve<MaterialLibraryViewModel>();

            _vmLifetime = new WeakSubscriptionLifetime();
            // Only IsLoading changes are observed; they trigger a command re-query.
            PropertyChangedWeakEventManager.AddHandler(ViewModel, OnViewModelIsLoadingChanged, _vmLifetime, "IsLoading");
            ViewModel.QueryError += WeakEventHandler.Build<UnobservedTaskExceptionEventArgs>(ViewModel_OnQueryError, _vmLifetime, h => ViewModel.QueryError -= h);
            ViewModel.PreviewError += WeakEventHandler.Build<UnobservedTaskExceptionEventArgs>(ViewModel_OnPreviewError, _vmLifetime, h => ViewModel.PreviewError -= h);
            // Starts loading the list once all handlers are attached, so no error raised by the
            // load is missed.
            ViewModel.BeginLoadMaterials();
         }

         RoutedCommand.InvalidateRequerySuggested();
      }

      /// <summary>
      /// The event may arrive off the UI thread, so the swap and the NoActiveDocument update are
      /// marshalled to the dispatcher.
      /// </summary>
      private void OnActiveDocumentChanged(object sender, ActiveDocumentChangedEventArgs e)
      {
         Dispatcher.UIThread.InvokeAsync(() =>
         {
            RefreshViewModel(e.ActiveDocument);
            NoActiveDocument = e.ActiveDocument == null;
         });
      }

      private void OnViewModelIsLoadingChanged(object sender, PropertyChangedEventArgs e)
      {
         Dispatcher.UIThread.InvokeAsync(() =>
         {
            RoutedCommand.InvalidateRequerySuggested();
         });
      }

      /// <summary>
      /// Cancels pending metadata loads and stores favorites before tearing down subscriptions,
      /// DataContext and the document scope in the same order as RefreshViewModel.
      /// </summary>
      protected override void OnClosed(EventArgs e)
      {
         _queryCancellationTokenSource.Cancel();
         _favoritesManager.StoreFavorites();
         _activeDocumentChangedSubscription.Dispose();
         _vmLifetime?.Dispose();
         DataContext = null;
         _documentLifetimeScope?.Dispose();
         
         base.OnClosed(e);
      }

      #endregion // --- Construction ---


      #region --- Material Categories ---

      /// <summary>
      /// Item containers are reused, so a class named after this method marks a container that
      /// already has its IsSelected subscription; the Unloaded handler removes both, letting the
      /// next preparation subscribe again.
      /// </summary>
      private void OnCategoryContainerPrepared(object sender, ContainerPreparedEventArgs e)
      {
         if (ViewModel == null)
            return;

         var container = (TreeViewItem)e.Container;
         // Mirrors the current filter into the tree; a container whose DataContext is not a
         // CategoryViewModel compares null, so it is selected when SelectedCategory is null.
         container.IsSelected = (container.DataContext as CategoryViewModel)?.Id == ViewModel.SelectedCategory;

         if (!container.Classes.Contains(nameof(OnCategoryContainerPrepared)))
         {
            // Selecting a category container pushes its Id into the view model; deselection is
            // ignored.
            var subscription = container.GetObservable(TreeViewItem.IsSelectedProperty).Subscribe(new AnonymousObserver<bool>(newValue =>
            {
               if (newValue)
               {
                  var category = container.DataContext as CategoryViewModel;
                  if (category != null)
                  {
                     ViewModel.SelectedCategory = category.Id;
                  }
               }
            }));

            container.Unloaded += (_, _) =>
            {
               subscription.Dispose();
               container.Classes.Remove(nameof(OnCategoryContainerPrepared));
            };

            container.Classes.Add(nameof(OnCategoryContainerPrepared));
         }
      }

      /// <summary>
      /// The event carries an AggregateException, so the inner exception is logged and shown; the
      /// dialog is posted to the UI thread.
      /// </summary>
      private void ViewModel_OnQueryError(object sender, UnobservedTaskExceptionEventArgs e)
      {
         _logger.LogException(e.Exception.InnerException, "Material Library could not be opened.", LogLevel.Error);

         Dispatcher.UIThread.Post(() =>
         {
            MessageBox.ShowAsync(
               this, 
               Localization.MaterialLibrary.Library_AccessError_Title, 
               GetExceptionMessage(e.Exception.InnerException, Localization.MaterialLibrary.Library_LocalAccessError_Body), 
               footerBuilder => footerBuilder.WithOkButton());
         });
      }
      
      /// <summary>
      /// Preview errors are shown inline in PreviewFailedTextBlock instead of in a dialog.
      /// </summary>
      private void ViewModel_OnPreviewError(object sender, UnobservedTaskExceptionEventArgs e)
      {
         _logger.LogException(e.Exception.InnerException);

         Dispatcher.UIThread.Post(() =>
         {
            PreviewFailedTextBlock.Text = GetExceptionMessage(e.Exception.InnerException, Localization.MaterialLibrary.Replace_ReplaceFailed_Body);
         });
      }

      #endregion // --- Material Categories ---

      #region --- Material Tiles ---

      /// <summary>
      /// Any change to the listed items scrolls the list back to the top.
      /// </summary>
      private void OnMaterialListItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
      {
         if (MaterialList.Scroll is {} scrollable)
         {
            scrollable.Offset = Vector.Zero;
         }
      }

      /// <summary>
      /// Starts a fire-and-forget metadata load for any tile not yet loaded; LoadViewModelAsync
      /// catches its own exceptions.
      /// </summary>
      private void OnMateralContainerPrepared(object? sender, ContainerPreparedEventArgs e)
      {
         if (e.Container is ListBoxItem { DataContext: MaterialDefinitionViewModel materialDefinitionViewModel } &&
             materialDefinitionViewModel.LoadingState != LoadingState.Success)
         {
            LoadViewModelAsync(materialDefinitionViewModel);
         }
      }

      /// <summary>
      /// Cancellation puts the tile back to Waiting and any other failure sets Error; both differ
      /// from Success, so the next preparation of that tile tries again.
      /// </summary>
      private async Task LoadViewModelAsync(MaterialDefinitionViewModel materialDefinitionViewModel)
      {
         try
         {
            MaterialDefinition matData = await _loadingOperationManager.LoadMaterialMetaDataAsync(materialDefinitionViewModel.Id, materialDefinitionViewModel.Revision, OperationSchedule.Listing, _queryCancellationTokenSource.Token);

            bool isFavorite = _favoritesManager.IsFavorite(matData.Id);
            materialDefinitionViewModel.LoadMetaData(matData, isFavorite);
         }
         catch (OperationCanceledException)
         {
            materialDefinitionViewModel.LoadingState = LoadingState.Waiting;
         }
         catch (Exception e)
         {
            materialDefinitionViewModel.LoadingState = LoadingState.Error;
            _logger.LogException(e);
         }
      }

      /// <summary>
      /// A Waiting tile cancels its pending load and a Success tile frees its data; tiles in other
      /// states are left as they are.
      /// </summary>
      private void OnMateralContainerCleared(object sender, ContainerClearingEventArgs e)
      {
         if (e.Container is ListBoxItem { DataContext: MaterialDefinitionViewModel materialDefinitionViewModel })
         {
            switch (materialDefinitionViewModel.LoadingState)
            {
               case LoadingState.Waiting:
                  _loadingOperationManager.CancelLoadMaterialDefiniton(materialDefinitionViewModel);
                  break;
               case LoadingState.Success:
                  materialDefinitionViewModel.UnloadDefinitionData();
                  break;
            }
         }
      }
      
      private void MaterialList_ContainerPrepared(object sender, ContainerPreparedEventArgs e)
      {
         e.Container.AddGenerateIdHandler_Once(MaterialLibraryTile_OnGenerateId);
      }

      /// <summary>
      /// Gives a tile an id made from its material Id; tiles whose Content is not a
      /// MaterialDefinitionViewModel get none.
      /// </summary>
      private void MaterialLibraryTile_OnGenerateId(object sender, GenerateIdEventArgs e)
      {
         ListBoxItem lbi = (ListBoxItem)sender;
         if (lbi.Content is MaterialDefinitionViewModel materialDef)
         {
            e.Id = materialDef.Id.ToString();
         }
      }
      #endregion // --- Material Tiles ---

      #region --- Material Browser Events ---

      /// <summary>
      /// Routes the selection to the All or New handler depending on which of those items was just
      /// added.
      /// </summary>
      private void CategoryItem_Selected(object sender, SelectionChangedEventArgs e)
      {
         if (e.AddedItems.Contains(AllCategory))
         {
            CategoryAll_Selected(AllCategory, e);
         }
         else if (e.AddedItems.Contains(NewCategory))
         {
            NewCategory_Selected(NewCategory, e);
         }
      }

      /// <summary>
      /// While the list is loading the filter is left unchanged, but the event is still marked
      /// handled.
      /// </summary>
      private void CategoryAll_Selected(object sender, RoutedEventArgs e)
      {
         if (ViewModel is {} vm && !vm.IsLoading)
         {
            vm.SelectedCategory = null;
         }

         e.Handled = true;
      }

      /// <summary>
      /// Reacts only to a left press; when favorites was already the filter, BeginLoadMaterials
      /// reloads the list before the same id is assigned again.
      /// </summary>
      private void FavoriteCategory_PointerPressed(object sender, PointerPressedEventArgs e)
      {
         PointerPoint point = e.GetCurrentPoint(this);
         PointerPointProperties props = point.Properties;
         if (props.PointerUpdateKind != PointerUpdateKind.LeftButtonPressed)
            return;

         if (ViewModel is {} vm)
         {
            Guid? previousFilter = vm.SelectedCategory;
            ((TreeViewItem)sender).IsSelected = true;

            if (previousFilter == MaterialLibraryViewModel.FavoriteCategoryId)
            {
               vm.BeginLoadMaterials();
            }

            vm.SelectedCategory = MaterialLibraryViewModel.FavoriteCategoryId;
         }

         e.Handled = true;
      }

      private void NewCategory_Selected(object sender, RoutedEventArgs e)
      {
         if (ViewModel is {} vm)
         {
            vm.SelectedCategory = MaterialLibraryViewModel.NewCategoryId;
         }

         e.Handled = true;
      }



      #endregion // --- Material Browser Events ---

      #region --- Import Events ---

      /// <summary>
      /// Refresh is available whenever a view model exists.
      /// </summary>
      private void Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ViewModel != null;
      }

      private void Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         
      }

      /// <summary>
      /// Import needs a view model, no import already running, at least one selected tile, an
      /// active document, and a replace state other than DifferentCategory.
      /// </summary>
      private void Import_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ViewModel != null && _importCancellationTokenSource == null &&
           MaterialList?.SelectedItems?.Count > 0 && !NoActiveDocument &&
           ViewModel.ReplacingMaterialState != ReplacingMaterialStates.DifferentCategory;
      }

      /// <summary>
      /// Before anything runs, a textures path must be configured; if it is empty the user is
      /// prompted, and a false answer aborts without starting an import.
      /// </summary>
      private async void Import_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         if (string.IsNullOrEmpty(_settingsDataProvider.CurrentSettingsData.GetValue<EltadorSettings.Setting.ImportedTexturesPath, string>()) &&
             !await _texturePathWindowFactory.Invoke().PromptForInitialTexturePathAsync(this))
         {
            return;
         }

         // The new token source marks the import as running; a null TargetMaterialName chooses a
         // plain import, otherwise the target is replaced.
         var cts = _importCancellationTokenSource = new CancellationTokenSource();
         (ViewModel.TargetMaterialName == null ? ImportMaterialsAsync(cts.Token) : ReplaceTargetMaterialAsync(cts.Token)).ContinueWith(t =>
         {
            // Clears the field only if it still holds this run's source, then disposes it; the
            // continuation runs on the UI context captured here, so the window and commands can be
            // touched.
            Interlocked.CompareExchange(ref _importCancellationTokenSource, null, cts);
            cts.Dispose();
            if (t.IsFaulted)
            {
               // Faults are logged using the inner exception when present, and ImportFailed is
               // started only while the window is still open.
               _logger.LogException(t.Exception.InnerException ?? t.Exception);
               if (!IsClosed)
               {
                  _ = ImportFailed();
               }
            }
            RoutedCommand.InvalidateRequerySuggested();
         }, TaskScheduler.FromCurrentSynchronizationContext());

         e.Handled = true;
      }

      /// <summary>
      /// Replace mode works on the single selected tile and ends early with a log entry when the
      /// target material is not open in the document.
      /// </summary>
      private async Task ReplaceTargetMaterialAsync(CancellationToken cancellationToken)
      {
         if (ViewModel.OpenMaterial == null)
         {
            _logger.LogError("Unable to replace material, because target material was not found in opened document.");
            return;
         }
         MaterialDefinitionViewModel materialDefinitionViewModel = MaterialList.SelectedItem as MaterialDefinitionViewModel;

         try
         {
            // Progress is shown for one material; BeginMaterialImport also clears the selection,
            // which is why the tile was read above first.
            BeginMaterialImport(1);
            RoutedCommand.InvalidateRequerySuggested(MaterialLibraryCommands.Refresh);
            // The name is read up front so the failure message can include it.
            string name = await GetMaterialDefinitionNameAsync(materialDefinitionViewModel);

            try
            {
               await ViewModel.ReplaceOpenMaterial(materialDefinitionViewModel.Id, cancellationToken, ShowTextureOverwriteConfirmationDialogAsync);
            }
            catch (OperationCanceledException)
            {
               // A cancelled replace ends quietly; the finally block still closes the panel.
            }
            catch (Exception e)
            {
               _logger.LogException(e);
               MessageBox.ShowAsync(this, Localization.MaterialLibrary.Import_NotAllMaterialsImported_Title, string.Format(Localization.MaterialLibrary.Replace_ReplaceFailed_Body, name), footerBuilder => footerBuilder.WithOkButton());
            }
         }
         finally
         {
            // The progress panel is closed on the dispatcher only while the window is open.
            if (!IsClosed)
            {
               Dispatcher.UIThread.InvokeAsync(EndMaterialImport);
            }
         }
      }

      private async Task ImportMaterialsAsync(CancellationToken cancellationToken)
      {
         // Snapshots the selection before BeginMaterialImport clears it.
         var selectedMaterials = MaterialList.SelectedItems?.OfType<MaterialDefinitionViewModel>().ToList();

         if (_logger.IsDebugEnabled)
         {
            IJsonSerializeLogger? jsonLogger = _logger.GetJsonLogger();
            if (jsonLogger != null)
            {
               JsonLogMessage importProcessMessage = new JsonLogMessage()
               {
                  SelectedMaterialsCount = selectedMaterials?.Count ?? 0,
                  FilteredCategoryId = ViewModel?.SelectedCategory,
                  IsNaturalMaterialsFilterEnabled = ViewModel?.IsNaturalMaterialsFilterEnabled,
                  IsSmartMaterialsFilterEnabled = ViewModel?.IsSmartMaterialsFilterEnabled,
                  IsOwnMaterialsFilterEnabled = ViewModel?.IsOwnMaterialsFilterEnabled
               };

               jsonLogger.LogJsonAsContent("Material Import Process", importProcessMessage);
            }
         }

         // A null or empty selection ends here without showing progress.
         if (selectedMaterials is not { Count: > 0 })
            return;

         try
         {
            BeginMaterialImport(selectedMaterials.Count);
            RoutedCommand.InvalidateRequerySuggested(MaterialLibraryCommands.Refresh);

            foreach (MaterialDefinitionViewModel materialDefinitionViewModel in selectedMaterials)
            {
               string name = await GetMaterialDefinitionNameAsync(materialDefinitionViewModel);
               // The overwrite is treated as already confirmed when the cache offers no
               // confirmation or the user chose to skip it; e.g. skip set to true gives true even
               // when a confirmation is available.
               bool isTextureConfirmed = !_recentlyImportedMaterialCache.IsTextureConfirmationAvailable() || _settingsDataProvider.CurrentUserSettingsData.GetValue<ModifiedSettings.Setting.SkipReplaceTextureConfirmation, bool>();
               try
               {
                  await ViewModel.ImportSingleMaterial(materialDefinitionViewModel.Id, cancellationToken, ShowTextureOverwriteConfirmationDialogAsync, isTextureConfirmed);
               }
               catch (OperationCanceledException)
               {
                  // Cancellation stops the remaining materials; the outer finally still closes the
                  // panel.
                  return;
               }
               catch (Exception e)
               {
                  _logger.LogException(e);
                  // After a failure the user chooses: OK goes on to the next material, any other
                  // result stops the loop.
                  bool isContinuationCanceled = await MessageBox.ShowAsync(this, Localization.MaterialLibrary.Import_NotAllMaterialsImported_Title, string.Format(Localization.MaterialLibrary.Import_NotAllMaterialsImported_Body, name), footerBuilder =>
                     footerBuilder.WithCancelButton().WithOkButton(b => b.IsDefault = true)) != DialogResult.Ok;

                  if (isContinuationCanceled)
                  {
                     return;
                  }
               }
               finally
               {
                  // Progress advances for every material that was tried, failed ones included;
                  // with 3 selected and the second failing and OK chosen, the bar ends at 3 of 3.
                  if (!IsClosed)
                  {
                     Dispatcher.UIThread.InvokeAsync(IncrementImportProgress);
                  }
               }
            }
         }
         finally
         {
            if (!IsClosed)
            {
               Dispatcher.UIThread.InvokeAsync(EndMaterialImport);
            }
         }
      }

      /// <summary>
      /// Uses the loaded name when the tile is at Success; otherwise loads metadata without the
      /// listing schedule or the window's query token.
      /// </summary>
      private async Task<string> GetMaterialDefinitionNameAsync(MaterialDefinitionViewModel materialDefinitionViewModel)
      {
         if (materialDefinitionViewModel.LoadingState == LoadingState.Success)
         {
            return materialDefinitionViewModel.Name;
         }

         MaterialDefinition matData = await _loadingOperationManager.LoadMaterialMetaDataAsync(materialDefinitionViewModel.Id, materialDefinitionViewModel.Revision);
         return matData.Name;
      }

      /// <summary>
      /// Locks both close buttons and resets progress; for 4 materials the bar gets maximum 4,
      /// value 0, and the text is formatted with 0 and 4.
      /// </summary>
      private void BeginMaterialImport(int totalMaterials)
      {
         ResetMaterialSelection();
         IsCloseButtonEnabled = false;
         SecondaryCloseButton.IsEnabled = false;
         SuccessFeedback.SetClass(IsFadingOutClass, false);
         ImportProgressBar.Maximum = totalMaterials;
         ImportProgressBar.Value = 0;
         ImportProgressText.Text = string.Format(Localization.MaterialLibrary.Import_ImportProgress_Text, 0, totalMaterials);
         ImportProgessPanel.IsVisible = true;
      }

      /// <summary>
      /// Reads the current value back from the bar; with maximum 4 and value 2 it becomes 3 and the
      /// text is formatted with 3 and 4.
      /// </summary>
      private void IncrementImportProgress()
      {
         var newValue = ImportProgressBar.Value + 1;
         ImportProgressBar.Value = newValue;
         ImportProgressText.Text = string.Format(Localization.MaterialLibrary.Import_ImportProgress_Text, newValue, ImportProgressBar.Maximum);
      }

      private void EndMaterialImport()
      {
         ImportProgessPanel.IsVisible = false;
         IsCloseButtonEnabled = true;
         SecondaryCloseButton.IsEnabled = true;
      }

      private void ResetMaterialSelection()
      {
         MaterialList.SelectedItem = null;
      }

      /// <summary>
      /// While an import runs, the close command cancels it and the window stays open; a later
      /// close after the import ends closes it.
      /// </summary>
      private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         if (_importCancellationTokenSource != null)
         {
            _importCancellationTokenSource?.Cancel();
         }
         else
         {
            Close();
         }
      }

      private void ProgressbarCancelButton_Click(object sender, RoutedEventArgs e)
      {
         _importCancellationTokenSource?.Cancel();
      }

      /// <summary>
      /// Select All is offered only in a non-single selection mode with at least one item listed.
      /// </summary>
      private void SelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ViewModel != null && MaterialList != null && MaterialList.SelectionMode != SelectionMode.Single && MaterialList.Items.Count > 0;
      }

      private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         MaterialList.SelectAll();
         RoutedCommand.InvalidateRequerySuggested();
      }

      private void DeselectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ViewModel != null && MaterialList?.SelectedItems?.Count > 0;
      }

      private void DeselectAllMaterials_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         ResetMaterialSelection();

         RoutedCommand.InvalidateRequerySuggested();
      }

      private void ConfigureTextureStoragePath_Click(object sender, RoutedEventArgs e)
      {
         _texturePathWindowFactory.Invoke().ShowDialog(this);
      }

      /// <summary>
      /// Ignored while an import runs.
      /// </summary>
      private void CloseButton_Click(object sender, RoutedEventArgs e)
      {
         if (_importCancellationTokenSource == null)
         {
            Close();
         }
      }

      #endregion // --- Import Events ---

      #region --- Preview ---

      /// <summary>
      /// A right press is marked handled in the tunnel phase, so handlers further along the route
      /// that skip handled events do not act on it.
      /// </summary>
      private void MaterialList_PreviewMouseRightButtonDown(object sender, PointerPressedEventArgs e)
      {
         PointerPoint point = e.GetCurrentPoint(this);
         PointerPointProperties props = point.Properties;
         if (props.PointerUpdateKind == PointerUpdateKind.RightButtonPressed)
         {
            e.Handled = true;
         }
      }

      #endregion // --- Preview ---


      private void MaterialCategoryTreeView_ContainerPrepared(object sender, ContainerPreparedEventArgs e)
      {
         e.Container.AddGenerateIdHandler_Once(MaterialCategoryTreeViewItem_OnGenerateId);
      }

      /// <summary>
      /// Expects every category container's DataContext to be a CategoryViewModel; the cast throws
      /// otherwise.
      /// </summary>
      private void MaterialCategoryTreeViewItem_OnGenerateId(object sender, GenerateIdEventArgs e)
      {
         TreeViewItem treeViewItem = (TreeViewItem)sender;
         CategoryViewModel categoryModel = (CategoryViewModel)treeViewItem.DataContext;
         e.Id = categoryModel.Id.ToString();
      }

      /// <summary>
      /// The progress panel's close button cancels a running import, otherwise cancels the preview.
      /// </summary>
      private void ProgressbarCloseButton_OnClick(object? sender, RoutedEventArgs e)
      {
         if (_importCancellationTokenSource != null)
         {
            _importCancellationTokenSource.Cancel();
         }
         else
         {
            ViewModel?.CancelPreview();
         }
      }

      /// <summary>
      /// Passed to the view model as the overwrite callback; each call builds a new dialog from the
      /// factory, owned by this window.
      /// </summary>
      private Task<bool> ShowTextureOverwriteConfirmationDialogAsync(string filepath)
      {
         return _materialTextureOverwriteConfirmationDialogFactory().ShowDialogAsync(filepath, this);
      }
   }
}
