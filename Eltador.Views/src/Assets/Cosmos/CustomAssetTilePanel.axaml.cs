using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Placement;

namespace Eltador.Views.Assets.Cosmos
{

    /// <summary>
    /// Interaction logic for CustomAssetTilePanel.xaml
    /// </summary>
    [PseudoClasses(SelectedPseudoClass, FlippedPseudoClass)]
    public partial class CustomAssetTilePanel : UserControl
    {

        #region Events

        /// <summary>Raised when this <see cref="CustomAssetTilePanel" /> has been clicked.</summary>
        public event EventHandler? Click;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets/sets the available <see cref="AssetPlacementModeViewModel" />s for the <see cref="AssetViewModel" />.
        /// </summary>
        public IReadOnlyList<AssetPlacementModeViewModel?>? AvailablePlacementModes
        {
            get => GetValue(AvailablePlacementModesProperty);
            set => SetValue(AvailablePlacementModesProperty, value);
        }

        /// <summary>
        /// Gets that this <see cref="CustomAssetTilePanel" />'s <see cref="AvailablePlacementModes" /> has items.
        /// </summary>
        public bool HasAvailablePlacementModes
        {
            get => GetValue(HasAvailablePlacementModesProperty);
            // The setter is private; the value is only derived from AvailablePlacementModes.
            private set => SetValue(HasAvailablePlacementModesProperty, value);
        }

