/*
 * Reports whether a save prompt is needed and shows one, optionally cancellable.
 */
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;

namespace Eltador.Views
{
    public interface IPromptSave
    {
        bool SavePromptRequired { get; }

        Task<DialogResult> PromptForUnsavedChangesAsync(bool cancellable);
    }
}
