namespace Eltador.FileSystem;

/// <summary>The folders the application keeps its files in.</summary>
public partial interface IApplicationDirectories
{
    string Temporary { get; }
    string LocalUserData { get; }
    string UserDocuments { get; }
    string CustomAssetEditorLauncherExe { get; }
}
