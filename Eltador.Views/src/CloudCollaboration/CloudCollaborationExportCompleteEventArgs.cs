/*
 * Carries a cloud collaboration export's outcome to event handlers as three flags set from one
 * state.
 */
using System;
using Eltador.Views.WebView.CloudCollaboration;

namespace Eltador.Views.CloudCollaboration
{
    public sealed class CloudCollaborationExportCompleteEventArgs : EventArgs
    {
        public CloudCollaborationExportCompleteEventArgs(CloudCollaborationState state)
        {
            // At most one flag is true; any other state leaves all three false.
            IsUploadCompleted = state == CloudCollaborationState.UploadComplete;
            IsUploadCanceled = state == CloudCollaborationState.UploadCanceled;
            IsUploadFailed = state == CloudCollaborationState.UploadFailed;
        }

        public bool IsUploadCompleted { get; }
        public bool IsUploadCanceled { get; }
        public bool IsUploadFailed { get; }
    }

}
