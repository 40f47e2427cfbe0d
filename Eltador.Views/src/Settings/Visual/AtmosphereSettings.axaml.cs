#nullable disable
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Settings.Visual
{
  public class AtmosphereSettings : UserControl
  {
    public AtmosphereSettings() => this.InitializeComponent();

    [ExcludeFromCodeCoverage]
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    public void InitializeComponent(bool loadXaml = true)
    {
      if (!loadXaml)
        return;
      global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
  }
}
