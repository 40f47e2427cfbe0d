/*
 * Builds, in code, the control template for a ComboBox that shows a placeholder or the selected
 * item beside a drop-down toggle, with a popup holding a search box above a scrolling item list.
 * The factory lambda builds a fresh element tree for each ComboBox it templates and registers
 * named parts in that template's name scope, including the PART_Popup and PART_ItemsPresenter
 * parts that ComboBox looks up. The toggle, the popup and ComboBox.IsDropDownOpen are joined by
 * two-way bindings, so opening or closing from any one updates the others. Search text binds to
 * BuildingFilter on the DataContext, text edits go to OnSearchTextChanged, and closing the popup
 * calls BuildingPopup_Closed.
 */
#pragma warning disable
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Localization;

namespace Eltador.Views.BuildingPerformance
{
    public partial class RoomComfortReportPanel : global::Avalonia.Controls.UserControl
    {
        /// <summary>
        /// Path data for the drop-down arrow, parsed into a new Geometry each time the template is
        /// applied.
        /// </summary>
        private const string ArrowGeometry =
            "M12.293 0.292847L13.7072 1.70706L7.00008 8.41417L0.292969 1.70706L1.70718 0.292847L7.00008 5.58574L12.293 0.292847Z";

        /// <summary>
        /// The lambda runs each time a ComboBox applies this template, so no two controls share
        /// elements or handlers, and the outer border it returns becomes the template root.
        /// </summary>
        private FuncControlTemplate<ComboBox> CreateBuildingComboBoxTemplate()
        {
            return new FuncControlTemplate<ComboBox>((comboBox, nameScope) =>
            {
                Border border = new Border { Name = "border" };
                nameScope.Register("border", border);
                // Template bindings let settings and styles on the ComboBox (background, border,
                // height, corner radius) drive the outer frame.
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                border.Bind(Layoutable.HeightProperty, new TemplateBinding(Layoutable.HeightProperty));
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

                Grid grid = new Grid();
                // The star column takes the remaining width for the placeholder and selected
                // content, which share that cell, and the auto column sizes to the toggle.
                grid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Auto)
                };
                border.Child = grid;

                TextBlock placeholderTextBlock = new TextBlock { Name = "PlaceholderTextBlock" };
                nameScope.Register("PlaceholderTextBlock", placeholderTextBlock);
                placeholderTextBlock.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                // IsNull shows the placeholder only while there is no selection box item, for
                // example before anything is picked.
                placeholderTextBlock.Bind(Visual.IsVisibleProperty,
                    new TemplateBinding(ComboBox.SelectionBoxItemProperty) { Converter = ObjectConverters.IsNull });
                placeholderTextBlock.Bind(Layoutable.HorizontalAlignmentProperty,
                    new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
                placeholderTextBlock.Bind(Layoutable.VerticalAlignmentProperty,
                    new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));
                placeholderTextBlock.Bind(TextBlock.ForegroundProperty,
                    new TemplateBinding(ComboBox.PlaceholderForegroundProperty));
                placeholderTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                placeholderTextBlock.Bind(TextBlock.TextProperty, new TemplateBinding(ComboBox.PlaceholderTextProperty));
                grid.Children.Add(placeholderTextBlock);

                ContentControl selectionContent = new ContentControl();
                selectionContent.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                selectionContent.Bind(ContentControl.ContentProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty));
                // Reusing ItemTemplate makes the closed box render the selected item the same way
                // as the rows in the list.
                selectionContent.Bind(ContentControl.ContentTemplateProperty, new TemplateBinding(ItemsControl.ItemTemplateProperty));
                selectionContent.Bind(ContentControl.HorizontalContentAlignmentProperty,
                    new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
                selectionContent.Bind(ContentControl.VerticalContentAlignmentProperty,
                    new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));
                grid.Children.Add(selectionContent);

