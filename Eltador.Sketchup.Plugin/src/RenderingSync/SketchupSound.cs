/*
 * Reports auralization as always supported and exposes an event for sound source placement
 * requests.
 */
using System;

using Eltador.Cad.Sounds;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public class SketchupSound: ICadSound
    {
        public event EventHandler<SoundSourcePlacementRequestedEventArgs>? SoundSourcePlacementRequested;

        public bool IsAuralizationSupported => true;
    }
}
