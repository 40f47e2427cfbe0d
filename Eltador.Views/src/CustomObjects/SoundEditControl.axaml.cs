/*
 * Lets the user pick a single sound file through the platform file picker and stores its local
 * path in the view model. It also reports the start and end of each slider change to the view
 * model through BeginChange and EndChange. The slider events from nested InputSliders are caught
 * even after something else has marked them handled.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.ExtensionMethods;
using Eltador.Localization;
using Eltador.ViewModels.CustomObjects;

namespace Eltador.Views.CustomObjects
{
    public partial class SoundEditControl : UserControl
    {
        public SoundEditViewModel ViewModel => (SoundEditViewModel)DataContext!;

        public SoundEditControl()
        {
            InitializeComponent();
            // Passing true as the last argument still delivers events already marked handled.
            // Direct|Bubble catches events raised here or bubbling up from child sliders.
            AddHandler(InputSlider.BeginChangeValueEvent, SoundSourceEditControl_OnBeginChangeValue, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
            AddHandler(InputSlider.EndChangeValueEvent, SoundSourceEditControl_OnEndChangeValue, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        }

        public async Task<string?> OpenSoundFileAsync()
        {
            var files = await TopLevel.GetTopLevel(this)!.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
            {
                FileTypeFilter = "*.wav;*.mp3;*.ogg;*.flac;*.raw".GetFilePickerTypesList(SketchUp.Objects_Sound_File_Name),
                AllowMultiple = false
            });
            
            // An empty result means the picker was cancelled, so there is no path.
            if (files.Count == 0)
            {
                return null;
            }

            // TryGetLocalPath yields null for items without a local file path, so callers can
            // receive null here too.
            return files[0].TryGetLocalPath();
        }

        private async void SoundFileSelect(object? sender, RoutedEventArgs e)
        {
            e.Handled = true;
            
            var path = await OpenSoundFileAsync();

            // A null path, from cancelling or a non-local file, leaves the current value
            // unchanged.
            if (path is not null)
            {
                ViewModel!.SoundFileFullPath.ActiveValue = path;
            }
        }

        private static void SoundSourceEditControl_OnBeginChangeValue(SoundEditControl sender, RoutedEventArgs e)
        {
            // The pattern check skips the call when DataContext is not a SoundEditViewModel,
            // instead of failing as the ViewModel property cast would.
            if (sender.DataContext is SoundEditViewModel vm)
            {
                vm.BeginChange();
            }
        }
        
        private static void SoundSourceEditControl_OnEndChangeValue(SoundEditControl sender, RoutedEventArgs e)
        {
            if (sender.DataContext is SoundEditViewModel vm)
            {
                vm.EndChange();
            }
        }
    }
}
