/*
 * Registers one control theme for each key in s_targets, plus themes keyed by the SearchBox and
 * Disclosure types, as deferred resources, so each theme object is built only when its key is
 * first looked up. Each theme targets its control type and is based on the first application theme
 * found for that type or one of its base types. SearchBox and Disclosure instead take the TextBox
 * and Expander themes. If no base theme is found, BasedOn stays null and the theme adds nothing to
 * the control's look.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Path = Avalonia.Controls.Shapes.Path;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// The named control themes the views ask for by key. Each is made on first use, based on the
/// application's own theme of its control type (the base theme's look), so it can be extended
/// with BasedOn and applied as <c>Theme</c>.
/// </summary>
public class NamedControlThemes : ResourceDictionary
{
    /// <summary>
    /// Maps each theme key to its target type; several keys share a type, yet each key still gets a
    /// theme object of its own.
    /// </summary>
    private static readonly Dictionary<string, Type> s_targets = new()
    {
        ["BlueTabItem"] = typeof(TabItem),
        ["CentralReplaceIconTheme"] = typeof(Control),
        ["CheckBoxSettingTheme"] = typeof(HeaderedContentControl),
        ["CheckMarkIconPathTheme"] = typeof(Path),
        ["ClickableIconBaseTheme"] = typeof(Button),
        ["ColorPickerTheme"] = typeof(HeaderedContentControl),
        ["ComboBoxEntryComboBoxTheme"] = typeof(ComboBox),
        ["ContentControlTextTheme"] = typeof(ContentControl),
        ["CustomAssetSearchBoxTheme"] = typeof(TextBox),
        ["DisclosureTheme"] = typeof(Expander),
        ["EnumSliderTheme"] = typeof(HeaderedContentControl),
        ["GoToLocationButtonTheme"] = typeof(Button),
        ["IconsSettingContentTheme"] = typeof(HeaderedContentControl),
        ["LargeDisclosureDownPath"] = typeof(Path),
        ["LargeDisclosureRightPath"] = typeof(Path),
        ["MaterialEditorGroupBoxTheme"] = typeof(HeaderedContentControl),
        ["MaterialEditorPercentageSliderTheme"] = typeof(HeaderedContentControl),
        ["MaterialEditorScalarSliderTheme"] = typeof(HeaderedContentControl),
        ["MaterialEditorTitledContentTheme"] = typeof(HeaderedContentControl),
        ["MenuBorderTheme"] = typeof(Border),
        ["NoItemsMessageTheme"] = typeof(TextBlock),
        ["PanoramasListTheme"] = typeof(ListBox),
        ["PercentageSliderTheme"] = typeof(HeaderedContentControl),
        ["RadioToggleTheme"] = typeof(RadioButton),
        ["ReflectedPercentageSliderTheme"] = typeof(HeaderedContentControl),
        ["RendererCategoryMenuItemTheme"] = typeof(MenuItem),
        ["RendererFilterButtonTheme"] = typeof(Button),
        ["RendererFilterContextMenuTheme"] = typeof(ContextMenu),
        ["RendererFilterMenuItemTheme"] = typeof(MenuItem),
        ["RendererSearchBoxTheme"] = typeof(TextBox),
        ["RendererToolBarTabStripTheme"] = typeof(TabStrip),
        ["ResolutionTextBoxTheme"] = typeof(TextBox),
        ["RestartRequiredTextBlockTheme"] = typeof(TextBlock),
        ["SettingContentTheme"] = typeof(HeaderedContentControl),
        ["SidePanelBackButtonTheme"] = typeof(Button),
        ["SliderTheme"] = typeof(HeaderedContentControl),
        ["TextureEditorHeaderedContentControlTheme"] = typeof(HeaderedContentControl),
        ["TextureEditorTheme"] = typeof(HeaderedContentControl),
        ["TextureThumbnailTheme"] = typeof(Image),
        ["TitleText"] = typeof(TextBlock),
        ["TitledContentTheme"] = typeof(HeaderedContentControl),
        ["VerticalItemsSlider"] = typeof(ItemsSlider),
    };

    public NamedControlThemes()
    {
        foreach (var (key, target) in s_targets)
        {
            // The factory runs at first lookup, so BaseTheme searches the application's resources
            // then, not while this dictionary is being constructed.
            AddDeferred(key, _ => new Avalonia.Styling.ControlTheme(target) { BasedOn = BaseTheme(target) });
        }

        // Keyed by type, these serve as the implicit themes of SearchBox and Disclosure, which
        // borrow the TextBox and Expander looks.
        AddDeferred(typeof(SearchBox), _ => new Avalonia.Styling.ControlTheme(typeof(SearchBox)) { BasedOn = BaseTheme(typeof(TextBox)) });
        AddDeferred(typeof(Disclosure), _ => new Avalonia.Styling.ControlTheme(typeof(Disclosure)) { BasedOn = BaseTheme(typeof(Expander)) });
    }

    private static Avalonia.Styling.ControlTheme? BaseTheme(Type target)
    {
        // Walks up the class hierarchy, stopping before object: a target with no theme of its own
        // takes the theme of its nearest base type that has one.
        for (var type = target; type is not null && type != typeof(object); type = type.BaseType)
        {
            // A resource keyed by a Type is an implicit theme; a value under that key that is not
            // a ControlTheme is skipped and the walk goes on.
            if (Application.Current?.TryFindResource(type, out var theme) == true && theme is Avalonia.Styling.ControlTheme controlTheme)
            {
                return controlTheme;
            }
        }

        // Reached when no application exists or no type in the chain has a theme.
        return null;
    }
}