                ToggleButton toggle = new ToggleButton { Name = "toggle" };
                nameScope.Register("toggle", toggle);
                Grid.SetColumn(toggle, 1);
                toggle.BorderThickness = new Thickness(0d);
                // A fully transparent brush, rather than none, keeps the toggle's empty area
                // hit-testable so clicks anywhere in it register.
                toggle.Background = new ImmutableSolidColorBrush(0x00FFFFFFu);
                // Press mode opens the list on pointer down, and making the toggle non-focusable
                // leaves keyboard focus on the ComboBox.
                toggle.ClickMode = ClickMode.Press;
                toggle.Focusable = false;
                toggle.Height = 18d;
                toggle.Padding = new Thickness(0d);
                // Two-way: checking the toggle opens the drop-down, and closing the drop-down any
                // other way unchecks it.
                toggle.Bind(ToggleButton.IsCheckedProperty,
                    new TemplateBinding(ComboBox.IsDropDownOpenProperty) { Mode = BindingMode.TwoWay });
                grid.Children.Add(toggle);

                Border templateRoot = new Border { Name = "templateRoot" };
                nameScope.Register("templateRoot", templateRoot);
                templateRoot.BorderThickness = new Thickness(0d);
                // Bound through a resource observable, so the brush changes when the theme
                // resource changes.
                BindThemeBrush(templateRoot, Border.BorderBrushProperty, BrushKeys.ControlBorder);
                toggle.Content = templateRoot;

                Border splitBorder = new Border { Name = "splitBorder" };
                nameScope.Register("splitBorder", splitBorder);
                // The arrow sits 4 units from the right edge, and the transparent 1-unit border
                // adds spacing around it without drawing a line.
                splitBorder.Margin = new Thickness(0d, 0d, 4d, 0d);
                splitBorder.HorizontalAlignment = HorizontalAlignment.Right;
                splitBorder.VerticalAlignment = VerticalAlignment.Center;
                splitBorder.BorderThickness = new Thickness(1d);
                splitBorder.BorderBrush = new ImmutableSolidColorBrush(0x00FFFFFFu);
                templateRoot.Child = splitBorder;

                Path arrow = new Path { Name = "arrow" };
                nameScope.Register("arrow", arrow);
                arrow.HorizontalAlignment = HorizontalAlignment.Center;
                arrow.VerticalAlignment = VerticalAlignment.Center;
                arrow.Margin = new Thickness(0d);
                BindThemeBrush(arrow, Shape.FillProperty, BrushKeys.ControlForeground);
                arrow.Data = Geometry.Parse(ArrowGeometry);
                splitBorder.Child = arrow;

