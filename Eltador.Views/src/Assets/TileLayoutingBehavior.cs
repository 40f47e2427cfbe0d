/*
 * Decides whether an asset tile's popup opens when the tile's thumbnail is pressed, and places it
 * so that it opens toward the middle of the screen. AssetTilePressed filters the press, then
 * CalculatePopupAttributes measures the tile in device pixels against its screen's working area
 * and the enclosing ItemsControl. It then sets three style classes on the tile, moves variant
 * elements between grid rows and sets the popup offsets. Two fixed tables, chosen by caller kind,
 * estimate the variant panel height from the variant count.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Assets;

namespace Eltador.Views.Assets;

/// <summary>
/// This class positions the popups of asset tiles to open them in a fashion where they are never clipped by window borders,
/// so they will open in the corner towards the middle of the application window.
/// </summary>
public class TileLayoutingBehavior
{
	private const string IsPopupHiddenClass = "IsPopupHidden";
	private const string IsPopupFlippedClass = "IsPopupFlipped";
	private const string IsPopupFlippedVerticallyClass = "IsPopupFlippedVertically";
	
	private const double PopupMarginRight = 4.0;
	private const double PopupMarginBottom = 4.0;
	
	private static readonly int PopupHorizontalOffset = OperatingSystem.IsWindows() ? -1 : 0;
	private static readonly int PopupFlippedHorizontalOffset = OperatingSystem.IsWindows() ? -145 : -144;
	
	public void AssetTilePressed(Control tile, PointerPressedEventArgs e, bool isCallerPanel = false)
	{
		var popup = GetPopup(tile);
		if (popup is null)
			return;

		if (popup.IsOpen)
			return;
		
		// Only a left-button press passes, and the second click of a double click is ignored.
		if (e.GetCurrentPoint(null).Properties.PointerUpdateKind != PointerUpdateKind.LeftButtonPressed || e.ClickCount == 2)
			return;

		var image = GetThumbnailImage(tile);
		// Presses on any other part of the tile are ignored.
		if (e.Source != image)
			return;
		
		// This call must run first, because it sets the hidden class that the next line reads. If
		// it returns early, the classes keep their values from the previous press.
		CalculatePopupAttributes(tile, isCallerPanel);
		if (!tile.Classes.Contains(IsPopupHiddenClass))
			popup.IsOpen = true;
		
		// Panel callers leave the event unhandled, so it keeps bubbling to their own handlers.
		if (!isCallerPanel)
			e.Handled = true;
	}

	private static Popup? GetPopup(Control tile) => tile.GetVisualChildren().OfType<Popup>().SingleOrDefault(c => c.Name == "Popup");

	private static Image? GetThumbnailImage(Control tile) => tile.GetVisualDescendants().OfType<Image>().SingleOrDefault(c => c.Name == "ThumbnailImage");

	private static void CalculatePopupAttributes(Control? tile, bool isCallerPanel = false)
	{
		if (tile is null) return;

		var window = EltadorWindow.GetWindow(tile);
		if (window is null)
			return;

		var itemsControl = tile.FindAncestorOfType<ItemsControl>();
		if (itemsControl is null)
			return;
		
		if (tile.DataContext is not AssetViewModel assetViewModel) return;

		var variantsPanelHeight = isCallerPanel ? GetVariantsPanelHeightForPanel(assetViewModel) : GetVariantsPanelHeightForWindow(assetViewModel);

		PixelPoint tilePoint = tile.PointToScreen(new Point(0, 0));
		var currentScreen = ScreenHelper.ScreenFromPoint(tilePoint, window.Screens.All);
		if (currentScreen == null)
			return;

		// Scales the tile bounds to device pixels so the size matches the screen coordinates of
		// tilePoint.
		PixelSize size = PixelRect.FromRect(tile.Bounds, window.DesktopScaling).Translate((PixelVector)tilePoint).Size;

		// This is the distance from the working area's top to the tile's bottom, plus 10. For
		// example, Y=700, height 100 and WorkingArea.Y=0 give 810.
		int bottomOverflow = (tilePoint.Y + size.Height + 10) - currentScreen.WorkingArea.Y;
		int bottomCalculationHeight = bottomOverflow + variantsPanelHeight;
		if (isCallerPanel)
		{
			bottomCalculationHeight += 40; // add height for info panel
		}
		// This reserves room for a popup as wide as the tile beside it. For example, X=1800, width
		// 72 and WorkingArea.X=0 give 1954, which against a width of 1920 flips the popup but does
		// not hide it, since 34 is at most 132.
		int rightOverflow = (tilePoint.X + (size.Width * 2) + 10) - currentScreen.WorkingArea.X;
		
		var transform = tile.TransformToVisual(itemsControl);
		if (transform is null)
			return;
		
		Point arrowPosition = transform.Value.Transform(new Point(tile.Bounds.Width, tile.Bounds.Height));

		// The tile counts as visible when the rectangle from the ItemsControl origin to the tile's
		// bottom-right corner fits inside the ItemsControl's size.
		var isVisibleInWindow = new Rect(itemsControl.Bounds.Size).Contains(new Rect(new Point(), arrowPosition));

		bool isHidden = !isVisibleInWindow || bottomOverflow > currentScreen.WorkingArea.Height || rightOverflow - currentScreen.WorkingArea.Width > 132;
		bool isFlipped = rightOverflow > currentScreen.WorkingArea.Width;
		// A hidden popup is never flipped vertically.
		bool isFlippedVertically = !isHidden && bottomCalculationHeight > currentScreen.WorkingArea.Height;

		double horizontalOffset;
		double verticalOffset;
		int variantSelectorRow;
		if (isCallerPanel)
		{
			horizontalOffset = isFlipped ? PopupMarginRight : 0;
			verticalOffset = isFlippedVertically ? PopupMarginBottom : 0;
			Dock variantsPanelUiElementDock = isFlippedVertically ? Dock.Bottom : Dock.Top;
			int variantsPanelElementGridRow = isFlippedVertically ? 1 : 3;
			variantSelectorRow = isFlippedVertically ? 0 : 4;
			
			var variantUiElement = tile.FindLogicalDescendantOfType<VariantSelector>();
			if (variantUiElement is not null) Grid.SetRow(variantUiElement, variantSelectorRow);

			var popupControlSeparator = tile.GetLogicalDescendants().OfType<Separator>().FirstOrDefault(s => s.Name == "VariantInfoSeparator");
			if (popupControlSeparator is not null) DockPanel.SetDock(popupControlSeparator, variantsPanelUiElementDock);

			var popupControlPanel = tile.GetLogicalDescendants().OfType<DockPanel>().FirstOrDefault(d => d.Name == "VariantInfoPanel");
			if (popupControlPanel is not null) Grid.SetRow(popupControlPanel, variantsPanelElementGridRow);

		}
		else
		{
			horizontalOffset = isFlipped ? PopupFlippedHorizontalOffset : PopupHorizontalOffset;
			verticalOffset = isFlippedVertically ? -variantsPanelHeight : 0;
			variantSelectorRow = isFlippedVertically ? 0 : 2;
			
			var variantUiElement = tile.FindLogicalDescendantOfType<VariantSelector>();
			// Without a VariantSelector, the method returns before updating the classes or
			// offsets.
			if (variantUiElement is null) return;

			Grid.SetRow(variantUiElement, variantSelectorRow);
		}

		tile.SetClass(IsPopupHiddenClass, isHidden);
		tile.SetClass(IsPopupFlippedClass, isFlipped);
		tile.SetClass(IsPopupFlippedVerticallyClass, isFlippedVertically);

		var popup = GetPopup(tile);

		if (popup is null)
			return;

		popup.HorizontalOffset = horizontalOffset;
		popup.VerticalOffset = verticalOffset;
	}

	private static int GetVariantsPanelHeightForWindow(AssetViewModel assetViewModel)
	{
		// For example, 7 variants give 114 here and 149 in the panel table.
		int fixedButtonsPanelHeight = assetViewModel.Variants.Length switch
		{
			<= 1 => 0,
			<= 5 => 60,
			<= 10 => 114,
			_ => 130
		};
		return fixedButtonsPanelHeight;
	}
	private static int GetVariantsPanelHeightForPanel(AssetViewModel assetViewModel)
	{
		int fixedButtonsPanelHeight = assetViewModel.Variants.Length switch
		{
			<= 1 => 25,
			<= 3 => 81,
			<= 6 => 133,
			_ => 149
		};
		return fixedButtonsPanelHeight;
	}
}
