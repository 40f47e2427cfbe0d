/*
 * Registers attached properties that any Avalonia object can carry to describe an asset category:
 * its asset count, icon, display name and snapshot view. The abstract class only holds these
 * registrations with their static get and set accessors. Styles, templates and code can therefore
 * read and set the values on whatever element stands for a category.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Eltador.ViewModels.Assets;

namespace Eltador.Views.Assets;

public abstract class CategoryElement
{
    /// <summary>
    /// When nothing is set, the count reads as 0, which is the default for int.
    /// </summary>
    public static readonly AttachedProperty<int> AssetCountProperty =
        AvaloniaProperty.RegisterAttached<AvaloniaObject, int>("AssetCount", typeof(CategoryElement));

    public static int GetAssetCount(AvaloniaObject obj) => obj.GetValue(AssetCountProperty);
    public static void SetAssetCount(AvaloniaObject obj, int value) => obj.SetValue(AssetCountProperty, value);

    public static readonly AttachedProperty<PathIcon?> IconProperty = AvaloniaProperty.RegisterAttached<AvaloniaObject, PathIcon?>("Icon", typeof(CategoryElement));

    public static PathIcon? GetIcon(AvaloniaObject obj) => obj.GetValue(IconProperty);
    public static void SetIcon(AvaloniaObject obj, PathIcon? value) => obj.SetValue(IconProperty, value);

    public static readonly AttachedProperty<string?> NameProperty = AvaloniaProperty.RegisterAttached<AvaloniaObject, string?>("Name", typeof(CategoryElement));

    public static string? GetName(AvaloniaObject obj) => obj.GetValue(NameProperty);
    public static void SetName(AvaloniaObject obj, string? value) => obj.SetValue(NameProperty, value);

    /// <summary>
    /// The property is typed as non-nullable, but no default is given, so an unset value reads as
    /// null.
    /// </summary>
    public static readonly AttachedProperty<AssetSnapshotView> SnapshotViewProperty = AvaloniaProperty.RegisterAttached<AvaloniaObject, AssetSnapshotView>("SnapshotView", typeof(CategoryElement));

    public static AssetSnapshotView GetSnapshotView(AvaloniaObject obj) => obj.GetValue(SnapshotViewProperty);
    public static void SetSnapshotView(AvaloniaObject obj, AssetSnapshotView value) => obj.SetValue(SnapshotViewProperty, value);
}
