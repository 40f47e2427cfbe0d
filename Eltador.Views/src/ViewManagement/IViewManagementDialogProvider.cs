/*
 * Shows a save confirmation, optionally cancellable, and a message when saving fails.
 */
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.ViewManagement
{
    public interface IViewManagementDialogProvider
    {
        Task<DialogResult> ShowSaveConfirmationDialogAsync(bool cancellable);

        Task ShowUnableToSaveMessageBoxAsync();
    }
}
