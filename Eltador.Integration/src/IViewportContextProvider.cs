/*
 * Holds a settable viewport context and optional aspect ratio, reporting changes via property
 * notifications.
 */
using System.ComponentModel;
using Eltador.Cad.RenderingSync;
using JetBrains.Annotations;

namespace Eltador.Integration
{
    [PublicAPI]
    public interface IViewportContextProvider : INotifyPropertyChanged
    {
        ViewportContext Context { get; set; }
        double? AspectRatio { get; set; }
    }
}
