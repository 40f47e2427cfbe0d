using Avalonia.Controls;

namespace Eltador.Views.Settings.Visual;

/// <summary>
/// Empty code-behind; the panel's brushes and themes live in the paired XAML resources.
/// </summary>
public partial class PaperModelSettings : UserControl
{
}
