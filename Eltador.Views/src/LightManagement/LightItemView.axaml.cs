/*
 * Handles a double-tap on a light item and takes one of two paths depending on the IsReadOnly
 * property. When read-only, the tapped element's LightViewModel is shown in a modal, non-resizable
 * dialog owned by the enclosing window. Otherwise it goes to the shared edit-lights command, but
 * only inside a single-selection ListBox.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.LightManagement;

namespace Eltador.Views.LightManagement
{
   public partial class LightItemView : UserControl
   {
      /// <summary>
      /// This is a styled property, so it can be set or bound from markup. It defaults to false, so
      /// items are editable unless told otherwise.
      /// </summary>
      public static readonly StyledProperty<bool> IsReadOnlyProperty = AvaloniaProperty.Register<LightItemView, bool>(nameof(IsReadOnly));

      public bool IsReadOnly
      {
         get => GetValue(IsReadOnlyProperty);
         set => SetValue(IsReadOnlyProperty, value);
      }

      public LightItemView()
      {
         InitializeComponent();
      }

      private async void LightItem_DoubleTapped(object? sender, TappedEventArgs e)
      {
         if (sender is Visual visual)
         {
            if (visual.DataContext is LightViewModel lightVM)
            {
               if (IsReadOnly)
               {
                  CadDefaultsView view = new()
                  {
                     DataContext = lightVM
                  };

                  DialogWindow dialog = new()
                  {
                     Title = lightVM.Name,
                     SizeToContent = SizeToContent.WidthAndHeight,
                     Icon = EltadorWindow.GetWindow(this).Icon,
                     WindowStartupLocation = WindowStartupLocation.CenterOwner,
                     EltadorTheme = EltadorTheme.Light,
                     Content = view,
                     CanResize = false
                  };

                  // Awaiting keeps the owner window blocked until this dialog closes.
                  await dialog.ShowDialog(EltadorWindow.GetWindow(this));
               }
               else
               {
                  ListBoxItem? listBoxItem = visual.FindAncestorOfType<ListBoxItem>();

                  if (listBoxItem is not null)
                  {
                     // In lists that allow multiple selection, a double-tap does nothing here.
                     if (ItemsControl.ItemsControlFromItemContainer(listBoxItem) is ListBox listBox && listBox.SelectionMode == SelectionMode.Single)
                     {
                        LightManagementPanel.EditLightsCommand.Execute(lightVM, this);
                     }
                  }
               }
            }
         }
      }
   }
}
