/*
 * Lists the modes in which the custom asset editor can be invoked.
 */
namespace Eltador.Views.Assets
{
    public enum CustomAssetEditorCommandMode
    {
        Edit,
        Open,
        New,
        BatchImport,
    }
}
