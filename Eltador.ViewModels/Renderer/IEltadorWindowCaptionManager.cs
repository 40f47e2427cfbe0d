using System.ComponentModel;

namespace Eltador.ViewModels.Renderer;

/// <summary>The renderer window's caption: the product's, or the user's own when that is turned on.</summary>
public interface IEltadorWindowCaptionManager : INotifyPropertyChanged
{
    string BrandedCaption { get; }
}
