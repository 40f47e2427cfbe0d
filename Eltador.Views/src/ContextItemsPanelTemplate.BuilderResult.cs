/*
 * Gives the template's builder a result: the panel, declared non-nullable.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Eltador.Views;

public partial class ContextItemsPanelTemplate
{
    private partial class TemplateBuilder
    {
        public Panel Result { get; }
    }
}
