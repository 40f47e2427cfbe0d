/*
 * Static helpers that show standard message boxes for the asset library and map the clicked button
 * to a bool or nullable bool.
 */
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.RendererAssetLibrary
{
    public static class RendererAssetLibraryDialogs
    {
        public static void ShowOperationFailedMessage(EltadorWindow owner, string title, string message)
        {
            // The returned task is not awaited, so this method returns before the box is closed.
            MessageBox.ShowAsync(owner, title, message, (b) => b.WithOkButton());
        }

        public static async Task<bool> ShowDiscardChangesConfimationDialogAsync(EltadorWindow owner, string title,
            string message, string discardButtonLabel)
        {
            DialogResult dialogResult = await MessageBox.ShowAsync(owner, title, message, b => b.WithDiscardButton(discardButtonLabel).WithCancelButton());
            // Only Discard yields true; Cancel or any other result yields false.
            return dialogResult == DialogResult.Discard;
        }

        public static async Task<bool?> ShowSaveChangesBeforeLeaveConfirmationDialogAsync(EltadorWindow owner, string title, string message, string saveButtonLabel)
        {
            DialogResult dialogResult = await MessageBox.ShowAsync(owner, title, message, b => b.WithSaveButton(saveButtonLabel).WithDiscardButton().WithCancelButton());
            // Three-way answer: Save gives true, Discard gives false, and Cancel gives null; any
            // other dialog result throws InvalidOperationException.
            return dialogResult switch
            {
                DialogResult.Save => true,
                DialogResult.Discard => false,
                DialogResult.Cancel => null,
                _ => throw new System.InvalidOperationException()
            };
        }
    }
}
