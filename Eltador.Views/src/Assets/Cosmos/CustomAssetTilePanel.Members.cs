using System;

namespace Eltador.Views.Assets.Cosmos;

// The members of CustomAssetTilePanel its code-behind uses and does not declare.
public partial class CustomAssetTilePanel
{
    private const string SelectedPseudoClass = ":selected";
    private const string FlippedPseudoClass = ":flipped";

    /// <summary>How long the pointer must stay on or off the thumbnail before the popup opens or closes.</summary>
    private static readonly TimeSpan PopupUpdateInterval = TimeSpan.FromMilliseconds(300);

    private readonly Debouncer _popupDebouncer;
}
