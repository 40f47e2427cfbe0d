namespace Eltador.Views.Materials;

public partial class ReplaceExistingMaterialWindow
{
}
