/*
 * A user control that shows an SKBitmap preview and exposes a command with a parameter. A popup is
 * open only while the pointer is over the preview image, and a click closes it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia;
using SkiaSharp;
using System.Windows.Input;

namespace Eltador.Views.Materials
{
    public partial class TexturePreview : UserControl
    {
        /// <summary>
        /// The default is null with one-way binding, so changes made on the control don't flow back
        /// to the bound source.
        /// </summary>
        public static readonly StyledProperty<SKBitmap> ImageSourceProperty =
            AvaloniaProperty.Register<TexturePreview, SKBitmap>(nameof(ImageSource), null, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        public SKBitmap ImageSource
        {
            get => GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// AddOwner reuses Button's own command property instead of registering a new one.
        /// </summary>
        public static readonly StyledProperty<ICommand> CommandProperty = Button.CommandProperty
            .AddOwner<TexturePreview>();

        public ICommand Command
        {
            get => GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly StyledProperty<object> CommandParameterProperty = Button.CommandParameterProperty
            .AddOwner<TexturePreview>();

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }


        public TexturePreview()
        {
            InitializeComponent();
        }

        private void PreviewImageGrid_PointerEvent(object sender, PointerEventArgs e)
        {
            // The state is recomputed on each pointer event rather than toggled, so a missed enter
            // or leave event can't leave the popup stuck open.
            Popup.IsOpen = PreviewImage.IsPointerOver;
        }

        private void Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }
    }
}
