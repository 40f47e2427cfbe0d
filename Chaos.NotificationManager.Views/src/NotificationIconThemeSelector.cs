/*
 * Converts a notification icon name into the ControlTheme resource that draws it. The name is
 * looked up in a fixed table of resource keys that ignores case. A non-string or unknown value
 * falls back to the ErisIconOne key, and so does a key whose resource is missing or is not a
 * ControlTheme. The conversion only runs one way.
 */
namespace Chaos.NotificationManager;

using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Styling;

public class NotificationIconThemeSelector : IValueConverter
{
    /// <summary>
    /// Comparison uses the invariant culture and ignores case, so "Update" and "UPDATE" find the
    /// same entry; the values are resource keys, not the themes themselves.
    /// </summary>
    internal static readonly IReadOnlyDictionary<string, object> NotificationIconKeys
        = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "announcement-megaphone", Chaos.Eris.Avalonia.IconKeys.ErisIconOne },
            { "announcement-gift", Chaos.Eris.Avalonia.IconKeys.ErisIconTwo },
            { "license-warning", ManagerIcons.LicenseWarning },
            { "update", ManagerIcons.Update },
            { "training", ManagerIcons.Training },
            { "webinar", ManagerIcons.Webinar },
            { "chaos-logo", ManagerIcons.LogoChaos },
            { "chaos-logo2", ManagerIcons.LogoChaosC },
            { "chaos-license-logo", ManagerIcons.LogoChaosLicense },
            { "vray-logo", ManagerIcons.LogoVRay },
            { "corona-logo", ManagerIcons.LogoCorona },
            { "eltador-logo", ManagerIcons.LogoEltador },
            { "eltador-impact-logo", ManagerIcons.LogoEltadorImpact },
            { "cosmos-logo", ManagerIcons.LogoCosmos },
            { "cylindo-logo", ManagerIcons.LogoCylindo },
            { "envision-logo", ManagerIcons.LogoEnvision },
            { "phoenix-logo", ManagerIcons.LogoPhoenix },
            { "player-logo", ManagerIcons.LogoPlayer },
            { "anima-logo", ManagerIcons.LogoAnima },
            { "vantage-logo", ManagerIcons.LogoVantage },
            { "scatter-logo", ManagerIcons.LogoScatter },
            { "cloud-mobile-logo", ManagerIcons.LogoCloudMobile },
            { "cloud-logo", ManagerIcons.LogoCloud },
            { "scans-logo", ManagerIcons.LogoScans },
            { "veras-logo", ManagerIcons.LogoVeras },
            { "bento-logo", ManagerIcons.LogoBento },
            { "glyph-logo", ManagerIcons.LogoGlyph },
            { "helix-logo", ManagerIcons.LogoHelix },
            { "morphis-logo", ManagerIcons.LogoMorphis },
        };

    /// <summary>
    /// Resource scope that every icon key, including the fallback, is resolved against: the running
    /// application.
    /// </summary>
    private IResourceNode? _resourceNode => Avalonia.Application.Current;

    public object? Convert(
        object? value,
        Type targetType,
        object? parameter,
        System.Globalization.CultureInfo culture)
    {
        // With no resource scope to search, the result is null rather than the fallback icon.
        if (_resourceNode is null)
            return null;
        // E.g. null, 42 or "unknown-icon" all end up with the ErisIconOne key.
        if (value is not string name || !NotificationIconKeys.TryGetValue(name, out var iconKey))
            iconKey = Chaos.Eris.Avalonia.IconKeys.ErisIconOne;

        // A second lookup with the fallback key runs only when the chosen key has no resource or
        // that resource is not a ControlTheme.
        if (!_resourceNode.TryGetResource(iconKey, null, out var resource) || resource is not ControlTheme icon)
            _resourceNode.TryGetResource(Chaos.Eris.Avalonia.IconKeys.ErisIconOne, null, out resource);

        return (ControlTheme?)resource;
    }

    /// <summary>
    /// Icon themes are never turned back into names, so converting back always throws.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}
