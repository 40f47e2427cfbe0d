using System.ComponentModel;

namespace Eltador.ViewModels.Assets;

/// <summary>Whether the asset library's sources (such as the local folder) may be changed now.</summary>
public interface IAssetLibrarySourceState : INotifyPropertyChanged
{
    bool CanChangeAssetLibrarySourceConfiguration { get; }
}
