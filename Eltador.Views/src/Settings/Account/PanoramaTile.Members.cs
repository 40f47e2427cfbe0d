/*
 * Holds the tile's view model, declared non-null but initialized with null! until code inside the
 * class sets it.
 */
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.Settings.Account;

public partial class PanoramaTile
{
    public PanoramaViewModel ViewModel { get; private set; } = null!;
}