                Popup popup = new Popup { Name = "PART_Popup" };
                nameScope.Register("PART_Popup", popup);
                // Light dismiss closes the popup on a click outside it, and the two-way binding
                // then sets IsDropDownOpen back to false.
                popup.IsLightDismissEnabled = true;
                popup.Bind(Popup.IsOpenProperty,
                    new TemplateBinding(ComboBox.IsDropDownOpenProperty) { Mode = BindingMode.TwoWay });
                // A TemplateBinding with no property binds to the templated ComboBox itself, so
                // the popup is placed relative to the box.
                popup.Bind(Popup.PlacementTargetProperty, new TemplateBinding());
                // The popup's width follows the ComboBox's laid-out width and updates when the box
                // is resized.
                popup.Bind(Layoutable.WidthProperty,
                    new Binding("Bounds.Width") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
                popup.Bind(Layoutable.MaxHeightProperty, new TemplateBinding(ComboBox.MaxDropDownHeightProperty));
                // Subscribed once per template application, so each ComboBox using this template
                // gets its own subscription.
                popup.Closed += BuildingPopup_Closed;
                grid.Children.Add(popup);

                Border popupBorder = new Border();
                popupBorder.Background = new ImmutableSolidColorBrush(0xFFFFFFFFu);
                // Shadow offset 5 units down with blur 9 and spread -3, and the 8-unit bottom
                // margin leaves room beneath the border for it.
                popupBorder.BoxShadow = BoxShadows.Parse("0 5 9 -3 #51000000");
                popupBorder.Margin = new Thickness(0d, 0d, 0d, 8d);
                popupBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                popupBorder.BorderThickness = new Thickness(1d);
                popup.Child = popupBorder;

                Grid popupGrid = new Grid();
                // The search box keeps its natural height in the auto row, and the list fills the
                // star row, so only the list scrolls when MaxDropDownHeight limits the popup.
                popupGrid.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1d, GridUnitType.Star))
                };
                popupBorder.Child = popupGrid;

                // Looked up once when the template is applied, so unlike BindThemeBrush this brush
                // does not follow later resource changes.
                IBrush offWhite = FindOffWhiteBrush();

                SearchBox searchBox = new SearchBox();
                searchBox.Watermark = Miscellaneous.Search_Name;
                // No source is given, so the binding resolves BuildingFilter against the
                // DataContext the popup content inherits.
                searchBox.Bind(TextBox.TextProperty, new Binding("BuildingFilter"));
                searchBox.Background = offWhite;
                searchBox.MinWidth = 0d;
                searchBox.Margin = new Thickness(4d, 8d, 4d, 8d);
                searchBox.BorderThickness = new Thickness(0d);
                // Listens on both the direct and bubble routes, but only for events that are not
                // already marked handled.
                searchBox.AddHandler(TextBox.TextChangedEvent, OnSearchTextChanged,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble);
                // These styles keep the off-white background while the pointer is over the search
                // box and its inner ScrollViewer, overriding the hover background the theme would
                // apply.
                searchBox.Styles.Add(new Style(selector => selector.OfType<SearchBox>().Class(":pointerover"))
                {
                    Setters = { new Setter(TemplatedControl.BackgroundProperty, offWhite) }
                });
                searchBox.Styles.Add(new Style(selector => selector.OfType<ScrollViewer>().Class(":pointerover"))
                {
                    Setters = { new Setter(TemplatedControl.BackgroundProperty, offWhite) }
                });
                popupGrid.Children.Add(searchBox);

                ScrollViewer scrollViewer = new ScrollViewer();
                Grid.SetRow(scrollViewer, 1);
                // These template bindings read the ScrollViewer attached properties set on the
                // ComboBox, so the ComboBox controls scrolling of the list.
                scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty,
                    new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty));
                scrollViewer.Bind(ScrollViewer.IsDeferredScrollingEnabledProperty,
                    new TemplateBinding(ScrollViewer.IsDeferredScrollingEnabledProperty));
                scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty,
                    new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty));
                scrollViewer.Bind(ScrollViewer.BringIntoViewOnFocusChangeProperty,
                    new TemplateBinding(ScrollViewer.BringIntoViewOnFocusChangeProperty));
                popupGrid.Children.Add(scrollViewer);

                ItemsPresenter itemsPresenter = new ItemsPresenter { Name = "PART_ItemsPresenter" };
                nameScope.Register("PART_ItemsPresenter", itemsPresenter);
                // The items panel comes from the ComboBox, and ComboBox finds this presenter
                // through its PART_ name to host the generated item containers.
                itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));
                scrollViewer.Content = itemsPresenter;

                return border;
            });
        }

        /// <summary>
        /// The resource may be a Color or a brush: a Color is wrapped in a new solid brush, and any
        /// other value, including a missing resource, gives null.
        /// </summary>
        private IBrush FindOffWhiteBrush()
        {
            object resource = this.FindResource("OffWhiteColor");
            if (resource is Color color)
            {
                return new ImmutableSolidColorBrush(color);
            }
            return resource as IBrush;
        }

        /// <summary>
        /// The extension's value for the key serves as the resource key. GetResourceObservable
        /// pushes the current value and each later change to the bound property.
        /// </summary>
        private static void BindThemeBrush(Control control, AvaloniaProperty property, BrushKeys key)
        {
            object resourceKey = new BrushKeyExtension(key).ProvideValue(null);
            control.Bind(property, control.GetResourceObservable(resourceKey));
        }
    }
}
