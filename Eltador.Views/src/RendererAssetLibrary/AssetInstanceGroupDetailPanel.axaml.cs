/*
 * Code-behind for a panel that shows an asset instance group's details and wires its interactions.
 * A routed reset command restores material customizations, and a color picker groups scene edits
 * into one batch update for as long as it stays open. Changing the variant switches it
 * asynchronously and shows an error message box on failure. Loaded material previews are tracked
 * so that a warning appears whenever any of them reports errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels;
using Eltador.Views.Materials;
using Eltador.SceneModel;
using Eltador.Localization;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.Settings;
using Avalonia.Data.Converters;
using Avalonia.Data;

namespace Eltador.Views.RendererAssetLibrary;

public partial class AssetInstanceGroupDetailPanel : UserControl
{
   private AssetSelectionViewModel ViewModel => (AssetSelectionViewModel)DataContext;
   public static readonly IValueConverter SelectiveAssetIndexConverterInstance = new SelectiveAssetIndexConverter();
   public static readonly RoutedCommand ResetCommand = new("Reset", null);

   private readonly EltadorScene _scene;

   private Scene.BatchUpdate? _sceneBatchUpdate;
   private readonly List<MaterialPreview> _materialPreviews;

   public AssetInstanceGroupDetailPanel()
   {
      _materialPreviews = [];

      AvaloniaContext.Current.Resolve(out _scene);

      InitializeComponent();
   }

   private void Reset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
   {
      // Reset is enabled only for a customization view model that is customized or multi-valued;
      // any other parameter, including null, disables it.
      e.CanExecute = e.Parameter is IAssetMaterialCustomizationViewModel viewModel && (viewModel.IsCustomized || viewModel.IsMultiValue);
   }

   private void Reset_Executed(object sender, ExecutedRoutedEventArgs e)
   {
      ((IAssetMaterialCustomizationViewModel)e.Parameter).ResetData();
   }

   private void OpenContextMenu(object sender, RoutedEventArgs e)
   {
      var control = (Control)sender;
      if (control.ContextMenu is not {} menu)
         return;

      // Anchoring the menu to the sender positions it at the control that raised the event.
      menu.PlacementTarget = control;
      menu.Open();
   }

   /// <summary>
   /// The batch is begun when the picker opens and disposed when it closes, so all color changes
   /// made in between are grouped into one update.
   /// </summary>
   private void ColorPicker_Opened(object sender, RoutedEventArgs e) => _sceneBatchUpdate = _scene.BeginBatchUpdate();

   private void ColorPicker_Closed(object sender, RoutedEventArgs e) => _sceneBatchUpdate?.Dispose();

   private void IgnoreContextRequested(object sender, ContextRequestedEventArgs e) => e.Handled = true;

   private async void VariantSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      try
      {
         // The method is async void, so every exception must be caught here rather than
         // propagating to the caller.
         if (sender is VariantSelector { SelectedItem: not null })
         {
            // The variant id is read before switching so it can be compared with the new active
            // variant's id afterwards.
            var currentVariantID = ViewModel.ActiveGroup.GetInstanceVariantId();
            await ViewModel.ActiveGroup.SwitchVariantAsync();

            if (currentVariantID.HasValue && currentVariantID != ViewModel.ActiveGroup.ActiveVariant.VariantId)
            {
               ViewModel.UpdateSelectionAssetGroup(currentVariantID.Value);
            }
         }
      }
      catch
      {
         // Any failure during the switch is reported with an error dialog instead of crashing.
         await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.Assets.Library_OfflineAssets_DownloadFailed_Title, Localization.Assets.Library_AccessError_Local_Body, footerBuilder => footerBuilder.WithOkButton(), MessageBox.ErrorIcon);
      }
   }

   private void MaterialPreview_Loaded(object sender, RoutedEventArgs e)
   {
      var materialPreview = (MaterialPreview)sender;
      materialPreview.PropertyChanged += MaterialPreview_PropertyChanged;
      // Each loaded preview is subscribed and tracked, and unloading reverses both, so the list
      // holds only previews currently loaded.
      _materialPreviews.Add(materialPreview);
      UpdateMaterialPreviewWarning();
   }

   private void MaterialPreview_Unloaded(object sender, RoutedEventArgs e)
   {
      var materialPreview = (MaterialPreview)sender;
      materialPreview.PropertyChanged -= MaterialPreview_PropertyChanged;
      _materialPreviews.Remove(materialPreview);
      UpdateMaterialPreviewWarning();
   }

   private void MaterialPreview_PropertyChanged(object? sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
   {
      // Only changes to HasErrors can alter the warning, so other property changes are ignored.
      if (e.Property == MaterialPreview.HasErrorsProperty)
      {
         UpdateMaterialPreviewWarning();
      }
   }

   private void UpdateMaterialPreviewWarning()
   {
      // With no tracked previews, Any returns false and the warning is hidden.
      MaterialPreviewWarning.IsVisible = _materialPreviews.Any(materialPreview => materialPreview.HasErrors);
   }

   private sealed class SelectiveAssetIndexConverter : IValueConverter
   {
      #region IValueConverter

      /// <inheritdoc/>
      public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) => value;

      /// <inheritdoc/>
      public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
      {
         // A non-negative index becomes a short, so 3 becomes (short)3. Negative values such as -1
         // and non-int values return UnsetValue, so the source is not written.
         if (value is int index)
            return index < 0 ? AvaloniaProperty.UnsetValue : (short)index;

         return AvaloniaProperty.UnsetValue;
      }

      #endregion
   }
}
