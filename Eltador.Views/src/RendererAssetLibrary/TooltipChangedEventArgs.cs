/*
 * Event data carrying the new tooltip text, which is null when none is passed.
 */
using System;

namespace Eltador.Views.RendererAssetLibrary
{
    public class TooltipChangedEventArgs : EventArgs
    {
        public string TooltipText { get; }

        public TooltipChangedEventArgs( string tooltipText = null )
        {
            TooltipText = tooltipText;
        }
    }
}
