namespace Eltador.Views.CustomObjects;

public partial class ExternalDocumentEditControl
{
    /// <summary>The project setting that keeps the folder of the last linked model file.</summary>
    private const string LastPathSettingName = "ExternalDocumentLastPath";
}
