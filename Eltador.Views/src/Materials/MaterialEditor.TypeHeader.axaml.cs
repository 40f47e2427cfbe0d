using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Materials;

/// <summary>
/// Code-behind is empty; the markup holds the header row and section themes.
/// </summary>
public partial class MaterialEditor : UserControl
{
}
