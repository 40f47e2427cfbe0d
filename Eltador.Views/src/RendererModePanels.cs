using System;
using Eltador.ViewModels;

namespace Eltador.Views
{
    /// <summary>
    /// The panels the renderer window shows in a GUI mode: a side panel, a strip over the renderer, or
    /// both. A mode is offered only when its panels are registered.
    /// </summary>
    public record RendererModePanels(GuiMode Mode, Type? SidePanel, Type? ContextualPanel);
}
