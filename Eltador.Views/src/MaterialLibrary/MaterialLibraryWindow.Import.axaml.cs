/*
 * Runs the material library window's import and replace actions, along with the scope setup,
 * category selection and error display they depend on. ConfigureDocumentScope adds the current CAD
 * document to a child container and registers a shared importer only when the parent scope has
 * none. ImportSelectedMaterialsAsync passes the selected materials to the view model one at a time
 * and tracks which were imported and which remain, so a failure reports and resets only the
 * leftovers. ReplaceTargetMaterialAsync disables the close buttons and browsing area while the
 * view model replaces the target, then closes on success. Both ignore cancellation, open the
 * license window on an inactive license, and log any other error before showing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Documents;
using Eltador.License.Services;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.ViewModels.Materials.Listing;
using Eltador.Views.Licensing;
using MaterialLibraryResources = Eltador.Localization.MaterialLibrary;

namespace Eltador.Views.MaterialLibrary;

[LicenseRequired]
public partial class MaterialLibraryWindow : EltadorWindow
{
    private void ConfigureDocumentScope(ContainerBuilder builder, ICadDocument document)
    {
        builder.RegisterInstance(document);
        // An existing IMaterialImporter registration in the parent scope is reused rather than
        // shadowed by a new one.
        if (!_lifetimeScope.IsRegistered<IMaterialImporter>())
        {
            builder.RegisterType<MaterialImporter>().As<IMaterialImporter>().SingleInstance();
        }
    }

    private void OnCategoryItemSelectionChanged(StyledElement item, bool isSelected)
    {
        // Only a selection updates the view model, so deselecting an item keeps the previous
        // category.
        if (isSelected && item.DataContext is CategoryViewModel category)
        {
            ViewModel.SelectedCategory = category.Id;
        }
    }

    private void ShowLibraryAccessError(UnobservedTaskExceptionEventArgs e)
    {
        // The message box task is discarded, not awaited. InnerException is read because the
        // unobserved exception arrives wrapped in an AggregateException.
        _ = MessageBox.ShowAsync(
            this,
            MaterialLibraryResources.Library_AccessError_Title,
            GetExceptionMessage(e.Exception.InnerException, MaterialLibraryResources.Library_LocalAccessError_Body),
            b => b.WithOkButton());
    }

    private void ShowPreviewError(UnobservedTaskExceptionEventArgs e)
    {
        PreviewFailedTextBlock.Text = GetExceptionMessage(e.Exception.InnerException, MaterialLibraryResources.Replace_ReplaceFailed_Body);
    }

    private async Task ImportSelectedMaterialsAsync(CancellationToken cancellationToken)
    {
        var selectedMaterials = MaterialList.SelectedItems.Cast<MaterialDefinitionViewModel>().ToArray();
        // This copy shrinks as each material imports, so on failure it holds exactly the rest. For
        // example, with three selected and the second failing, it holds the second and third.
        var remainingMaterials = selectedMaterials.ToList();
        var importedMaterialIds = new List<MaterialEntryId>();
        BeginMaterialImport(selectedMaterials.Count());

        try
        {
            foreach (var material in selectedMaterials)
            {
                // A material whose loading failed stops the batch here, and the materials before
                // it stay imported.
                if (material.LoadingState == LoadingState.Error)
                {
                    ResetRemainingMaterials(remainingMaterials);
                    await ShowMaterialsNotImportedAsync(remainingMaterials);
                    return;
                }

                var name = await GetMaterialDefinitionNameAsync(material);
                var result = await ViewModel.TryImportMaterialAsync(material.Id, name, ShowTextureOverwriteConfirmationDialogAsync, cancellationToken);
                if (!result.Succeeded)
                {
                    // An unsuccessful result returns without resetting or reporting the remaining
                    // materials. The finally block still caches the ids imported so far.
                    return;
                }

                IncrementImportProgress();
                importedMaterialIds.Add(result.MaterialEntryId);
                remainingMaterials.Remove(material);
            }

            // The success feedback is shown only when the progress bar shows at least one imported
            // material.
            if (ImportProgressBar.Value > 0)
            {
                SuccessFeedback.Classes.Set(IsFadingOutClass, true);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (InactiveLicenseException)
        {
            ResetRemainingMaterials(remainingMaterials);
            _windowLicense.ShowLicenseAcquiringWindow(this, Title, null);
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
            ResetRemainingMaterials(remainingMaterials);
            await ShowMaterialsNotImportedAsync(remainingMaterials);
        }
        finally
        {
            // This runs on every exit path, including cancellation and errors, so materials
            // imported before the stop are still added to the cache.
            _recentlyImportedMaterialCache.AddToCache(importedMaterialIds);
            EndMaterialImport();
        }
    }

    private async Task ReplaceTargetMaterialAsync(CancellationToken cancellationToken)
    {
        IsCloseButtonEnabled = false;
        SecondaryCloseButton.IsEnabled = false;
        BrowsingArea.IsEnabled = false;

        try
        {
            await ViewModel.ReplaceTargetMaterialAsync(ShowTextureOverwriteConfirmationDialogAsync, cancellationToken);
            IsCloseButtonEnabled = true;
            Close();
        }
        catch (OperationCanceledException)
        {
        }
        catch (InactiveLicenseException)
        {
            _windowLicense.ShowLicenseAcquiringWindow(this, Title, null);
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
            await MessageBox.ShowAsync(
                this,
                MaterialLibraryResources.Import_ImportFailed_Title,
                GetExceptionMessage(exception, MaterialLibraryResources.Replace_ReplaceFailed_Body),
                b => b.WithOkButton());
        }
        finally
        {
            // This restores the controls on every outcome, including after a successful Close.
            IsCloseButtonEnabled = true;
            SecondaryCloseButton.IsEnabled = true;
            BrowsingArea.IsEnabled = true;
        }
    }
}
