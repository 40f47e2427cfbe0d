using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// The brush of every <see cref="BrushKeys"/> value for the light and the dark theme variant, keyed
/// by the enum value; plain colours.
/// </summary>
public class ThemeBrushes : ResourceDictionary
{
    private static readonly Dictionary<BrushKeys, (string Light, string Dark)> s_colors = new()
    {
        [BrushKeys.StepCircle] = ("#1E1E1E", "#555555"),
        [BrushKeys.StepCirclePointerOver] = ("#0078D4", "#3A96DD"),
        [BrushKeys.StepBackground] = ("#F0F0F0", "#3C3C3C"),
        [BrushKeys.Accent] = ("#0078D4", "#3A96DD"),
        [BrushKeys.AccentBorder] = ("#0078D4", "#3A96DD"),
        [BrushKeys.AccentHover] = ("#0078D4", "#3A96DD"),
        [BrushKeys.ApplicationForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.Background] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.Background0] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.Background1] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.BackgroundBrush] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.BackgroundDark] = ("#F3F3F3", "#252525"),
        [BrushKeys.BackgroundDialog] = ("#F3F3F3", "#252525"),
        [BrushKeys.BackgroundHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.BackgroundPanel] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.BackgroundSecondary] = ("#F3F3F3", "#252525"),
        [BrushKeys.BackgroundSelected] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Blue] = ("#0078D4", "#3A96DD"),
        [BrushKeys.BorderDark] = ("#CCCCCC", "#555555"),
        [BrushKeys.BorderDefault] = ("#CCCCCC", "#555555"),
        [BrushKeys.BorderHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.BorderPrimary] = ("#CCCCCC", "#555555"),
        [BrushKeys.BorderSelected] = ("#0078D4", "#3A96DD"),
        [BrushKeys.ButtonBackgroundHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ButtonBorderHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ButtonForegroundHover] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.ContentBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ContentBackgroundBrush] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ControlBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ControlBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.ControlBorderHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ControlForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.DisabledForeground] = ("#9A9A9A", "#777777"),
        [BrushKeys.Divider] = ("#CCCCCC", "#555555"),
        [BrushKeys.Error] = ("#D13438", "#F1707B"),
        [BrushKeys.ErrorBrush] = ("#D13438", "#F1707B"),
        [BrushKeys.ErrorForeground] = ("#D13438", "#F1707B"),
        [BrushKeys.ForegroundDisabled] = ("#9A9A9A", "#777777"),
        [BrushKeys.ForegroundPrimary] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.ForegroundSecondary] = ("#5F5F5F", "#B4B4B4"),
        [BrushKeys.GreenSuccess] = ("#2E9E44", "#54C66B"),
        [BrushKeys.Headline] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.Highlight] = ("#0078D4", "#3A96DD"),
        [BrushKeys.HoverBackground] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.HoverSelectionBorderBrush] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Icon] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.IconDisabled] = ("#9A9A9A", "#777777"),
        [BrushKeys.IconFill] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.IconPrimary] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.IconSecondary] = ("#5F5F5F", "#B4B4B4"),
        [BrushKeys.InputBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.InputBorderHover] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ItemBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.Library_Thumbnail_Border_Active] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Library_Thumbnail_Border_Highlighted] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Library_Thumbnail_Border_HighlightedActive] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Library_Thumbnail_FavoriteIcon] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.Library_ThumbnailsArea_Background] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ListBoxColor] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ListItemBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ListItemHoverBackground] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ListItemHoverBorder] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.ListItemHoverForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.ListItemSelectedHover] = ("#0078D4", "#3A96DD"),
        [BrushKeys.ListSelectionForeground] = ("#0078D4", "#3A96DD"),
        [BrushKeys.MainWindow_Background] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.MaterialLibrary_Loading_Spinner_Color] = ("#0078D4", "#3A96DD"),
        [BrushKeys.MenuBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.MenuBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.MenuForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.MenuItemBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.MenuItemHoverBackground] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.MenuItemHoverBorder] = ("#E8E8E8", "#3C3C3C"),
        [BrushKeys.MenuItemHoverForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.MutedForeground] = ("#9A9A9A", "#777777"),
        [BrushKeys.PanelBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.PanelBackgroundAlternate] = ("#F3F3F3", "#252525"),
        [BrushKeys.PanelBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.PopupBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.PopupBackgroundColorBrushKey] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.PopupBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.PopupBorderColorBrushKey] = ("#CCCCCC", "#555555"),
        [BrushKeys.PrimaryBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.PrimaryForeground] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.RedTextColor] = ("#D13438", "#F1707B"),
        [BrushKeys.RequiredMarker] = ("#D13438", "#F1707B"),
        [BrushKeys.Secondary400] = ("#F3F3F3", "#252525"),
        [BrushKeys.SecondaryBackground] = ("#F3F3F3", "#252525"),
        [BrushKeys.SecondaryForeground] = ("#5F5F5F", "#B4B4B4"),
        [BrushKeys.SecondaryOrange] = ("#F7A900", "#F7A900"),
        [BrushKeys.SecondaryText] = ("#5F5F5F", "#B4B4B4"),
        [BrushKeys.SelectedBackground] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Selection] = ("#0078D4", "#3A96DD"),
        [BrushKeys.SelectionMarquee] = ("#0078D4", "#3A96DD"),
        [BrushKeys.Separator] = ("#CCCCCC", "#555555"),
        [BrushKeys.SharedBackground] = ("#D13438", "#F1707B"),
        [BrushKeys.SharedControl] = ("#D13438", "#F1707B"),
        [BrushKeys.SidePanel_Background] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.StatusWarning] = ("#F7A900", "#F7A900"),
        [BrushKeys.Success] = ("#2E9E44", "#54C66B"),
        [BrushKeys.SystemErrorTextColor] = ("#D13438", "#F1707B"),
        [BrushKeys.TertiaryTextBrush] = ("#9A9A9A", "#777777"),
        [BrushKeys.TextDisabled] = ("#9A9A9A", "#777777"),
        [BrushKeys.TextError] = ("#D13438", "#F1707B"),
        [BrushKeys.TextHover] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.TextPrimary] = ("#1E1E1E", "#F0F0F0"),
        [BrushKeys.TextSecondary] = ("#5F5F5F", "#B4B4B4"),
        [BrushKeys.TextWatermark] = ("#9A9A9A", "#777777"),
        [BrushKeys.ThemeAccentColor2Dark2Brush] = ("#E4E4E4", "#3A3A3A"),
        [BrushKeys.ThemeAccentColor2Dark3Brush] = ("#D6D6D6", "#444444"),
        [BrushKeys.ThemeBackgroundBrush] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.ThemeControlMidMidBrush] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.TooltipBorder] = ("#CCCCCC", "#555555"),
        [BrushKeys.TrackBackground] = ("#CCCCCC", "#555555"),
        [BrushKeys.Transparent] = ("#00000000", "#00000000"),
        [BrushKeys.Warning] = ("#F7A900", "#F7A900"),
        [BrushKeys.WindowBackground] = ("#FFFFFF", "#2D2D2D"),
        [BrushKeys.WindowCaptionBackground] = ("#FFFFFF", "#2D2D2D"),
    };

    public ThemeBrushes()
    {
        ThemeDictionaries[ThemeVariant.Light] = Create(colors => colors.Light);
        ThemeDictionaries[ThemeVariant.Dark] = Create(colors => colors.Dark);
    }

    private static ResourceDictionary Create(Func<(string Light, string Dark), string> pick)
    {
        var dictionary = new ResourceDictionary();
        foreach (var (key, colors) in s_colors)
        {
            dictionary[key] = new SolidColorBrush(Color.Parse(pick(colors)));
        }

        return dictionary;
    }
}
