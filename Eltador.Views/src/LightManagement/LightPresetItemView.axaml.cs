/*
 * presents one light preset, with the view model taken from DataContext. The edit grid's Loaded
 * and property-change handlers both focus the name box and select its text whenever the grid is
 * visible, and unloading the control cancels any pending edit.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.ViewModels.LightManagement;
using Avalonia.Input;
using Eltador.Localization;

namespace Eltador.Views.LightManagement
{
    public partial class LightPresetItemView : UserControl
    {
        /// <summary>
        /// defaults to false because no default value is registered.
        /// </summary>
        public static readonly StyledProperty<bool> IsActiveProperty =
            AvaloniaProperty.Register<LightPresetItemView, bool>(nameof(IsActive));

        /// <summary>
        /// null when DataContext holds any other type, so callers use null-conditional access.
        /// </summary>
        private LightPresetViewModel? ViewModel => DataContext as LightPresetViewModel;

        /// <summary>
        /// gets or sets whether the light preset is active.
        /// </summary>
        public bool IsActive
        {
            get { return GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public LightPresetItemView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// cancel edit on unload.
        /// </summary>
        /// <param name="e">unload event args.</param>
        protected override void OnUnloaded(RoutedEventArgs e)
        {
            ViewModel?.CancelEdit();
            base.OnUnloaded(e);
        }

        private void OnPopupPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // marking the press handled stops it from bubbling to parent controls.
            e.Handled = true;
        }

        private void OnEditGridPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == IsVisibleProperty)
            {
                // reuses the loaded handler, so each time the grid becomes visible the name box is
                // refocused.
                OnEditGridLoaded(sender, new RoutedEventArgs());
            }
        }

        private void OnEditGridLoaded(object? sender, RoutedEventArgs e)
        {
            if (sender is Visual v && v.IsVisible)
            {
                NameTextBox.Focus();
                NameTextBox.SelectAll();
            }
        }
    }
}
