/*
 * States of a cloud collaboration upload; Ready is explicitly zero, so it is the default value.
 */
namespace Eltador.Views.WebView.CloudCollaboration
{
    public enum CloudCollaborationState
    {
        Ready = 0,
        UploadInProgress,
        UploadComplete,
        UploadCanceled,
        UploadFailed,
    }
}
