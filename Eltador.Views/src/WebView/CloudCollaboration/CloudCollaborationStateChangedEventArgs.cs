/*
 * Carries a new cloud collaboration state and the input id that came with it; InputId is null when
 * the page sent none.
 */
using System;

namespace Eltador.Views.WebView.CloudCollaboration
{
    public class CloudCollaborationStateChangedEventArgs : EventArgs
    {
        public CloudCollaborationStateChangedEventArgs(CloudCollaborationState state, string inputId = null)
        {
            State   = state;
            InputId = inputId;
        }

        public CloudCollaborationState State { get; }

        public string InputId { get; }
    }
}
