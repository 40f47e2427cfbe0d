/*
 * Loads icon control themes from two resource includes into one static dictionary the first time
 * the type is used, then hands them out as EltadorIcon controls for bindings or as bare themes for
 * a view and category. Keys may be strings, category Guids or CustomAssetCategoryIcon values, and
 * any key missing from the dictionary falls back to the unknown-category icon. Icons registered
 * later through ICategoryIconResources.AddIcon go into the same shared dictionary, so every
 * instance sees them.
 */
namespace Eltador.Views.Assets;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.ViewModels.Assets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class CategoryIconConverter : IValueConverter, ICategoryIconResources
{
    private const string AllCategoriesKey = "AllCategoriesIcon";
    private const string UnknownCategoryKey = "UnknownCategoryIcon";
    private const string NewAssetsKey = "NewAssetsIcon";
    private const string FavoriteAssetsKey = "FavoriteAssetsIcon";

	private static readonly CultureInfo IconPathFormatCulture = CultureInfo.InvariantCulture;
	public static readonly IReadOnlyDictionary<CustomAssetCategoryIcon, string> CustomCategoryIconPaths;

	public static CategoryIconConverter Instance { get; } = new CategoryIconConverter();

	private static readonly IDictionary<object, object> IconResources;
    private static readonly ControlTheme BaseEltadorIconControlTheme;

    /// <summary>
    /// A null key gives a null theme.
    /// </summary>
    private static ControlTheme? GetIconTheme(object? key)
    {
        if (key is null)
        {
            return null;
        }

		if (!IconResources.ContainsKey(key))
		{
			key = UnknownCategoryKey;
		}

		return IconResources[key] as ControlTheme;
    }

    static CategoryIconConverter()
	{
		var resourceIncludes = new ResourceInclude[] {
			new ResourceInclude((Uri?)null)
			{
				Source = new Uri("avares://Eltador.Views/Assets/CategoryIcons.axaml")
			},

			new ResourceInclude((Uri?)null)
			{
				Source = new Uri("avares://Eltador.Views/Assets/CustomAssetCategoryIcons.axaml")
			}
		};

		IconResources = new Dictionary<object, object>();
		var resourceDictionaries = resourceIncludes.Select(ri => ri.Loaded);

		foreach (Avalonia.Controls.IResourceDictionary rd in resourceDictionaries)
		{
			foreach (KeyValuePair<object, object?> kvp in rd)
			{
				// Add throws if both resource dictionaries define the same key, so keys must be
				// unique across the two files.
				IconResources.Add(kvp.Key, rd[kvp.Key]!);
			}
		}

		// Themes added later inherit the same base as the built-in icons, taken from the first
		// EltadorIcon theme found.
		BaseEltadorIconControlTheme = IconResources.Values.OfType<ControlTheme>().FirstOrDefault(theme => theme.TargetType == typeof(EltadorIcon))?.BasedOn;

		// Each enum value maps to the text of its theme's PathIcon.Data setter. None, or an entry
		// that is not a ControlTheme, maps to null. Single requires exactly one such setter.
		CustomCategoryIconPaths = Enum.GetValues(typeof(CustomAssetCategoryIcon)).Cast<CustomAssetCategoryIcon>().ToDictionary(icon => icon, icon =>
		{
			if (icon is CustomAssetCategoryIcon.None)
			{
				return null;
			}

			if (IconResources[icon] is not ControlTheme controlTheme)
			{
				return null;
			}

			return System.Convert.ToString(controlTheme.Setters.Cast<Setter>().Single(s => s.Property == PathIcon.DataProperty).Value, IconPathFormatCulture);
		});
	}

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
        // A null value means no category is selected and shows the all-categories icon. Any other
        // unsupported type returns UnsetValue so the binding falls back.
        object? key = value switch
        {
            null => AllCategoriesKey,
            Guid guidID => guidID,
            CustomAssetCategoryIcon enumID => enumID,
            _ => null,
        };

        if (key is null)
        {
			return Avalonia.AvaloniaProperty.UnsetValue;
		}

        return new EltadorIcon { Theme = GetIconTheme(key) };
	}

    public static ControlTheme? GetIconTheme(AssetSnapshotView view, Guid? category)
    {
        // For example, the Asset view with no category gives AllCategoriesIcon, while a Guid gives
        // that category's theme or the unknown icon.
        object? key = view switch
        {
            AssetSnapshotView.Asset => (!category.HasValue) ? AllCategoriesKey : category,
            AssetSnapshotView.Favorite => FavoriteAssetsKey,
            AssetSnapshotView.New => NewAssetsKey,
            _ => null
        };

        return GetIconTheme(key);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Avalonia.AvaloniaProperty.UnsetValue;

    private static void AddIcon(Guid categoryId, string categoryEnglishName, string path)
    {
        // A name such as "Pipe Fittings" becomes the key "PipeFittings". If that key exists, the
        // method returns before the Guid entry is touched, so the first registration wins.
        var iconKey = categoryEnglishName.Replace(" ", "");
        if (IconResources.ContainsKey(iconKey))
        {
            return;
        }

        var controlTheme = new ControlTheme(typeof(EltadorIcon))
        {
            BasedOn = BaseEltadorIconControlTheme
        };

        controlTheme.Setters.Add(new Setter(EltadorIcon.IconSizeProperty, new Avalonia.Size(24, 24)));

		var result = string.Format(IconPathFormatCulture, path);
		controlTheme.Setters.Add(new Setter(PathIcon.DataProperty, Avalonia.Media.Geometry.Parse(result)));

        IconResources[iconKey] = controlTheme;

        // Guid.Empty is not stored, so such an icon is reachable only by its name key.
        if (categoryId != Guid.Empty)
        {
            IconResources[categoryId] = controlTheme;
        }
    }

    /// <summary>
    /// The explicit interface member only forwards to the static method, which writes the shared
    /// dictionary.
    /// </summary>
    void ICategoryIconResources.AddIcon(Guid categoryId, string categoryEnglishName, string path)
    {
        AddIcon(categoryId, categoryEnglishName, path);
    }
}