        /// <summary>Gets/Sets whether this <see cref="CustomAssetTilePanel" /> can be selected.</summary>
        /// <remarks>
        /// This isn't for adding it to some sort of selection but rater having different appearance, e.g., hover effect,
        /// selection state...
        /// </remarks>
        public bool IsSelectable
        {
            get => GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        /// <summary>Gets/Sets whether this <see cref="CustomAssetTilePanel" /> is selected.</summary>
        public bool IsSelected
        {
            get => GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Gets/sets the <see cref="ICommand" /> to execute to edit the <see cref="AssetViewModel" />.
        /// </summary>
        public ICommand? EditAssetCommand
        {
            get => GetValue(EditAssetCommandProperty);
            set => SetValue(EditAssetCommandProperty, value);
        }

        /// <summary>
        /// Gets/sets the <see cref="ICommand" /> to execute to place an <see cref="AssetViewModel" />.
        /// </summary>
        public ICommand? PlaceAssetCommand
        {
            get => GetValue(PlaceAssetCommandProperty);
            set => SetValue(PlaceAssetCommandProperty, value);
        }

        #endregion Properties

        #region Fields

        /// <summary>Identifies the <see cref="AvailablePlacementModes"/> avalonia property.</summary>
        public static readonly StyledProperty<IReadOnlyList<AssetPlacementModeViewModel?>?>
            AvailablePlacementModesProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, IReadOnlyList<AssetPlacementModeViewModel?>?>(
                    nameof(AvailablePlacementModes),
                    default,
                    false,
                    BindingMode.OneWay);

        /// <summary>Identifies the <see cref="HasAvailablePlacementModes"/> avalonia property.</summary>
        public static readonly StyledProperty<bool>
            HasAvailablePlacementModesProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, bool>(
                    nameof(HasAvailablePlacementModes),
                    false,
                    false,
                    BindingMode.OneWay); //Don't allow changing the value from the outside

        /// <summary>Identifies the <see cref="IsSelectable"/> avalonia property.</summary>
        public static readonly StyledProperty<bool>
            IsSelectableProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, bool>(
                    nameof(IsSelectable),
                    false,
                    false,
                    BindingMode.OneWay);

        /// <summary>Identifies the <see cref="IsSelected"/> avalonia property.</summary>
        public static readonly StyledProperty<bool>
            IsSelectedProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, bool>(
                    nameof(IsSelected),
                    false,
                    false,
                    BindingMode.OneWay);

        /// <summary>Identifies the <see cref="EditAssetCommand"/> avalonia property.</summary>
        public static readonly StyledProperty<ICommand?>
            EditAssetCommandProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, ICommand?>(
                    nameof(EditAssetCommand));

        /// <summary>
        /// Identifies the <see cref="PlaceAssetCommand"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<ICommand?>
            PlaceAssetCommandProperty
                = AvaloniaProperty.Register<CustomAssetTilePanel, ICommand?>(
                    nameof(PlaceAssetCommand));

        /// <summary>Identifies the <see cref="PlacementModeCommand"/>.</summary>
        public static readonly RoutedCommand PlacementModeCommand = new("Placement Mode");


        #endregion Fields

        #region Constructors

        /// <summary>
        /// Static part of the <see cref="CustomAssetTilePanel" /> class.
        /// </summary>
        static CustomAssetTilePanel()
        {
            //Bind to property Changed for AvailablePlacementModes
            AvailablePlacementModesProperty.Changed.AddClassHandler<CustomAssetTilePanel>(
                (sender, eventArgs) => sender.OnAvailablePlacementModesChanged());

            //Bind to property Changed for IsSelectable
            IsSelectableProperty.Changed.AddClassHandler<CustomAssetTilePanel>(
                (sender, eventArgs) => sender.OnSelectionChanged(sender, eventArgs));

            //Bind to property Changed for IsSelected
            IsSelectedProperty.Changed.AddClassHandler<CustomAssetTilePanel>(
                (sender, eventArgs) => sender.OnSelectionChanged(sender, eventArgs));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAssetTilePanel"/> class.
        /// </summary>
        public CustomAssetTilePanel()
        {
            // This must run before the handlers below are attached, because Thumbnail,
            // PopupThumbnail and MenuButton only exist once the markup is loaded.
            InitializeComponent();

            //Setup PopupDebouncer
            _popupDebouncer = new Debouncer(UpdatePopupState, PopupUpdateInterval);

            //Handle pointer leave and enter for the panel
            Thumbnail.PropertyChanged += OnThumbnailPropertyChanged;
            // The tile thumbnail and the popup thumbnail both raise Click, so a click on either
            // behaves the same.
            Thumbnail.PointerReleased += OnThumbnailPointerReleased;

            //Handle pointer leave and enter for the icon on the popup
            PopupThumbnail.PropertyChanged += OnThumbnailPropertyChanged;
            PopupThumbnail.PointerReleased += OnThumbnailPointerReleased;

            //Handle when the flyout is opened and closed
            MenuButton.Flyout.Opened += OnMenuFlyoutOpened;
            MenuButton.Flyout.Closed += OnMenuFlyoutClosed;
            
        }

        #endregion Constructors

        #region Methods

        private void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        private void UpdatePopupState()
        {
            // Posting to the UI dispatcher keeps the reads of IsPointerOver and the write to
            // IsOpen on the UI thread, whichever thread the debouncer calls back on.
            Dispatcher.UIThread.Post(() =>
            {
                // The popup stays open while the pointer is over the tile or the popup's own
                // thumbnail, or while the placement menu is open. Without the popup thumbnail
                // check, moving the pointer from the tile onto the popup would close it. Without
                // the flyout check, moving into the menu would close it too.
                Popup.IsOpen = Thumbnail.IsPointerOver
                               || PopupThumbnail.IsPointerOver
                               || MenuButton.Flyout.IsOpen;
            });
        }

        private void OnThumbnailPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs eventArgs)
        {
            // Only IsPointerOver changes matter here. Every other property change on the
            // thumbnails is ignored, so the debouncer is not restarted for them.
            if (eventArgs.Property == InputElement.IsPointerOverProperty)
            {
                // Avoid showing and hiding at the same time
                // Only for mouse over and not button click because the button shows a context menu
                _popupDebouncer.Debounce();
            }
        }

        private void OnThumbnailPointerReleased(object? sender, PointerReleasedEventArgs eventArgs)
        {
            // A disabled tile never raises Click.
            if (IsEnabled)
            {
                RaiseClick();
            }
        }

        private void OnMenuFlyoutOpened(object? sender, EventArgs eventArgs)
        {
            // Opening the menu moves the pointer off both thumbnails. The popup state is
            // re-evaluated, and it stays open because the flyout now counts as open.
            _popupDebouncer.Debounce();
        }

        private void OnMenuFlyoutClosed(object? sender, EventArgs eventArgs)
        {
            // After the menu closes, the popup closes on the next update unless the pointer is
            // back over one of the thumbnails.
            _popupDebouncer.Debounce();
        }

        /// <summary>
        /// Called when <see cref="AvailablePlacementModes"/> changes.
        /// </summary>
        private void OnAvailablePlacementModesChanged()
        {
            // A null list gives false, because the lifted comparison null > 0 is false. An empty
            // list gives false as well. This hides the menu button and un-splits the place button.
            HasAvailablePlacementModes = (AvailablePlacementModes?.Count > 0);
        }

        /// <summary>
        /// Called when a selection property changes.
        /// </summary>
        private void OnSelectionChanged(object? sender, AvaloniaPropertyChangedEventArgs eventArgs)
        {
            // The selected look needs both flags. A selected tile that is not selectable shows no
            // selection, and this runs on a change to either property.
            if (IsSelectable && IsSelected)
            {
                // Adding a pseudo-class that is already present leaves it set, so repeated
                // notifications are harmless.
                PseudoClasses.Add(SelectedPseudoClass);
            }
            else
            {
                PseudoClasses.Remove(SelectedPseudoClass);
            }
        }

        /// <summary>
        /// Called when the <see cref="Popup"/> opens.
        /// </summary>
        private void OnPopupOpened(object? sender, EventArgs eventArgs)
        {
            // This is re-evaluated on every open, so the side follows the tile's current position
            // on screen rather than where it was the first time.
            if (IsPopupFlipped())
            {
                // The flipped pseudo-class also swaps the popup's grid columns, so the thumbnail
                // stays next to the tile and the details move to the outer side.
                PseudoClasses.Add(FlippedPseudoClass);
            }
            else
            {
                PseudoClasses.Remove(FlippedPseudoClass);
            }
        }

        /// <summary>
        /// Checks if the <see cref="Popup"/> doesn't fit and is flipped to the left.
        /// </summary>
        /// <returns>
        /// <c>True</c> if the <see cref="Popup"/> is flipped. Otherwise <c>False</c>.
        /// </returns>
        private bool IsPopupFlipped()
        {
            // With no window or no screen, this reports "not flipped", so the popup keeps its
            // default placement to the right of the tile.
            var window = EltadorWindow.GetWindow(this);

            if (window is null)
            {
                return false;
            }

            var screens = window.Screens;
            var screen = screens.ScreenFromWindow(window);

            if (screen == null)
            {
                return false;
            }

            //Find top right corner of panel + popup
            var point = new Point(Bounds.Width + Bounds.Width, 0);

            //Translate to global coordinates
            var globalPoint = this.PointToScreen(point);

            //See if it fits in the working area of screen
            var fitsInWorkingArea = screen.WorkingArea.Contains(globalPoint);
            // A point outside the screen's working area means the popup would not fit on the
            // right. The flipped styles then anchor it to the tile's top right and grow it toward
            // the left.
            return !fitsInWorkingArea;
        }
        
        /// <summary>
        /// Called when the <see cref="PlacementModeCommand"/> is executed.
        /// </summary>
        private void OnPlacementModeExecuted(object? sender, ExecutedRoutedEventArgs eventArgs)
        {
            // Placement from the menu only works when the DataContext is an
            // AssetViewModelLazyLoader. With any other DataContext, choosing a mode does nothing.
            if (DataContext is AssetViewModelLazyLoader lazyAsset)
            {
                var assetViewModel = lazyAsset.Value;
                // If the menu item's parameter is not a placement mode view model, the context
                // carries a null mode rather than failing.
                AssetPlacementMode? placementMode = null;

                if (eventArgs.Parameter
                    is AssetPlacementModeViewModel placementModeViewModel)
                {
                    placementMode = placementModeViewModel.Value;
                }

                var placementContext = new AssetPlacementContext(
                    assetViewModel,
                    placementMode);

                // CanExecute yields null when no PlaceAssetCommand is set. The "is true" test
                // below then skips execution, so a null command and a refusing command behave the
                // same.
                var canExecute = PlaceAssetCommand?.CanExecute(placementContext);

                if (canExecute is true)
                {
                    // Checking CanExecute first means a command that refuses the context is never
                    // executed from the menu.
                    PlaceAssetCommand?.Execute(placementContext);
                }
            }
        }

        #endregion Methods
    }
}
