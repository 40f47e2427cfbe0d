/*
 * Reports auralization as supported, while its sound-placement request event is never raised.
 */
using System;
using Eltador.Cad.Sounds;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SketchupSound : ICadSound
{
    public SketchupSound()
    {
        // no initialization needed
    }

#pragma warning disable CS0067
    public event EventHandler<SoundSourcePlacementRequestedEventArgs>? SoundSourcePlacementRequested;
#pragma warning restore CS0067

    public bool IsAuralizationSupported => true;
}
