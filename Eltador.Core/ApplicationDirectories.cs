/*
 * Paths of the application's folders, each computed once when the instance is made: a folder under
 * the temp path, one under local application data, the user's documents folder, and the editor
 * launcher beside the application's binaries.
 */
namespace Eltador.FileSystem;

/// <summary>The application's folders under the user's folders of this machine.</summary>
public partial class ApplicationDirectories : IApplicationDirectories
{
    public string Temporary { get; } = Path.Combine(Path.GetTempPath(), "Eltador");

    /// <summary>
    /// SpecialFolderOption.Create makes the local application data folder if it is missing; the
    /// Eltador folder inside it is not created here.
    /// </summary>
    public string LocalUserData { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Eltador");

    public string UserDocuments { get; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    /// <summary>
    /// Only on Windows does the launcher's file name end in .exe.
    /// </summary>
    public string CustomAssetEditorLauncherExe { get; } =
        Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "CustomAssetEditor.exe" : "CustomAssetEditor");
}
