/*
 * Gives the template's builder a result: the built control, possibly null.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Eltador.Views;

public partial class ContextControlTemplate
{
    private partial class TemplateBuilder
    {
        public TemplateResult<Control>? Result { get; }
    }
}
