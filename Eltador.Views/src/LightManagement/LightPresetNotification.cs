using System.Threading.Tasks;

using AvaloniaControls = Avalonia.Controls;

using Avalonia.Layout;
using Avalonia.Media;

using Eltador.AvaloniaTheme;

namespace Eltador.Views.LightManagement;

/// <summary>
/// Represents the result returned by <see cref="LightPresetNotification.ShowAsync"/>.
/// Combines the user's button choice with the optional "don't ask again" checkbox state.
/// </summary>
public sealed class LightPresetCloseDialogResult
{
    public LightPresetCloseDialogResult(LightPresetCloseChoice choice, bool dontShowAgainChecked)
    {
        Choice = choice;
        DontShowAgainChecked = dontShowAgainChecked;
    }

    public LightPresetCloseChoice Choice { get; }

    public bool DontShowAgainChecked { get; }
}

/// <summary>
/// Shows a modal dialog when the light management panel closes while a preset is selected.
/// Returns a choice describing what the caller should do next (keep preset or switch to CAD defaults).
/// </summary>
public static class LightPresetNotification
{
    /// <param name="owner">Owner window for the dialog.</param>
    /// <param name="title">Dialog title. Defaults to the localized light presets title when null or blank.</param>
    /// <param name="bodyText">Main notification body. Defaults to the localized "ChangePresetNotification" string when null or blank.</param>
    /// <param name="leftIcon">Optional leading icon. When null, falls back to the message box's question mark icon.</param>
    public static async Task<LightPresetCloseDialogResult> ShowAsync(
        EltadorWindow? owner,
        string? title,
        string? bodyText,
        EltadorIcon? leftIcon = null)
    {
        // Blank or whitespace-only text counts as missing, not just null.
        var effectiveTitle = string.IsNullOrWhiteSpace(title)
                                 ? Localization.LightManagement.LightPresets_Title
                                 : title;

        var effectiveBody = string.IsNullOrWhiteSpace(bodyText)
                                ? Localization.LightManagement.ChangePresetNotification
                                : bodyText;

        // Info body with "don't ask again" checkbox below it.
        var dontAskAgainText = Localization.Commands.VraySceneExport_Disclaimer_DoNotShow_Body;
        var keepButtonText = Localization.LightManagement.UsePreset;
        var cadDefaultsButtonText = Localization.LightManagement.SwitchToCadDefault;

        var bodyPanel = new AvaloniaControls.StackPanel { Orientation = Orientation.Vertical, Spacing = 8 };
        bodyPanel.Children.Add(new AvaloniaControls.TextBlock { Text = effectiveBody, TextWrapping = TextWrapping.Wrap });

        var dontShowAgain = new AvaloniaControls.CheckBox
        {
            Content = dontAskAgainText,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        bodyPanel.Children.Add(dontShowAgain);

        leftIcon ??= MessageBox.QuestionIcon;

        var dialog = MessageBox.Create(
            owner: owner,
            title: effectiveTitle,
            content: bodyPanel,
            buttons: footer =>
            {
                // The two flags mark the keep button as one kind of default and the defaults
                // button as the other; each maps to its own result.
                footer.WithOrdinaryButton(keepButtonText, true, false, DialogResult.Ok);
                footer.WithOrdinaryButton(cadDefaultsButtonText, false, true, DialogResult.Yes);
            },
            leftIcon: leftIcon);

        // Dialog height stays constant; the button footer is always visible.
        dialog.SizeToContent = AvaloniaControls.SizeToContent.Manual;
        dialog.Width = 540;
        // Manual sizing with equal minimums pins the dialog at 540x220, so the footer buttons can
        // never be pushed out of view.
        dialog.Height = 220; // Fixed height: always large enough to show everything.
        dialog.MinWidth = 540;
        dialog.MinHeight = 220;

        // Anything that isn't a DialogResult, such as closing the window without a button, is
        // treated as Abort.
        var result = await dialog.ShowDialog<object?>(owner) switch
        {
            DialogResult dr => dr,
            _ => DialogResult.Abort
        };

        // Only the defaults button switches; Ok, Abort and any other result all keep the current
        // preset.
        var choice = result switch
        {
            DialogResult.Ok => LightPresetCloseChoice.KeepCurrentPreset,
            DialogResult.Yes => LightPresetCloseChoice.SwitchToCadDefaults,
            DialogResult.Abort => LightPresetCloseChoice.KeepCurrentPreset,
            _ => LightPresetCloseChoice.KeepCurrentPreset
        };

        // The checkbox only counts when a button was actually chosen; a dismissed dialog never
        // stores "don't ask again".
        var dontShowAgainChecked = dontShowAgain.IsChecked == true && result != DialogResult.Abort;

        return new LightPresetCloseDialogResult(choice, dontShowAgainChecked);
    }
}
