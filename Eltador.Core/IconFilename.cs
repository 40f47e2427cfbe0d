/*
 * The product's command icons: files in ISpecialPaths.ResourcesDirectory, named as on macOS
 * (.pdf); other systems use the .svg file of the same name.
 */
namespace Eltador.IO;

/// <summary>
/// Each property is built once, when the type is initialised, and every read returns that same
/// IconFile instance.
/// </summary>
public static class IconFilename
{
    /// <summary>
    /// The name is the bare file stem, with no mode suffix or extension; IconFile adds those.
    /// </summary>
    public static IconFile EltadorStart { get; } = new("start");
    public static IconFile EnvisionLiveLinkStart { get; } = new("live_link_start");
    public static IconFile LiveUpdates { get; } = new("live_updates");
    public static IconFile CameraSync { get; } = new("camera_sync");
    public static IconFile ActiveDocument { get; } = new("active_document");
    public static IconFile EltadorObjects { get; } = new("objects");
    public static IconFile AssetLibrary { get; } = new("asset_library");
    public static IconFile MaterialLibrary { get; } = new("material_library");
    public static IconFile MaterialEditor { get; } = new("material_editor");
    public static IconFile UploadManagement { get; } = new("upload_management");
    public static IconFile Settings { get; } = new("settings");
    public static IconFile Feedback { get; } = new("feedback");
    public static IconFile About { get; } = new("about");
    public static IconFile Shop { get; } = new("shop");
    public static IconFile UserArea { get; } = new("user_area");

    /// <summary>
    /// IconFile is a record, so two IconFile values with equal Name strings compare equal.
    /// </summary>
    public record IconFile(string Name)
    {
        /// <summary>
        /// Appends "_light" and ".pdf" to the name; for example, Name "settings" gives
        /// "settings_light.pdf".
        /// </summary>
        public string LightModeFilename => $"{Name}_light.pdf";
    }
}
