using Avalonia.Controls;

namespace Eltador.Views.Assets.Cosmos
{
    /// <summary>
    /// User control for the search panel of the custom asset browser.
    /// </summary>
    public class CustomAssetSearchPanel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAssetSearchPanel"/> class.
        /// </summary>
        public CustomAssetSearchPanel()
        {
            // Loads the XAML, which supplies the styled SearchBox whose text is bound by
            // reflection to FilterState.SearchText on whatever DataContext the panel inherits.
            InitializeComponent();
        }

        /// <summary>
        /// Passing false skips loading the markup, leaving the control empty.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
