/*
 * Turns a light type, shape or distribution value into a theme resource key and resolves that key
 * as a static resource. ProvideValue must run before Convert, because it stores the service
 * provider that the lookup needs; until then Convert returns UnsetValue. Any other value type, any
 * unlisted enum member, or null throws NotSupportedException.
 */
using System;
using System.Globalization;

using Avalonia.Markup.Xaml.MarkupExtensions;

using Eltador.AvaloniaTheme;

namespace Eltador.Views.LightManagement;

/// <summary>
/// Converts a light type, shape or distribution into a static resource providing the associated theme icon.
/// </summary>
public sealed class LightTypeToIconThemeConverter : MarkupValueConverter
{
    /// <summary>
    /// Set only by ProvideValue; each later call replaces the provider kept by this instance.
    /// </summary>
    private IServiceProvider? _serviceProvider;

    public override object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // Without a provider no resource lookup is possible, so the binding gets UnsetValue
        // instead of an exception.
        if (_serviceProvider == null)
            return Avalonia.AvaloniaProperty.UnsetValue;

        // The outer switch picks by the runtime type of value, the inner one maps the member to
        // "EnumName.Member". LightType keys drop the "Light" suffix, e.g. SpotLight gives
        // "LightType.Spot", while Disk stays "LightType.Disk"; LightShape.Circle gives
        // "LightShape.Circle".
        var iconResourceLookupKey = value switch
        {
            ViewModels.LightManagement.LightType lightType => lightType switch
            {
                ViewModels.LightManagement.LightType.PointLight => "LightType.Point",
                ViewModels.LightManagement.LightType.SpotLight => "LightType.Spot",
                ViewModels.LightManagement.LightType.IesLight => "LightType.Ies",
                ViewModels.LightManagement.LightType.LinearLight => "LightType.Linear",
                ViewModels.LightManagement.LightType.RectangularLight => "LightType.Rectangular",
                ViewModels.LightManagement.LightType.Disk => "LightType.Disk",
                ViewModels.LightManagement.LightType.SelfIlluminatingLight => "LightType.SelfIlluminating",
                ViewModels.LightManagement.LightType.ComplexLight => "LightType.Complex",
                _ => throw new NotSupportedException()
            },
            ViewModels.LightManagement.LightShape lightShape => lightShape switch
            {
                ViewModels.LightManagement.LightShape.Point => "LightShape.Point",
                ViewModels.LightManagement.LightShape.Line => "LightShape.Line",
                ViewModels.LightManagement.LightShape.Rect => "LightShape.Rect",
                ViewModels.LightManagement.LightShape.Circle => "LightShape.Circle",
                _ => throw new NotSupportedException()
            },
            ViewModels.LightManagement.LightDistribution lightDistribution => lightDistribution switch
            {
                ViewModels.LightManagement.LightDistribution.Spherical => "LightDistribution.Spherical",
                ViewModels.LightManagement.LightDistribution.Hemispherical => "LightDistribution.Hemispherical",
                ViewModels.LightManagement.LightDistribution.Spot => "LightDistribution.Spot",
                ViewModels.LightManagement.LightDistribution.PhotometricWeb => "LightDistribution.PhotometricWeb",
                _ => throw new NotSupportedException()
            },
            _ => throw new NotSupportedException()
        };

        // A new extension is made for each call and resolved against the provider kept from
        // ProvideValue.
        return new StaticResourceExtension(iconResourceLookupKey).ProvideValue(_serviceProvider);
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        // Returning the instance itself lets markup use this object directly as the converter.
        return this;
    }
}
