using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Materials.Listing;

namespace Eltador.Views.Materials
{
    // The members of MaterialEditorWindow its XAML and the texture settings use and its code-behind does not declare.
    public partial class MaterialEditorWindow
    {
        /// <summary>The name of the albedo texture slot, which the other slots' reset hint names.</summary>
        public string AlbedoSlotName => Localization.MaterialEditor.Albedo_Title;

        private void CanExecuteIf_AIMaterialGeneratorAvailable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel != null && DisplayCosmosAIGeneratedMaterials;
        }

        private void OpenAIMaterialGenerator_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Dispatcher.UIThread.Post(() => _ = OpenAIMaterialGeneratorAsync());
        }

        /// <summary>The generated material replaces the entry's material under the entry's name.</summary>
        private void ReplaceWithAIMaterial_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var entry = (MaterialEntry)e.Parameter;
            Dispatcher.UIThread.Post(() => _ = OpenAIMaterialGeneratorAsync(entry.Name, overwrite: true));
        }
    }
}
