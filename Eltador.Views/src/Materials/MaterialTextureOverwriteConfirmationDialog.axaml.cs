namespace Eltador.Views.Materials;

public partial class MaterialTextureOverwriteConfirmationDialog
{
}
