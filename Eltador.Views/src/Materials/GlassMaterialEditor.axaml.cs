using System.CodeDom.Compiler;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.Materials
{
    /// <summary>
    /// Material editor for glass materials.
    /// </summary>
    public partial class GlassMaterialEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlassMaterialEditor"/> class.
        /// </summary>
        public GlassMaterialEditor()
        {
            InitializeComponent();
        }
    }
}
