/*
 * Builds the bump map kinds offered by a combo box and hides the displacement entry unless the
 * bound view model enables it. The constructor creates the filtered view and filters it before the
 * markup is loaded. Each time a BumpMaterialViewModel becomes the data context, the list is
 * filtered again and re-filtered whenever that model's IsDisplacementMapEnabled changes.
 */
using System;
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.Collections;
using Eltador.Localization;
using Eltador.RendererApi;
using Eltador.ViewModels.Materials;

namespace Eltador.Views.Materials
{
    /// <summary>
    /// Interaction logic for view bumpMaterialEditor.axaml.
    /// </summary>
    public partial class BumpMaterialEditor : UserControl
    {
        #region Constructor

        public BumpMaterialEditor()
        {
            var comboBoxEntries = new ObservableCollection<ComboBoxEntry>
            {
                new(
                    Eltador.Localization.MaterialEditor.Bump_MapType_Height_Name,
                    BumpMapKind.BumpMap,
                    "BumpMap"),
                new(
                    Eltador.Localization.MaterialEditor.Bump_MapType_Normal_Name,
                    BumpMapKind.NormalMap,
                    "NormalMap"),
                new(
                    Eltador.Localization.MaterialEditor.Bump_MapType_Displacement_Name,
                    BumpMapKind.DisplacementMap,
                    "DisplacementMap")
            };

            BumpMapKindEntries = new FilteredObservableCollectionView<ComboBoxEntry>(comboBoxEntries);
            // With no DataContext yet, FilterEntry keeps all three entries.
            UpdateFilter();

            // The filtered view is created first, so it is already set when the markup is loaded.
            InitializeComponent(true);
        }

        #endregion Constructor

        #region Methods

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            if (DataContext is BumpMaterialViewModel vm)
            {
                UpdateFilter();

                // Listens only for IsDisplacementMapEnabled, with this control as owner, and posts
                // the re-filter to the UI thread.
                PropertyChangedWeakEventManager.AddHandler(
                    vm,
                    (_, _) => Dispatcher.UIThread.InvokeAsync(UpdateFilter),
                    this,
                    nameof(BumpMaterialViewModel.IsDisplacementMapEnabled));
            }
        }

        private void UpdateFilter()
        {
            BumpMapKindEntries.Filter(FilterEntry);
        }

        private bool FilterEntry(ComboBoxEntry entry)
        {
            // Example: with a view model whose IsDisplacementMapEnabled is false, only the
            // displacement entry fails, leaving two entries.
            return DataContext is null
                || ((BumpMaterialViewModel)DataContext).IsDisplacementMapEnabled
                || (BumpMapKind)entry.Value != BumpMapKind.DisplacementMap;
        }

        #endregion Methods
    }
}
