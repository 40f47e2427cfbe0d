/*
 * Code-behind for a light editing view. It relays slider drag start and end from any InputSlider
 * inside it to the bound LightEditViewModel, and lets the user pick or clear an IES profile
 * through the IesLightEditStrategy bound to the InputFilepath that raised the event.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.ExtensionMethods;
using Eltador.Localization;
using Eltador.ViewModels.CustomObjects;

namespace Eltador.Views.CustomObjects;

public partial class LightEditControl : UserControl
{
    public LightEditControl()
    {
        InitializeComponent();

        // Registering with handledEventsToo lets this control still receive slider events that a
        // child has already marked handled.
        AddHandler(InputSlider.BeginChangeValueEvent, LightEditControl_OnBeginChangeValue, handledEventsToo: true);
        AddHandler(InputSlider.EndChangeValueEvent, LightEditControl_OnEndChangeValue, handledEventsToo: true);
    }

    private static void LightEditControl_OnBeginChangeValue(LightEditControl sender, RoutedEventArgs e)
    {
        // Any other DataContext makes the event a no-op.
        if (sender.DataContext is not LightEditViewModel viewModel)
        {
            return;
        }

        viewModel.BeginChange();
    }

    private static void LightEditControl_OnEndChangeValue(LightEditControl sender, RoutedEventArgs e)
    {
        if (sender.DataContext is not LightEditViewModel viewModel)
        {
            return;
        }

        viewModel.EndChange();
    }

    private async void IesFileSelect(object sender, RoutedEventArgs e)
    {
        // Marking the event handled stops it bubbling past this control.
        e.Handled = true;

        var file = await TopLevel.GetTopLevel(this)!.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions()
        {
            FileTypeFilter = "*.ies".GetFilePickerTypesList(SketchUp.LightEdit_Profile_Name),
            AllowMultiple = false,
        });

        // An empty result means the picker was cancelled.
        if (file.Count == 0)
        {
            return;
        }

        var filepath = file[0].TryGetLocalPath();

        var inputFilepath = sender as InputFilepath;
        // The strategy comes from the sender's own DataContext, not this control's.
        var ies = inputFilepath!.DataContext as IesLightEditStrategy;

        ies!.LoadIesFile(filepath);
    }

    private void IesFileClear(object sender, RoutedEventArgs e)
    {
        var inputFilepath = sender as InputFilepath;
        var ies = inputFilepath!.DataContext as IesLightEditStrategy;

        ies!.ClearIesFile();
    }
}
