using Avalonia.Controls;

namespace Eltador.Views.VideoRecording;

public sealed partial class TimerPopup
{
    /// <summary>The element hosting the open popup's content, watched for presses outside the content.</summary>
    private Control? _popupHost;
}
