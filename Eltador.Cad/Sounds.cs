/*
 * Reports whether the host supports auralization and raises requests to place a sound source.
 */
namespace Eltador.Cad.Sounds;

public interface ICadSound
{
    event EventHandler<SoundSourcePlacementRequestedEventArgs>? SoundSourcePlacementRequested;
    bool IsAuralizationSupported { get; }
}

public class SoundSourcePlacementRequestedEventArgs : EventArgs
{
}
