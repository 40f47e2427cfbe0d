/*
 * A reusable panel control whose host supplies placement modes, a selectable flag, grid and tile
 * themes, and four commands through styled properties, so each can be set by binding or styling.
 * The code here only stores these values and does not read them. Clicks from tile panels come into
 * OnTilePanelClick, which unwraps the tile's lazily loaded asset and forwards it through
 * ItemClick. Subscribers get the asset itself rather than the loader, plus the tile that was
 * clicked.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using Eltador.ViewModels.Assets;

namespace Eltador.Views.Assets.Cosmos
{
    public partial class CustomAssetBrowserPanel : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Registered with no default value, so this list is null until a host assigns or binds
        /// one.
        /// </summary>
        public static readonly StyledProperty<IReadOnlyList<AssetPlacementModeViewModel>> AvailablePlacementModesProperty =
            AvaloniaProperty.Register<CustomAssetBrowserPanel, IReadOnlyList<AssetPlacementModeViewModel>>(nameof(AvailablePlacementModes));
        public IReadOnlyList<AssetPlacementModeViewModel> AvailablePlacementModes
        {
            get => GetValue(AvailablePlacementModesProperty);
            set => SetValue(AvailablePlacementModesProperty, value);
        }

        /// <summary>
        /// A bool styled property defaults to false, so selection stays off unless it is set.
        /// </summary>
        public static readonly StyledProperty<bool> IsSelectableProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, bool>(nameof(IsSelectable));
        public bool IsSelectable
        {
            get => GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        /// <summary>
        /// Both theme properties default to null when the host does not set them.
        /// </summary>
        public static readonly StyledProperty<ControlTheme> GridThemeProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, ControlTheme>(nameof(GridTheme));
        public ControlTheme GridTheme
        {
            get => GetValue(GridThemeProperty);
            set => SetValue(GridThemeProperty, value);
        }

        public static readonly StyledProperty<ControlTheme> TileThemeProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, ControlTheme>(nameof(TileTheme));
        public ControlTheme TileTheme
        {
            get => GetValue(TileThemeProperty);
            set => SetValue(TileThemeProperty, value);
        }

        /// <summary>
        /// All four command properties start as null and are only exposed here; nothing in this
        /// class executes them.
        /// </summary>
        public static readonly StyledProperty<System.Windows.Input.ICommand> AddAssetCommandProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, System.Windows.Input.ICommand>(nameof(AddAssetCommand));
        public System.Windows.Input.ICommand AddAssetCommand
        {
            get => GetValue(AddAssetCommandProperty);
            set => SetValue(AddAssetCommandProperty, value);
        }

        public static readonly StyledProperty<System.Windows.Input.ICommand> EditAssetCommandProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, System.Windows.Input.ICommand>(nameof(EditAssetCommand));
        public System.Windows.Input.ICommand EditAssetCommand
        {
            get => GetValue(EditAssetCommandProperty);
            set => SetValue(EditAssetCommandProperty, value);
        }

        public static readonly StyledProperty<System.Windows.Input.ICommand> PlaceAssetCommandProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, System.Windows.Input.ICommand>(nameof(PlaceAssetCommand));
        public System.Windows.Input.ICommand PlaceAssetCommand
        {
            get => GetValue(PlaceAssetCommandProperty);
            set => SetValue(PlaceAssetCommandProperty, value);
        }

        public static readonly StyledProperty<System.Windows.Input.ICommand> BatchImportCommandProperty = AvaloniaProperty.Register<CustomAssetBrowserPanel, System.Windows.Input.ICommand>(nameof(BatchImportCommand));
        public System.Windows.Input.ICommand BatchImportCommand
        {
            get => GetValue(BatchImportCommandProperty);
            set => SetValue(BatchImportCommandProperty, value);
        }
        #endregion

        #region Events

        /// <summary>
        /// Fires only for clicks whose tile carries a loaded asset; see OnTilePanelClick.
        /// </summary>
        public event EventHandler<CustomAssetItemEventArgs> ItemClick;
        #endregion

        public CustomAssetBrowserPanel()
        {
            // Loads the control's compiled markup, so it must run before any markup-defined
            // content exists.
            InitializeComponent();
        }

        /// <summary>
        /// All three tests must pass before anything is raised. A sender that is not a tile panel,
        /// a data context that is not a loader, or a loader whose Value is still null is ignored
        /// without an error.
        /// </summary>
        private void OnTilePanelClick(object sender, EventArgs eventArgs)
        {
            if (sender is CustomAssetTilePanel panel &&
                panel.DataContext is AssetViewModelLazyLoader loader &&
                loader.Value is { } asset)
            {
                RaiseItemClick(panel, asset);
            }
        }

        /// <summary>
        /// The event sender is this panel, not the tile; the tile travels in the arguments. With no
        /// subscribers the null-conditional call does nothing.
        /// </summary>
        private void RaiseItemClick(CustomAssetTilePanel item, AssetViewModel asset) =>
            ItemClick?.Invoke(this, new CustomAssetItemEventArgs(item, asset));
    }
}
