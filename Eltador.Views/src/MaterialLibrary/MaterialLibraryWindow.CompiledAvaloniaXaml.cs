/*
 * Builds controls and templates for the material library window, each from a service provider that
 * supplies resource lookups and an optional name scope. Build_4 makes one material tile: a two-row
 * grid holding a thumbnail, a favorite toggle, a status message, a "new" label, the name and an
 * outline. Its style classes follow the bound item's IsFavorite and LoadingState, so styles can
 * react to them. Build_5 and Build_6 return large outline and filled icons from theme resources,
 * and Build_7 wraps Build_8 in a DataTemplate.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.MaterialLibrary;

namespace Eltador.Views.MaterialLibrary
{
    public partial class MaterialLibraryWindow : Eltador.AvaloniaTheme.EltadorWindow
    {
        private partial class XamlClosure_61
        {
            /// <summary>
            /// Casts whatever the markup converter provides for this service provider; a result
            /// that is not an IValueConverter throws InvalidCastException.
            /// </summary>
            private static IValueConverter ProvideConverter(MarkupValueConverter converter, IServiceProvider serviceProvider)
            {
                return (IValueConverter)converter.ProvideValue(serviceProvider);
            }

            public static object Build_4(IServiceProvider parent)
            {
                // Stays null when the provider has no INameScope, and the later Register calls are
                // then skipped through the null-conditional operator.
                INameScope? nameScope = parent.GetService(typeof(INameScope)) as INameScope;

                // Row 0 is fixed at 136 px to match the 136 by 136 thumbnail, and row 1 takes all
                // remaining height, which holds the name.
                Grid grid = new Grid
                {
                    RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(136.0, GridUnitType.Pixel)),
                        new RowDefinition(new GridLength(1.0, GridUnitType.Star))
                    }
                };
                // Values set at Template priority rank below local values, so a value set directly
                // on the control still wins.
                grid.SetValue(Layoutable.MarginProperty, new Thickness(2.0, 2.0, 2.0, 2.0), BindingPriority.Template);
                grid.Bind(Panel.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty), null);
                grid.BindClass("IsFavorite", new Binding("IsFavorite"), null);
                // IsLoading is on while LoadingState, run through IsEqualConverter with Waiting as
                // the parameter, yields true; IsLoadingFailed below does the same against Error.
                grid.BindClass("IsLoading", new Binding("LoadingState")
                {
                    Converter = ProvideConverter(MarkupSingletonValueConverter<IsEqualConverter>.Instance, parent),
                    ConverterParameter = LoadingState.Waiting
                }, null);
                grid.BindClass("IsLoadingFailed", new Binding("LoadingState")
                {
                    Converter = ProvideConverter(MarkupSingletonValueConverter<IsEqualConverter>.Instance, parent),
                    ConverterParameter = LoadingState.Error
                }, null);

                // No row is set, so it sits in the default row 0 and fills the fixed 136 px row.
                Border thumbnailBorder = new Border();
                grid.Children.Add(thumbnailBorder);
                thumbnailBorder.SetValue(Layoutable.WidthProperty, 136.0, BindingPriority.Template);
                thumbnailBorder.SetValue(Layoutable.HeightProperty, 136.0, BindingPriority.Template);
                object backgroundKey = new BrushKeyExtension(BrushKeys.Secondary400).ProvideValue(parent);
                thumbnailBorder.Bind(Border.BackgroundProperty, thumbnailBorder.GetResourceObservable(backgroundKey), BindingPriority.Template);

                Image thumbnail = new Image();
                thumbnailBorder.Child = thumbnail;
                thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail")
                {
                    Converter = ProvideConverter(MarkupSingletonValueConverter<ImageConverter>.Instance, parent)
                }, null);
                // Asks for high-quality scaling when the bitmap's size differs from the 136 px
                // box.
                RenderOptions.SetBitmapInterpolationMode(thumbnail, BitmapInterpolationMode.HighQuality);

                // Added after the thumbnail, so it draws over it, pinned 32 px wide at the top
                // left.
                ClickableToggleIcon favoriteToggleButton = new ClickableToggleIcon();
                grid.Children.Add(favoriteToggleButton);
                favoriteToggleButton.Name = "FavoriteToggleButton";
                // Registered by name so other code can find it through the name scope.
                nameScope?.Register("FavoriteToggleButton", favoriteToggleButton);
                favoriteToggleButton.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                favoriteToggleButton.SetValue(Layoutable.WidthProperty, 32.0, BindingPriority.Template);
                favoriteToggleButton.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                favoriteToggleButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
                favoriteToggleButton.SetValue((AvaloniaProperty)TemplatedControl.ForegroundProperty, new StaticResourceExtension("PrimaryColorBrush").ProvideValue(parent), BindingPriority.Template);
                // TwoWay, so a click writes back to IsFavorite, which also flips the grid's
                // IsFavorite class above.
                favoriteToggleButton.Bind(ToggleButton.IsCheckedProperty, new Binding("IsFavorite")
                {
                    Mode = BindingMode.TwoWay
                }, null);
                // Tags the toggle with the id "Favorite" through the ClickTracking attached
                // property.
                favoriteToggleButton.SetValue(ClickTracking.IdProperty, "Favorite", BindingPriority.Template);

                // Shares row 0 with the thumbnail and is not hit-testable, so clicks pass through
                // it to the controls beneath.
                TextBlock statusMessage = new TextBlock();
                grid.Children.Add(statusMessage);
                statusMessage.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                statusMessage.Name = "StatusMessage";
                nameScope?.Register("StatusMessage", statusMessage);
                statusMessage.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
                statusMessage.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center, BindingPriority.Template);
                statusMessage.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                statusMessage.SetValue(InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);

                // Gets its look only from the NewLabelTheme resource and its IsNew class; with no
                // row set it lies in row 0 at the bottom left, over the thumbnail.
                TemplatedControl newLabel = new TemplatedControl();
                grid.Children.Add(newLabel);
                newLabel.SetValue((AvaloniaProperty)StyledElement.ThemeProperty, new StaticResourceExtension("NewLabelTheme").ProvideValue(parent), BindingPriority.Template);
                newLabel.BindClass("IsNew", new Binding("IsNew"), null);
                newLabel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
                newLabel.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);

                TextBlock nameText = new TextBlock();
                grid.Children.Add(nameText);
                // Row 1 gets the height left after the 136 px row, and a long name is cut with an
                // ellipsis instead of wrapping.
                nameText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                nameText.Bind(TextBlock.TextProperty, new Binding("Name"), null);
                nameText.SetValue(Layoutable.MarginProperty, new Thickness(4.0, 0.0, 4.0, 0.0), BindingPriority.Template);
                nameText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                nameText.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);

                // Added last, so it draws above every other child across both rows, showing the
                // templated control's border brush and thickness.
                Border outline = new Border();
                grid.Children.Add(outline);
                outline.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                outline.SetValue(Grid.RowSpanProperty, 2, BindingPriority.Template);
                outline.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty), null);
                outline.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty), null);
                outline.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                outline.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                // Without this, the full-size outline on top would take the clicks meant for the
                // favorite toggle.
                outline.SetValue(InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);

                return grid;
            }

            /// <summary>
            /// The LargeUnfavorite theme is looked up as a static resource through parent when the
            /// icon is built.
            /// </summary>
            public static object Build_5(IServiceProvider parent)
            {
                EltadorOutlineIcon instance = new EltadorOutlineIcon();
                instance.SetValue((AvaloniaProperty)StyledElement.ThemeProperty, new StaticResourceExtension("LargeUnfavorite").ProvideValue(parent), BindingPriority.Template);
                return instance;
            }

            /// <summary>
            /// Same as Build_5 but an EltadorIcon with the LargeFavorite theme.
            /// </summary>
            public static object Build_6(IServiceProvider parent)
            {
                EltadorIcon instance = new EltadorIcon();
                instance.SetValue((AvaloniaProperty)StyledElement.ThemeProperty, new StaticResourceExtension("LargeFavorite").ProvideValue(parent), BindingPriority.Template);
                return instance;
            }

            public static unsafe object Build_7(IServiceProvider parent)
            {
                DataTemplate template = new DataTemplate();
                // Build_8's address is passed as a function pointer cast to nint, together with
                // parent, and the runtime helper returns the deferred content the template uses to
                // create its controls.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>(
                    (nint)(delegate*<IServiceProvider, object>)(&Build_8), parent);
                return template;
            }
        }
    }
}
