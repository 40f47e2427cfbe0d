/*
 * Gives the template's builder a result: a control that may be null.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Eltador.Views;

public partial class ContextDataTemplate
{
    private partial class TemplateBuilder
    {
        public Control? Result { get; }
    }
}
