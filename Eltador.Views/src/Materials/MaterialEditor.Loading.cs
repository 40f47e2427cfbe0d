using System.Threading;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;
using MaterialEditorTexts = Eltador.Localization.MaterialEditor;

namespace Eltador.Views.Materials
{
    public partial class MaterialEditor
    {
        /// <summary>The window of a texture being loaded closed: the load stops.</summary>
        private static void OnLoadingWindowClosed(CancellationTokenSource cancellationTokenSource)
        {
            cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Asks before a slot's texture is replaced by the picked image; a "no" stops the load.
        /// </summary>
        private static async Task<bool> HandleTextureLoadingPromptAsync(EltadorWindow window, CancellationTokenSource cancellationTokenSource)
        {
            var result = await MessageBox.ShowAsync(
                window,
                MaterialEditorTexts.Texture_Replace_Title,
                MaterialEditorTexts.Texture_Replace_Body,
                footer => footer.WithYesButton().WithNoButton());
            if (result != DialogResult.Yes)
            {
                cancellationTokenSource.Cancel();
                return false;
            }
            return true;
        }
    }
}
