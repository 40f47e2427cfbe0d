using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Materials
{
    /// <summary>
    /// Material editor for glass materials.
    /// </summary>
    public class GlassMaterialEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlassMaterialEditor"/> class.
        /// </summary>
        public GlassMaterialEditor()
        {
            InitializeComponent();
        }

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
